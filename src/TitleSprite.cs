/*
 * Slides a title sprite down from above the screen until its centre sits at half its height,
 * horizontally centred, easing out over ShowAnimationDuration. Create must run before Reset or
 * Update, since it builds the phase and sprite; Reset rewinds the phase so later Updates replay
 * the slide.
 */
using System;
using UnityEngine;

public class TitleSprite
{
    protected Sprite2D m_sprite;
    protected Phase m_showPhase;
    protected float m_showAnimationDuration;

    public TitleSprite()
    {
    }

    public Sprite2D Sprite
    {
        get
        {
            return m_sprite;
        }
    }

    public void Reset()
    {
        m_showPhase.Value = 0.0f;
    }

    public float ShowAnimationDuration
    {
        get
        {
            return m_showAnimationDuration;
        }
        set
        {
            m_showAnimationDuration = value;
        }
    }

    public void Create( World world, Texture2D texture )
    {
        m_showPhase = new Phase();

        m_sprite = world.Sprites.Create();

        m_sprite.Texture = texture;
        m_sprite.ResizeToTextureFix();
        m_sprite.Depth = 8;
        m_sprite.CenterPos = new Vector2( Screen.width/2, m_sprite.Height/2 );
        // Create resets the duration to its default, so a value set before Create is overwritten.
        m_showAnimationDuration = Global.Consts.UI.Title.ShowAnimationDuration.Default;
    }

    public void Update( float fDeltaTime )
    {
        if ( m_showPhase.IsAtMax() )
            return;

        m_showPhase.Increment( fDeltaTime, m_showAnimationDuration );
        // Ease-out quadratic 1 - (1 - p)^2: at p = 0.5 the sprite has covered 0.75 of the way,
        // moving fast at first and slowing near the end.
        float fOutQuad = 1.0f - ( 1.0f - m_showPhase.Value ) * ( 1.0f - m_showPhase.Value );

        float fHideYPos = -m_sprite.Height/2 - 100.0f * Stage.FixY;
        float fShowYPos = m_sprite.Height/2;
        float fYPos = Global.Math.Blend( fHideYPos, fShowYPos, fOutQuad );

        m_sprite.CenterPos = new Vector2( Screen.width/2, fYPos );
    }
}
