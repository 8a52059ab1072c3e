/*
 * Animates one glyph of story text held in a Text sprite taken from world.Texts. It fades in while
 * stretching and squashing in a decaying bounce, then on request fades out from whatever alpha it
 * reached. Phase objects advanced in Update drive both animations. Both edges of the sprite are
 * computed as offsets from m_fOriginalGround, the glyph's resting edge.
 */
using UnityEngine;

public class Letter
{
    protected Vector2	m_vTargetPos;
    protected Text	    m_sprite;
    protected float     m_fOriginalHeight;
    protected float     m_fOriginalGround;

    protected Phase     m_fadeIn = new Phase();
    protected Phase     m_jump = new Phase();
    protected Phase     m_fadeOut = new Phase();
    protected bool      m_bFadeOut;

    protected World     m_world;
    protected float     m_fAlphaMax;

    public Letter(World world, Vector2 vTargetPos, string strLetter, AngelFont font, Texture2D fontTexture, Color fontColour, int nDepth)
    {
        m_world         = world;
	    m_vTargetPos    = vTargetPos;
        m_sprite        = world.Texts.Create();

        m_sprite.Font       = font;
        m_sprite.Texture    = fontTexture;
        m_sprite.Value      = strLetter;
        m_sprite.ResizeToFitText();
        m_fOriginalHeight   = m_sprite.Height;
        m_sprite.Colour     = fontColour;
        m_sprite.Depth      = nDepth;
        m_sprite.CenterPos  = vTargetPos;

        // This resting edge sits at center y plus half the height; StartToFadeOut and the bounce
        // both measure from it.
        m_fOriginalGround   = vTargetPos.y + m_fOriginalHeight / 2;
    }

    public Text Sprite
    {
        get { return m_sprite; }
        set { m_sprite = value; }
    }

    /// <summary>
    /// Restores the resting height and position so a glyph caught mid-bounce fades out undistorted.
    /// It also records the current alpha as the fade-out's starting value.
    /// </summary>
    public void StartToFadeOut()
    {
        m_bFadeOut          = true;
        m_sprite.Height     = m_fOriginalHeight;
        m_sprite.CenterPos  = new Vector2(m_sprite.CenterPos.x, m_fOriginalGround - m_fOriginalHeight / 2);
        m_sprite.Depth--;

        m_fAlphaMax         = m_sprite.Alpha;
    }

    public void Update(float fDeltaTime)
    {
        if (m_bFadeOut)
        {
            m_fadeOut.Increment(fDeltaTime, Global.Consts.Story.Letters.FadeOutDelay.Default);
            m_sprite.Alpha = m_fAlphaMax * (1 - m_fadeOut.Value);
        }
        else
        {
            m_fadeIn.Increment(fDeltaTime, Global.Consts.Story.Letters.FadeInDelay.Default);
            m_jump.Increment(fDeltaTime, Global.Consts.Story.Letters.JumpDelay.Default);

            m_sprite.Alpha      = m_fadeIn.Value;
            // With s as the squared jump phase, s = 0 puts the bottom on the ground and lowers the
            // top by TopJumpMult times the height. At s = 1 both (1 - s) terms vanish, leaving the
            // original height and position.
            float fJumpSqr      = m_jump.Value * m_jump.Value;
            float fBottomMult   = Global.Consts.Story.Letters.BottomJumpMult.Default;
            float fTopMult      = Global.Consts.Story.Letters.TopJumpMult.Default;
            float fJumpBottom   = m_fOriginalGround - (m_fOriginalHeight * fBottomMult * Mathf.Abs(Mathf.Sin(fJumpSqr * 3 * Mathf.PI)) * (1.0f - fJumpSqr));
            float fJumpTop      = m_fOriginalGround - m_fOriginalHeight + (fTopMult * m_fOriginalHeight * Mathf.Cos(fJumpSqr * 4 * Mathf.PI) * (1.0f - fJumpSqr));

            m_sprite.Height     = fJumpBottom - fJumpTop;
            m_sprite.CenterPos  = new Vector2(m_sprite.CenterPos.x, (fJumpBottom + fJumpTop) / 2);
        }
    }
}
