/*
 * Runs the campaign map stage: it registers the stage's textures, builds a scrollable map whose
 * unlocked battle markers are joined by dashed curved paths, and drives the back, shop and honours
 * buttons, the battle description and honours panels, the currency boxes and a screen fade. The
 * game calls AddGUITextures first, then SetupWorld, which rebuilds every object and clears state
 * left over from a previous visit, then UpdateWorld once per frame. Taps reach the handlers
 * through RelatedButtons groups. Leaving the map is deferred: clicking back or play starts a
 * fade-out, and only when the fade finishes are the scene-loading handlers run through the
 * buttons' manual action events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

// CampaignMap
//  + Stage subclass
public class CampaignMap : Stage
{
    /// <summary>
    /// Offsets that bend the dashed path between two battle markers, plus the phase spacing between
    /// dashes along it.
    /// </summary>
    public class SplineMod
    {
        public SplineMod(Vector2 v1, Vector2 v2, float i)
        {
            a = v1;
            b = v2;
            interval = i;
        }

        /// <summary>
        /// a is added to the path's start point and b to its end point to form the two middle
        /// points of a Spline.
        /// </summary>
        public Vector2 a, b;
        /// <summary>
        /// Phase step between dashes in CreateSplineBetweenTiles, also used as the look-ahead
        /// distance for each dash's rotation.
        /// </summary>
        public float interval;
    }

    /// <summary>
    /// Four points describing one curved path; Global.Math.GetSplinePos reads them to give the
    /// position at a phase value.
    /// </summary>
    public class Spline
    {
        public Spline(Vector2 start, Vector2 end, SplineMod modifier)
        {
            vStart = start;
            vEnd = end;
            // Middle points are relative offsets from the ends, so a SplineMod with zero offsets
            // puts both middle points on the ends themselves.
            vMid1 = start + modifier.a;
            vMid2 = end + modifier.b;
        }

        public Vector2 vStart;
        public Vector2 vEnd;
        public Vector2 vMid1;
        public Vector2 vMid2;
    }

    // Resources managed through Unity editor UI
    public TextAsset m_fontLoadingAsset = null;
    public Texture2D m_texLoadingFont = null;
    /// <summary>
    /// Built from the TextAsset and texture above on the first SetupWorld only; SetupInitialValues
    /// leaves both fonts alone, so later visits reuse them.
    /// </summary>
    protected AngelFont m_fontLoading;

    public TextAsset m_fontMainAsset = null;
    public Texture2D m_texMainFont = null;
    protected AngelFont m_fontMain;

    public Texture2D m_texPureWhite = null;
    public Texture2D m_texBackground = null;
    public Texture2D m_texBtnBack = null;
    public Texture2D m_texBtnReplay = null;
    public Texture2D m_texBtnShop = null;
    public Texture2D m_texBtnHonours = null;
    public Texture2D m_texLoading = null;
    /// <summary>
    /// Every texture array is walked with foreach in AddGUITextures, so each one must be assigned
    /// in the editor or registration throws.
    /// </summary>
    public Texture2D[] m_texCurrencyPics = null;
    public Texture2D[] m_texBattleDescriptionPanelPics = null;
    public Texture2D[] m_texHonoursPanelPics = null;
    public Texture2D[] m_texMsgBoxPics = null;
    public Texture2D[] m_texBattleMarkerPics = null;

    public AudioClip m_sndMenuClick = null;
    public AudioClip m_sndPlayGame = null;
    public AudioClip m_musicPause = null;
    public AudioClip m_musicCampaign = null;

    // Sprite2Ds used in game
    protected Sprite2D m_spriteBackground;
    protected Sprite2D m_spriteBack;
    /// <summary>
    /// One marker per unlocked battle, so it holds m_nAvailableBattles entries, fewer than
    /// m_vBattleMarkerPos when battles are still locked.
    /// </summary>
    protected List<BattleMarker> m_BattleMarkers;

    // Related Buttons
    protected RelatedButtons m_BattleButtons;

    // Buttons
    protected List<Vector2> m_vBattleMarkerPos = new List<Vector2>();
    /// <summary>
    /// Entry i holds the dashes between marker i and marker i+1; there is one fewer list than
    /// unlocked markers.
    /// </summary>
    protected List<List<Sprite2D>> m_spriteSplinesBetweenBattles = new List<List<Sprite2D>>();
    /// <summary>
    /// Unscrolled centre of every dash, parallel to m_spriteSplinesBetweenBattles, captured once
    /// after the dashes are created; UpdateMap adds the scroll offset to these each frame.
    /// </summary>
    protected List<List<Vector2>> m_vSpinesBetweenBattlesPos = new List<List<Vector2>>();
    protected List<SplineMod> m_vSplineMods = new List<SplineMod>();
    /// <summary>
    /// Holds the back button and the description panel's play button; its click handler either
    /// closes a panel or starts the fade that leads to leaving the stage.
    /// </summary>
    protected RelatedButtons m_stageControlButtons;
    /// <summary>
    /// Handed to the message box and updated every frame, but SetupWorld adds no buttons to it
    /// directly.
    /// </summary>
    protected RelatedButtons m_messageBoxButtons;
    /// <summary>
    /// Holds the shop and honours buttons; they are removed while a panel is open and re-added by
    /// UpdateWorld when both panels are closed.
    /// </summary>
    protected RelatedButtons m_preloadedStageControlButtons;
    protected int m_nMapCount = 0;
    
    protected Button m_btnBack;
    protected Button m_btnShop;
    protected Button m_btnHonours;
    protected Fade m_fade;

    protected TextureManager m_textureManager;
    protected World m_world;

    protected Text m_textLoading;

    protected CurrencyBoxes m_currencyBoxes;
    protected BattleDescriptionPanel m_descriptionPanel;
    protected HonoursPanel m_honoursPanel;
    protected MessageBox m_messageBox;
    /// <summary>
    /// Background centre when the scroll is zero; UpdateMap adds m_vScrollPos to it every frame.
    /// </summary>
    protected Vector2 m_vStartingMapOffset = new Vector2(1024.0f * Stage.FixX, 614.0f * Stage.FixY);
    /// <summary>
    /// Current map scroll, always kept between the Scroll min and max values by ClampScrollPos.
    /// </summary>
    protected Vector2 m_vScrollPos =  new Vector2(0.0f, 0.0f);
    protected Vector2 m_vScrollDelta =  new Vector2(0.0f, 0.0f);
    /// <summary>
    /// Stylus position from the previous frame of a drag; the difference to the current position is
    /// the scroll delta.
    /// </summary>
    protected Vector2 m_vScrollPreviousPos =  new Vector2(0.0f, 0.0f);
    protected bool m_bScroll = false;
    /// <summary>
    /// Sum of the absolute x and y movement of the current drag, cleared when the stylus is lifted.
    /// </summary>
    protected float m_fScrollDistance = 0.0f;

    /// <summary>
    /// Count of unlocked battles, set by SetupBattleButtons; SetupWorld and UpdateMap index marker
    /// lists below this count.
    /// </summary>
    protected int m_nAvailableBattles = 0;

    // Honours scroll
    protected float m_fHonourScrollPos = 0.0f;

    // Show back button phase
    protected Phase m_BackButtonPhase = new Phase();  // 0 to 1
    /// <summary>
    /// Chooses between the show animation, with its delay, and the hide branch in GetBackButtonPos
    /// and UpdateBackButton.
    /// </summary>
    protected bool m_bShowBackButton = true;

    // enum for z depth layers
    public enum EDepth : int
    {
        /// <summary>
        /// Values are cast to int and assigned to each object's Depth; they run in order from the
        /// map background through paths, markers, panels, buttons and message box to the fade and
        /// what sits above it.
        /// </summary>
        D00_Default,            // default stage depth
        D01_CampaignMap,
        D02_BattlePaths,
        D03_BattleMarkers,
        D04_Stars,
        D05_Overlay,
        D06_PanelFrame,
        D07_PanelBanners,
        D08_PanelItemsLow,
        D09_PanelItemsMid,
        D10_PanelItemsTop,
        D11_Buttons,
        D12_CurrencyBoxes,
        D13_CurrencyButtons,
        D14_MessageBox,
        D15_MessageText,
        D16_Fade,
        D17_AboveFade,
        D18_Topmost,            // overlay stage depth
        D18_Last,               // top stage depth
        MAX,                    // should be last
    };

    // <summary>
    // Add Texture2Ds belonging to the stage to the Game TextureManager
    // Store a reference of the TextureManager locally
    //
    // </summary>
    // <param name="manager"></param>
    public override void AddGUITextures(TextureManager manager)
    {
        // Kept so the stage can reach the manager later; nothing else in the stage asks the game
        // for it.
        m_textureManager = manager;

        // Plain white texture
        manager.WhiteTexture = m_texPureWhite;
        // The pure white texture is registered as the manager's shared white texture as well as an
        // ordinary GUI texture; it is also the texture of every path dash.
        manager.AddGUITexture(m_texPureWhite);

        manager.AddGUITexture(m_texBackground);

        // Each array is registered element by element; a null array throws here.
        foreach (Texture2D texture in m_texCurrencyPics)
        {
            manager.AddGUITexture(texture);
        }

        foreach (Texture2D texture in m_texBattleDescriptionPanelPics)
        {
            manager.AddGUITexture(texture);
        }
        foreach (Texture2D texture in m_texHonoursPanelPics)
        {
            manager.AddGUITexture(texture);
        }
        foreach (Texture2D texture in m_texMsgBoxPics)
        {
            manager.AddGUITexture(texture);
        }
        foreach (Texture2D texture in m_texBattleMarkerPics)
        {
            manager.AddGUITexture(texture);
        }
        manager.AddGUITexture(m_texBtnShop);
        manager.AddGUITexture(m_texBtnHonours);
        manager.AddGUITexture(m_texBtnReplay);
        manager.AddGUITexture(m_texLoadingFont);
        manager.AddGUITexture(m_texMainFont);
        manager.AddGUITexture(m_texLoading);
		// The back button texture goes into the atlas instead of the plain GUI list, and
		// BuildAtlas must come after every AddTextureForAtlas call.
		manager.AddTextureForAtlas(m_texBtnBack);
		manager.BuildAtlas();
    }

    // <summary>
    // Initialise member attributes
    // </summary>
    public void SetupInitialValues()
    {
        // Replaces lists and drops references to the previous visit's sprites, buttons and panels
        // so a new SetupWorld starts from empty collections instead of appending to old ones.
        m_BackButtonPhase = new Phase();

        m_vBattleMarkerPos = new List<Vector2>();
        m_BattleMarkers = null;
        m_spriteSplinesBetweenBattles = new List<List<Sprite2D>>();
        m_vSpinesBetweenBattlesPos = new List<List<Vector2>>();
        m_vSplineMods = new List<SplineMod>();
        m_BattleButtons = null;
        m_stageControlButtons = null;
        m_preloadedStageControlButtons = null;
        m_messageBoxButtons = null;

        m_nMapCount = 0;
        m_btnBack = null;
        m_btnShop = null;
        m_btnHonours = null;
        m_fade = null;

        m_currencyBoxes = null;
        m_messageBox = null;

        m_vScrollPos = new Vector2(0.0f, 0.0f);

        m_vStartingMapOffset = new Vector2(1024.0f * Stage.FixX, 614.0f * Stage.FixY);

        m_nAvailableBattles = 0;
    }

    /// <summary>
    /// Fills the marker position and path modifier tables, scales the positions to the screen,
    /// creates one BattleMarker per unlocked battle, links neighbours with dashed paths and records
    /// the dashes' unscrolled positions for UpdateMap.
    /// </summary>
    public void SetupBattleButtons(World world)
    {
        // The number of reachable battles is one more than the number completed, capped at the map
        // count. For example, 3 completed of 20 maps gives 4 markers, and 20 completed of 20 gives
        // 20; with none completed, only the tutorial battle is unlocked, and the index
        // m_nAvailableBattles-1 used by SetupWorld is 0. This value is also the upper bound for
        // indexing m_vBattleMarkerPos and m_BattleMarkers.
        m_nAvailableBattles = (Game.SharedState.OrderCompletedMaps.Count + 1 > Global.Consts.CampaignMaps.Count)
            ? Global.Consts.CampaignMaps.Count
            : Game.SharedState.OrderCompletedMaps.Count + 1;

        // Marker positions loaded in
        m_vBattleMarkerPos.Add(new Vector2(284.0f, 1060.0f));                                        // Marker 0
        // The modifier added at index i shapes the path from marker i to marker i+1; this first
        // one is scaled by FixX and FixY like the positions, the rest are used as written.
        m_vSplineMods.Add(new SplineMod(new Vector2(100.0f * Stage.FixX, 80.0f * Stage.FixY), new Vector2(-100.0f * Stage.FixX, 10.0f * Stage.FixY), 0.2f));
        m_vBattleMarkerPos.Add(new Vector2(471.0f, 997.0f));                                         // Marker 1
        m_vSplineMods.Add(new SplineMod(new Vector2(200.0f, -60.0f), new Vector2(100.0f, 70.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(371.0f, 821.0f));                                         // Marker 2
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(415.0f, 629.0f));                                         // Marker 3
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(360.0f, 445.0f));                                         // Marker 4
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(490.0f, 330.0f));                                         // Marker 5
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(645.0f, 290.0f));                                         // Marker 6
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(830.0f, 320.0f));                                         // Marker 7
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(960.0f, 445.0f));                                         // Marker 8
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(960.0f, 655.0f));                                         // Marker 9
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(975.0f, 860.0f));                                         // Marker 10
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(1140.0f, 995.0f));                                         // Marker 11
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(1370.0f, 1025.0f));                                         // Marker 12
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(1585.0f, 925.0f));                                         // Marker 13
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(1550.0f, 705.0f));                                         // Marker 14
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(1415.0f, 555.0f));                                         // Marker 15
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(1310.0f, 440.0f));                                         // Marker 16
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(1355.0f, 265.0f));                                         // Marker 17
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(1595.0f, 230.0f));                                         // Marker 18
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));
        m_vBattleMarkerPos.Add(new Vector2(1745.0f, 395.0f));                                         // Marker 19
        m_vSplineMods.Add(new SplineMod(new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.0f), 0.1f));

        // Marker positions adjusted
        for (int i = 0; i < m_vBattleMarkerPos.Count; i++)
        {
            // Positions are authored for a reference layout and scaled by FixX and FixY here; for
            // example, marker 1 at (471, 997) with both factors 0.5 becomes (235.5, 498.5).
            m_vBattleMarkerPos[i] = new Vector2(m_vBattleMarkerPos[i].x * Stage.FixX, m_vBattleMarkerPos[i].y * Stage.FixY);
        }

        // Loop to generate map markers
        Vector2 vPrevBattleMarkerPos = new Vector2(0.0f, 0.0f);
        // Width and height given to each path dash sprite.
        Vector2 vSplineMarkerDim = new Vector2(10.0f, 15.0f);

        m_BattleMarkers = new List<BattleMarker>();
        for (int i = 0; i < m_nAvailableBattles; i++)
        {
            // Battles are completed in order, so every unlocked marker except possibly the last is
            // shown as completed; with 3 completed, markers 0 to 2 are completed and marker 3 is
            // open.
            bool bCompleted = (i < Game.SharedState.OrderCompletedMaps.Count);
            // Each marker gets its index and registers with m_BattleButtons, so m_BattleButtons
            // must exist before this method runs.
            BattleMarker battleMarker = new BattleMarker(world, Game, m_BattleButtons, i, m_texBattleMarkerPics, m_vBattleMarkerPos[i], bCompleted);
            m_BattleMarkers.Add(battleMarker);
            // The zero vector marks that no previous marker exists yet, so the first marker gets
            // no incoming path.
            if (vPrevBattleMarkerPos != new Vector2(0.0f, 0.0f))
            {
                // At marker i the path runs from marker i-1 using modifier i-1; four unlocked
                // markers give three paths.
                Spline BattleSpline = new Spline(vPrevBattleMarkerPos, m_vBattleMarkerPos[i], m_vSplineMods[i - 1]);
                m_spriteSplinesBetweenBattles.Add(CreateSplineBetweenTiles(m_texPureWhite, BattleSpline, vSplineMarkerDim, m_vSplineMods[i - 1].interval));
            }

            vPrevBattleMarkerPos = m_vBattleMarkerPos[i];
        }

        // Dash centres are copied after creation so UpdateMap can rebuild each position as base
        // plus scroll without drift.
        foreach (List<Sprite2D> spriteList in m_spriteSplinesBetweenBattles)
        {
            List<Vector2> vList = new List<Vector2>();

            foreach (Sprite2D sprite in spriteList)
            {
                vList.Add(sprite.CenterPos);
            }

            m_vSpinesBetweenBattlesPos.Add(vList);
        }
    }

    // <summary>
    // Called by Game when adding the game to the stage
    // Used to instance game objects and set default values into objects in the scene
    // SetupWorld will most likely need the references of the shared objects
    // Make sure textures for the stage are added to the Game TextureManager before using those textures
    // </summary>
    // <param name="world"></param>
    public override void SetupWorld(World world)
    {
        // Allow GC to free objects created for previous map
        SetupInitialValues();

        // Called after SetupInitialValues so the base stage setup sees the reset fields; m_world
        // must be set before CreateSplineBetweenTiles uses it.
        base.SetupWorld(world);
        m_world = world;

        // Campaign map music
        if (Game.MusicSource.clip != m_musicCampaign)
        {
            // The clip is only replaced when it differs, so returning from the shop keeps the
            // campaign music playing without restarting.
            Game.MusicSource.clip = m_musicCampaign;
            Game.MusicSource.Play();
        }

        // Create background Sprite2D
        m_spriteBackground = world.Sprites.Create();
        m_spriteBackground.Texture = m_texBackground;
        m_spriteBackground.ResizeToTextureFix();
        m_spriteBackground.Depth = (int)EDepth.D01_CampaignMap;
        
        // One time assignment of loading font files
        if (m_fontLoading == null)
        {
            m_fontLoading = new AngelFont();
            m_fontLoading.Load(m_fontLoadingAsset);
        }
        if (m_fontMain == null)
        {
            m_fontMain = new AngelFont();
            m_fontMain.Load(m_fontMainAsset);
        }

        //--------------------
        // Back Button Control
        //--------------------

        // Create button Sprite2D
        m_spriteBack = world.Sprites.Create();
        m_spriteBack.Texture = m_texBtnBack;
        m_spriteBack.ResizeToTextureFixNoStretch();
        m_spriteBack.Depth = (int)EDepth.D11_Buttons;
        // GetBackButtonPos with a zero phase returns the off-screen start point, so the button
        // slides in from the left.
        m_spriteBack.CenterPos = GetBackButtonPos();
        m_btnBack = ButtonFactory.CreateMainMenuButton(m_spriteBack);
        // The back button uses ManualActionEvent, so BackButtonAction runs only when the stage
        // control group raises it after the fade, not on the tap itself.
        m_btnBack.ManualActionEvent += new EventHandler(BackButtonAction);
        
        // Honours button
        Sprite2D spriteShop = world.Sprites.Create();
        spriteShop.Texture = m_texBtnHonours;
        spriteShop.ResizeToTextureFixNoStretch();
        spriteShop.Depth = (int)EDepth.D11_Buttons;
        // Honours and shop buttons sit side by side at the same height, 140 reference units apart.
        spriteShop.CenterPos = new Vector2((585.0f) * Stage.FixX, 430.0f * Stage.FixY);
        m_btnHonours = ButtonFactory.CreateMainMenuButton(spriteShop);
        m_btnHonours.OnClickEvent += new EventHandler(ButtonHonoursAction);
        
        // Shop button
        Sprite2D spriteShops = world.Sprites.Create();
        spriteShops.Texture = m_texBtnShop;
        spriteShops.ResizeToTextureFixNoStretch();
        spriteShops.Depth = (int)EDepth.D11_Buttons;
        spriteShops.CenterPos = new Vector2((725.0f) * Stage.FixX, 430.0f * Stage.FixY);
        m_btnShop = ButtonFactory.CreateMainMenuButton(spriteShops);
        m_btnShop.OnClickEvent += new EventHandler(ButtonShopAction);

        // Create related buttons collection
        m_stageControlButtons = new RelatedButtons(Game.Stylus);
        // The play button is added to this group further down, once the description panel exists.
        m_stageControlButtons.Add(m_btnBack);
        m_stageControlButtons.OnClickEvent += new EventHandler(OnStageControlClick);
        // Each group and the fade are updated through the stage's UpdateEvent, so their Update
        // runs every frame alongside UpdateWorld.
        UpdateEvent += new EventHandler(m_stageControlButtons.Update);

        m_messageBoxButtons = new RelatedButtons(Game.Stylus);
        UpdateEvent += new EventHandler(m_messageBoxButtons.Update);
        
        m_preloadedStageControlButtons = new RelatedButtons(Game.Stylus);
        m_preloadedStageControlButtons.Add(m_btnShop);
        m_preloadedStageControlButtons.Add(m_btnHonours);
        UpdateEvent += new EventHandler(m_preloadedStageControlButtons.Update);

        // Create description panel
        m_descriptionPanel = new BattleDescriptionPanel(world,Game,m_stageControlButtons,m_texBattleDescriptionPanelPics,m_fontMain,m_texMainFont);
        // Play also works through ManualActionEvent: the tap starts the fade in
        // OnStageControlClick and ButtonPlayAction loads the level after it.
        m_descriptionPanel.BtnPlay.ManualActionEvent += new EventHandler(ButtonPlayAction);
        
        m_stageControlButtons.Add(m_descriptionPanel.BtnPlay);

        // Create messagebox
		string[] MsgBoxText = { "BUY THIS UPGRADE?", "Buy this upgrade for 999 Diamonds?", "Cancel", "Buy" };
        // The message box gets the otherwise empty message box button group and its own depth
        // layer.
        m_messageBox = new MessageBox(world, Game, m_messageBoxButtons, m_texMsgBoxPics, m_fontMain, m_texMainFont, (int)EDepth.D14_MessageBox);
        
        // Create currency panels
        m_currencyBoxes = new CurrencyBoxes(world, Game, m_texCurrencyPics,m_fontMain,m_texMainFont,(int)EDepth.D12_CurrencyBoxes);

        // Create honour panel
        m_honoursPanel = new HonoursPanel(world, Game, m_texHonoursPanelPics, m_fontMain, m_texMainFont);

        // Create related buttons collection
        m_BattleButtons = new RelatedButtons(Game.Stylus);

        // Create battle icons
        SetupBattleButtons(world);

        // Focus screen on latest battle available
        Vector2 vBattlePos = -m_vBattleMarkerPos[m_nAvailableBattles-1] + new Vector2(Screen.width/2, Screen.height / 2 );
        // SetupInitialValues left the scroll at zero, so this simply clamps the offset that puts
        // the newest marker at the screen centre; a scaled marker at (960, 655) on a 1280 by 720
        // screen gives (-320, -295) before clamping.
        m_vScrollPos = ClampScrollPos(m_vScrollPos, vBattlePos);

        // Battle marker clicks are subscribed only after the markers exist and the starting scroll
        // is set.
        m_BattleButtons.OnClickEvent += new EventHandler(OnBattleButtonClick);
        UpdateEvent += new EventHandler(m_BattleButtons.Update);

        // Create fade screening rectangle
        Rectangle2D rectFade = world.Rectangles.Create();
        // The fade rectangle covers the full screen and starts transparent so fading in begins
        // from a clear frame.
        rectFade.ResizeToFullScreen();
        rectFade.Alpha = 0.0f;
        rectFade.Depth = (int)EDepth.D16_Fade;
        m_fade = new Fade(rectFade);

        // Attach fade events to the controls
        m_fade.FinishedEvent += new EventHandler(OnFadeFinished);
        // FinishedEvent drives OnFadeFinished, which releases the deferred back or play action
        // once a fade-out completes.
        UpdateEvent += new EventHandler(m_fade.Update);

        // Set unselected difficulty
        Game.SharedState.Difficulty = -1.0f;

        // Start fading into the stage
        m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeIn);
    }

    /// <summary>
    /// Walks a Phase from its minimum to its maximum in steps of fSpacing, creating one rotated
    /// dash sprite per step; no dash is made at the minimum, and the loop ends once the maximum is
    /// reached, so the path's end points stay clear for the markers.
    /// </summary>
    public List<Sprite2D> CreateSplineBetweenTiles(Texture2D texMarker, Spline spline, Vector2 vMarkerDimensions, float fSpacing)
    {
        List<Sprite2D> spriteList = new List<Sprite2D>();

        Phase phase = new Phase();
        while (phase.IsAtMax() == false)
        {
            // The first step is skipped so no dash sits on the starting marker.
            if (phase.IsAtMin() == false)
            {
                Sprite2D marker = m_world.Sprites.Create();
                marker.Texture = texMarker;
                marker.Width = vMarkerDimensions.x;
                marker.Height = vMarkerDimensions.y;
                marker.Depth = (int)EDepth.D02_BattlePaths;
                // Position along the curve for the current phase.
                marker.CenterPos = Global.Math.GetSplinePos(spline, phase.Value);
                // A point one spacing further along gives the direction the dash should face.
                Vector2 vPosA = Global.Math.GetSplinePos(spline, phase.Value + fSpacing);
                float fAngle = Global.Math.FindRotationAroundZ(marker.CenterPos, vPosA);
                // The helper returns degrees; the value is negated and converted to radians for
                // the sprite's Rotation.
                marker.Rotation = Mathf.Deg2Rad * -fAngle;
                spriteList.Add(marker);
            }

            // A spacing of zero or less would never reach the maximum, so each SplineMod interval
            // must be positive.
            phase.Increment(fSpacing);
        }

        return spriteList;
    }

    /// <summary>
    /// Raises the stage control click exactly as a tap on the back button would, so it closes an
    /// open panel or starts the fade-out.
    /// </summary>
    public void ClickBackButton()
    {
        m_stageControlButtons.SafeRaiseOnClickEvent(m_btnBack);
    }

    // <summary>
    // Related buttons control
    // </summary>
    protected void ButtonPlayAction(object sender, EventArgs e)
    {
        // Get the event arguments to find out which Button was clicked
        RelatedButtons.ButtonSelectedEventArgs Selected =
            e as RelatedButtons.ButtonSelectedEventArgs;
        
        // The selected button is the description panel's play button, whose FloatValue holds the
        // map index copied from the clicked battle marker.
        Button button = Selected.GetSelectedButton();

        // The music switches to the pause track before the gameplay level loads.
        Game.MusicSource.clip = m_musicPause;
        Game.MusicSource.Play();

        // Start map
        Game.SharedState.TotalSecondsMainMenu += Time.timeSinceLevelLoad;

        // FloatValue is truncated to an int; a value of 3.0 gives map 3.
        Game.SharedState.MapNumber = (int)button.FloatValue;

        if (Game.SharedState.Side == ESide.Order)
        {
            Game.SharedState.NextStageName = "GameplayOrder";

            // On the Order side map 0 loads the tutorial scene "TutorialOrderMap0"; any other map
            // n loads "StoryOrderMapn".
            if ((int)button.FloatValue == 0)
            {
                Application.LoadLevel("TutorialOrderMap" + (int)button.FloatValue);
            }
            else
            {
                Application.LoadLevel("StoryOrderMap" + (int)button.FloatValue);
            }
        }
        else
        {        
            Game.SharedState.NextStageName = "GameplayChaos";

            // The Chaos side has no tutorial branch, so map 0 loads "StoryChaosMap0".
            Application.LoadLevel("StoryChaosMap" + (int)button.FloatValue);
        }

        // Clears the battle marker selection so no marker stays highlighted.
        m_BattleButtons.Reset();
    }

    /// <summary>
    /// Picks the main menu scene of the current side and records it as the next stage before
    /// loading it.
    /// </summary>
    protected void BackButtonAction(object sender, EventArgs e)
    {
        if (Game.SharedState.Side == ESide.Order)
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

    /// <summary>
    /// Raising the group's manual action event is what runs the ManualActionEvent handlers attached
    /// to the back and play buttons.
    /// </summary>
    protected void OnFadeFinished(object sender, EventArgs e)
    {
        m_stageControlButtons.RaiseManualActionEvent();
    }

    /// <summary>
    /// Ease-out curve 1 - (1 - p)^2: 0 gives 0, 0.5 gives 0.75 and 1 gives 1, so movement is fast
    /// at first and slows toward the end.
    /// </summary>
    protected float GetPhaseIncrement(float phaseVal)
    {
        return 1.0f - ((1.0f - phaseVal) * (1.0f - phaseVal));
    }

    // <summary>
    // Back Button
    // </summary>
    protected Vector2 GetBackButtonPos()
    {
        // Both sides slide in from x = -240 reference units; Chaos ends at x = 70.5 and y = 413.5,
        // Order at x = 50.5 and y = 40.5.
        float endPosX, startPosX, startPosY;

        // If the game is chaos, orient button accordingly
        if (Game.SharedState.Side == ESide.Chaos)
        {
            startPosX = -240.0f * Stage.FixX;
            endPosX = 70.5f * Stage.FixX;
            startPosY = 413.5f * Stage.FixY;
        }
        else
        {
            startPosX = -240.0f * Stage.FixX;
            endPosX = 50.5f * Stage.FixX;
            startPosY = 40.5f * Stage.FixY;
        }

        // Split animation in 2 phases: theres a delay at the beginning and ease out during the second part
        // calculate when within the whole animation the second part begins
        float val = 0.0f;

        if (m_bShowBackButton)
        {
            float animationTime = Global.Consts.CampaignMaps.BackButton.ShowDuration + Global.Consts.CampaignMaps.BackButton.ShowDelay;
            // The delay becomes a fraction of the whole animation; ShowDelay 0.5 and ShowDuration
            // 1.5 give 0.25.
            float delay = Global.Consts.CampaignMaps.BackButton.ShowDelay / animationTime;

            // first phase: not visible - only visibility is animated (between 0 and 1)
            if (m_BackButtonPhase.Value <= delay)
            {
                val = 0.0f;
            }
            else // second phase: visible - change position with easing (between 0 and 1)
            {
                // Rescales the rest of the phase to 0..1; with delay 0.25 and phase 0.625 this
                // gives 0.5, eased to 0.75, and on the Order side x = -240 + 290.5 * 0.75 =
                // -22.125 reference units.
                val = (m_BackButtonPhase.Value - delay) / (1.0f - delay);
            }
        }
        else
        {
            // Delay not configured to the hide animation
            val = m_BackButtonPhase.Value;
        }

        // apply easing
        val = GetPhaseIncrement(val);

        // calculate x position from interpolation
        float resultX = Mathf.Lerp(startPosX, endPosX, val);

        // Only x is animated; y stays fixed for each side.
        return new Vector2(resultX, startPosY);
    }

    /// <summary>
    /// Advances or reverses the back button's phase and moves both the sprite and its circular hit
    /// area to the position GetBackButtonPos gives for that phase.
    /// </summary>
    protected void UpdateBackButton(float fDeltaTime)
    {
        if (m_bShowBackButton)
        {
            m_btnBack.Entity.Alpha = Global.Consts.CampaignMaps.BackButton.AlphaVisible;
            float animationTime = Global.Consts.CampaignMaps.BackButton.ShowDuration + Global.Consts.CampaignMaps.BackButton.ShowDelay;

            // The phase spans delay plus duration, matching the fractions GetBackButtonPos uses.
            m_BackButtonPhase.Increment(fDeltaTime, animationTime);

            m_btnBack.Entity.CenterPos = GetBackButtonPos();
            // The hit area is rebuilt at the new position each frame so taps follow the sliding
            // button.
            m_spriteBack.ScreenArea = new ScreenAreaCircle(GetBackButtonPos().x, GetBackButtonPos().y,Global.Consts.CampaignMaps.BackButton.Radius);

            float val = GetPhaseIncrement(m_BackButtonPhase.Value);
        }
        else
        {
            // This branch runs only while the alpha differs from AlphaHidden; it sets AlphaHidden
            // at once, so it does its work once until the alpha changes again.
            if (m_btnBack.Entity.Alpha != Global.Consts.CampaignMaps.BackButton.AlphaHidden)
            {
                m_btnBack.Entity.Alpha = Global.Consts.CampaignMaps.BackButton.AlphaHidden;
                // The hide step reverses the phase using ShowDuration alone, matching the
                // undelayed hide path in GetBackButtonPos.
                m_BackButtonPhase.Decrement(fDeltaTime, Global.Consts.CampaignMaps.BackButton.ShowDuration);

                m_btnBack.Entity.CenterPos = GetBackButtonPos();
                m_spriteBack.ScreenArea = new ScreenAreaCircle(GetBackButtonPos().x, GetBackButtonPos().y, Global.Consts.CampaignMaps.BackButton.Radius);
            }
        }

    }

    /// <summary>
    /// Back closes whichever panel is open, description first; any other click, or back with no
    /// panel open, starts the fade-out and creates the loading text.
    /// </summary>
    protected void OnStageControlClick(object sender, EventArgs e)
    {
        // Get the event arguments to find out which Button was clicked
        RelatedButtons.ButtonSelectedEventArgs Selected =
            e as RelatedButtons.ButtonSelectedEventArgs;

        Button button = Selected.GetSelectedButton();

        // Resetting the group after closing a panel clears the selection so the next back tap is
        // handled afresh.
        if (m_descriptionPanel.Visible && button == m_btnBack)
        {
            m_descriptionPanel.Visible = false;
            m_stageControlButtons.Reset();
        }
        else if (m_honoursPanel.Visible && button == m_btnBack)
        {
            m_honoursPanel.Visible = false;
            m_stageControlButtons.Reset();
        }
        else
        {
            // Set fade transition color
            m_fade.SetFadeTexture(Game.World, m_texLoading, false, true, (int)EDepth.D17_AboveFade);
            
            // Fade out to system
            m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);

            // Create loading text Text and Texts
            m_textLoading = m_world.Texts.Create();
            m_textLoading.Font = m_fontLoading;
            m_textLoading.Texture = m_texLoadingFont;
            m_textLoading.Value = "Loading...";
            m_textLoading.ResizeToFitTextFixNoStretch();
            // The loading text sits at the lower right, inset by three quarters of its width and
            // one full height.
            m_textLoading.CenterPos = new Vector2(Screen.width - m_textLoading.Width * 0.75f, Screen.height - m_textLoading.Height * 1.0f);
            m_textLoading.Colour = (Game.SharedState.Side == ESide.Order) ? Global.Consts.UI.FontColour.DarkerOrder : Global.Consts.UI.FontColour.DefaultChaos;
            m_textLoading.Depth = (int)EDepth.D17_AboveFade;
            m_textLoading.Scale = 1.0f;
            // Starts invisible; UpdateWorld then ties its alpha to the fade's visual phase so it
            // appears as the screen darkens.
            m_textLoading.Alpha = 0.0f;
        }

        // The click sound plays on every branch, including panel closes.
        Game.SoundSource.PlayOneShot(m_sndMenuClick);
    }

    /// <summary>
    /// Records which campaign map stage to come back to, by side, before switching to the shop.
    /// </summary>
    protected void ButtonShopAction(object sender, EventArgs e)
    {
        // Setup return to CampaignMap[]
        if (Game.SharedState.Side == ESide.Order)
        {
            Game.SharedState.ReturnStageName = "CampaignMapOrder";
        }
        else
        {
            Game.SharedState.ReturnStageName = "CampaignMapChaos";
        }

        // Switch to shop
        Game.FindAndSwitchToStage("Shop");
    }

    /// <summary>
    /// Hides and removes the shop and honours buttons so they can't be tapped under the honours
    /// panel; UpdateWorld restores them once both panels are closed.
    /// </summary>
    protected void ButtonHonoursAction(object sender, EventArgs e)
    {
        // Hide buttons
        m_btnShop.Entity.Alpha = 0.0f;
        m_btnHonours.Entity.Alpha = 0.0f;
        // The honours button's Initial and Selected state alphas are cleared too, so a state
        // change can't bring it back into view while hidden.
        m_btnHonours.State(Button.EStableState.Initial).Alpha = 0.0f;
        m_btnHonours.State(Button.EStableState.Selected).Alpha = 0.0f;
        m_preloadedStageControlButtons.Remove(m_btnShop);
        m_preloadedStageControlButtons.Remove(m_btnHonours);
        m_honoursPanel.Visible = true;
        // Resetting after the removals clears any selection left on the group.
        m_preloadedStageControlButtons.Reset();
    }

    // <summary>
    // Battle Control
    // </summary>
    // <param name="sender"></param>
    // <param name="e"></param>
    protected void OnBattleButtonClick(object sender, EventArgs e)
    {
        // Get the event arguments to find out which Button was clicked
        RelatedButtons.ButtonSelectedEventArgs Selected =
            e as RelatedButtons.ButtonSelectedEventArgs;

        // The clicked marker's button carries its map index in FloatValue.
        Button button = Selected.GetSelectedButton();

        // Hide buttons
        m_btnShop.Entity.Alpha = 0.0f;
        m_btnHonours.Entity.Alpha = 0.0f;
        // As with honours, the shop and honours buttons leave their group while the description
        // panel is open.
        m_preloadedStageControlButtons.Remove(m_btnShop);
        m_preloadedStageControlButtons.Remove(m_btnHonours);

        m_descriptionPanel.Visible = true;
        // The map index travels to the play button so ButtonPlayAction knows which level to load.
        m_descriptionPanel.BtnPlay.FloatValue = button.FloatValue;
        m_BattleButtons.Reset();
    }

    /// <summary>
    /// Adds an offset to a scroll position per axis but pins it to the scaled Scroll bounds; for
    /// min -500, max 0, position -490 and offset -20, the sum -510 is not above the min so x
    /// becomes -500.
    /// </summary>
    protected Vector2 ClampScrollPos(Vector2 vPos, Vector2 vOffset)
    {
        // A sum equal to or above the max is set to the max, and one equal to or below the min to
        // the min.
        if ((vPos.x + vOffset.x) < (Global.Consts.CampaignMaps.Scroll.maxScrollX * Stage.FixX))
        {
            if ((vPos.x + vOffset.x) > (Global.Consts.CampaignMaps.Scroll.minScrollX * Stage.FixX))
            {
                vPos.x += vOffset.x;
            }
            else
            {
                vPos.x = Global.Consts.CampaignMaps.Scroll.minScrollX * Stage.FixX;
            }
        }
        else
        {
            vPos.x = 	Global.Consts.CampaignMaps.Scroll.maxScrollX * Stage.FixX;
        }

        if ((vPos.y + vOffset.y) < (Global.Consts.CampaignMaps.Scroll.maxScrollY * Stage.FixY))
        {
            if ((vPos.y + vOffset.y) > (Global.Consts.CampaignMaps.Scroll.minScrollY * Stage.FixY))
            {
                vPos.y += vOffset.y;
            }
            else
            {
                vPos.y = Global.Consts.CampaignMaps.Scroll.minScrollY * Stage.FixY;
            }
        }
        else
        {
            vPos.y = Global.Consts.CampaignMaps.Scroll.maxScrollY * Stage.FixY;
        }

        return vPos;
    }

    /// <summary>
    /// Same clamping as ClampScrollPos for the honours panel's single vertical scroll value, using
    /// the HonourScroll bounds.
    /// </summary>
    protected float ClampHonourScrollPosY(float fPos, float fOffset)
    {
        if ((fPos + fOffset) < (Global.Consts.CampaignMaps.HonourScroll.maxScrollY * Stage.FixY))
        {
            if ((fPos + fOffset) > (Global.Consts.CampaignMaps.HonourScroll.minScrollY * Stage.FixY))
            {
                fPos += fOffset;
            }
            else
            {
                fPos = Global.Consts.CampaignMaps.HonourScroll.minScrollY * Stage.FixY;
            }
        }
        else
        {
            fPos = Global.Consts.CampaignMaps.HonourScroll.maxScrollY * Stage.FixY;
        }

        return fPos;
    }

    // <summary>
    // Auto scroll function
    // </summary>
    // <param name="fDeltaTime"></param>
    protected void UpdateAutoScrollSpeed(float fDeltaTime)
    {
        // If stylus is within either button scroll, or it is still scrolling and has not ended (cleared)
        if (Game.Stylus.IsDown)
        {
            // Map dragging works only with both panels closed; with the honours panel open the
            // drag scrolls the honours list vertically, and with the description panel open it
            // does nothing.
            if (m_descriptionPanel.Visible == false && m_honoursPanel.Visible == false)
            {
                // If stylus is already scrolling
                if (m_bScroll)
                {
                    // Delta is the stylus movement since the last frame of this drag.
                    m_vScrollDelta.x = Game.Stylus.PosX - m_vScrollPreviousPos.x;
                    m_vScrollDelta.y = Game.Stylus.PosY - m_vScrollPreviousPos.y;

                    m_fScrollDistance += Mathf.Abs(m_vScrollDelta.x) + Mathf.Abs(m_vScrollDelta.y);
                }
                else
                {
                    // The first frame of a press has no earlier position, so the delta is zero and
                    // only the starting point is recorded.
                    m_vScrollDelta = Vector2.zero;
                    // start scrolling only on next update, to ensure vScroll has a value
                    m_bScroll = true;
                }

                // Stored every frame while pressed, so each delta covers one frame only.
                m_vScrollPreviousPos = new Vector2(Game.Stylus.PosX, Game.Stylus.PosY);

                // If there's delta time
                if (fDeltaTime > 0)
                {
                    // Update player scroll
                    m_vScrollPos = ClampScrollPos(m_vScrollPos, m_vScrollDelta);
                }
            }
            else if (m_honoursPanel.Visible)
            {
                // If stylus is already scrolling
                if (m_bScroll)
                {
                    // Same delta tracking as the map drag; only the y part is applied below.
                    m_vScrollDelta.x = Game.Stylus.PosX - m_vScrollPreviousPos.x;
                    m_vScrollDelta.y = Game.Stylus.PosY - m_vScrollPreviousPos.y;

                    m_fScrollDistance += Mathf.Abs(m_vScrollDelta.x) + Mathf.Abs(m_vScrollDelta.y);
                }
                else
                {
                    m_vScrollDelta = Vector2.zero;
                    // start scrolling only on next update, to ensure vScroll has a value
                    m_bScroll = true;
                }

                m_vScrollPreviousPos = new Vector2(Game.Stylus.PosX, Game.Stylus.PosY);

                // If there's delta time
                if (fDeltaTime > 0)
                {
                    // Update player scroll
                    m_fHonourScrollPos = ClampHonourScrollPosY(m_fHonourScrollPos, m_vScrollDelta.y);
                }
            }
        }
        // Else, the stylus has cleared
        else
        {
            // Reset scroll
            m_fScrollDistance = 0.0f;
            // Lifting the stylus ends the drag, so the next press starts with a zero delta instead
            // of jumping from the old position.
            m_bScroll = false;


            m_vScrollDelta = Vector2.zero;
        }
    }

    /// <summary>
    /// Positions are rebuilt from the unscrolled bases plus m_vScrollPos each frame, so the scroll
    /// is never added twice.
    /// </summary>
    public void UpdateMap(float fDeltaTime)
    {
        // Update background orientation
        m_spriteBackground.CenterPos = m_vStartingMapOffset + new Vector2(m_vScrollPos.x, m_vScrollPos.y);

        // Update markers
        for (int i = 0; i < m_nAvailableBattles; i++)
        {
            // Only unlocked markers exist, so the loop is bounded by m_nAvailableBattles.
            m_BattleMarkers[i].UpdatePos(m_vScrollPos);
        }

        // Update spline planet positions
        for (int i = 0; i < m_spriteSplinesBetweenBattles.Count; i++)
        {
            for (int j = 0; j < m_spriteSplinesBetweenBattles[i].Count; j++)
            {
                // Index i, j matches the dash lists and the stored base positions built together
                // in SetupBattleButtons.
                m_spriteSplinesBetweenBattles[i][j].CenterPos = m_vSpinesBetweenBattlesPos[i][j] + m_vScrollPos;
            }
        }
    }

    // <summary>
    // Called by Game to update stage
    // Make sure to CALL THE BASE FUNCTION FIRST - base.UpdateWorld(world, fDeltaTime);
    //  [important] set control variables before calling the base function
    // </summary>
    // <param name="world">World.</param>
    // <param name="fDeltaTime">F delta time.</param>
    public override void UpdateWorld(World world, float fDeltaTime)
    {
        // The base update runs first, as the base class requires.
        base.UpdateWorld(world, fDeltaTime);
        // The back button slides before the panels update.
        UpdateBackButton(fDeltaTime);

        m_descriptionPanel.Update(fDeltaTime);
        m_honoursPanel.Update(fDeltaTime, m_fHonourScrollPos);

        // The shop and honours buttons return only when both panels are fully closed and the shop
        // is still hidden; checking its alpha keeps this from running again each frame.
        bool showOtherButtons = m_descriptionPanel.PanelPhase.IsAtMin() && m_honoursPanel.PanelPhase.IsAtMin() && m_btnShop.Entity.Alpha == 0.0f;

        if (showOtherButtons)
        {
            m_btnShop.Entity.Alpha = 1.0f;
            m_btnHonours.Entity.Alpha = 1.0f;
            m_btnHonours.State(Button.EStableState.Initial).Alpha = 1.0f;
            m_btnHonours.State(Button.EStableState.Selected).Alpha = 1.0f;
            // Re-adding them to the group lets them receive taps again; Reset clears any stale
            // selection.
            m_preloadedStageControlButtons.Add(m_btnShop);
            m_preloadedStageControlButtons.Add(m_btnHonours);
            m_preloadedStageControlButtons.Reset();
        }

        // Scrolling is applied before UpdateMap so this frame's sprite positions already use the
        // new scroll.
        UpdateAutoScrollSpeed(fDeltaTime);
        UpdateMap(fDeltaTime);

        if (m_textLoading != null)
        {
            // The loading text exists only after a fade-out has started, and it fades in with the
            // screen.
            m_textLoading.Alpha = m_fade.VisualPhase.Value;
        }

        // Update the currency boxes
        m_currencyBoxes.Update(fDeltaTime);
    }
}
