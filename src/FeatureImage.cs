/*
 * Animates one decorative image that slides horizontally across the screen and slowly tilts.
 * Update applies a pixel offset as a cycled step of the movement phase, then places the sprite
 * between two off-screen edges according to that phase, then advances the rotation. When the
 * cycled step returns true, the image swaps to another random texture and draws new angles and a
 * new height.
 */
using UnityEngine;



public class FeatureImage
{
    //-----------------------------------------------------------------
    #region Fields

    protected Sprite2D m_mainSprite;
    protected Phase m_movementPhase;
    protected Phase m_rotationPhase;

    protected AvailableFeatureImages m_availableImages;

    protected float m_fAngleFrom;
    protected float m_fAngleTo;
    /// <summary>
    /// Screen.height is divided as an integer before conversion to float. RandomizeMovement
    /// overwrites this value in the constructor.
    /// </summary>
    protected float m_fY = Screen.height / 2;
    
    #endregion


    //-----------------------------------------------------------------
    #region Constructors

    public FeatureImage( World world, Phase positionPhase, AvailableFeatureImages availableImages)
    {
        m_movementPhase = positionPhase;
        m_rotationPhase = new Phase();
        m_availableImages = availableImages;

        m_mainSprite = world.Sprites.Create();
        m_mainSprite.Texture = availableImages.GetRandomTexture();
        m_mainSprite.ResizeToTextureFix();
        m_mainSprite.Depth = (int)ChooseSide.EDepth.D04_LowestPanel;

        RandomizeMovement();
        // Places and orients the sprite at once, without moving it.
        Update( 0.0f, 0.0f);
    }

    #endregion


    //-----------------------------------------------------------------
    #region Methods

    protected float GetPositionMinX()
    {
        // The center can go 1.2 widths left of 0 and one width past the right edge, so the image
        // is hidden at both ends. Width 100 on an 800-wide screen gives -120 to 900, a range of
        // 1020.
        return -m_mainSprite.Width * 1.2f;
    }

    protected float GetPositionMaxX()
    {
        return Screen.width + m_mainSprite.Width;
    }

    protected float GetFullHorisontalMovementRange()
    {
        return GetPositionMaxX() - GetPositionMinX();
    }

    protected void UpdatePosition()
    {
        float fX = Mathf.Lerp( GetPositionMinX(), GetPositionMaxX(), m_movementPhase.Value);
        m_mainSprite.CenterPos = new Vector2( fX, m_fY);
    }

    protected void SwitchFeatureTexture()
    {
        m_availableImages.ReleaseTexture( m_mainSprite.Texture);
        m_mainSprite.Texture = m_availableImages.GetRandomTexture();
        m_mainSprite.ResizeToTextureFix();
    }

    protected void RandomizeMovement()
    {
        m_fAngleTo = Mathf.Deg2Rad * Random.Range( -Global.Consts.UI.BuyPremium.MaxInitialRandomAngle, Global.Consts.UI.BuyPremium.MaxInitialRandomAngle);
        m_fAngleFrom = Mathf.Deg2Rad * Random.Range( -Global.Consts.UI.BuyPremium.MaxInitialRandomAngle, Global.Consts.UI.BuyPremium.MaxInitialRandomAngle);

        // The height is half the screen plus 30 and a random spread, all of the offset scaled by
        // Stage.FixY.
        m_fY = Screen.height / 2 + (30.0f + Random.Range( -Global.Consts.UI.BuyPremium.RandomHeightSpread, Global.Consts.UI.BuyPremium.RandomHeightSpread)) * Stage.FixY;
        m_rotationPhase.Value = 0.0f;
    }
    
    public void UpdateRotation( float fDeltaTime)
    {
        m_rotationPhase.Increment( fDeltaTime, Global.Consts.UI.BuyPremium.RotationDuration);
        m_mainSprite.Rotation = Mathf.Lerp( m_fAngleFrom, m_fAngleTo, m_rotationPhase.Value);
    }

    /// <summary>
    /// Passes the distance and the full pixel range to the cycled phase step. Negative (leftward)
    /// movement uses the decrementing form with the distance's magnitude.
    /// </summary>
    protected bool ApplyHorisontalMovement( float fHorisontalMovement)
    {
        if (fHorisontalMovement < 0.0f)
            return m_movementPhase.DecrementCycled( -fHorisontalMovement, GetFullHorisontalMovementRange());

        return m_movementPhase.IncrementCycled( fHorisontalMovement, GetFullHorisontalMovementRange());
    }

    public void Update( float fHorisontalMovement, float fDeltaTime)
    {
        // The swap happens before UpdatePosition, so the new texture's resized width is used for
        // the edges.
        if (ApplyHorisontalMovement( fHorisontalMovement))
        {
            SwitchFeatureTexture();
            RandomizeMovement();
        }

        UpdatePosition();
        UpdateRotation( fDeltaTime);
    }

    #endregion
}
