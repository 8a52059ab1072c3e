/*
 * Draws an upgrade icon and a progress bar for a level object's GUI. The icon texture comes from
 * the soul's current Upgrade and the bar value from its UpgradePhase. The first Show creates the
 * icon sprite and shows the bar, and every Show refreshes texture and alpha; Hide destroys the
 * sprite and hides the bar. Update places the icon at the ModelGUI's current ScreenPos and then
 * lowers ScreenPos.y by the icon height plus spacing, so the next element drawn from ScreenPos
 * sits past it.
 */
using System;

using UnityEngine;

public class LevelObjUpgrade
{
    protected ModelGUI m_modelGUI= null;

    protected bool m_bVisible = false;
    protected ProgressBar m_progressBar= null;
    protected Sprite2D m_upgradeIcon = null;

    public LevelObjUpgrade(ModelGUI modelGUI)
    {
        m_modelGUI = modelGUI;

        m_progressBar = new ProgressBar(m_modelGUI);
        // The bar starts at the configured alphas; SetTransparency later scales these same
        // constants.
        m_progressBar.FrontAlpha = Global.Consts.UI.Upgrade.Bar.FrontAlpha;
        m_progressBar.BackAlpha = Global.Consts.UI.Upgrade.Bar.BackAlpha;
    }

    public bool IsVisible()
    {
        return m_bVisible;
    }

    protected LevelObjSoul GetLevelObjSoul()
    {
        return (m_modelGUI.Model as LevelObjModel).Soul;
    }

    public void Show()
    {
        if (!IsVisible())
        {
            m_upgradeIcon = m_modelGUI.World.Sprites.Create();
            m_upgradeIcon.Depth = Entity2D.EDepth.D03_ProgressBar;

            m_progressBar.Show();

            m_bVisible = true;
        }

        LevelObjSoul s = GetLevelObjSoul();
        // The Upgrade enum value cast to int is the index into the texture array.
        m_upgradeIcon.Texture= m_modelGUI.Gameplay.m_texAllUpgrades[(int)(s.Upgrade)];
        m_upgradeIcon.ResizeToTextureFixNoStretch();
        
        // Each Show restores full opacity, undoing any earlier fade.
        SetTransparency(1.0f);

        // Update(0) places the icon at once, and it also shifts ModelGUI.ScreenPos.
        Update(0);
    }

    public void Hide()
    {
        if (IsVisible())
        {
            m_modelGUI.World.Sprites.Destroy(m_upgradeIcon);
            m_upgradeIcon = null;

            m_progressBar.Hide();

            m_bVisible = false;
        }
    }

    /// <summary>
    /// Only valid while visible: m_upgradeIcon is null before the first Show and after Hide.
    /// </summary>
    public void SetTransparency(float fAlpha)
    {
        m_upgradeIcon.Alpha = Global.Consts.UI.Upgrade.Icon.Alpha*fAlpha;
        m_progressBar.FrontAlpha = Global.Consts.UI.Upgrade.Bar.FrontAlpha * fAlpha;
        m_progressBar.BackAlpha = Global.Consts.UI.Upgrade.Bar.BackAlpha * fAlpha;
    }

    public void Update(float fDeltaTime)
    {
        // The bar advances even while hidden; only layout and progress are skipped.
        m_progressBar.Update(fDeltaTime);

        if (IsVisible())
        {
            LevelObjSoul s = GetLevelObjSoul();
            m_progressBar.Progress = s.UpgradePhase.Value;

            // X centre = ScreenPos.x − TotalBarWidth/2 + width/2, which lines the icon's left edge
            // up with the bar's left edge. Example: ScreenPos.x 400, bar width 100 and icon width
            // 20 give centre 360 and left edge 350.
            m_upgradeIcon.CenterPos = new Vector2(m_modelGUI.ScreenPos.x, m_modelGUI.ScreenPos.y) - new Vector2(
                m_modelGUI.TotalBarWidth * 0.5f - m_upgradeIcon.Width / 2.0f,
                m_upgradeIcon.Height / 2.0f - Global.Consts.UI.Upgrade.Icon.ScreenOffsetY);

            m_modelGUI.ScreenPos -= new Vector3(0, m_upgradeIcon.Height + m_modelGUI.GetScaledPixelsBetweenElements(), 0);
        }

    }

}
