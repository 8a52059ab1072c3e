/*
 * Shows a sell button above a model's on-screen GUI stack and sells the selected building when it
 * is clicked. Show creates the sprite and button and registers the button in a shared
 * RelatedButtons group. Hide removes both again. Update must run every frame while the button is
 * visible. It recomputes whether selling is allowed, switches the look and sound when that
 * changes, places the button at the model GUI's current ScreenPos, and then moves ScreenPos past
 * the button for the next element. Clicking resets the group before selling, either through a
 * network command in multiplayer or directly otherwise.
 */
using UnityEngine;

public class SellButton
{
    protected ModelGUI m_modelGUI;
    protected RelatedButtons m_relatedButtons = null;
    protected Button m_btnSell = null;
    protected Sprite2D m_btnSellSprite;
    protected bool m_bVisible = false;
    /// <summary>
    /// The look that is currently applied. It starts false, so Show first draws the disabled look,
    /// and Update switches it once selling becomes possible.
    /// </summary>
    protected bool m_bIsEnabled;
    /// <summary>
    /// An outside override; selling is shown as enabled only when this and Gameplay.CanSellBuilding
    /// are both true.
    /// </summary>
    protected bool m_bShouldBeEnabled = true; //if the button is allowed to be enabled

    public SellButton(ModelGUI modelGUI)
    {
        m_modelGUI = modelGUI;
    }

    public Button BtnSell
    {
        get { return m_btnSell; }
        set { m_btnSell = value; }
    }
    /// <summary>
    /// Reads and writes only the override, not the enabled state that is currently shown.
    /// </summary>
    public bool Enabled
    {
        get { return m_bShouldBeEnabled; }
        set { m_bShouldBeEnabled = value; }
    }

    public bool IsVisible()
    {
        return m_bVisible;
    }

    /// <summary>
    /// Calling Show again while visible does nothing, so a button is never registered twice in the
    /// group.
    /// </summary>
    public void Show(RelatedButtons relatedButtons)
    {
        if (IsVisible())
            return;

        // Sprite
        m_btnSellSprite = m_modelGUI.World.Sprites.Create();
        m_btnSellSprite.Depth = 3;
        m_btnSellSprite.Texture = m_modelGUI.Gameplay.m_texBtnSell;
        m_btnSellSprite.ResizeToTextureFixNoStretch();

        // Button
        m_btnSell = ButtonFactory.CreateMainMenuButton(m_btnSellSprite);
        // The button's own click event is used, which RelatedButtons raises before its group-level
        // handlers.
        m_btnSell.OnClickEvent += OnSellButtonClick;

        m_relatedButtons = relatedButtons;
        m_relatedButtons.Add(m_btnSell);

        m_bVisible = true;

        // The look must be applied, and the group stepped once, before the first frame. This makes
        // the button appear in its settled state.
        UpdateSellButton();
        m_modelGUI.Update(0f);
    }
    /// <summary>
    /// Hide removes the button from the group before dropping it, so the group no longer tracks it.
    /// Calling Hide when the button is not visible does nothing.
    /// </summary>
    public void Hide()
    {
        if (IsVisible())
        {
            m_relatedButtons.Remove(m_btnSell);
            m_btnSell = null;
            m_relatedButtons = null;

            m_modelGUI.World.Sprites.Destroy(m_btnSellSprite);
            m_btnSellSprite = null;

            m_bVisible = false;
        }
    }

    /// <summary>
    /// Uses the texture, the initial and selected scales, and the click sound of the enabled or
    /// disabled look. Then it steps the group with zero delta time so the state change takes effect
    /// at once.
    /// </summary>
    protected void UpdateSellButton()
    {
        if (m_bIsEnabled)
        {
            m_btnSellSprite.Texture = m_modelGUI.Gameplay.m_texBtnSell;

            m_btnSell.State(Button.EStableState.Initial).Scale = 1.1664f;
            m_btnSell.State(Button.EStableState.Selected).Scale = 0.8649f;
            m_btnSell.CustomSound = m_modelGUI.Gameplay.m_sndSellBuilding;
        }
        else
        {
            m_btnSellSprite.Texture = m_modelGUI.Gameplay.m_texBtnSellDisabled;

            m_btnSell.State(Button.EStableState.Initial).Scale = 1.0f;
            m_btnSell.State(Button.EStableState.Selected).Scale = 1.0f;
            m_btnSell.CustomSound = m_modelGUI.Gameplay.m_sndMenuClick;
        }

        // Update button to set current state as "Normal" etc, so the btn doesn't flash before being shown.
        Stage.UpdateEventArgs args = new Stage.UpdateEventArgs(0f);
        // Calling Update on the group with this object as sender and zero delta time changes
        // states without advancing any timed phase.
        m_relatedButtons.Update(this, args);
    }

    protected void OnSellButtonClick(object sender, System.EventArgs e)
    {
        //Note: RelatedButtons.Update() gets called a lot of time, specifically much
        // more than one in a frame. There's a high change that when this function is
        // called, m_btnDoneEvent != null, and RaiseOnClickEvent() gets called. We stop
        // this from the root of the problem by calling this function.
        m_relatedButtons.Reset();

        // If the button is enabled, sell the selected building
        if (m_bIsEnabled)
        {
            Gameplay gameplay = m_modelGUI.Gameplay;

            // In multiplayer the sale is sent as a network command keyed by position. The building
            // is then removed locally from selection and from the selectables list, so it cannot
            // be picked again while the command is pending.
            if (gameplay.Multiplayer)
            {
                LevelObjModel lvlObjModel = gameplay.BattleInput.SelectedModel as LevelObjModel;

                if (gameplay.CanSellBuilding(lvlObjModel))
                {
                    gameplay.NetworkManager.AddSellBuildingCommand(lvlObjModel.Position);

                    gameplay.DeselectedIfSelected(lvlObjModel);
                    gameplay.Game.World.AllSelectablesList.Remove(lvlObjModel);
                    lvlObjModel.SelectableNode = null;
                }
            }
            else
            {
                // Outside multiplayer, Gameplay sells whatever is currently selected.
                gameplay.TryToSellSelectedBuilding();
            }
        }
    }

    /// <summary>
    /// Must be called after the GUI elements stacked below it, because it reads ScreenPos and then
    /// moves it.
    /// </summary>
    public void Update(float fDeltaTime)
    {
        if (!IsVisible())
            return;

        // The button is kept registered but made invisible when the model GUI is hidden.
        m_btnSellSprite.Alpha = m_modelGUI.IsVisible() ? 1.0f : 0.0f;

        LevelObjModel lvlObjModel = m_modelGUI.Model as LevelObjModel;
        bool bShouldBeEnabled = (m_modelGUI.Gameplay.CanSellBuilding(lvlObjModel) && m_bShouldBeEnabled);

        // The look is rebuilt only when the enabled state flips, not on every frame.
        if (m_bIsEnabled != bShouldBeEnabled)
        {
            m_bIsEnabled = bShouldBeEnabled;
            UpdateSellButton();
        }

        // The button is centred horizontally on ScreenPos. Its centre sits half a button height
        // from ScreenPos.y, plus a fixed offset.
        m_btnSellSprite.CenterPos = new Vector2(
            m_modelGUI.ScreenPos.x,
            m_modelGUI.ScreenPos.y - m_btnSellSprite.Height / 2.0f +
                            Global.Consts.UI.SellButton.ScreenOffsetY);
        // Every stable state of the button is given the same position so the hit area follows the
        // sprite.
        m_btnSell.SetPositionForAllStates(m_btnSellSprite.CenterPos);

        // ScreenPos.y is reduced by the button height, a scaled modifier and the element spacing.
        // The next GUI element placed from ScreenPos then clears this button.
        m_modelGUI.ScreenPos -= new Vector3(0.0f, m_btnSellSprite.Height
                        + Global.Consts.UI.SellButton.GUIElementHeightModifier *
                            Stage.FixNoStretch + m_modelGUI.GetScaledPixelsBetweenElements(), 0.0f);
    }
}
