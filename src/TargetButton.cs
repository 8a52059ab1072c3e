/*
 * Runs a clickable button under a model's GUI that toggles building targeting through Gameplay.
 * Show creates the sprite and button, registers the button with the given RelatedButtons and
 * subscribes the click handler; Hide unregisters and destroys them. Update fades the sprite with
 * the ModelGUI's visibility and swaps the texture when the targeting state changes. It then places
 * the sprite at ScreenPos and lowers ScreenPos.y for the next element.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TargetButton
{
    protected bool m_bVisible = false;

    protected ModelGUI m_modelGUI= null;
    protected RelatedButtons m_relatedButtons= null;

    protected Button m_btnTarget= null;
    protected Sprite2D m_btnTargetSprite= null;

    protected bool m_bTargetMode = false;

    public TargetButton(ModelGUI modelGUI)
    {
        m_modelGUI = modelGUI;
    }

    public bool IsVisible()
    {
        return m_bVisible;
    }

    public void Show(RelatedButtons relatedButtons)
    {
        if (!IsVisible())
        {
            m_btnTargetSprite = m_modelGUI.World.Sprites.Create();
            m_btnTargetSprite.Depth = Entity2D.EDepth.D03_ProgressBar;

            m_btnTargetSprite.Texture = m_modelGUI.Gameplay.m_texBtnSell;

            m_btnTargetSprite.ResizeToTextureFixNoStretch();

            m_btnTarget = ButtonFactory.CreateMainMenuButton(m_btnTargetSprite);
            m_btnTarget.State(Button.EStableState.Initial).Scale = 1.08f;
            m_btnTarget.State(Button.EStableState.Selected).Scale = 0.93f;
            m_btnTarget.CustomSound = m_modelGUI.Gameplay.m_sndMenuClick;
            
            m_btnTarget.OnClickEvent += OnTargetButtonClick;


            m_relatedButtons = relatedButtons;
            m_relatedButtons.Add(m_btnTarget);

            m_bVisible= true;

            // Replaces the texture set above according to m_bTargetMode; it needs
            // m_relatedButtons, which is assigned just before.
            UpdateTargetButton();
            m_modelGUI.Update(0);
        }
    }

    public void Hide()
    {
        if (IsVisible())
        {
            // Unregistering first means the discarded button can no longer be hit through
            // RelatedButtons.
            m_relatedButtons.Remove(m_btnTarget);
            m_btnTarget = null;
            m_relatedButtons= null;

            m_modelGUI.World.Sprites.Destroy(m_btnTargetSprite);
            m_btnTargetSprite = null;

            m_bVisible = false;
        }
    }

    protected void UpdateTargetButton()
    {
        if (m_bTargetMode)
            m_btnTargetSprite.Texture = m_modelGUI.Gameplay.m_texBtnTarget;
        else
            m_btnTargetSprite.Texture = m_modelGUI.Gameplay.m_texBtnUntarget;

        Stage.UpdateEventArgs args= new Stage.UpdateEventArgs(0);
        m_relatedButtons.Update(this, args);
    }

    protected void OnTargetButtonClick(object sender, EventArgs e)
    {
        m_relatedButtons.Reset();
        m_modelGUI.Gameplay.ToggleBuildingTargeting();
    }

    public void Update(float fDeltaTime)
    {
        if (!IsVisible())
            return;

        // Fading to alpha 0 leaves the button registered, unlike Hide.
        m_btnTargetSprite.Alpha = m_modelGUI.IsVisible()?1:0;

        // Target mode is true whenever the last targeted entity is anything other than this model,
        // including null. The texture is redrawn only when that result changes.
        bool bCurrentlyTargeting= m_modelGUI.Gameplay.GetLastTargetedEntity() != m_modelGUI.Model;
        if (m_bTargetMode != bCurrentlyTargeting)
        {
            m_bTargetMode = bCurrentlyTargeting;
            UpdateTargetButton();
        }

        m_btnTargetSprite.CenterPos = new Vector2(m_modelGUI.ScreenPos.x, m_modelGUI.ScreenPos.y) -
                new Vector2(0, m_btnTargetSprite.Height/2.0f - Global.Consts.UI.SellButton.ScreenOffsetY);

        // Subtracts sprite height, scaled modifier and spacing so the next stacked element starts
        // below the button.
        m_modelGUI.ScreenPos -= new Vector3(0, m_btnTargetSprite.Height + Global.Consts.UI.SellButton.GUIElementHeightModifier * Stage.FixNoStretch + m_modelGUI.GetScaledPixelsBetweenElements(), 0);
    }


}
