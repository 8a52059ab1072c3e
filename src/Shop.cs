/*
 * Runs the shop screen. Each frame, UpdateSelectedItem takes the ShopMarket's CenterItem and
 * writes that item's data into the four stat rows, the next-level preview and the prices, then
 * moves the main camera to that item's own camera. UpdatePanel slides the upgrade panel up on a
 * timed Phase. Once the panel arrives, it swaps the background and panel textures for copies that
 * AddGUITextures built by pasting the 3D frame's pixels into them. The crown and diamond buttons
 * check the player's balance in Game.SharedState, then raise a stat level or unlock the item and
 * redraw the panel. SetupWorld creates fonts, sprites, buttons, the fade and level objects in an
 * order that later steps and the per-frame update rely on.
 */
using UnityEngine;
using System.Collections.Generic;
using Global;
using System;

public class Shop : Gameplay
{
    /// <summary>
    /// Draw layers passed to sprites and texts as their Depth. The values count up from 0 in
    /// declaration order, so the digits in a name are not its value.
    /// </summary>
    public enum EDepth
    {
        D00_Default = 0,
        D01_Background,
        D02_PanelFrame,
        D03_PanelBoxes,
        D04_PanelLowerItems,
        D05_PanelHigherItems,
        D06_MarketPointerFG,
        /// <summary>
        /// Declared eighth, so D11_Buttons has the value 7, D16_Fade is 12, D17_AboveFade is 13,
        /// and MAX is 16.
        /// </summary>
        D11_Buttons,
        D12_CurrencyBoxes,
        D13_CurrencyButtons,
        D14_HelperBoxes,
        D15_HelperTexts,
        D16_Fade,
        D17_AboveFade,
        D18_Topmost,
        D18_Last,
        MAX
    }

    #region references
    public Texture2D m_texMainFont = null;
    public TextAsset m_fontMainAsset = null;
    protected AngelFont m_fontMain;
    
    public Texture2D m_texLoadingFont = null;
    public TextAsset m_fontLoadingAsset = null;
    protected AngelFont m_fontLoading;
		
	public Texture2D m_texPureWhite = null;
	
    public Texture2D m_texBackground = null;
    /// <summary>
    /// Not set in the inspector. CreateBackgroundWithHole builds it at runtime, and UpdatePanel
    /// puts it on the background sprite once the panel has finished sliding in.
    /// </summary>
    protected Texture2D m_texBackgroundWithHole = null;
    
    public Texture2D m_texMarketplacePanel = null;
    
    public Texture2D m_texPanelBackground = null;
    public Texture2D m_texPanelHeaderTop = null;
    public Texture2D m_texPanelHeaderLeft = null;
    public Texture2D m_texPanelHeaderRight = null;
    /// <summary>
    /// Built at runtime by CreateUpgradePanelWithHole, and swapped onto the panel sprite in the
    /// same one-time step as the background copy.
    /// </summary>
    protected Texture2D m_texPanelBackgroundWithHole = null;
    public Texture2D m_tex3DFrame = null;
    
    public Texture2D m_texPointerBackground;
    public Texture2D m_texPointerForeground;
    
    public Texture2D m_texLeftBox = null;
    public Texture2D m_texRightBox = null;
    
    //Enchantmens box elements
    public Texture2D m_texUpgradeSelection = null;
    public Texture2D m_texUpgradeBarEmpty = null;
    public Texture2D m_texUpgradeBarFull = null;
    public Texture2D m_texLvlRequirement = null;
    
    //Buttons
    public Texture2D m_texBtnDone = null;	
    public Texture2D m_texBtnBuyWithCrownsEnabled = null;
    public Texture2D m_texBtnBuyWithCrownsDisabled = null;
    public Texture2D m_texBtnBuyWithDiamondsEnabled = null;
    public Texture2D m_texBtnBuyWithDiamondsDisabled = null;
    public Texture2D m_texBtnUnlock = null;
    public Texture2D m_texMarketplaceItemLocked = null;
    public Texture2D m_texUnlockItem = null;
        
    //Helper box elements
    public Texture2D m_texHelper = null;
    
    /// <summary>
    /// Handed whole to CurrencyBoxes and MessageBox, which decide how the entries are used.
    /// </summary>
    public Texture2D[] m_texCurrencyPics = null;
    public Texture2D[] m_texMessageBoxPics = null;
    public Texture2D[] m_texAllMarketplaceItems = null;
    /// <summary>
    /// Indexed by stat type × 5 + level, the same index UpdateUpgrades computes for the
    /// next-upgrade preview. m_vNextUpgradePicOffsets follows the same order.
    /// </summary>
    public Texture2D[] m_texBigUpgradeIcons = null;
    /// <summary>
    /// Indexed by the numeric stat type. UpdateUpgrades picks one per row from StatTypes.
    /// </summary>
    public Texture2D[] m_texSmallUpgradeIcons = null;
    
    public AudioClip m_musicCampaign = null;
    
    /// <summary>
    /// Indexed by marketplace item number. SetupWorld disables every one of them, so they only
    /// supply a position and rotation for m_cameraMain to copy.
    /// </summary>
    public Camera[] m_cameraObjects = null;
    public Camera m_cameraMain = null;
    
    protected Button m_btnDone = null;
    protected Button m_btnBuyWithCrowns = null; //enchantment price paid with crowns
    protected Button m_btnBuyWithDiamonds = null; //enchantment price paid with diamonds
    
    protected TextureManager m_textureManager;
    
    protected Sprite2D m_spriteBtnBuyWithCrowns;
    protected Sprite2D m_spriteBtnBuyWithDiamonds;
    
    protected Sprite2D m_spriteBackground;
    
    protected Sprite2D m_spritePanelBackground;
    protected Sprite2D m_spritePanelHeaderTop;
    protected Sprite2D m_spritePanelHeaderLeft;
    protected Sprite2D m_spritePanelHeaderRight;
    protected Sprite2D m_sprite3DFrame;
    protected Sprite2D m_spritePointerBG;
    protected Sprite2D m_spritePointerFG;
    
    protected Sprite2D m_spriteLeftBox;
    protected Sprite2D m_spriteRightBox;
    
    //Enchantments left box
    protected Sprite2D m_spriteNextUpgrade;
    /// <summary>
    /// One icon per stat row; the panel always shows four rows.
    /// </summary>
    protected Sprite2D[] m_spriteUpgrades;
    /// <summary>
    /// Bar sprites, [row, step]: 4 rows of 5 steps. A step is drawn full when its index is below
    /// the stat's level.
    /// </summary>
    protected Sprite2D[,] m_spriteUpgradeBars;
    protected Sprite2D m_spriteUpgradeSelection;
    protected Sprite2D m_spriteLvlRequirement;
    
    /// <summary>
    /// Runs from 0 to its maximum over ShowDelay + ShowDuration. While it has not reached the
    /// maximum, UpdatePanel keeps moving the panel.
    /// </summary>
    protected Phase m_UpgradePanelPhase;
    
    protected Text m_textLoading;
    
    //Enchantment buying text
    protected Text m_textUpgradePriceCrowns;
    protected Text m_textUpgradePriceDiamonds;
    
    //Other texts
    protected Text m_textItemName;
    /// <summary>
    /// Wrapped text for the selected stat's description, kept inside m_vMaxDescription. It stays at
    /// alpha 0 until the panel has arrived.
    /// </summary>
    protected InfoText m_textNextUpgradeDescription;
    protected Text m_textNextUpgradeTitle;
    
    //Enchantments of the concrete item
    protected Text[] m_textUpgrades;
    
    protected Text m_textLvlRequirement;
    
    protected Fade m_fade;
    protected World m_world;
    
    protected ShopMarket m_marketplace;
    protected ShopInput m_shopInput;
    
    /// <summary>
    /// Per-item shop data from the ItemManager: names, prices and level requirements. Indexed by
    /// the item number cast from EMarketplaceItem.
    /// </summary>
    protected ItemUpgrade[] m_upgrades;
    
    protected CurrencyBoxes m_currencyBoxes;
    
    //Message box stuff
    protected MessageBox m_messageBox;
    /// <summary>
    /// A second button group, used only by the message box, so its buttons are separate from the
    /// shop's own m_relatedButtons.
    /// </summary>
    protected RelatedButtons m_messageBoxButtons;
        
    //Rects of enchant boxes    
    protected Rect[] m_rectUpgradeAreas;
    
    /// <summary>
    /// The level object that currently shows the selected enchantment. Its enchantment is removed
    /// and its GUI hidden when a different item becomes centered.
    /// </summary>
    LevelObjModel m_enchantModel;

    #endregion
    
    #region variables

    /// <summary>
    /// Only declared in this file; no code shown here reads or writes it.
    /// </summary>
    protected float m_fHorizontalPosition;
    
    /// <summary>
    /// True while the crown and diamond buttons and their prices are shown and in the button group.
    /// HideBuyButtonsAndPrice and ShowBuyButtonsAndPrice check this flag so that each one only acts
    /// when it changes the state.
    /// </summary>
    protected bool m_bBuyVisible;
    
    /// <summary>
    /// The opposite of m_SelectedItemData.Available, set by UpdateBuyButton. While true, the buy
    /// actions charge the unlock price instead of a stat price.
    /// </summary>
    protected bool m_bSelectedItemLocked;
    
    protected ItemData m_SelectedItemData;
    protected ItemData.Stat m_selectedItemStat;
    /// <summary>
    /// Number of the centered item, with -1 for none. Starting at -1 makes the first centered item
    /// count as a change in UpdateSelectedItem.
    /// </summary>
    protected int m_nSelectedItemNum;
    
    /// <summary>
    /// The price the last buy action worked out. The same value is compared with the balance and
    /// then subtracted.
    /// </summary>
    protected int m_nItemPrice;
    
    protected int m_nCurrentCamera;
    
    /// <summary>
    /// Which of the four stat rows is selected. UpdateSelectedItem reads it each frame to pick the
    /// stat and to place the selection highlight.
    /// </summary>
    protected int m_nSelectedStatNum;
    
    /// <summary>
    /// Wrap area for the description: the right box's width less 30 scaled pixels, and its full
    /// height.
    /// </summary>
    protected Vector2 m_vMaxDescription;
    /// <summary>
    /// Set once the panel has arrived, to the panel centre plus (240, -15) scaled. Every later
    /// SetText call uses it.
    /// </summary>
    protected Vector2 m_vDescriptionPos;
    
    /// <summary>
    /// Pixel positions of the big preview icon, turned by SetupPanel into offsets from the panel's
    /// final y, so adding the panel centre's current y puts the icon back in place.
    /// </summary>
    protected Vector2[] m_vNextUpgradePicOffsets;
    
    /// <summary>
    /// Makes sure the one-time step after the slide-in, which swaps textures and shows the
    /// description, runs only once.
    /// </summary>
    protected bool m_bPostUpdateDone;

    #endregion
    
    #region gets

    public AngelFont FontMain{get{return m_fontMain;}}
    public AngelFont FontLoading{get{return m_fontLoading;}}
    
    public Sprite2D Sprite3DFrame{get{return m_sprite3DFrame;}}
    public ShopMarket Marketplace{get{return m_marketplace;}}

    public ShopInput ShopInput{get{return m_shopInput; } set{m_shopInput = value; } }
    
    public MessageBox MessageBox{get{return m_messageBox; } }
    
    /// <summary>
    /// Screen rectangles of the four stat rows. The setter lets other code replace them.
    /// </summary>
    public Rect[] UpgradeAreas{get{return m_rectUpgradeAreas; } set{m_rectUpgradeAreas = value; } }

    public ItemData SelectedItemData{get{return m_SelectedItemData; } set{m_SelectedItemData = value; } }
    
    public int SelectedItemNum{ get{ return m_nSelectedItemNum; } set{ m_nSelectedItemNum = value;} }
    /// <summary>
    /// Setting this changes which stat UpdateSelectedItem reads on the next frame, and so also the
    /// highlight, title and prices.
    /// </summary>
    public int SelectedStatNum{ get{ return m_nSelectedStatNum; } set{ m_nSelectedStatNum = value;} }
    
    #endregion
    
    #region guitextures

    /// <summary>
    /// Stores the manager, builds both frame-pasted textures, then registers every texture. The
    /// pasted copies read m_texBackground, m_texPanelBackground and m_tex3DFrame, so those must
    /// already be set.
    /// </summary>
    public override void AddGUITextures(TextureManager manager)
    {
        m_textureManager = manager;
        
        // These are made before registration because they are passed to AddGUITexture below like
        // any other texture.
        m_texBackgroundWithHole = CreateBackgroundWithHole();
        m_texPanelBackgroundWithHole = CreateUpgradePanelWithHole();
        manager.WhiteTexture = m_texPureWhite;
        
        manager.AddGUITexture(m_texMainFont);
        manager.AddGUITexture(m_texLoadingFont);

        manager.AddGUITexture(m_texPureWhite);
        
        manager.AddGUITexture(m_texBackground);
        manager.AddGUITexture(m_texBackgroundWithHole);
        manager.AddGUITexture(m_texMarketplacePanel);

        manager.AddGUITexture(m_texPanelBackground);
        manager.AddGUITexture(m_texPanelBackgroundWithHole);
        manager.AddGUITexture(m_texPanelHeaderTop);
        manager.AddGUITexture(m_texPanelHeaderLeft);
        manager.AddGUITexture(m_texPanelHeaderRight);
        manager.AddGUITexture(m_tex3DFrame);
        manager.AddGUITexture(m_texPointerBackground);
        manager.AddGUITexture(m_texPointerForeground);

        manager.AddGUITexture(m_texLeftBox);
        manager.AddGUITexture(m_texRightBox);

        manager.AddGUITexture(m_texUpgradeSelection);
        manager.AddGUITexture(m_texUpgradeBarEmpty);
        manager.AddGUITexture(m_texUpgradeBarFull);
        manager.AddGUITexture(m_texBtnDone);
        manager.AddGUITexture(m_texBtnBuyWithCrownsEnabled);
        manager.AddGUITexture(m_texBtnBuyWithCrownsDisabled);
        manager.AddGUITexture(m_texBtnBuyWithDiamondsEnabled);
        manager.AddGUITexture(m_texBtnBuyWithDiamondsDisabled);
        manager.AddGUITexture(m_texBtnUnlock);
        manager.AddGUITexture(m_texHelper);
        manager.AddGUITexture(m_texLvlRequirement);
        manager.AddGUITexture(m_texUnlockItem);
        
        foreach (Texture2D tex in m_texSmallUpgradeIcons)
            manager.AddGUITexture(tex);
        
        foreach (Texture2D tex in m_texBigUpgradeIcons)
            manager.AddGUITexture(tex);
        
        foreach (Texture2D tex in m_texCurrencyPics)
            manager.AddGUITexture(tex);
        
        foreach (Texture2D tex in m_texMessageBoxPics)
            manager.AddGUITexture(tex);
            
        // Enchantment and resource textures go to the atlas. Everything else here goes through
        // AddGUITexture.
        foreach (Texture2D tex in m_texAllEnchantments)
            manager.AddTextureForAtlas(tex);
        
        foreach (Texture2D tex in m_texAllResources)
            manager.AddTextureForAtlas(tex);
        
        //Build atlas after all textures has been added to it
        manager.BuildAtlas();
        
        // Marketplace item pictures and the locked overlay are added after BuildAtlas, through
        // AddGUITexture, so they are not packed into the atlas.
        foreach (Texture2D tex in m_texAllMarketplaceItems)
            manager.AddGUITexture(tex);

        manager.AddGUITexture(m_texMarketplaceItemLocked);
    }

    #endregion

    #region setup
    
    /// <summary>
    /// Resets the selection, visibility flags and sprite references before SetupWorld creates
    /// anything. -1 for the item and camera means "nothing yet".
    /// </summary>
    protected void SetupInitialValues ()
    {
        m_UpgradePanelPhase = new Phase();

        m_bBuyVisible = true;
        m_bSelectedItemLocked = false;
        
        m_SelectedItemData = null;
        m_selectedItemStat = null;
        m_nSelectedItemNum = -1;
        
        m_nItemPrice = 0;
        
        m_nCurrentCamera = -1;
        
        // The first stat row starts selected, so the highlight and title refer to row 0 until
        // input changes it.
        m_nSelectedStatNum = 0;
        
        m_spriteBackground = null;
        
        m_spritePanelBackground = null;
        m_spritePanelHeaderTop = null;
        m_spritePanelHeaderLeft = null;
        m_spritePanelHeaderRight = null;
        m_sprite3DFrame = null;
        m_spritePointerBG = null;
        m_spritePointerFG = null;
        
        m_spriteLeftBox = null;
        m_spriteRightBox = null;
        
        m_spriteNextUpgrade = null;
        m_spriteUpgrades = null;
        m_spriteUpgradeBars = null;
        m_spriteUpgradeSelection = null;
        m_textLoading = null;
        m_textUpgradePriceCrowns = null;
        m_textUpgradePriceDiamonds = null;
        m_textItemName = null;
        m_textNextUpgradeDescription = null;
        m_textNextUpgradeTitle = null;
        m_textUpgrades = null;

        m_bPostUpdateDone = false;
    }

    /// <summary>
    /// Slows the Idle animation to 0.3 speed on each scene object whose name matches an EWarrior
    /// value. Values with no matching object are skipped.
    /// </summary>
    protected void SetupAnimations ()
    {
        foreach (EWarrior warrior in Enum.GetValues(typeof(EWarrior)))
        {
            GameObject warriorObj = GameObject.Find(warrior.ToString());
            if (warriorObj != null)
            {
                AnimationState idleState = warriorObj.animation["Idle"];
                idleState.speed = 0.3f;
            }
        }
    }
    
    /// <summary>
    /// Creates every sprite and text of the upgrade panel and hooks up its buttons. Nothing is
    /// placed here: UpdatePanel sets all positions each frame while the panel slides. m_fontMain
    /// must already be loaded.
    /// </summary>
    protected void SetupPanel (World world)
    {
        m_spritePanelBackground = world.Sprites.Create();
        m_spritePanelBackground.Texture = m_texPanelBackground;
        m_spritePanelBackground.ResizeToTextureFix();
        m_spritePanelBackground.Depth = (int)EDepth.D02_PanelFrame;
        
        m_spritePanelHeaderTop = world.Sprites.Create();
        m_spritePanelHeaderTop.Texture = m_texPanelHeaderTop;
        m_spritePanelHeaderTop.ResizeToTextureFix();
        m_spritePanelHeaderTop.Depth = (int)EDepth.D03_PanelBoxes;
        
        m_spritePanelHeaderLeft = world.Sprites.Create();
        m_spritePanelHeaderLeft.Texture = m_texPanelHeaderLeft;
        m_spritePanelHeaderLeft.ResizeToTextureFix();
        m_spritePanelHeaderLeft.Depth = (int)EDepth.D03_PanelBoxes;
        
        m_spritePanelHeaderRight = world.Sprites.Create();
        m_spritePanelHeaderRight.Texture = m_texPanelHeaderRight;
        m_spritePanelHeaderRight.ResizeToTextureFix();
        m_spritePanelHeaderRight.Depth = (int)EDepth.D03_PanelBoxes;
        
        m_spriteLeftBox = world.Sprites.Create();
        m_spriteLeftBox.Texture = m_texLeftBox;
        m_spriteLeftBox.ResizeToTextureFix();
        m_spriteLeftBox.Depth = (int)EDepth.D03_PanelBoxes;
        
        m_spriteRightBox = world.Sprites.Create();
        m_spriteRightBox.Texture = m_texRightBox;
        m_spriteRightBox.ResizeToTextureFix();
        m_spriteRightBox.Depth = (int)EDepth.D03_PanelBoxes;

        m_spriteUpgradeSelection = world.Sprites.Create();
        m_spriteUpgradeSelection.Texture = m_texUpgradeSelection;
        m_spriteUpgradeSelection.ResizeToTextureFix();
        m_spriteUpgradeSelection.Depth = (int)EDepth.D04_PanelLowerItems;
        // The row highlight starts hidden. UpdateUpgrades shows it only for an available item, and
        // only once the panel phase is at its maximum.
        m_spriteUpgradeSelection.Alpha = 0;
        
        m_spriteUpgradeBars = new Sprite2D[4,5];
        m_spriteUpgrades = new Sprite2D[4];
        m_textUpgrades = new Text[4];
        
        // Four stat rows. Each row's icon starts with the first small icon until UpdateUpgrades
        // sets the real one.
        for (int i = 0; i < 4; i++)
        {   
            m_spriteUpgrades[i] = world.Sprites.Create();
            m_spriteUpgrades[i].Texture = m_texSmallUpgradeIcons[0];
            m_spriteUpgrades[i].ResizeToTextureFix();
            m_spriteUpgrades[i].Depth = (int)EDepth.D05_PanelHigherItems;
            
            m_textUpgrades[i] = world.Texts.Create();
            m_textUpgrades[i].Texture = m_texMainFont;
            m_textUpgrades[i].Font = m_fontMain;
            m_textUpgrades[i].Depth = (int)EDepth.D05_PanelHigherItems;
            m_textUpgrades[i].Scale = 0.55f;
            m_textUpgrades[i].Colour = Consts.Shop.OrderTextColour;
            m_textUpgrades[i].Value = string.Empty;
            m_textUpgrades[i].ResizeToFitTextFix();
            
            for (int j = 0; j < 5; j++)
            {
                m_spriteUpgradeBars[i,j] = world.Sprites.Create();
                m_spriteUpgradeBars[i,j].Texture = m_texUpgradeBarEmpty;
                m_spriteUpgradeBars[i,j].ResizeToTextureFix();
                m_spriteUpgradeBars[i,j].Depth = (int)EDepth.D05_PanelHigherItems;
            }
        }
        
        m_textItemName = world.Texts.Create();
        m_textItemName.Font = m_fontMain;
        m_textItemName.Texture = m_texMainFont;
        m_textItemName.Depth = (int)EDepth.D04_PanelLowerItems;
        m_textItemName.Scale = 0.65f;
        m_textItemName.Colour = Consts.Shop.OrderTextColour;
        m_textItemName.Value = string.Empty;

        m_sprite3DFrame = world.Sprites.Create();
        m_sprite3DFrame.Texture = m_tex3DFrame;
        m_sprite3DFrame.ResizeToTextureFix();
        m_sprite3DFrame.Depth = (int)EDepth.D03_PanelBoxes;
        
        m_spritePointerBG = world.Sprites.Create();
        m_spritePointerBG.Texture = m_texPointerBackground;
        m_spritePointerBG.ResizeToTextureFix();
        m_spritePointerBG.Depth = (int)EDepth.D03_PanelBoxes;
        
        m_spritePointerFG = world.Sprites.Create();
        m_spritePointerFG.Texture = m_texPointerForeground;
        m_spritePointerFG.ResizeToTextureFix();
        m_spritePointerFG.Depth = (int)EDepth.D06_MarketPointerFG;

        m_textNextUpgradeTitle = world.Texts.Create();
        m_textNextUpgradeTitle.Font = m_fontMain;
        m_textNextUpgradeTitle.Texture = m_texMainFont;
        m_textNextUpgradeTitle.Depth = (int)EDepth.D04_PanelLowerItems;
        m_textNextUpgradeTitle.Scale = 0.55f;
        m_textNextUpgradeTitle.Colour = Consts.Shop.OrderTextColour;
        m_textNextUpgradeTitle.Value = string.Empty;
        
        // The wrap width is worked out from the right box sprite, so the box must be created and
        // resized before this line.
        m_vMaxDescription = new Vector2(m_spriteRightBox.Width - (30f * Stage.FixX), m_spriteRightBox.Height);
        m_textNextUpgradeDescription = new InfoText(world, m_fontMain, m_texMainFont, Game.SharedState.Side, 0.45f);
        
        m_textNextUpgradeDescription.SetText(Vector2.zero, m_vMaxDescription, string.Empty);
        m_textNextUpgradeDescription.SetDepth((int)EDepth.D04_PanelLowerItems);
        m_textNextUpgradeDescription.SetScale(0.45f);
        m_textNextUpgradeDescription.SetColour(Consts.Shop.OrderTextColour);
        m_textNextUpgradeDescription.SetAlpha(0);

        m_spriteNextUpgrade = world.Sprites.Create();
        m_spriteNextUpgrade.Texture = m_texBigUpgradeIcons[0];
        m_spriteNextUpgrade.ResizeToTextureFix();
        m_spriteNextUpgrade.Depth = (int)EDepth.D04_PanelLowerItems;
        m_spriteNextUpgrade.Scale = 0.9f;
        
        // Positions of the big preview icon in the 800x480 layout, one per entry of
        // m_texBigUpgradeIcons. The index is stat type × 5 + level.
        m_vNextUpgradePicOffsets = new Vector2[] 
        {
            new Vector2(645, 273.5f), new Vector2(645, 273.5f), new Vector2(645, 273.5f), 
            new Vector2(645, 273.5f), new Vector2(645, 273.5f), new Vector2(645, 267.5f), 
            new Vector2(645, 267.5f), new Vector2(645, 267.5f), new Vector2(645, 267.5f),
            new Vector2(645, 267.5f), new Vector2(642, 275.5f), new Vector2(648, 273),
            new Vector2(648, 273.5f), new Vector2(648, 273.5f), new Vector2(649.5f, 271.5f),
            new Vector2(642, 273.5f),  
            
            new Vector2(654, 273.5f), new Vector2(647.5f, 273.5f), new Vector2(643, 273.5f),
            new Vector2(647, 273.5f), new Vector2(631, 281f), new Vector2(631, 277f), 
            new Vector2(634.5f, 271f), new Vector2(634.5f, 271f), new Vector2(636.5f, 268.5f),
            new Vector2(644.5f, 279f), new Vector2(644.5f, 274.5f), new Vector2(644.5f, 272.5f),
            new Vector2(644.5f, 270.5f), new Vector2(647.5f, 267f), new Vector2(644.5f, 268.5f),
            new Vector2(642.5f, 269f), 
            
            new Vector2(645.5f, 270f), new Vector2(648f, 268.5f), new Vector2(645f, 264.5f),
            new Vector2(649f, 275.5f), new Vector2(649f, 275.5f), new Vector2(649, 275.5f), 
            new Vector2(649, 275.5f), new Vector2(642, 268), new Vector2(649, 286),
            new Vector2(649, 279), new Vector2(649, 273.5f), new Vector2(649, 273.5f),
            new Vector2(647, 256), new Vector2(646, 277.5f), new Vector2(646, 277.5f), 
            new Vector2(646, 277.5f), new Vector2(646, 270), 
            
            new Vector2(649, 276f), new Vector2(657.5f, 265), new Vector2(645, 268), 
            new Vector2(653, 268.5f), new Vector2(651, 269.5f), new Vector2(652, 267.5f),
            new Vector2(643.5f, 278), new Vector2(641, 271), new Vector2(643.5f, 270.5f),
            new Vector2(644, 271.5f), new Vector2(650.5f, 272)  

        };
        
        // Converts each entry for the current screen. x is only scaled. y becomes an offset from
        // the panel's final y. Example: 273.5 becomes (273.5 − FinalPosY) × FixY, and adding the
        // panel centre FinalPosY × FixY gives 273.5 × FixY.
        for (int i = 0; i < m_vNextUpgradePicOffsets.Length; i++)
        {
            m_vNextUpgradePicOffsets[i].x *= Stage.FixX;
            m_vNextUpgradePicOffsets[i].y = (m_vNextUpgradePicOffsets[i].y - Consts.Shop.UpgradePanel.FinalPosY) * Stage.FixY;
        }
        
        m_spriteBtnBuyWithCrowns = world.Sprites.Create();
        m_spriteBtnBuyWithCrowns.Texture = m_texBtnBuyWithCrownsEnabled;
        m_spriteBtnBuyWithCrowns.ResizeToTextureFixNoStretch();
        m_spriteBtnBuyWithCrowns.Depth = (int)EDepth.D04_PanelLowerItems;
        m_btnBuyWithCrowns = ButtonFactory.CreateMainMenuButton(m_spriteBtnBuyWithCrowns);
        // The crown button buys straight away, with no confirmation box.
        m_btnBuyWithCrowns.OnClickEvent += BuyWithCrownsAction;

        m_textUpgradePriceCrowns = world.Texts.Create();
        m_textUpgradePriceCrowns.Font = m_fontMain;
        m_textUpgradePriceCrowns.Texture = m_texMainFont;
        m_textUpgradePriceCrowns.Depth = (int)EDepth.D05_PanelHigherItems;
        m_textUpgradePriceCrowns.Scale = 0.55f;
        m_textUpgradePriceCrowns.Colour = Consts.Shop.OrderCurrencyColour;
        // Placeholder text that UpdateUpgrades overwrites with a real price.
        m_textUpgradePriceCrowns.Value = "1000";
        m_textUpgradePriceCrowns.ResizeToFitTextFix();
        
        m_spriteBtnBuyWithDiamonds = world.Sprites.Create();
        m_spriteBtnBuyWithDiamonds.Texture = m_texBtnBuyWithDiamondsEnabled;
        m_spriteBtnBuyWithDiamonds.ResizeToTextureFixNoStretch();
        m_spriteBtnBuyWithDiamonds.Depth = (int)EDepth.D04_PanelLowerItems;
        m_btnBuyWithDiamonds = ButtonFactory.CreateMainMenuButton(m_spriteBtnBuyWithDiamonds);
        // The diamond button only opens a confirmation box. The purchase itself runs in
        // BuyWithDiamondsAction.
        m_btnBuyWithDiamonds.OnClickEvent += ConfirmPurchaseAction;

        m_textUpgradePriceDiamonds = world.Texts.Create();
        m_textUpgradePriceDiamonds.Font = m_fontMain;
        m_textUpgradePriceDiamonds.Texture = m_texMainFont;
        m_textUpgradePriceDiamonds.Depth = (int)EDepth.D05_PanelHigherItems;
        m_textUpgradePriceDiamonds.Scale = 0.55f;
        m_textUpgradePriceDiamonds.Colour = Consts.Shop.OrderCurrencyColour;
        m_textUpgradePriceDiamonds.Value = "1000";
        m_textUpgradePriceDiamonds.ResizeToFitTextFix();
                
        m_spriteLvlRequirement = world.Sprites.Create();
        m_spriteLvlRequirement.Texture = m_texLvlRequirement;
        m_spriteLvlRequirement.ResizeToTextureFixNoStretch();
        m_spriteLvlRequirement.Depth = (int)EDepth.D04_PanelLowerItems;
        
        m_textLvlRequirement = world.Texts.Create();
        m_textLvlRequirement.Font = m_fontMain;
        m_textLvlRequirement.Texture = m_texMainFont;
        m_textLvlRequirement.Depth = (int)EDepth.D05_PanelHigherItems;
        m_textLvlRequirement.Scale = 0.6f;
        m_textLvlRequirement.Colour = Consts.Shop.OrderCurrencyColour;
        // Placeholder that UpdateLvlRequirement replaces with the real requirement whenever it
        // shows the badge.
        m_textLvlRequirement.Value = "10";
        m_textLvlRequirement.ResizeToFitTextFix();
        
        Sprite2D spriteBtnDone = world.Sprites.Create();
        spriteBtnDone.Texture = m_texBtnDone;
        spriteBtnDone.ResizeToTextureFixNoStretch();
        spriteBtnDone.Depth = (int)EDepth.D04_PanelLowerItems;
        m_btnDone = ButtonFactory.CreateMainMenuButton(spriteBtnDone);
        // Done is wired to ManualActionEvent, not OnClickEvent. A click goes through
        // OnClickAnyButton, which starts a fade-out, and OnFadeFinished then raises the manual
        // action on m_relatedButtons.
        m_btnDone.ManualActionEvent += DoneButtonAction;
    }

    /// <summary>
    /// Builds the whole shop scene. SetupInitialValues runs first so that later steps start from
    /// clean state. Fonts are loaded before SetupPanel, which gives them to every text, and level
    /// objects are created last because UpdateSelectedItem looks them up.
    /// </summary>
    public override void SetupWorld (World world)
    {
        base.SetupWorld(world);
        
        SetupInitialValues();
        
        m_soulKeeper = new SoulKeeper(Game);
        
        m_god = new God(Game, this, world);
        world.God = m_god;
      
        m_itemManager = Game.SharedState.ItemManager;
 
        SmartCamera smartCamera = m_god.CreateSmartCamera();
        m_cameraSoul = smartCamera.Soul;
        
        smartCamera.LookAt = new Vector3(0, 0, 0);
        smartCamera.Reset();
        
        m_cameraMain.enabled = true;
        
        m_world = world;

        // The music is only restarted when a different clip is playing, so the same campaign track
        // carries on without a restart.
        if (Game.MusicSource.clip != m_musicCampaign)
        {
            Game.MusicSource.clip = m_musicCampaign;
            Game.MusicSource.Play();
        }
        
        // Background
        m_spriteBackground = world.Sprites.Create();
        m_spriteBackground.Texture = m_texBackground;
        // Sized to the 900x480 background scaled by the stage factors, and centred on the screen.
        m_spriteBackground.Width = 900.0f * Stage.FixX;
        m_spriteBackground.Height = 480.0f * Stage.FixY;
        m_spriteBackground.Depth = (int)EDepth.D01_Background;
        m_spriteBackground.CenterPos = new Vector2(Screen.width / 2, Screen.height / 2);

        // Text
        if (m_fontMain == null)
        {
            m_fontMain = new AngelFont();
            m_fontMain.Load(m_fontMainAsset);
        }
        
        if (m_fontLoading == null)
        {
            m_fontLoading = new AngelFont();
            m_fontLoading.Load(m_fontLoadingAsset);
        }

        foreach (Camera cam in m_cameraObjects)
            cam.enabled = false;
        
        SetupAnimations();
        
        SetupPanel(world);
        
        m_marketplace = new ShopMarket(Game, this);
        m_marketplace.Setup();
                
        // The main group starts with Done and the diamond button only. The crown button is added
        // by UpdateLvlRequirement or ShowBuyButtonsAndPrice, once the star requirement is met.
        m_relatedButtons = new RelatedButtons(Game.Stylus);
        m_relatedButtons.Add(m_btnDone);
        m_relatedButtons.Add(m_btnBuyWithDiamonds);
        m_relatedButtons.OnClickEvent += OnClickAnyButton;
        this.UpdateEvent += m_relatedButtons.Update;
        
        m_messageBoxButtons = new RelatedButtons(Game.Stylus);
        this.UpdateEvent += m_messageBoxButtons.Update;
        
        m_messageBox = new MessageBox(world, Game, m_messageBoxButtons, m_texMessageBoxPics,
                                      m_fontMain, m_texMainFont, (int)EDepth.D14_HelperBoxes);

        m_currencyBoxes = new CurrencyBoxes(world, Game, m_texCurrencyPics, m_fontMain, 
                                                m_texMainFont, (int)EDepth.D12_CurrencyBoxes);  
        
        // Fade
        Rectangle2D rect = world.Rectangles.Create();
        rect.ResizeToFullScreen();
        rect.Alpha = 0.0f;
        rect.Depth = (int)EDepth.D16_Fade;
        
        m_fade = new Fade(rect);
        this.UpdateEvent += m_fade.Update;
        m_fade.FinishedEvent += OnFadeFinished;
        m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeIn);
        
        m_shopInput = new ShopInput(this, m_world, Game.Stylus, m_marketplace);
        
        //Create helper box
        m_Helper = new Helper(world, this, (int)EDepth.D14_HelperBoxes);

        m_upgrades = Game.SharedState.ItemManager.ItemUpgrades;
        
        // The four stat rows start at x 52 and at y 153, 200, 247 and 294, 47 scaled pixels apart.
        // This matches the text row spacing in UpdatePanel. Each rect is the size of the highlight
        // sprite.
        m_rectUpgradeAreas = new Rect[]
        {
            new Rect(52 * Stage.FixX, 153 * Stage.FixY, m_spriteUpgradeSelection.Width, m_spriteUpgradeSelection.Height),                    //0
            new Rect(52 * Stage.FixX, 200 * Stage.FixY, m_spriteUpgradeSelection.Width, m_spriteUpgradeSelection.Height),                    //1
            new Rect(52 * Stage.FixX, 247 * Stage.FixY, m_spriteUpgradeSelection.Width, m_spriteUpgradeSelection.Height),                    //2
            new Rect(52 * Stage.FixX, 294 * Stage.FixY, m_spriteUpgradeSelection.Width, m_spriteUpgradeSelection.Height)                     //3
        };
        
        // Must come after the rest of the setup. The level objects created here are the ones
        // FindNearestLevelObjToPos returns when an enchantment item is centered.
        InitPoolsAndManagers(m_world);
        InitAllLevelObjs();
    }
    #endregion
    
    #region update
    
    /// <summary>
    /// Pastes the inside of the 3D frame texture over the background, centred horizontally and
    /// centred vertically on row 252. Only pixels strictly inside x 8 to width−10 and y 0 to
    /// height−30 of the frame are copied. Example: with a 1024-wide background and a 600-wide
    /// frame, the paste starts at column floor(512 − 300) = 212.
    /// </summary>
    protected Texture2D CreateBackgroundWithHole ()
    {
        m_texBackgroundWithHole = new Texture2D(m_texBackground.width, m_texBackground.height,
                                            TextureFormat.RGBA32, false);
        
        Color32[] backgroundPixels = m_texBackground.GetPixels32();
        Color32[] panelPixels = m_tex3DFrame.GetPixels32();
        
        Rect copiedArea = new Rect(Rect.MinMaxRect(8, 0,
            m_tex3DFrame.width - 10, m_tex3DFrame.height - 30));
        
        int startXCopyPastePoint = Mathf.FloorToInt((m_texBackground.width * 0.5f) - (m_tex3DFrame.width * 0.5f));
        int startYCopyPastePoint = Mathf.FloorToInt(252 - (m_tex3DFrame.height * 0.5f));
        
        // GetPixels32 returns rows one after another, so pixel (x, y) sits at y × width + x in
        // both arrays. The paste point shifts only the destination index.
        for (int y = 0; y < m_tex3DFrame.height; y++)
            if (y > copiedArea.yMin && y < copiedArea.yMax)
                for (int x = 0; x < m_tex3DFrame.width; x++)
                    if (x > copiedArea.xMin && x < copiedArea.xMax)
                        backgroundPixels[(y + startYCopyPastePoint) * m_texBackground.width + (x + startXCopyPastePoint)] = 
                            panelPixels[y * m_tex3DFrame.width + x];

        // Apply uploads the changed pixels. Without it, SetPixels32 alone would not change what is
        // drawn.
        m_texBackgroundWithHole.SetPixels32(backgroundPixels);
        m_texBackgroundWithHole.Apply();
        
        return m_texBackgroundWithHole;
    }
    
    /// <summary>
    /// The same paste as CreateBackgroundWithHole, with the panel background as the base. The frame
    /// is centred horizontally on the panel and its middle is placed on row 252.
    /// </summary>
    protected Texture2D CreateUpgradePanelWithHole ()
    {
        m_texPanelBackgroundWithHole = new Texture2D(m_texPanelBackground.width,
            m_texPanelBackground.height, TextureFormat.RGBA32, false);
        
        Color32[] backgroundPixels = m_texPanelBackground.GetPixels32();
        Color32[] panelPixels = m_tex3DFrame.GetPixels32();
        
        Rect copiedArea = new Rect(Rect.MinMaxRect(8, 0,
            m_tex3DFrame.width - 10, m_tex3DFrame.height - 30));
        
        int startXCopyPastePoint = Mathf.FloorToInt((m_texPanelBackground.width * 0.5f) - (m_tex3DFrame.width * 0.5f));
        int startYCopyPastePoint = Mathf.FloorToInt(252 - (m_tex3DFrame.height * 0.5f));
        
        for (int y = 0; y < m_tex3DFrame.height; y++)
            if (y > copiedArea.yMin && y < copiedArea.yMax)
                for (int x = 0; x < m_tex3DFrame.width; x++)
                    if (x > copiedArea.xMin && x < copiedArea.xMax)
                        backgroundPixels[(y + startYCopyPastePoint) * m_texPanelBackground.width + (x + startXCopyPastePoint)] = 
                            panelPixels[y * m_tex3DFrame.width + x];

        m_texPanelBackgroundWithHole.SetPixels32(backgroundPixels);
        m_texPanelBackgroundWithHole.Apply();
        
        return m_texPanelBackgroundWithHole;
    }
    
    /// <summary>
    /// Works out the panel centre for the current phase. The first
    /// ShowDelay/(ShowDelay+ShowDuration) of the phase holds the panel at y 800 (scaled), and the
    /// rest is mapped to 0–1 and eased. Example: if the delay takes a quarter of the total and the
    /// phase is 0.625, the progress is (0.625 − 0.25)/0.75 = 0.5, which eases to 0.75 of the way to
    /// the final y.
    /// </summary>
    protected Vector2 GetUpgradePanelPos ()
    {
        float startPosY = 800.0f * Stage.FixY;
        float finalPosY = Consts.Shop.UpgradePanel.FinalPosY * Stage.FixY;
        float phaseProcess = 0.0f;
    
        float totalDuration = Consts.Shop.UpgradePanel.ShowDuration + Consts.Shop.UpgradePanel.ShowDelay;
        float phasePortion = Consts.Shop.UpgradePanel.ShowDelay / totalDuration;
        if(m_UpgradePanelPhase.Value <= phasePortion)
        {
            phaseProcess = 0.0f;
        }
        else
        {
            phaseProcess = (m_UpgradePanelPhase.Value - phasePortion) / (1.0f - phasePortion);
        }

        phaseProcess = GetPhaseIncrement(phaseProcess);
    
        return new Vector2(400.0f * Stage.FixX, Mathf.Lerp(startPosY, finalPosY, phaseProcess));
    }

    /// <summary>
    /// Returns the index of the first stat row whose rect contains the point, or -1 when the point
    /// is in none of them.
    /// </summary>
    public int GetClickedOnRectangleNum (Vector2 vClickPos)
    {
        for (int i = 0; i < m_rectUpgradeAreas.Length; i++)
        {
            if (m_rectUpgradeAreas[i].Contains(vClickPos))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// An ease-out curve: 1 − (1 − t)². Examples: 0.5 gives 0.75 and 0.9 gives 0.99, so the panel
    /// moves fast at first and slows as it arrives.
    /// </summary>
    protected float GetPhaseIncrement (float phaseVal)
    {
        return 1 - (1 - phaseVal) * (1 - phaseVal);
    }
        
    /// <summary>
    /// Runs when any fade finishes, including the fade-out started by the Done button. It triggers
    /// the group's manual action, which DoneButtonAction is subscribed to.
    /// </summary>
    protected void OnFadeFinished (System.Object sender, System.EventArgs e)
    {
        m_relatedButtons.RaiseManualActionEvent();
    }
    
    /// <summary>
    /// The Done button starts a fade-out with the white texture, drawn on the layer above the fade
    /// rectangle. Every button plays its own sound, or the default menu click when it has none.
    /// </summary>
    protected void OnClickAnyButton (System.Object sender, System.EventArgs e)
    {
        RelatedButtons.ButtonSelectedEventArgs args = e as RelatedButtons.ButtonSelectedEventArgs;
        
        Button btn = args.GetSelectedButton();

        if(btn == m_btnDone)
        {
            m_fade.SetFadeTexture(Game.World, m_texPureWhite, false, true, (int)EDepth.D17_AboveFade);
            m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
        }
        
        AudioClip buttonClip = (btn.CustomSound != null) ? btn.CustomSound : m_sndMenuClick;
        Game.SoundSource.PlayOneShot(buttonClip);
    }
    
    /// <summary>
    /// With no return stage recorded, it loads the main menu for the player's side. Otherwise it
    /// switches back to the recorded stage.
    /// </summary>
    protected void DoneButtonAction (System.Object sender, System.EventArgs e)
    {
        if (Game.SharedState.ReturnStageName == string.Empty)
        {
            if(Game.SharedState.Side == ESide.Order)
            {
                Game.SharedState.NextStageName = "MainMenuOrder";
                Application.LoadLevel("MainMenuOrder");
            }
            else
            {
                Game.SharedState.NextStageName = "MainMenuChaos";
                Application.LoadLevel("MainMenuChaos");
            }
        }
        else
        {
            Game.FindAndSwitchToStage(Game.SharedState.ReturnStageName);
        }
    }
    
    /// <summary>
    /// Works out the crown price: the unlock price for a locked item, or the price of the current
    /// level for a stat below 5. If the balance covers it, it unlocks the item or raises the stat
    /// one level, pays, and redraws the panel. If not, it opens a box whose cancel button hides it
    /// again.
    /// </summary>
    protected void BuyWithCrownsAction (System.Object sender, System.EventArgs e)
    {
        if (m_selectedItemStat != null)
            if(m_bBuyVisible)
            {
                if (m_bSelectedItemLocked)
                {
                    m_nItemPrice = m_upgrades[ m_nSelectedItemNum ].UnlockPriceCrowns;
                }
                else
                {
                    // Level 5 is the top level. At that level no price is looked up, and the crown
                    // button and its price are hidden instead.
                    if (m_selectedItemStat.Level < 5)
                        m_nItemPrice = m_upgrades[ m_nSelectedItemNum ].GetStatPriceCrowns(m_selectedItemStat.Type, m_selectedItemStat.Level);
                    else
                    {
                        m_btnBuyWithCrowns.State(Button.EStableState.Normal).Alpha = 0f;
                        m_btnBuyWithCrowns.State(Button.EStableState.Selected).Alpha = 0f;
                        m_textUpgradePriceCrowns.Alpha = 0f;
                        m_bBuyVisible = false;
                    }
                }
                
                if (Game.SharedState.PlayerOrderCrowns >= m_nItemPrice)
                {
                    if (m_bSelectedItemLocked)
                    {
                        m_SelectedItemData.Available = true;
                        m_marketplace.AddMarketplaceItem((EMarketplaceItem)m_nSelectedItemNum);
                        UnlockItem();
                        UpdatePlayerCrowns(m_nItemPrice);
                    }
                    else
                    {
                        if (m_selectedItemStat.Level < 5)
                        {
                            // Example: a stat at level 2 is charged GetStatPriceCrowns(type, 2)
                            // and becomes level 3. UpdateUpgrades then fills bars 0 to 2.
                            m_selectedItemStat.Level++;
                            UpdatePlayerCrowns(m_nItemPrice);
                        }
                    }

                    UpdateUpgrades(m_nSelectedItemNum);                       
                }
                else
                {
                    m_messageBox.Show(new string[] { "Not enough Crowns!",
                                                     "Would you like to purchase some more?",
                                                     "Nope",
                                                     "Sure!"
                                                     });

                    m_messageBox.BtnCancel.OnClickEvent += HideMessageBoxAction;
                    
                    // The buy buttons are hidden and taken out of the group while the box is open.
                    // HideMessageBoxAction puts them back.
                    HideBuyButtonsAndPrice();
                }
            }
        
        m_relatedButtons.Reset();
    }
    
    /// <summary>
    /// Diamond purchases go through a confirmation box before BuyWithDiamondsAction runs. Crown
    /// purchases skip this step. Cancel and confirm handlers are added each time the box is shown;
    /// the confirm handler is taken off when the box is answered.
    /// </summary>
    protected void ConfirmPurchaseAction (System.Object sender, System.EventArgs e)
    {
        if (m_selectedItemStat != null)
            if(m_bBuyVisible)
            {
                m_messageBox.Show(new string[] { "Buy this item?",
                                                 "Are you sure you want to buy this item?",
                                                 "No",
                                                 "Yes"
                                                 });

                m_messageBox.BtnCancel.OnClickEvent += HideMessageBoxAction;
                m_messageBox.BtnConfirm.OnClickEvent += BuyWithDiamondsAction;
                
                HideBuyButtonsAndPrice();
            }
        
        m_relatedButtons.Reset();
    }
    
    /// <summary>
    /// The confirm handler is removed first, so a later confirm click on the same box cannot run
    /// this purchase again. The rest follows the crown purchase, using diamond prices and the
    /// diamond balance.
    /// </summary>
    protected void BuyWithDiamondsAction (System.Object sender, System.EventArgs e)
    {
        m_messageBox.BtnConfirm.OnClickEvent -= BuyWithDiamondsAction;
        if (m_bSelectedItemLocked)
        {
            m_nItemPrice = m_upgrades[ m_nSelectedItemNum ].UnlockPriceDiamonds;
        }
        else
        {
            if (m_selectedItemStat.Level < 5)
                m_nItemPrice = m_upgrades[ m_nSelectedItemNum ].GetStatPriceDiamonds(m_selectedItemStat.Type, m_selectedItemStat.Level);
            else
            {
                m_btnBuyWithDiamonds.State(Button.EStableState.Normal).Alpha = 0f;
                m_btnBuyWithDiamonds.State(Button.EStableState.Selected).Alpha = 0f;
                m_textUpgradePriceDiamonds.Alpha = 0f;
                m_bBuyVisible = false;
            }
        }
        
        if (Game.SharedState.PlayerOrderDiamonds >= m_nItemPrice)
        {
            Debug.Log("ping");
            if (m_bSelectedItemLocked)
            {
                m_SelectedItemData.Available = true;
                m_marketplace.AddMarketplaceItem((EMarketplaceItem)m_nSelectedItemNum);
                UnlockItem();
                UpdatePlayerDiamonds(m_nItemPrice);
            }
            else
            {
                if (m_selectedItemStat.Level < 5)
                {
                    m_selectedItemStat.Level++;
                    UpdatePlayerDiamonds(m_nItemPrice);
                }
            }
           
            UpdateUpgrades(m_nSelectedItemNum);
            m_messageBox.Hide();
            ShowBuyButtonsAndPrice();
            m_relatedButtons.Reset(); 
        }
        else
        {
            Debug.Log("pong");
            // ShowBuyButtonsAndPrice sets m_bBuyVisible back to true first, so that
            // HideBuyButtonsAndPrice below passes its guard and hides the buttons while the new
            // box is open.
            m_messageBox.Hide();
            ShowBuyButtonsAndPrice();
            m_messageBox.Show(new string[] { "Out of Diamonds!",
                                             "Would you like to purchase some more?",
                                             "Nope",
                                             "Sure!"
                                             });

            m_messageBox.BtnCancel.OnClickEvent += HideMessageBoxAction;
            
            HideBuyButtonsAndPrice();
        }
    }
    
    /// <summary>
    /// Closes any box and puts the buy buttons back. It also removes the diamond confirm handler,
    /// so a declined purchase does not stay attached to the next box's confirm button.
    /// </summary>
    protected void HideMessageBoxAction (System.Object sender, System.EventArgs e)
    {
        m_messageBox.BtnConfirm.OnClickEvent -= BuyWithDiamondsAction;
        m_messageBox.Hide();
        ShowBuyButtonsAndPrice();
        m_relatedButtons.Reset();
    }
    
    /// <summary>
    /// While the phase is below its maximum, every panel sprite and text is moved to a fixed scaled
    /// offset from the panel centre. Once the maximum is reached, a one-time step swaps in the
    /// frame-pasted textures and shows the description. The three buttons are placed on every call.
    /// </summary>
    protected void UpdatePanel (float fDeltaTime)
    {
        if (!m_UpgradePanelPhase.IsAtMax())
        {
            float totalDuration = Consts.Shop.UpgradePanel.ShowDuration + Consts.Shop.UpgradePanel.ShowDelay;
            m_UpgradePanelPhase.Increment(fDeltaTime, totalDuration);
    
            //Upgrade panel movement
            m_spritePanelBackground.CenterPos = GetUpgradePanelPos();
            // All the panel pieces below are offsets from the background's centre, so the panel
            // background must be moved first on each frame.
            m_spritePanelHeaderTop.CenterPos = m_spritePanelBackground.CenterPos + new Vector2(0.0f * Stage.FixX,
                -193.0f * Stage.FixY);
            m_spritePanelHeaderLeft.CenterPos = m_spritePanelBackground.CenterPos + new Vector2(-378.0f * Stage.FixX,
                -135.0f * Stage.FixY);
            m_spritePanelHeaderRight.CenterPos = m_spritePanelBackground.CenterPos + new Vector2(378.0f * Stage.FixX,
                -135.0f * Stage.FixY);
            // The pointer follows the marketplace panel, not the upgrade panel.
            m_spritePointerBG.CenterPos = m_marketplace.GetMarketplacePanelPos() +
                new Vector2(0.0f * Stage.FixX, -40.0f * Stage.FixY);
            m_spritePointerFG.CenterPos = m_marketplace.GetMarketplacePanelPos() +
                new Vector2(0.0f * Stage.FixX, -85.0f * Stage.FixY);
               
            m_sprite3DFrame.CenterPos = m_spritePanelBackground.CenterPos + new Vector2(0.0f * Stage.FixX,
                -52.0f * Stage.FixY);
            
            m_spriteLeftBox.CenterPos = m_spritePanelBackground.CenterPos + new Vector2(-241.0f * Stage.FixX,
                                                                                        -30.0f * Stage.FixY);
            m_spriteRightBox.CenterPos = m_spritePanelBackground.CenterPos + new Vector2(241.0f * Stage.FixX,
                                                                                         -30.0f * Stage.FixY);
            m_spriteNextUpgrade.CenterPos = m_spritePanelBackground.CenterPos + new Vector2(240.0f * Stage.FixX,
                                                                                            -10.0f * Stage.FixY);
            
            m_spriteLvlRequirement.CenterPos = m_spritePanelBackground.CenterPos + 
                                                            new Vector2(310.0f * Stage.FixX, 50.0f * Stage.FixY);
            m_textLvlRequirement.CenterPos = m_spritePanelBackground.CenterPos + 
                                                            new Vector2(330.0f * Stage.FixX, 52.0f * Stage.FixY);
            m_textUpgradePriceCrowns.CenterPos = m_spritePanelBackground.CenterPos + 
                                                            new Vector2(305.0f * Stage.FixX, 86.0f * Stage.FixY);
                                                            
            m_textUpgradePriceDiamonds.CenterPos = m_spritePanelBackground.CenterPos + 
                                                            new Vector2(195.0f * Stage.FixX, 86.0f * Stage.FixY);
            
            m_textItemName.CenterPos = m_spritePanelBackground.CenterPos + new Vector2(0.0f * Stage.FixX, 
                                                                                       -140.0f * Stage.FixY);
            
            m_textNextUpgradeTitle.CenterPos = m_spritePanelBackground.CenterPos + 
                                               new Vector2(245.0f * Stage.FixX, -115.0f * Stage.FixY);
            
            // Row i sits at y −110 + 47i: −110, −63, −16 and 31, scaled. Each row's five bars are
            // 16 below the text, at x −50, −26, −2, 22 and 46.
            for (int i = 0; i < 4; i++)
            {
                m_textUpgrades[i].CenterPos = m_spritePanelBackground.CenterPos + 
                                              new Vector2(-240.0f * Stage.FixX,
                                              (-110 + (47 * i)) * Stage.FixY); 
                
                // Places the icon 20 scaled pixels left of the text's left edge. Example: text
                // width 100 at scale 0.55 gives −27.5 − 20 × FixX.
                float newHorPlace = - m_textUpgrades[i].Width / 2 * m_textUpgrades[i].Scale - 20.0f * Stage.FixX;
                
                m_spriteUpgrades[i].CenterPos = m_textUpgrades[i].CenterPos + 
                                                new Vector2(newHorPlace,
                                                -2 * Stage.FixY);
                
                for (int j = 0; j < 5; j++)
                    m_spriteUpgradeBars[i,j].CenterPos = m_textUpgrades[i].CenterPos +
                                                         new Vector2((-50 + j * 24) * Stage.FixX,16.0f * Stage.FixY);
            }
            
            // The enchantment model's GUI is kept hidden while the panel is still moving, and
            // shown again in the one-time step after the panel arrives.
            if (m_enchantModel != null)
                m_enchantModel.Soul.HideGUI();
        }
        else
        {
            if (!m_bPostUpdateDone)
            {
                m_vDescriptionPos = m_spritePanelBackground.CenterPos + new Vector2(240.0f * Stage.FixX,
                                                                                       -15.0f * Stage.FixY);
                                                                                            
                // The description is shown only once the panel has stopped, since its position
                // comes from the panel's final centre.
                m_textNextUpgradeDescription.SetText(m_vDescriptionPos, m_vMaxDescription, 
                                    m_upgrades[m_nSelectedItemNum].StatDescriptions[m_nSelectedStatNum]);
                
                m_textNextUpgradeDescription.SetAlpha(1);
                m_spritePanelBackground.Texture = m_texPanelBackgroundWithHole;
                m_spriteBackground.Texture = m_texBackgroundWithHole;
                
                // After the texture swap, the panel is snapped to whole pixels so that the pasted
                // frame pixels line up with the screen.
                m_spritePanelBackground.AllignPositionToPixels();
                
                m_bPostUpdateDone = true;
                
                if (m_enchantModel != null)
                    m_enchantModel.Soul.ShowGUI();
            }
        }

        m_btnBuyWithCrowns.Entity.CenterPos = m_spritePanelBackground.CenterPos +
                                               new Vector2(295f * Stage.FixX, 85f * Stage.FixY);
        m_btnBuyWithDiamonds.Entity.CenterPos = m_spritePanelBackground.CenterPos +
                                                new Vector2(185f * Stage.FixX, 85f * Stage.FixY);
        m_btnDone.Entity.CenterPos = new Vector2(50.5f * Stage.FixX, 40.5f * Stage.FixY);
    }
    
    /// <summary>
    /// Subtracts the price from the Order crown balance and writes the new total into the crown
    /// box. Example: 1500 − 400 leaves "1100".
    /// </summary>
    protected void UpdatePlayerCrowns(int nItemPrice)
    {
        Game.SharedState.PlayerOrderCrowns -= nItemPrice;
            
        m_currencyBoxes.TextCrowns.Value = Game.SharedState.PlayerOrderCrowns.ToString();
        m_currencyBoxes.TextCrowns.ResizeToFitTextFix();
    }

    /// <summary>
    /// Like UpdatePlayerCrowns, using the Order diamond balance and the diamond box.
    /// </summary>
    protected void UpdatePlayerDiamonds(int nItemPrice)
    {
        Game.SharedState.PlayerOrderDiamonds -= nItemPrice;
            
        m_currencyBoxes.TextDiamonds.Value = Game.SharedState.PlayerOrderDiamonds.ToString();
        m_currencyBoxes.TextDiamonds.ResizeToFitTextFix();
    }

    /// <summary>
    /// Only clears the local lock flag. The buy actions set ItemData.Available themselves before
    /// calling this.
    /// </summary>
    protected void UnlockItem ()
    {
        m_bSelectedItemLocked = false;
    }
    
    protected void LockItem ()
    {
        m_bSelectedItemLocked = true;
    }
    
    /// <summary>
    /// Hides both buy buttons, in their entity and Initial/Selected states, and both prices. It
    /// then takes the buttons out of m_relatedButtons so that the group no longer includes them.
    /// Does nothing if they are already hidden.
    /// </summary>
    protected void HideBuyButtonsAndPrice()
    {
        if (m_bBuyVisible)
        {
            m_btnBuyWithCrowns.Entity.Alpha = 0f;
            m_btnBuyWithDiamonds.Entity.Alpha = 0f;
            m_btnBuyWithCrowns.State(Button.EStableState.Initial).Alpha = 0f;
            m_btnBuyWithCrowns.State(Button.EStableState.Selected).Alpha = 0f;
            m_btnBuyWithDiamonds.State(Button.EStableState.Initial).Alpha = 0f;
            m_btnBuyWithDiamonds.State(Button.EStableState.Selected).Alpha = 0f;
            m_textUpgradePriceCrowns.Alpha = 0f;
            m_textUpgradePriceDiamonds.Alpha = 0f;
            
            m_relatedButtons.Reset();
            
            m_bBuyVisible = false;
            
            m_relatedButtons.Remove(m_btnBuyWithCrowns);
            m_relatedButtons.Remove(m_btnBuyWithDiamonds);
        }
    }
    
    /// <summary>
    /// The diamond button is put back into the group here, and the crown button too while
    /// UpdateLvlRequirement shows it enabled, that is while the star requirement is met.
    /// </summary>
    protected void ShowBuyButtonsAndPrice()
    {
        if(!m_bBuyVisible)
        {
            m_btnBuyWithCrowns.Entity.Alpha = 1f;
            m_btnBuyWithDiamonds.Entity.Alpha = 1f;
            m_btnBuyWithCrowns.State(Button.EStableState.Initial).Alpha = 1f;
            m_btnBuyWithCrowns.State(Button.EStableState.Selected).Alpha = 1f;
            m_btnBuyWithDiamonds.State(Button.EStableState.Initial).Alpha = 1f;
            m_btnBuyWithDiamonds.State(Button.EStableState.Selected).Alpha = 1f;
            m_textUpgradePriceCrowns.Alpha = 1f;
            m_textUpgradePriceDiamonds.Alpha = 1f;
            
            m_bBuyVisible = true;
            
            m_relatedButtons.Add(m_btnBuyWithDiamonds);
            // The Contains check avoids adding the crown button twice, because
            // UpdateLvlRequirement may already have put it back in the group.
            if(m_spriteBtnBuyWithCrowns.Texture == m_texBtnBuyWithCrownsEnabled && !m_relatedButtons.AllButtonsList.Contains(m_btnBuyWithCrowns))
                m_relatedButtons.Add(m_btnBuyWithCrowns);
        }
    }
    
    /// <summary>
    /// Redraws the four stat rows and the right-hand preview. Item data and the stat come from
    /// m_SelectedItemData and m_selectedItemStat; the parameter only picks the m_upgrades entry.
    /// Callers must therefore set those fields first.
    /// </summary>
    public void UpdateUpgrades (int nSelectedItemNum)
    {
        for (int i = 0; i < 4; i++)
        {
            m_textUpgrades[i].Value = m_upgrades[nSelectedItemNum].StatNames[i];
            
            m_spriteUpgrades[i].Texture = m_texSmallUpgradeIcons[(int)m_upgrades[nSelectedItemNum].StatTypes[i]];
            m_spriteUpgrades[i].ResizeToTextureFix();

            // An available item shows its real levels at full alpha. A locked item shows empty
            // bars at the fade alpha, and the highlight is hidden.
            if (m_SelectedItemData.Available)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (j < m_SelectedItemData.Stats[i].Level)
                        m_spriteUpgradeBars[i,j].Texture = m_texUpgradeBarFull;
                    else
                        m_spriteUpgradeBars[i,j].Texture = m_texUpgradeBarEmpty;
                }
                
                m_textUpgrades[i].Alpha = 1f;
                m_spriteUpgrades[i].Alpha = 1f;
                for (int j = 0; j < 5; j++)
                    m_spriteUpgradeBars[i,j].Alpha = 1f;
                
                // The highlight uses the row rects, which are fixed at final positions, so it is
                // shown only once the panel has arrived there.
                if (m_UpgradePanelPhase.IsAtMax())
                    m_spriteUpgradeSelection.Alpha = 1f;
            }
            else
            {
                for (int j = 0; j < 5; j++)
                    m_spriteUpgradeBars[i,j].Texture = m_texUpgradeBarEmpty;
            
                m_textUpgrades[i].Alpha = Consts.Shop.FadeAlpha;
                m_spriteUpgrades[i].Alpha = Consts.Shop.FadeAlpha;
                for (int j = 0; j < 5; j++)
                    m_spriteUpgradeBars[i,j].Alpha = Consts.Shop.FadeAlpha;
                
                m_spriteUpgradeSelection.Alpha = 0f;
            }
            
            // The text width changed with the new name, so the icon is placed again from the new
            // width.
            m_textUpgrades[i].ResizeToFitTextFix();
            float newHorPlace = - m_textUpgrades[i].Width / 2 * m_textUpgrades[i].Scale - 20.0f * Stage.FixX;
            m_spriteUpgrades[i].CenterPos = m_textUpgrades[i].CenterPos + 
                                              new Vector2(newHorPlace,
                                              -2 * Stage.FixY);
        }
        
        int bigUpgradesPicNum;
        if (m_SelectedItemData.Available)
        {
            // Below level 5 the preview shows the next level. Example: stat type 2 at level 3 uses
            // icon 2 × 5 + 3 = 13 and the title "Name 4", with the prices and star requirement for
            // level 3.
            if (m_selectedItemStat.Level < 5)
            {
                bigUpgradesPicNum = (int)m_selectedItemStat.Type * 5 + m_selectedItemStat.Level;

                m_textUpgradePriceCrowns.Value = m_upgrades[m_nSelectedItemNum].GetStatPriceCrowns(m_selectedItemStat.Type, 
                                                        m_selectedItemStat.Level).ToString();
                m_textUpgradePriceCrowns.ResizeToFitTextFix();
                
                m_textUpgradePriceDiamonds.Value = m_upgrades[m_nSelectedItemNum].GetStatPriceDiamonds(m_selectedItemStat.Type, 
                                                        m_selectedItemStat.Level).ToString();
                m_textUpgradePriceDiamonds.ResizeToFitTextFix();
                
                m_textNextUpgradeTitle.Value = m_upgrades[nSelectedItemNum].StatNames[m_nSelectedStatNum] +
                                                " " + (m_selectedItemStat.Level + 1);
                UpdateLvlRequirement(m_upgrades[nSelectedItemNum].GetStatLvlRequirement(m_selectedItemStat.Type,
                                                                                        m_selectedItemStat.Level));
            }
            else
            {
                // At level 5 the preview shows the last icon of that stat, type × 5 + 4, with the
                // current level. The prices and the requirement are left as they were.
                bigUpgradesPicNum = (int)m_selectedItemStat.Type * 5 + m_selectedItemStat.Level - 1;
                
                m_textNextUpgradeTitle.Value = m_upgrades[nSelectedItemNum].StatNames[m_nSelectedStatNum] +
                                                " " + (m_selectedItemStat.Level);
            }
                                                                                        
            m_textNextUpgradeTitle.ResizeToFitTextFix();
    
            m_spriteNextUpgrade.Texture = m_texBigUpgradeIcons[bigUpgradesPicNum];
            m_spriteNextUpgrade.ResizeToTextureFix();
            
            if (m_selectedItemStat != null)
                m_spriteNextUpgrade.CenterPos = m_vNextUpgradePicOffsets[bigUpgradesPicNum] +
                                        new Vector2(0, m_spritePanelBackground.CenterPos.y);
            
            m_textNextUpgradeDescription.SetText(m_vDescriptionPos, m_vMaxDescription, 
                                                    m_upgrades[nSelectedItemNum].StatDescriptions[m_nSelectedStatNum]);
        }
        else
        {
            // A locked item shows the unlock picture, the unlock prices and the unlock star
            // requirement, under the title "Unlock".
            m_spriteNextUpgrade.Texture = m_texUnlockItem;
            m_spriteNextUpgrade.ResizeToTextureFix();
            
            m_textUpgradePriceCrowns.Value = m_upgrades[nSelectedItemNum].UnlockPriceCrowns.ToString();
            m_textUpgradePriceCrowns.ResizeToFitTextFix();
            
            m_textUpgradePriceDiamonds.Value = m_upgrades[nSelectedItemNum].UnlockPriceDiamonds.ToString();
            m_textUpgradePriceDiamonds.ResizeToFitTextFix();
            
            UpdateLvlRequirement(m_upgrades[nSelectedItemNum].UnlockLvlRequirement);
            
            m_textNextUpgradeTitle.Value = "Unlock";
            m_textNextUpgradeTitle.ResizeToFitTextFix();
        }
    }

    /// <summary>
    /// Compares the player's Order stars with the requirement. Example: with 8 stars and a
    /// requirement of 10, the badge shows "10", the crown button gets its disabled texture and
    /// leaves the group. The diamond button is not affected either way.
    /// </summary>
    protected void UpdateLvlRequirement(int nLvlRequirement)
    {
        if (Game.SharedState.PlayerOrderStars >= nLvlRequirement)
        {
            m_spriteLvlRequirement.Alpha = 0;
            m_textLvlRequirement.Alpha = 0;
            
            m_spriteBtnBuyWithCrowns.Texture = m_texBtnBuyWithCrownsEnabled;
            m_spriteBtnBuyWithCrowns.ResizeToTextureFix();
            if(!m_relatedButtons.AllButtonsList.Contains(m_btnBuyWithCrowns))
                m_relatedButtons.Add(m_btnBuyWithCrowns);
        }
        else
        {
            m_spriteLvlRequirement.Alpha = 1;
            m_textLvlRequirement.Alpha = 1;
            
            m_textLvlRequirement.Value = nLvlRequirement.ToString();
            m_textLvlRequirement.ResizeToFitTextFix();

            m_spriteBtnBuyWithCrowns.Texture = m_texBtnBuyWithCrownsDisabled;
            m_spriteBtnBuyWithCrowns.ResizeToTextureFix();
            if(m_relatedButtons.AllButtonsList.Contains(m_btnBuyWithCrowns))
                m_relatedButtons.Remove(m_btnBuyWithCrowns);
        }
        
        // Resets the group after its buttons may have changed.
        m_relatedButtons.Reset();
    }
    
    /// <summary>
    /// Sets the lock flag from the selected item's Available.
    /// </summary>
    protected void UpdateBuyButton(int nSelectedItemNum)
    {
        if (m_SelectedItemData.Available)
        {
            UnlockItem();
        }
        else
        {
            LockItem();
        }
    }
    
    /// <summary>
    /// Runs every frame. It reads the centered item's data and the selected stat, and moves the
    /// highlight to that row. The panel, item name, description and enchantment model are redone
    /// only when the item number changes. The buy button visibility and the camera are refreshed
    /// every time.
    /// </summary>
    protected void UpdateSelectedItem()
    {
        if (m_marketplace.CenterItem != EMarketplaceItem.Unknown)
        {
            //itemClicked is the active item's number (like 0, 1, 2 etc.)
            m_SelectedItemData = Game.SharedState.ItemManager.GetItemData(m_marketplace.CenterItem);
            // Item numbers come from casting the item's MarketItem. They index m_upgrades and
            // m_cameraObjects alike, so both must follow the EMarketplaceItem order.
            int itemClicked = (int)m_SelectedItemData.MarketItem;
            
            m_selectedItemStat = m_SelectedItemData.Stats[m_nSelectedStatNum];

            m_spriteUpgradeSelection.CenterPos = m_rectUpgradeAreas[m_nSelectedStatNum].center;
            
            if (itemClicked != m_nSelectedItemNum)
            {
                if (m_enchantModel != null)
                {
                    // The enchantment is taken off the previous model before a new model is picked
                    // for the new item.
                    m_enchantModel.Soul.RemoveEnchantment();
                    m_enchantModel.Soul.HideGUI();
                }
                
                m_nSelectedItemNum = itemClicked;
                
                UpdateUpgrades(itemClicked);
                UpdateBuyButton(itemClicked);
            
                m_textItemName.Value = m_upgrades[itemClicked].Name;
                m_textItemName.ResizeToFitTextFix();
                
                m_textNextUpgradeDescription.SetText(m_vDescriptionPos, m_vMaxDescription, 
                                    m_upgrades[itemClicked].StatDescriptions[m_nSelectedStatNum]);
                
                // Each enchantment item shows its effect on the nearest Order building of a fixed
                // kind, searched from that item's camera position. Other items leave
                // m_enchantModel unchanged.
                switch (m_marketplace.CenterItem)
                { 
                    case EMarketplaceItem.Enchantment_Armour:
                        m_enchantModel = m_world.LevelObjs.FindNearestLevelObjToPos(m_cameraObjects[itemClicked].transform.position, 
                                                                    ELevelObj.Castle, ESide.Order);
                        m_enchantModel.Soul.ApplyEnchantment(EEnchantment.Armour);
                        break;
                    case EMarketplaceItem.Enchantment_Repair:
                        m_enchantModel = m_world.LevelObjs.FindNearestLevelObjToPos(m_cameraObjects[itemClicked].transform.position,
                                                                    ELevelObj.Cottage, ESide.Order);
                        m_enchantModel.Soul.ApplyEnchantment(EEnchantment.Repair);
                        break;
                    case EMarketplaceItem.Enchantment_Explosives:
                        m_enchantModel = m_world.LevelObjs.FindNearestLevelObjToPos(m_cameraObjects[itemClicked].transform.position, 
                                                                    ELevelObj.GuardTower, ESide.Order);
                        m_enchantModel.Soul.ApplyEnchantment(EEnchantment.Explosives);
                        break;
                    case EMarketplaceItem.Enchantment_DoubleEffort:
                        m_enchantModel = m_world.LevelObjs.FindNearestLevelObjToPos(m_cameraObjects[itemClicked].transform.position, 
                                                                    ELevelObj.Cottage, ESide.Order);
                        m_enchantModel.Soul.ApplyEnchantment(EEnchantment.DoubleEffort);
                        break;
                }
            }
        
            // The buy buttons are hidden while a message box is open or when the stat is at level
            // 5, and shown otherwise. The guards in the two methods keep repeated calls from doing
            // anything.
            if (m_messageBox.Visible || m_selectedItemStat == null || 
                (m_selectedItemStat.Level >= 5))
                HideBuyButtonsAndPrice();
            else
                ShowBuyButtonsAndPrice();
            
            // The main camera copies the item camera's position and rotation every frame, so it
            // snaps straight to the item with no transition.
            m_cameraMain.transform.position = m_cameraObjects[itemClicked].transform.position;
            m_cameraMain.transform.rotation = m_cameraObjects[itemClicked].transform.rotation;
            
            m_nCurrentCamera = itemClicked;
            m_nSelectedItemNum = itemClicked;
        }
    }
 
    /// <summary>
    /// Per-frame order: the marketplace moves first so its panel position is current, then the
    /// upgrade panel, the helper and the selection that depends on the centered item. Input, level
    /// object GUIs and the currency boxes follow.
    /// </summary>
    public override void UpdateWorld (World world, float fDeltaTime)
    {
        base.UpdateWorld(world, fDeltaTime);
        
        m_marketplace.Update(fDeltaTime);
        UpdatePanel(fDeltaTime);

        m_Helper.Update(fDeltaTime);
        
        UpdateSelectedItem();
        
        // The loading text's alpha follows the fade's visual phase; the text is only updated when
        // one has been set.
        if (m_textLoading != null)
            m_textLoading.Alpha = m_fade.VisualPhase.Value;
        
        m_shopInput.Update(fDeltaTime);
        
        //LevelObj GUI
        foreach (LevelObjModel obj in world.LevelObjs.ListAll)
        {
            LevelObjSoul lvlSoul = obj.Soul;
            lvlSoul.UpdateGUI(fDeltaTime);
        }
        m_currencyBoxes.Update(fDeltaTime);
    }
        
    #endregion
}
