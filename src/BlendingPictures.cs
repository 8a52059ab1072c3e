/*
 * Crossfades two sprites through a list of pictures registered by resource name, whose textures
 * are loaded only when first needed. A switch moves the texture shown so far into the old sprite
 * and the new texture into the new sprite, then resets a shared phase. The stage update event
 * advances that phase, which drives both sprites' alphas. When the phase first reaches its
 * maximum, the pictures on either side of the last shown index are loaded ahead of time.
 * TextureManager, OldPicture and NewPicture must be set before any switch, since the switch
 * methods use them directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BlendingPictures
{
    protected TextureManager m_textureManager;
    protected Sprite2D m_oldPicture;
    protected Sprite2D m_newPicture;
    protected List<Picture> m_allPictures = new List<Picture>(10);
    protected Phase m_phase = new Phase(1f);
    protected float m_fSwitchTime = Global.Consts.UI.Pictures.SwitchTime.Default;
    /// <summary>
    /// Stays -1 until SwitchToPicture(int) has run, and is then the index the neighbour preloading
    /// works from.
    /// </summary>
    protected int m_nLastPicIndex = -1;

    // Properties //////////////////////////////////////////
    public TextureManager TextureManager
    {
        get { return m_textureManager; }
        set { m_textureManager = value; }
    }
    public Sprite2D OldPicture
    {
        get { return m_oldPicture; }
        set { m_oldPicture = value; }
    }
    public Sprite2D NewPicture
    {
        get { return m_newPicture; }
        set { m_newPicture = value; }
    }
    public Phase Phase
    {
        get { return m_phase; }
        set { m_phase = value; }
    }
    public float SwitchTime
    {
        get { return m_fSwitchTime; }
        set { m_fSwitchTime = value; }
    }

    protected class Picture
    {
        public bool m_bAddToTexManager;
        public string m_resourceName;
        public Texture2D m_texture;
    }

    public void AddPicture(string strResourceName)
    {
        Picture newPicture = new Picture();
        newPicture.m_resourceName = strResourceName;
        newPicture.m_texture = null;
        m_allPictures.Add(newPicture);
    }
    /// <summary>
    /// The index wraps only once in either direction, so it must lie within one list length of the
    /// valid range: with 5 pictures, -1 becomes 4 and 5 becomes 0. A texture loaded here is only
    /// flagged; it is handed to the texture manager later, by SwitchToPicture.
    /// </summary>
    public void MakeSureTextureIsLoaded(int nPicIndex)
    {
        if (nPicIndex < 0)
        {
            nPicIndex += m_allPictures.Count;
        }
        if (nPicIndex >= m_allPictures.Count)
        {
            nPicIndex -= m_allPictures.Count;
        }
        Picture picture = m_allPictures[nPicIndex];
        if (picture.m_texture == null)
        {
            picture.m_texture = Global.Helper.LoadDualCompressionTexture(picture.m_resourceName);
            picture.m_bAddToTexManager = true;
        }
    }
    /// <summary>
    /// Three cases are handled. A preloaded texture is registered now and its flag is cleared. A
    /// texture never loaded is loaded and registered at once. A texture already registered is
    /// reused. Unlike MakeSureTextureIsLoaded, the index is not wrapped here.
    /// </summary>
    public void SwitchToPicture(int nPicIndex)
    {
        Picture picture = m_allPictures[nPicIndex];
        if (picture.m_bAddToTexManager)
        {
            m_textureManager.AddGUITexture(picture.m_texture);
            picture.m_bAddToTexManager = false;
        }
        else if (picture.m_texture == null)
        {
            picture.m_texture = Global.Helper.LoadDualCompressionTexture(picture.m_resourceName);
            m_textureManager.AddGUITexture(picture.m_texture);
        }
        SwitchToPicture(picture.m_texture);
        m_nLastPicIndex = nPicIndex;
    }
    public void SwitchToPicture(Texture2D newTexture)
    {
        m_phase.Value = 0f;
        // On the first switch NewPicture has no texture yet, so both sprites receive the new
        // texture and the fade does not start from an empty image.
        m_oldPicture.Texture = m_newPicture.Texture != null ? m_newPicture.Texture : newTexture;
        m_oldPicture.ResizeToTextureFix();
        m_newPicture.Texture = newTexture;
        m_newPicture.ResizeToTextureFix();
        // A zero delta applies the phase-0 alphas at once without advancing anything: the old
        // sprite is at alpha 1 and the new one at alpha 0.
        Update(0f);
    }
    public void ForceShowNewPicture()
    {
        // Setting the phase to 1 and applying it gives the old sprite alpha 0 and the new sprite
        // alpha 1.
        m_phase.Value = 1f;
        Update(0f);
    }

    /// <summary>
    /// The old picture fades out quadratically while the new one fades in linearly. At phase 0.5
    /// the old alpha is 0.75 and the new alpha is 0.5, so the old image lingers early in the blend.
    /// </summary>
    private float LoseAlphaFn(float fPhase)
    {
        return 1f - fPhase * fPhase;
    }
    private float GainAlphaFn(float fPhase)
    {
        return fPhase;
    }

    private void Update(float fDeltaTime)
    {
        bool bWasAtMax = m_phase.IsAtMax();
        m_phase.Increment(fDeltaTime, m_fSwitchTime);
        m_oldPicture.Alpha = LoseAlphaFn(m_phase.Value);
        m_newPicture.Alpha = GainAlphaFn(m_phase.Value);
        // This is true only on the step that crosses into the maximum, so preloading runs once per
        // switch and not on every frame afterwards.
        if (!bWasAtMax && m_phase.IsAtMax())
        {
            MakeSureTextureIsLoaded(m_nLastPicIndex - 1);
            MakeSureTextureIsLoaded(m_nLastPicIndex + 1);
        }
    }
    public void Update(System.Object sender, System.EventArgs e)
    {
        // Expects e to be a Stage.UpdateEventArgs, because the result of the as-cast is used
        // without a check.
        Stage.UpdateEventArgs updateArgs = e as Stage.UpdateEventArgs;
        float fDeltaTime = updateArgs.GetDeltaTime();
        Update(fDeltaTime);
    }
}
