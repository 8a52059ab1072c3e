/*
 * Builds a confirmation dialog from a background sprite, a title, a wrapped message and two
 * labelled buttons, drawn at a caller-given depth with all text one layer higher. The constructor
 * creates and positions every element once and finishes hidden. After that, Show and Hide only
 * change text, layout and alpha; they create and destroy nothing. Show fills the shared
 * RelatedButtons group with just the cancel and confirm buttons, and Hide empties it again.
 */
using System.Collections.Generic;

using UnityEngine;

public class MessageBox
{
    // Main Fields
    protected World m_world; 
    protected Game m_game = null;

    // Fonts
    protected AngelFont m_font = null;
    protected Texture2D m_texFont = null;

    protected RelatedButtons m_messageBoxButtons = null;

    // Separate Sprites
    protected Sprite2D m_spriteBackground = null;
    protected Button m_btnCancel = null;
    protected Button m_btnConfirm = null;
    protected Text m_textTitle = null;
    protected Text m_textCancel = null;
    protected Text m_textConfirm = null;
    protected HelperText m_message = null;

    protected int m_nDepth = 0;

    protected bool m_bVisible = false;

    /// <summary>
    /// texMsgBoxPics needs at least three textures: index 0 is the background, 1 the cancel button
    /// and 2 the confirm button. Sprites use nDepth and every text uses nDepth + 1, so labels draw
    /// over their buttons.
    /// </summary>
    public MessageBox(World world, Game game, RelatedButtons messageBoxButtons, Texture2D[] texMsgBoxPics, AngelFont font, Texture2D texFont, int nDepth)
    {
        m_world = world;

        m_game = game;

        // Font
        m_font = font;

        // Font Texture
        m_texFont = texFont;

        m_nDepth = nDepth;

        m_messageBoxButtons = messageBoxButtons;

        // The message text is created at scale 0.7 with the side taken from the game's shared
        // state; Show later rescales it to 0.65.
        m_message = new HelperText(m_world, m_font, m_texFont, 0.7f, m_game.SharedState.Side, m_nDepth + 1);

        // Initialize and Position Message Box
        {
            m_spriteBackground = world.Sprites.Create();
            m_spriteBackground.Texture = texMsgBoxPics[0];
            m_spriteBackground.ResizeToTextureFix();
            m_spriteBackground.Depth = nDepth;
            // Both button positions below are offsets from this center, so moving the background
            // moves the whole dialog.
            m_spriteBackground.CenterPos = new Vector2(Screen.width / 2, Screen.height / 2);
        }

        // Initialize and Position Buttons
        {
            m_textTitle = world.Texts.Create();
            m_textTitle.Font = font;
            m_textTitle.Texture = texFont;
            m_textTitle.Depth = nDepth + 1;
            m_textTitle.Scale = 0.75f;
            m_textTitle.Colour = Global.Consts.Shop.OrderCurrencyColour;

            // Cancel Button
            {

                Sprite2D spriteBtn = world.Sprites.Create();
                spriteBtn.Texture = texMsgBoxPics[1];
                spriteBtn.ResizeToTextureFix();
                spriteBtn.Depth = nDepth;
                // Offset (-100, 130) is scaled by the stage factors. For example, on a 1280x720
                // screen with both factors at 1, the cancel button is centered at (540, 490) and
                // confirm at (720, 490).
                spriteBtn.CenterPos = m_spriteBackground.CenterPos + new Vector2(-100f * Stage.FixX, 130f * Stage.FixY);
                m_btnCancel = ButtonFactory.CreateMainMenuButton(spriteBtn);

                m_textCancel = world.Texts.Create();
                m_textCancel.Font = font;
                m_textCancel.Texture = texFont;
                m_textCancel.Depth = nDepth + 1;
                m_textCancel.Scale = 0.65f;
                m_textCancel.Colour = Global.Consts.Shop.OrderCurrencyColour;
            }



            // Confirm Button
            {
                Sprite2D spriteBtn = world.Sprites.Create();
                spriteBtn.Texture = texMsgBoxPics[2];
                spriteBtn.ResizeToTextureFix();
                spriteBtn.Depth = nDepth;
                spriteBtn.CenterPos = m_spriteBackground.CenterPos + new Vector2(80f * Stage.FixX, 130f * Stage.FixY);
                m_btnConfirm = ButtonFactory.CreateMainMenuButton(spriteBtn);

                m_textConfirm = world.Texts.Create();
                m_textConfirm.Font = font;
                m_textConfirm.Texture = texFont;
                m_textConfirm.Depth = nDepth + 1;
                m_textConfirm.Scale = 0.8f;
                m_textConfirm.Colour = Global.Consts.Shop.OrderCurrencyColour;
            }
        }

        // Hide makes every element transparent and also strips all buttons from the passed-in
        // RelatedButtons group, so constructing a box empties that group.
        Hide();
    }

    public Button BtnCancel
    {
        get { return m_btnCancel; }
        set { m_btnCancel = value; }
    }

    public Button BtnConfirm
    {
        get { return m_btnConfirm; }
        set { m_btnConfirm = value; }
    }

    /// <summary>
    /// The setter only changes the flag and leaves every alpha as it is; Show and Hide are what
    /// change what is drawn.
    /// </summary>
    public bool Visible
    {
        get 
        { 
            return m_bVisible;
        }

        set
        {
            m_bVisible = value;
        }
    }

    /// <summary>
    /// sMsgBoxStrings needs at least four entries, in order: title, message body, cancel label and
    /// confirm label. A shorter array throws IndexOutOfRangeException partway through, leaving the
    /// earlier elements already updated.
    /// </summary>
    public void Show(string[] sMsgBoxStrings)
    {
        m_bVisible = true;
        m_spriteBackground.Alpha = 1f;

		m_textTitle.Value = sMsgBoxStrings[0];
		m_textTitle.ResizeToFitTextFix();
        m_textTitle.CenterPos = m_spriteBackground.CenterPos + new Vector2(0f*Stage.FixX, -110f*Stage.FixY);
        m_textTitle.Alpha = 1f;
		
        // The message area is the background size minus 80 in width and 30 in height, scaled. A
        // 400x300 background with factors of 1 gives 320x270, anchored at offset (65, 50) from the
        // center.
        Vector2 messageSize = new Vector2((m_spriteBackground.Width-80) * Stage.FixX, (m_spriteBackground.Height-30) * Stage.FixY);
        Vector2 messagePos = m_spriteBackground.CenterPos + new Vector2(65f* Stage.FixX, 50f* Stage.FixY);
        m_message.SetText(messagePos, messageSize, sMsgBoxStrings[1]);

        m_message.SetScale(0.65f);
        m_message.SetAlpha(1f);

        m_textCancel.Value = sMsgBoxStrings[2];
        m_textCancel.ResizeToFitTextFix();
        // Labels are re-centered on their buttons on every Show, so they follow a button that was
        // moved through BtnCancel or BtnConfirm.
        m_textCancel.CenterPos = m_btnCancel.Entity.CenterPos;
        m_textCancel.Alpha = 1f;

        m_textConfirm.Value = sMsgBoxStrings[3];
        m_textConfirm.ResizeToFitTextFix();
        m_textConfirm.CenterPos = m_btnConfirm.Entity.CenterPos + new Vector2(0f, 2f*Stage.FixY);
        m_textConfirm.Alpha = 1f;

        // i is never incremented. The loop relies on each Remove dropping element 0 from
        // AllButtonsList, so it runs until Count reaches 0.
        for (int i = 0; i < m_messageBoxButtons.AllButtonsList.Count; )
        {
            m_messageBoxButtons.Remove(m_messageBoxButtons.AllButtonsList[i]);
        }
                
        // Cancel is added before confirm, so the group ends up holding exactly these two buttons
        // in that order.
        m_messageBoxButtons.Add(m_btnCancel);
        m_messageBoxButtons.Add(m_btnConfirm);
    }

    /// <summary>
    /// Both the Initial and Selected state sprites of each button are zeroed as well as the entity,
    /// so no hover or selection image stays visible.
    /// </summary>
    public void Hide()
    {
        m_bVisible = false;
        m_message.SetAlpha(0f);
        
        m_spriteBackground.Alpha = 0f;
        m_textTitle.Alpha = 0f;

        // Button Cancel
        {
            m_btnCancel.Entity.Alpha = 0f;
            m_btnCancel.State(Button.EStableState.Initial).Alpha = 0f;
            m_btnCancel.State(Button.EStableState.Selected).Alpha = 0f;
            m_textCancel.Alpha = 0f;
        }
        // Button Confirm
        {
            m_btnConfirm.Entity.Alpha = 0f;
            m_btnConfirm.State(Button.EStableState.Initial).Alpha = 0f;
            m_btnConfirm.State(Button.EStableState.Selected).Alpha = 0f;
            // The group is reset here, before the loop below removes its buttons.
            m_messageBoxButtons.Reset();
            m_textConfirm.Alpha = 0f;
        }

        for (int i = 0; i < m_messageBoxButtons.AllButtonsList.Count; )
        {
            m_messageBoxButtons.Remove(m_messageBoxButtons.AllButtonsList[i]);
        }
    }

    public void Update(float fDeltaTime)
    {

    }

}
