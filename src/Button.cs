/*
 * A clickable UI button around an Entity2D. It keeps one ButtonState per stable state plus a
 * transition state and phase set from outside; UpdateSurface blends between the two stable states
 * bracketing the current transition with that transition's easing formula and applies the result
 * to the entity. Hit testing uses the entity's ScreenArea when it has one, otherwise an alpha test
 * on the sprite texture or an enlarged rectangle. Click and manual-action events fire only when
 * callers invoke the Raise methods.
 */
using System;
using UnityEngine;

public class Button
{
    /// <summary>
    /// Stable states index m_allButtonStates; MAX only sizes the array.
    /// </summary>
    public enum EStableState
    {
        Initial = 0,
        Normal,
        FadedOut,
        Vanished,
        Selected,
        Done,
        MAX
    };
    
    /// <summary>
    /// Includes both the stable holds and the blends between them; MAX sizes the formula array.
    /// </summary>
    public enum ETransitionState
    {
        Initial = 0,
        Appearing,
        Normal,
        Fading,
        FadedOut,
        Vanishing,
        Vanished,
        GoingDown,
        Selected,
        Finalizing,
        Done,
        MAX
    };

    /// <summary>
    /// Easing used to turn a phase into a blend amount; Set means jump straight to the target.
    /// </summary>
    public enum ETransitionFormula
    {
        Set = 0,
        Linear,
        Square,
        InvSquare,
        MAX
    };

    // Data
    protected Entity2D m_entity;
    protected ButtonState[] m_allButtonStates = new ButtonState[(int)EStableState.MAX];
    /// <summary>
    /// Pixel cache filled on the first alpha test and never refreshed, even if the sprite texture
    /// changes.
    /// </summary>
    protected Color32[] m_pixels;
    protected float m_fFloatValue;
    protected AudioClip m_customSound;
    
    // Delay and phase
    protected float m_fDelayBeforeAppearing;
    private ETransitionState m_eTransitionState;
    private Phase m_phase = new Phase();
    
    // Transitions
    protected ETransitionFormula[] m_allTransitionFormulas = new ETransitionFormula[(int)ETransitionState.MAX];
    
    // Events
    private System.EventHandler m_btnOnClickEvent;
    private System.EventHandler m_btnManualActionEvent;

    // Constructor
    public Button(Entity2D entity)
    {
        m_entity = entity;
        
        for (int i = 0; i < (int)EStableState.MAX; ++i)
        {
            m_allButtonStates[i] = new ButtonState();
        }

        // Hold states use Set, which UpdateSurface ignores because it reads those states directly;
        // only Appearing eases with InvSquare, and the other blends are linear.
        m_allTransitionFormulas[(int)ETransitionState.Initial] = ETransitionFormula.Set;
        m_allTransitionFormulas[(int)ETransitionState.Appearing] = ETransitionFormula.InvSquare;
        m_allTransitionFormulas[(int)ETransitionState.Normal] = ETransitionFormula.Set;
        m_allTransitionFormulas[(int)ETransitionState.Fading] = ETransitionFormula.Linear;
        m_allTransitionFormulas[(int)ETransitionState.FadedOut] = ETransitionFormula.Set;
        m_allTransitionFormulas[(int)ETransitionState.Vanishing] = ETransitionFormula.Linear;
        m_allTransitionFormulas[(int)ETransitionState.Vanished] = ETransitionFormula.Set;
        m_allTransitionFormulas[(int)ETransitionState.GoingDown] = ETransitionFormula.Linear;
        m_allTransitionFormulas[(int)ETransitionState.Selected] = ETransitionFormula.Set;
        m_allTransitionFormulas[(int)ETransitionState.Finalizing] = ETransitionFormula.Linear;
        m_allTransitionFormulas[(int)ETransitionState.Done] = ETransitionFormula.Set;
    }
    
    // Events
    public event System.EventHandler OnClickEvent
    {
        add
        {
            m_btnOnClickEvent += value;
        }
        remove
        {
            m_btnOnClickEvent -= value;
        }
    }
    public event System.EventHandler ManualActionEvent
    {
        add
        {
            m_btnManualActionEvent += value;
        }
        remove
        {
            m_btnManualActionEvent -= value;
        }
    }
    
    // Data:
    public Entity2D Entity
    {
        get
        {
            return m_entity;
        }
        set
        {
            m_entity = value;
        }
    }
    
    public bool CheckAlpha
    {
        get;
        set;
    }
    
    public float FloatValue
    {
        get
        {
            return m_fFloatValue;
        }
        set
        {
            m_fFloatValue = value;
        }
    }
    
    public AudioClip CustomSound
    {
        get
        {
            return m_customSound;
        }
        set
        {
            m_customSound = value;
        }
    }
    
    public ButtonState State(EStableState eState)
    {
        return m_allButtonStates[(int)eState];
    }
    
    public ETransitionFormula[] AllTransitionFormulas
    {
        get
        {
            return m_allTransitionFormulas;
        }
        set
        {
            m_allTransitionFormulas = value;
        }
    }
    
    public ETransitionState TransitionState
    {
        get
        {
            return m_eTransitionState;
        }
        set
        {
            m_eTransitionState = value;
        }
    }
    
    public Phase Phase
    {
        get
        {
            return m_phase;
        }
        set
        {
            // Copies the value into the existing Phase instead of replacing it, so a Phase
            // obtained from the getter keeps reflecting this button.
            m_phase.Value = value.Value;
        }
    }
    
    public float DelayBeforeAppearing
    {
        get
        {
            return m_fDelayBeforeAppearing;
        }
        set
        {
            m_fDelayBeforeAppearing = value;
        }
    }
    
    // Methods
    public void RaiseOnClickEvent()
    {
        if (m_btnOnClickEvent != null)
        {
            // Click handlers receive this button as sender and null event data.
            m_btnOnClickEvent(this, null);
        }
    }
    
    public void RaiseManualActionEvent()
    {
        if (m_btnManualActionEvent != null)
        {
            // Manual-action handlers receive the button again inside ButtonSelectedEventArgs.
            RelatedButtons.ButtonSelectedEventArgs e = new RelatedButtons.ButtonSelectedEventArgs(this);
            m_btnManualActionEvent(this, e);
        }
    }
    
    // Determine if mouse is within it
    public bool IsPointWithinArea(int nPosX, int nPosY)
    {
        ScreenArea area = m_entity.ScreenArea;
        // A screen area on the entity overrides both other tests.
        if (area != null)
            return area.IsWithinArea(nPosX, nPosY);
        
        if (CheckAlpha)
        {
            // Calculate width-height boundaries
            float fHalfWidth = m_entity.Width * m_entity.Scale / 2f;
            float fHalfHeight = m_entity.Height * m_entity.Scale / 2f;
        
            // Calculate distance between sprite center and mouse position
            if (Mathf.Abs(nPosX - m_entity.CenterPos.x) <= fHalfWidth)
            {
                if (Mathf.Abs(nPosY - m_entity.CenterPos.y) <= fHalfHeight)
                {
                    // Check alpha:
                    // Make clicked position to be relative to upper-left corner of the texture; its pixel rows run bottom-up
                    int nTexPosX = Mathf.FloorToInt((nPosX - (m_entity.CenterPos.x - fHalfWidth)) / m_entity.Scale / Stage.FixX);
                    int nTexPosY = Mathf.FloorToInt((nPosY - (m_entity.CenterPos.y - fHalfHeight)) / m_entity.Scale / Stage.FixY);
                    
                    if (IsTransparent(nTexPosX,nTexPosY))
                        return false;
                    
                    return true;
                }
            }
            
            return false;
        }
        else
        {
	        // Without alpha checking the hit box is the sprite rectangle enlarged by
	        // LargerSensitiveAreaScale.
	        return (Mathf.Abs(nPosX - m_entity.CenterPos.x) <= m_entity.Width * m_entity.Scale / 2f * Global.Consts.UI.Button.LargerSensitiveAreaScale &&
		            Mathf.Abs(nPosY - m_entity.CenterPos.y) <= m_entity.Height * m_entity.Scale / 2f * Global.Consts.UI.Button.LargerSensitiveAreaScale);
        }
    }
    
    public void SetPositionForAllStates(Vector2 vPosition)
    {
        for (int i = 0; i < (int)EStableState.MAX; ++i)
        {
            EStableState eState = (EStableState)i;
            State(eState).Position = vPosition;
        }
    }
    
    public bool IsTransparent(int nTexPosX, int nTexPosY)
    {
        // Alpha testing needs the entity to be a Sprite2D; the cast gives null for other entities.
        Sprite2D sprite = m_entity as Sprite2D;
        
        if (m_pixels == null)
        {
            m_pixels = sprite.Texture.GetPixels32();
        }
        
        // Flips the row because texture pixels run bottom-up: with height 64, row 0 from the top
        // reads row 63.
        int nIndex = ((sprite.Texture.height - 1 - nTexPosY) * sprite.Texture.width + nTexPosX);
        
        // Points outside the pixel array count as opaque, so the click still hits.
        if(nIndex >= m_pixels.Length || nIndex < 0)
            return false;
        
        // Check alpha at clicked position
        Color32 pixel = m_pixels[nIndex];
        
        // Alpha is a byte from 0 to 255, so comparing with 0.5 treats only alpha 0 as transparent.
        if (pixel.a < 0.5f)
            return true;

        return false;
    }
    
    protected float GetEffectFromFormula(Phase phase, ETransitionFormula eFormula)
    {
        // At phase 0.5: Linear gives 0.5, Square 0.25, InvSquare 0.75; Set and unknown formulas
        // give 1, the target state.
        switch (eFormula)
        {
        case ETransitionFormula.Linear:
            return phase.Value;
        case ETransitionFormula.Square:
            return phase.Value * phase.Value;
        case ETransitionFormula.InvSquare:
            return 1.0f - (1.0f - phase.Value) * (1.0f - phase.Value);
        default:
            return 1f;
        }
    }
    
    protected ButtonState BlendState(EStableState eFromState, EStableState eToState, Phase phase, ETransitionFormula eFormula)
    {
        float fBlendQuant = GetEffectFromFormula(phase, eFormula);

        return ButtonState.Blend(m_allButtonStates[(int)eFromState], m_allButtonStates[(int)eToState], fBlendQuant);
    }
    
    public void UpdateSurface()
    {
        ButtonState state;
        
        switch (m_eTransitionState)
        {
        case ETransitionState.Initial:
            state = State(EStableState.Initial);
            break;
        case ETransitionState.Appearing:
            state = BlendState(EStableState.Initial, EStableState.Normal, m_phase, m_allTransitionFormulas[(int)(ETransitionState.Appearing)]);
            break;
        case ETransitionState.Normal:
            state = State(EStableState.Normal);
            break;
        case ETransitionState.Fading:
            state = BlendState(EStableState.Normal, EStableState.FadedOut, m_phase, m_allTransitionFormulas[(int)(ETransitionState.Fading)]);
            break;
        case ETransitionState.FadedOut:
            state = State(EStableState.FadedOut);
            break;
        case ETransitionState.Vanishing:
            // Vanishing and Finalizing blend with the inverted phase, unlike the other
            // transitions.
            state = BlendState(EStableState.FadedOut, EStableState.Vanished, m_phase.GetInvertedPhase(), m_allTransitionFormulas[(int)(ETransitionState.Vanishing)]);
            break;
        case ETransitionState.Vanished:
            state = State(EStableState.Vanished);
            break;
        case ETransitionState.GoingDown:
            state = BlendState(EStableState.Normal, EStableState.Selected, m_phase, m_allTransitionFormulas[(int)(ETransitionState.GoingDown)]);
            break;
        case ETransitionState.Selected:
            state = State(EStableState.Selected);
            break;
        case ETransitionState.Finalizing:
            state = BlendState(EStableState.Selected, EStableState.Done, m_phase.GetInvertedPhase(), m_allTransitionFormulas[(int)(ETransitionState.Finalizing)]);
            break;
        case ETransitionState.Done:
            state = State(EStableState.Done);
            break;
        default:
            // An unrecognised transition applies a freshly constructed ButtonState.
            state = new ButtonState();
            break;
        }
        
        state.ApplyToEntity(m_entity);
    }

}
