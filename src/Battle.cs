/*
 * Runs one battle scene on top of Gameplay, from setup through the per-frame loop to the scene
 * change at the end. AddGUITextures must run before SetupWorld: it puts the font textures into the
 * GUI atlas and builds the tutorial overlays that SetupWorld and SetupTutorial then use.
 * SetupWorld creates the managers, marketplace lists, AI planners, GUI, fade and loading screen in
 * a fixed order, because later steps read what earlier ones made. UpdateWorld advances the
 * simulation in fixed time steps and then refreshes lights, GUI, music and the objective panel.
 * m_eGameState is shared by every pause, restart and quit path and by OnFadeFinished, which picks
 * the next scene from it.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Battle: Gameplay
{
	/// <summary>
	/// Each font is a texture and a TextAsset set in the Inspector. AddGUITextures adds the texture
	/// to the atlas, and SetupWorld loads the AngelFont from the asset only while the protected
	/// field is still null.
	/// </summary>
	public Texture2D m_texFontOrder;
	public TextAsset m_fontOrderAsset;
	protected AngelFont m_fontOrder;

	public Texture2D m_texFontChaos;
	public TextAsset m_fontChaosAsset;
	protected AngelFont m_fontChaos;

	public Texture2D m_texFontStory;
	public TextAsset m_fontStoryAsset;
	protected AngelFont m_fontStory;

	public Texture2D m_texFontHelper;
	public TextAsset m_fontHelperAsset;
	protected AngelFont m_fontHelper;

	public Texture2D m_texPureWhite;
	protected TextureManager m_textureManager;

	protected ProjectilesTailRenderer m_projectilesTailRenderer;
	/// <summary>
	/// Set to true by SetupTutorial; other code reads it through LockMarketplaceItems.
	/// </summary>
	protected bool m_bLockMarketplaceItems = false;
	/// <summary>
	/// Starts true and is set to false by SetupTutorial, so attacks stay disabled in a tutorial map
	/// until something sets AttackEnabled again.
	/// </summary>
	protected bool m_bAttackEnabled = true;
	/// <summary>
	/// SetupWorld sets this only when m_bTutorial is on, to true for map number 0; BasicTutorial
	/// reads and writes it.
	/// </summary>
	protected bool m_bFirstTutorial = false;
	/// <summary>
	/// SetupWorld sets this only when m_bTutorial is on, to true for map number 1, and that map
	/// also starts at day-time phase 0.65.
	/// </summary>
	protected bool m_bCombatTutorial = false;
	protected bool m_bEnchantmentTutorial = false;
	protected bool m_bEnchantedCastle = false;

	public Texture2D m_texHandFloating;
	public Texture2D m_texHandTouching;
	public Texture2D m_texGlow;
	public Texture2D m_texOrderNarrator;
	public Texture2D m_texChaosNarrator;
	public Texture2D m_texTextBox1;
	public Texture2D m_texTextBox2;
	public Texture2D m_texTextBox3;
	public Texture2D m_texArrow;
	/// <summary>
	/// Cutout images for the tutorial overlays. AddOverlayTextures reads indexes 0 to 2, so the
	/// Inspector array needs at least three entries.
	/// </summary>
	public Texture2D[] m_texTutorialHighlights;
	protected Sprite2D m_spriteHand;
	protected Sprite2D m_spriteGlow;

	public Texture2D m_texHelper;
	public Texture2D m_texObjectivePanel;
	/// <summary>
	/// Runs from 0 (panel hidden) to 1 (panel fully out). UpdateObjectivePanel moves it, and
	/// GetObjectivePanelOffsetY turns it into a vertical offset.
	/// </summary>
	protected Phase m_ObjectivePhase = new Phase();
	protected Sprite2D m_spriteObjectivePanel;
	protected Text m_textObjective;
	/// <summary>
	/// Sets the direction of m_ObjectivePhase: true drives it up to 1, false drives it back down to
	/// 0.
	/// </summary>
	protected bool m_bObjectiveVisible = false;

	/// <summary>
	/// Seconds left on a survival map. SetupUsingInitialSettings derives it from the
	/// InitialSettings value in whole days, and UpdateSurvivalTimer counts it down.
	/// </summary>
	protected float m_fTimeToSurvive;
	/// <summary>
	/// The last whole second written into the objective text, so the string is rebuilt once per
	/// second instead of every frame.
	/// </summary>
	protected int m_nPreviousTime = 0;
	/// <summary>
	/// Set only when a campaign or multiplayer InitialSettings has a nonzero time to survive;
	/// UpdateWorld runs the survival timer only while it is true.
	/// </summary>
	protected bool m_bSurvivalMap = false;

	public Texture2D[] m_texAllGUIPics;

	public Texture2D m_texPauseDialog;
	public Texture2D m_texBtnPauseResume;
	public Texture2D m_texBtnPauseRestart;
	public Texture2D m_texBtnPauseGiveUp;

	public Texture2D m_texHelpHeader;
	public Texture2D m_texBtnPlay;
	public Texture2D m_texBtnBack;
	public Texture2D m_texBtnPrev;
	public Texture2D m_texBtnNext;

	public Texture2D m_texMarketplacePanel;
	public Texture2D m_texMarketplaceItemLocked;
	public Texture2D[] m_texAllMarketplaceItems;
	public Texture2D[] m_texAllMarketplacePriceTags;

	public Texture2D m_texLoading;

	// Materials are set from Unity's Inspector
	public Material m_matDuplicatedWarrior;
	public Material m_matInvisibleWarrior;
	public Material m_matZombie;
	public Material m_matStoneSkin;

	protected Fade m_fade;
	protected BattleResources m_gameResourcesIncome;
	protected BattleGUI m_battleGUI;
	/// <summary>
	/// The ValidMarketplaceItems on the "Marketplace" object. Its array is the list that
	/// IsMarketplaceItemAvailableForAI scans.
	/// </summary>
	protected ValidMarketplaceItems m_validMarketplaceItems;
	/// <summary>
	/// The item array of the "PlayerMarketplace" object. IsMarketplaceItemAvailableForPlayer scans
	/// it linearly.
	/// </summary>
	protected EMarketplaceItem[] m_playerMarketplaceItems;
	protected LevelObjModel m_NearestBuildingPlace;
	protected float m_fRegenerateBuildingsTimer;

	/// <summary>
	/// AutoSpawnWarriors advances this phase in 10-second cycles on every fixed step.
	/// </summary>
	protected Phase m_autospawnWeakWarriors = new Phase(0.0f);
	protected Phase m_checkForWarriorsToAttackTargetedBuilding = new Phase(0.0f);

	/// <summary>
	/// Remaining uses for each marketplace item. A missing key means zero, and
	/// ConsumeMarketplaceItem removes the key once the count reaches zero.
	/// </summary>
	protected Dictionary<EMarketplaceItem, int> m_allMarketplaceItemsCount = new Dictionary<EMarketplaceItem, int>();
	/// <summary>
	/// Grows through NotifyPlayerSpentResources, which adds the amount whatever resource type is
	/// passed.
	/// </summary>
	protected float m_fResourcesSpentTotal = 0.0f;

	/// <summary>
	/// The day time whose track already plays in m_mainMusic. UpdateGameplayMusic starts a
	/// crossfade only while this still equals the current day time, and then moves it on, so each
	/// day time swaps tracks once.
	/// </summary>
	protected EDayTime m_eNextMusicForDayTime;

	protected AutoSpawn m_autoSpawn;

	/// <summary>
	/// These three loading-screen objects exist only in multiplayer. UpdateWorld destroys them and
	/// sets them to null once the network lets play begin; m_spriteLoading being null marks that
	/// this has already happened.
	/// </summary>
	protected Rectangle2D m_background;
	protected Text m_textLoading;
	protected Sprite2D m_spriteLoading;

	protected bool m_bNetworkLag;

	/// <summary>
	/// Accumulates scaled frame time for UpdateWorld's fixed-step loop. It can end slightly below
	/// zero, and that remainder carries into the next frame.
	/// </summary>
	protected float m_fFixedPhysicsTime = 0.0f;

	/// <summary>
	/// UpdateEndGameState advances these two phases independently: one drives the end-game picture
	/// animation, the other decides when the fade-out starts.
	/// </summary>
	protected Phase m_endGamePhase = new Phase();
	protected Phase m_endGameBeforeFadePhase = new Phase();
	protected Phase m_updateMarketplacePrices = new Phase();

	public AngelFont FontOrder
	{
		get { return m_fontOrder; }
	}
	public AngelFont FontChaos
	{
		get { return m_fontChaos; }
	}
	public AngelFont FontStory
	{
		get { return m_fontStory; }
	}
	public AngelFont FontHelper
	{
		get { return m_fontHelper; }
	}
	public bool LockMarketplaceItems
	{
		get { return m_bLockMarketplaceItems; }
		set { m_bLockMarketplaceItems = value; }
	}
	/// <summary>
	/// Maps to m_bFirstTutorial, the flag for tutorial map number 0.
	/// </summary>
	public bool BasicTutorial
	{
		get { return m_bFirstTutorial; }
		set { m_bFirstTutorial = value; }
	}
	public bool CombatTutorial
	{
		get { return m_bCombatTutorial; }
		set { m_bCombatTutorial = value; }
	}
	public bool EnchantmentTutorial
	{
		get { return m_bEnchantmentTutorial; }
		set { m_bEnchantmentTutorial = value; }
	}
	public bool AttackEnabled
	{
		get { return m_bAttackEnabled; }
		set { m_bAttackEnabled = value; }
	}
	public bool EnchantedCastle
	{
		get { return m_bEnchantedCastle; }
		set { m_bEnchantedCastle = value; }
	}
	public Sprite2D SpriteHand
	{
		get { return m_spriteHand; }
		set { m_spriteHand = value; }
	}
	public Sprite2D SpriteGlow
	{
		get { return m_spriteGlow; }
		set { m_spriteGlow = value; }
	}
	public Sprite2D SpriteObjectivePanel
	{
		get { return m_spriteObjectivePanel; }
		set { m_spriteObjectivePanel = value; }
	}
	public Text TextObjective
	{
		get { return m_textObjective; }
		set { m_textObjective = value; }
	}
	public Phase ObjectivePhase
	{
		get { return m_ObjectivePhase; }
		set { m_ObjectivePhase = value; }
	}
	public bool ObjectiveVisible
	{
		get { return m_bObjectiveVisible; }
		set { m_bObjectiveVisible = value; }
	}
	public BattleGUI BattleGUI
	{
		get { return m_battleGUI; }
	}
	public LevelObjModel NearestBuildingPlace
	{
		get { return m_NearestBuildingPlace; }
		set { m_NearestBuildingPlace = value; }
	}
	public AutoSpawn AutoSpawn
	{
		get { return m_autoSpawn; }
		set { m_autoSpawn = value; }
	}

	//--------------------
	public void SetMarketplaceItemCount(EMarketplaceItem eItem, int nCount)
	{
		// Creates the entry if it is missing, so setting a count never throws for a new item.
		if (m_allMarketplaceItemsCount.ContainsKey(eItem))
		{
			m_allMarketplaceItemsCount[eItem] = nCount;
		}
		else
		{
			m_allMarketplaceItemsCount.Add(eItem, nCount);
		}
	}
	//--------------------
	public int GetMarketplaceItemCount(EMarketplaceItem eItem)
	{
		// Items never given a count read as 0, and so do items that were used up and removed by
		// ConsumeMarketplaceItem.
		int nCount = m_allMarketplaceItemsCount.ContainsKey(eItem) ? m_allMarketplaceItemsCount[eItem] : 0;
		return nCount;
	}
	//--------------------
	public void ConsumeMarketplaceItem(EMarketplaceItem eItem)
	{
		// Consuming only works for items that currently have an entry; any other item is logged as
		// an error and nothing changes.
		if (m_allMarketplaceItemsCount.ContainsKey(eItem))
		{
			int n;

			// Decrement the counter for this item
			m_allMarketplaceItemsCount[eItem] = n = m_allMarketplaceItemsCount[eItem] - 1;

			// On the last use the item leaves both the count dictionary and the marketplace's
			// valid types, and each matching MarketplaceItem runs ConsumeWithin. Any other use
			// only refreshes the price text of the matching entries. Example: a count of 2 goes to
			// 1 on the first call and refreshes the text; the second call drops it to 0 and
			// removes the item.
			if (n == 0)
			{
				// Remove it from valid item types which means it totally shouldn't work any more (eg allow buying it)
				m_allMarketplaceItemsCount.Remove(eItem);
				m_battleGUI.Marketplace.AllValidItemTypes.Remove(eItem);

				// Recalculate also all item related stuff in 'Marketplace'
				foreach (MarketplaceItem item in m_battleGUI.Marketplace.AllItems)
				{
					if (item.Item == eItem)
						item.ConsumeWithin();
				}
			}
			else
			{
				// Update the 'Marketplace' items price report
				foreach (MarketplaceItem item in m_battleGUI.Marketplace.AllItems)
				{
					if (item.Item == eItem)
						item.UpdatePriceValueText();
				}
			}
		}
		else
		{
			Debug.LogError("Trying to consume '" + eItem.ToString() + "' when no items are available.");
		}
	}
	//--------------------
	public bool ApplyEnchantAtGivenPosition(Vector3 vPosition, EEnchantment eEnchant)
	{
		// Returns true if at least one building was affected. Callers can use that to tell whether
		// the enchantment hit anything at that spot.
		bool bDone = false;

		// Only buildings of the enchantment's own side are candidates, and the area radius comes
		// from the shared item manager.
		ESide eSide2Apply = ItemDataManager.GetEnchantSide(eEnchant);
		float fAoEForEnchant = m_itemManager.GetEnchantmentArea(eEnchant);

		foreach (LevelObjModel building in Game.World.LevelObjs.List(eSide2Apply))
		{
			LevelObjSoul buildingSoul2Apply = building.Soul;
			if (!buildingSoul2Apply.CanApplyEnchantment(eEnchant))
				continue;
			// The test adds the building's own radius to the area, so a building counts as soon as
			// its edge is inside the area. Example: area 5 and radius 2 accept a center up to 7
			// units away.
			if ((building.Position - vPosition).magnitude > fAoEForEnchant + building.Radius)
				continue;

			bDone = true;
			// In multiplayer the enchantment is sent as a command keyed by building position and
			// applied when commands execute. In single player it takes effect at once.
			if (Multiplayer)
				NetworkManager.AddEnchantBuildingCommand(eEnchant, building.Position);
			else
				buildingSoul2Apply.ApplyEnchantment(eEnchant);
		}

		return bDone;
	}

	/// <summary>
	/// Unity calls Start. It creates the audio sources; the two music sources at the end are the
	/// pair that UpdateGameplayMusic swaps during crossfades.
	/// </summary>
	public void Start()
	{
		// Music and Sound audio sources
		m_frequentSoundsManager = new FrequentSoundsManager(gameObject, 4);

		// Marketplace scroll loop music
		m_marketplaceScrollLoop = gameObject.AddComponent<AudioSource>();
		m_marketplaceScrollLoop.clip = m_musicMarketplaceScrollLoop;
		m_marketplaceScrollLoop.loop = true;
		// The loop starts silent and keeps playing; UpdateMarketplaceAudio sets its volume every
		// frame from the marketplace scroll speed.
		m_marketplaceScrollLoop.volume = 0.0f; // controlled by the marketplace scroll speed
		m_marketplaceScrollLoop.Play();

		m_fadingMusic = gameObject.AddComponent<AudioSource>();
		m_mainMusic = gameObject.AddComponent<AudioSource>();
	}

	/// <summary>
	/// Builds a screen-sized texture filled with colourOverlay and cuts a hole shaped like
	/// texCutout into it. The hole's top-left corner is at vFrameCorner, measured from the screen
	/// top. Each pixel's alpha drops to the cutout's alpha wherever the cutout is more transparent
	/// than the overlay colour.
	/// </summary>
	protected Texture2D CreateOverlay(Texture2D texCutout, Vector2 vFrameCorner, Color32 colourOverlay)
	{
		// The hole rectangle uses the cutout size with width scaled by Stage.FixX and height by
		// Stage.FixNoStretch. Its corner is already in screen pixels.
		Rect rct = new Rect(vFrameCorner.x, vFrameCorner.y, texCutout.width * Stage.FixX, texCutout.height * Stage.FixNoStretch);
		Texture2D texOverlay = new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);

		// Generate the whole transparent texture
		Vector2 vTextureLetterBox = new Vector2(texCutout.width * Stage.FixX, texCutout.height * Stage.FixNoStretch);
		// Both arrays come from GetPixels32, so each row is contiguous and row 0 is the bottom row
		// of the image.
		Color32[] colours = texOverlay.GetPixels32();
		Color32[] coloursCutout = texCutout.GetPixels32();

		for (int iY = 0; iY < texOverlay.height; ++iY)
		{
			for (int iX = 0; iX < texOverlay.width; ++iX)
			{
				// iY counts down from the top of the screen, so the row is flipped to index the
				// bottom-up pixel array. Example: on a 768-pixel-high screen, iY 0 writes row 767.
				int nPosIndex = (texOverlay.height - 1 - iY) * texOverlay.width + iX;
				colours[nPosIndex] = colourOverlay;

				// Every pixel first gets the overlay colour; only pixels inside the hole rectangle
				// go on to the cutout lookup.
				if (iX < rct.xMin || iX > rct.xMax)
					continue;
				if (iY < rct.yMin || iY > rct.yMax)
					continue;

				// Maps the screen pixel back into cutout pixels. Example: a 100x50 cutout with
				// both scales at 2 and its corner at (652, 0) covers x 652 to 852 and y 0 to 100.
				// Screen pixel (752, 25) gives X = floor(100/200*100) = 50 and Y =
				// floor((100-25)/100*50) = 37, so index 37*100+50 = 3750.
				int nCutoutLetterBoxX = Mathf.FloorToInt((float) (iX - rct.xMin) / rct.width * texCutout.width);
				// The Y term is measured from the bottom of the rectangle because the cutout rows
				// are also stored bottom-up. At the top edge it reaches the cutout height, which
				// falls past the array; the length check below skips that case.
				int nCutoutLetterBoxY = Mathf.FloorToInt((float) (rct.height - (iY - rct.yMin)) / rct.height * texCutout.height);
				int nCutoutPosIndex = nCutoutLetterBoxY * texCutout.width + nCutoutLetterBoxX;

				// Copy alpha from cutout overlay
				if (nCutoutPosIndex < coloursCutout.Length && coloursCutout[nCutoutPosIndex].a < colourOverlay.a)
					colours[nPosIndex].a = coloursCutout[nCutoutPosIndex].a;
			}
		}

		// The pixels only reach the GPU after Apply, and the texture must be complete before it is
		// registered with the texture manager.
		texOverlay.SetPixels32(colours);
		texOverlay.Apply();

		return texOverlay; 
	}
    
	/// <summary>
	/// Runs only for tutorial maps. It builds three opaque black overlays from
	/// m_texTutorialHighlights and registers each one as a GUI texture. Indexes 0 to 2 of both
	/// m_texTutorialHighlights and m_texTutorialOverlays must exist. SetupTutorial later shows
	/// overlay 0 on its sprite.
	/// </summary>
	protected void AddOverlayTextures(TextureManager manager)
	{
        if (m_bTutorial)
        {
            Vector2 vFrameCorner;
            Color32 colourOverlay = new Color32(0, 0, 0, 255);

            // Corners are given in reference-layout units and scaled with the same FixX and
            // FixNoStretch factors that CreateOverlay uses for the hole size, so hole and position
            // line up at any resolution.
            vFrameCorner = new Vector2(326.0f * Stage.FixX, 0.0f * Stage.FixNoStretch);
            m_texTutorialOverlays[0] = CreateOverlay(m_texTutorialHighlights[0], vFrameCorner, colourOverlay);
            manager.AddGUITexture(m_texTutorialOverlays[0]);

            vFrameCorner = new Vector2(301.0f * Stage.FixX, 0.0f * Stage.FixNoStretch);
            m_texTutorialOverlays[1] = CreateOverlay(m_texTutorialHighlights[1], vFrameCorner, colourOverlay);
            manager.AddGUITexture(m_texTutorialOverlays[1]);

            vFrameCorner = new Vector2(98.0f * Stage.FixX, 33.0f * Stage.FixNoStretch);
            m_texTutorialOverlays[2] = CreateOverlay(m_texTutorialHighlights[2], vFrameCorner, colourOverlay);
            manager.AddGUITexture(m_texTutorialOverlays[2]);
        }
	}
	//--------------------
	public override void AddGUITextures(TextureManager manager)
	{
		// Everything passed to AddTextureForAtlas must be added before BuildAtlas; the textures
		// added with AddGUITexture after it are registered separately. The pure white texture is
		// both the manager's WhiteTexture and an atlas entry.
		manager.WhiteTexture = m_texPureWhite;
		manager.AddTextureForAtlas(m_texPureWhite);
		manager.AddTextureForAtlas(m_texBtnSell);
		manager.AddTextureForAtlas(m_texBtnSellDisabled);
		manager.AddTextureForAtlas(m_texSlaveInCage);

		// GUI pics
		foreach (Texture2D tex in m_texAllEnchantments)
			manager.AddTextureForAtlas(tex);
		foreach (Texture2D tex in m_texAllResources)
			manager.AddTextureForAtlas(tex);
		foreach (Texture2D tex in m_texAllGUIPics)
			manager.AddTextureForAtlas(tex);

		// Pause menu
		manager.AddTextureForAtlas(m_texPauseDialog);
		manager.AddTextureForAtlas(m_texBtnPauseResume);
		manager.AddTextureForAtlas(m_texBtnPauseRestart);
		manager.AddTextureForAtlas(m_texBtnPauseGiveUp);

		// Marketplace
		manager.AddTextureForAtlas(m_texMarketplacePanel);
		foreach (Texture2D tex in m_texAllMarketplaceItems)
			manager.AddTextureForAtlas(tex);
		manager.AddTextureForAtlas(m_texMarketplaceItemLocked);
		foreach (Texture2D tex in m_texAllMarketplacePriceTags)
			manager.AddTextureForAtlas(tex);

		// Other GUI
		manager.AddTextureForAtlas(m_texFontResources);
		manager.AddTextureForAtlas(m_texFontOrder);
		manager.AddTextureForAtlas(m_texFontChaos);
		manager.AddTextureForAtlas(m_texFontStory);
		manager.AddTextureForAtlas(m_texFontHelper);
		// Builds the atlas from everything added above. Moving an AddTextureForAtlas call below
		// this line would leave that texture out of the atlas.
		manager.BuildAtlas();

		manager.AddGUITexture(m_texEndInDefeat);
		manager.AddGUITexture(m_texEndInVictory);
		manager.AddGUITexture(m_texHandFloating);
		manager.AddGUITexture(m_texHandTouching);
		manager.AddGUITexture(m_texGlow);
		manager.AddGUITexture(m_texOrderNarrator);
		manager.AddGUITexture(m_texChaosNarrator);
		manager.AddGUITexture(m_texTextBox1);
		manager.AddGUITexture(m_texTextBox2);
		manager.AddGUITexture(m_texTextBox3);
		manager.AddGUITexture(m_texArrow);
		manager.AddGUITexture(m_texObjectivePanel);

		// Must run before SetupWorld for tutorial maps, because SetupTutorial assigns
		// m_texTutorialOverlays[0] to its overlay sprite.
		AddOverlayTextures(manager);

		// Used only when private StoryLineManager says it should be visible
		manager.AddGUITexture(m_texHelper);

		// Help screen
		manager.AddGUITexture(m_texHelpHeader);
		manager.AddGUITexture(m_texBtnPlay);
		manager.AddGUITexture(m_texBtnBack);
		manager.AddGUITexture(m_texBtnPrev);
		manager.AddGUITexture(m_texBtnNext);

		// Loading indicator
		manager.AddGUITexture(m_texLoading);
	}

	/// <summary>
	/// Looks up the two scene objects that define which marketplace items exist: "Marketplace"
	/// supplies the list used for the AI side and "PlayerMarketplace" the player's list. Any
	/// missing object or component is logged and stops the method, leaving the later field unset.
	/// SetupWorld relies on both being set, because the availability checks it runs next scan these
	/// arrays.
	/// </summary>
	protected void SetupMarketplaceItems()
	{
		GameObject go = GameObject.Find("Marketplace");
		if (go == null)
		{
			Debug.LogError("GameObject 'Marketplace' was not found");
			return;
		}
		m_validMarketplaceItems = go.GetComponent<ValidMarketplaceItems>();
		if (m_validMarketplaceItems == null)
		{
			Debug.LogError("GameObject 'Marketplace' does not have ValidMarketplaceItems component.");
			return;
		}
		CheckEnabledMarketplaceItemsValidity();

		go = GameObject.Find("PlayerMarketplace");
		if (go == null)
		{
			Debug.LogError("GameObject 'PlayerMarketplace' was not found");
			return;
		}
		ValidMarketplaceItems vmi = go.GetComponent<ValidMarketplaceItems>();
		if (vmi == null)
		{
			Debug.LogError("GameObject 'PlayerMarketplace' does not have ValidMarketplaceItems component.");
			return;
		}
		m_playerMarketplaceItems = vmi.m_validItemsArray;
	}
    //--------------------
    protected void CheckEnabledMarketplaceItemsValidity()
    {
    }
    //--------------------
    protected void PreloadShaders()
    {
		// Necessary, or violation on iPad
		Shader.Find("Self-Illumin/Diffuse");
		Shader.Find("Mobile/Particles/Alpha Blended");
    }
    //--------------------
	public bool IsMarketplaceItemAvailableForPlayer(EMarketplaceItem eMarketplaceItem)
	{
		// Linear scan; an item listed several times still just returns true.
		foreach (EMarketplaceItem eValidItem in m_playerMarketplaceItems)
		{
			if (eMarketplaceItem == eValidItem)
				return true;
		}
		return false;
	}
	//--------------------
	public bool IsMarketplaceItemAvailableForAI(EMarketplaceItem eMarketplaceItem)
	{
		foreach (EMarketplaceItem eValidItem in m_validMarketplaceItems.m_validItemsArray)
		{
			if (eMarketplaceItem == eValidItem)
				return true;
		}
		return false;
	}
	//--------------------
	public bool IsMarketplaceItemAvailable(EMarketplaceItem eMarketplaceItem)
	{
		// The item's side decides which list is asked. An item of the player's side is checked
		// against the PlayerMarketplace list, any other against the Marketplace list. So the same
		// item can be allowed for the AI and not for the player, or the other way round.
		ESide eMarketplaceSide = Marketplace.GetMarketplaceItemSide(eMarketplaceItem);
		bool bIsOptionAvailable =
			(eMarketplaceSide == Game.SharedState.Side) ?
			IsMarketplaceItemAvailableForPlayer(eMarketplaceItem) :
			IsMarketplaceItemAvailableForAI(eMarketplaceItem);
		return bIsOptionAvailable;
	}
	//--------------------
	public override void SetupWorld(World world)
	{
		// The base setup runs first, and everything below builds on the world it prepared.
		base.SetupWorld(world);

		PreloadShaders();

		m_projectilesManager = new ProjectilesManager(this);
		m_projectilesTailRenderer = new ProjectilesTailRenderer(m_texProjectileTails);

		// Only multiplayer gets a NetworkManager. The rest of the class tests m_bMultiplayer or
		// Multiplayer before touching it.
		m_bMultiplayer = Game.SharedState.GameType == EGameType.Multiplayer;
		if (m_bMultiplayer)
		{
			m_networkManager = new NetworkManager();
			m_networkManager.Start(this, this.Game);
		}
		else
		{
			Global.Random.seed = Random.seed;
		}

		m_soulKeeper = new SoulKeeper(this.Game);

		// God is stored both here and on the world, so other code can reach it through either one.
		m_god = new God(this.Game, this, world);
		world.God = m_god;

		m_itemManager = this.Game.SharedState.ItemManager;

		// Must come before the availability checks, the AI planners and BattleGUI below, because
		// all of them read the marketplace lists filled here.
		SetupMarketplaceItems();

		// Create SmartCamera
		SmartCamera camera = m_god.CreateSmartCamera();
		m_cameraSoul = camera.Soul;
		camera.LookAt = new Vector3(0.0f, 0.0f, 0.0f);
		camera.Reset();

		// Set the game state to Playing before PauseGame or ForceShowLoadingNow run further down;
		// both do nothing unless the state is Playing.
		InitPoolsAndManagers(world);

		// Set game state
		m_eGameState = EGameState.Playing;

		// Texture already added for atlas
		if (m_fontResources == null)
		{
			m_fontResources = new AngelFont();
			m_fontResources.Load(m_fontResourcesAsset);
		}

		// Texture already added for atlas
		if (m_fontOrder == null)
		{
			m_fontOrder = new AngelFont();
			m_fontOrder.Load(m_fontOrderAsset);
		}

		// Texture already added for atlas
		if (m_fontChaos == null)
		{
			m_fontChaos = new AngelFont();
			m_fontChaos.Load(m_fontChaosAsset);
		}

		// Texture already added for atlas
		if (m_fontStory == null)
		{
			m_fontStory = new AngelFont();
			m_fontStory.Load(m_fontStoryAsset);
		}

		// Texture already added for atlas
		if (m_fontHelper == null)
		{
			m_fontHelper = new AngelFont();
			m_fontHelper.Load(m_fontHelperAsset);
		}

		// After the fonts, please!
		m_relatedButtons = new RelatedButtons(Game.Stylus);
		UpdateEvent += m_relatedButtons.Update;
		m_relatedButtons.OnClickEvent += OnClickAnyButton;

		// Set initial positions of level objects NOW
		InitAllLevelObjs();

		// Setup resources
		m_gameResourcesCurrent = new BattleResources();
		SetupUsingInitialSettings(world);

		// Setup Battle GUI
		m_battleGUI = new BattleGUI(Game, this, m_gameResourcesCurrent, m_relatedButtons);

		// Fullscreen black rectangle for fade
		Rectangle2D rct = world.Rectangles.Create();
		rct.ResizeToFullScreen();
		rct.Alpha = 0.0f;
		rct.Depth = (int)EDepth.D16_Fade;
		m_fade = new Fade(rct);
		m_fade.FinishedEvent += OnFadeFinished;
		UpdateEvent += m_fade.Update;

		// Add story line manager
		m_storyManager = new StoryManager(world, this, m_relatedButtons, this.Game.SharedState.Side);

		// objective
		m_textObjective = world.Texts.Create();
		m_spriteObjectivePanel = world.Sprites.Create();
		m_textObjective.Font = m_fontStory;
		m_textObjective.Texture = m_texFontStory;
		if (Game.SharedState.Side == ESide.Order)
		{
			m_textObjective.CenterPos = GetObjectivePanelPos();
			m_spriteObjectivePanel.Texture = m_texObjectivePanel;
			m_spriteObjectivePanel.CenterPos = GetObjectivePanelPos();
		}
		else
		{
			m_textObjective.CenterPos = GetObjectivePanelPos();
			m_spriteObjectivePanel.Texture = m_texObjectivePanel;
			m_spriteObjectivePanel.CenterPos = GetObjectivePanelPos();
		}
		m_textObjective.Alpha = 0.0f;
		m_textObjective.Colour = Color.black;
		m_textObjective.Scale = 0.7f;
		m_textObjective.Depth = (int)EDepth.D08_Middle;
		
		m_spriteObjectivePanel.Alpha = 0.0f;
		m_spriteObjectivePanel.Scale = 1.0f;
		m_spriteObjectivePanel.Depth = (int)EDepth.D07_LowestText;
		m_spriteObjectivePanel.ResizeToTextureFixNoStretch();

		// Get references to the main buildings
		if (Game.SharedState.Side == ESide.Chaos)
		{
			m_playerMainBuilding = world.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp);
			m_enemyMainBuilding = world.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
		}
		else if (Game.SharedState.Side == ESide.Order)
		{
			m_playerMainBuilding = world.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
			m_enemyMainBuilding = world.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp);
		}
		if (m_playerMainBuilding == null)
			Debug.LogError("Main building could not be found in level or unknown for given side.");
		if (m_enemyMainBuilding == null)
			Debug.LogError("Warning: Main Enemy building could not be found in level or unknown for given side.");

		// For tutorial-based campaign mission
		if (m_bTutorial)
		{
			m_bFirstTutorial = Game.SharedState.MapNumber == 0;
			m_bCombatTutorial = Game.SharedState.MapNumber == 1;

			if (m_bCombatTutorial)
			{
				m_bCombatTutorial = true;
				m_gameTime.DayTimePhase.Value = 0.65f;
			}
			SetupTutorial(world);
		}

		// Align buildings in order castle for units to use the right paths
		LevelObjModel orderMainBuilding = world.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
		// Every Order building except the castle is turned to face the castle. Without a castle
		// the buildings keep their rotation.
		foreach (LevelObjModel building in world.LevelObjs.List(ESide.Order))
		{
			// FindRotationAroundZ turns each Order building toward the castle's position. Without
			// a castle the buildings keep their rotation.
			if (building.LevelObj != ELevelObj.Castle && orderMainBuilding != null)
			{
				building.Rotation = Global.Math.FindRotationAroundZ(building.Position, orderMainBuilding.Position);
			}
		}

		// Setup enemy logic
		m_autoSpawn = new AutoSpawn();
		m_autoSpawn.Init(this);

		// aim at the home for the first time
		m_cameraSoul.MoveToLookAtEntity(m_playerMainBuilding);
		// Setup basic resources
		m_gameResourcesIncome = new BattleResources();
		// The GUI must be set up before BattleInput is created, because BattleInput takes
		// m_battleGUI.Marketplace.
		m_battleGUI.Setup(world);
		m_battleInput = new BattleInput(this, world, m_relatedButtons, Game.Stylus, m_battleGUI.Marketplace);

		m_Helper = new Helper(world, this, (int)EDepth.D14_Top);
		m_gameTime.OnTimeOfDayChange += OnTimeOfDayChanged;

		// Start from empty state
		m_bSpawnOrderWarriors = m_gameTime.CurrentDayTime == EDayTime.Noon;
		m_bSpawnChaosWarriors = m_gameTime.CurrentDayTime == EDayTime.Night;

		// Resets the match statistics on the shared state, which outlives this scene.
		Game.SharedState.TotalSecondsPlayed = 0.0f;
		Game.SharedState.BuildingsLost = 0;
		Game.SharedState.DamageDoneByPlayerWarriors = 0.0f;
		Game.SharedState.ResourcesSpent = 0;
		UpdateLights();

		// setup enchantments and spells
		bool bEnchantArmourite = IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Armour);
		bool bEnchantRepair = IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Repair);
		bool bEnchantExplosives = IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Explosives);
		bool bEnchantDoubleEffort = IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_DoubleEffort);
		bool bSpellHeal = IsMarketplaceItemAvailable(EMarketplaceItem.Spell_Heal);
		bool bSpellSprint = IsMarketplaceItemAvailable(EMarketplaceItem.Spell_Sprint);
		bool bSpellMight = IsMarketplaceItemAvailable(EMarketplaceItem.Spell_Might);
		bool bSpellDuplicate = IsMarketplaceItemAvailable(EMarketplaceItem.Spell_Duplicate);
		bool bEnchantFear = IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Fear);
		bool bEnchantOverwork = IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Overwork);
		bool bEnchantPatchUp = IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_PatchUp);
		bool bEnchantSpikes = IsMarketplaceItemAvailable(EMarketplaceItem.Enchantment_Spikes);
		bool bSpellBerserker = IsMarketplaceItemAvailable(EMarketplaceItem.Spell_Berserker);
		bool bSpellStoneSkin = IsMarketplaceItemAvailable(EMarketplaceItem.Spell_StoneSkin);
		bool bSpellInvisibility = IsMarketplaceItemAvailable(EMarketplaceItem.Spell_Invisibility);
		bool bSpellReanimate = IsMarketplaceItemAvailable(EMarketplaceItem.Spell_Reanimate);
		m_bCanOrderBuyEnchantments = bEnchantArmourite || bEnchantRepair || bEnchantExplosives || bEnchantDoubleEffort || bSpellHeal || bSpellSprint || bSpellMight || bSpellDuplicate;
		m_bCanChaosBuyEnchantments = bEnchantFear || bEnchantOverwork || bEnchantPatchUp || bEnchantSpikes || bSpellBerserker || bSpellStoneSkin || bSpellInvisibility || bSpellReanimate;

		// Setup AI players logic
		if (!m_bMultiplayer)
		{
			if (Game.SharedState.Side != ESide.Order)
			{
				m_mastermind = GetOrderMastermind();
				m_tactician = new Tactician(this, ESide.Order, Game.SharedState.Difficulty);
				if (m_bTutorial)
					m_tactician.AllowOffence = false;

				if (m_bCanOrderBuyEnchantments)
				{
					m_enchanter = new Enchanter();
					m_enchanter.Init(this, Game.SharedState.Difficulty);

					if (bEnchantArmourite)
						m_enchanter.AddEnchantment(EEnchantment.Armour);
					if (bEnchantRepair)
						m_enchanter.AddEnchantment(EEnchantment.Repair);
					if (bEnchantExplosives)
						m_enchanter.AddEnchantment(EEnchantment.Explosives);
					if (bEnchantDoubleEffort)
						m_enchanter.AddEnchantment(EEnchantment.DoubleEffort);
				}
			}
			else
			{
				m_mastermind = GetChaosMastermind();
				m_tactician = new Tactician(this, ESide.Chaos, Game.SharedState.Difficulty);
				if (m_bTutorial)
					m_tactician.AllowOffence = false;

				if (m_bCanChaosBuyEnchantments)
				{
					m_enchanter = new Enchanter();
					m_enchanter.Init(this, Game.SharedState.Difficulty);
				
					if (bEnchantFear)
						m_enchanter.AddEnchantment(EEnchantment.Fear);
					if (bEnchantOverwork)
						m_enchanter.AddEnchantment(EEnchantment.Overwork);
					if (bEnchantPatchUp)
						m_enchanter.AddEnchantment(EEnchantment.PatchUp);
					if (bEnchantSpikes)
						m_enchanter.AddEnchantment(EEnchantment.Spikes);
				}
			}
		}

		// The targeting manager gets this Battle for the later targeting calls.
		m_targetingManager.Init(this);

		// Start music on the first ever Update() but not before!
		// Otherwise first beat would be missed
		m_bStartMusicOnFirstUpdate = true;

		ResumeGameplayMusic();

		// Multiplayer pauses at once and covers the screen with a side-coloured background, a
		// loading text and an indicator, all at D16/D17 depth above the game. ResumeGame below
		// returns the state to Playing, but UpdateWorld keeps returning early until the network
		// reports that play can start, and then destroys these objects.
		if (Game.SharedState.GameType == EGameType.Multiplayer)
		{
			// Prepare for loading
			PauseGame();

			// Fullscreen white rectangle for background
			m_background = Game.World.Rectangles.Create();
			m_background.ResizeToFullScreen();
			m_background.Colour = Game.SharedState.Side == ESide.Order ? Global.Consts.Fade.Colours.Order : Global.Consts.Fade.Colours.Chaos;
			m_background.CenterPos = new Vector2(Screen.width / 2, Screen.height / 2);
			m_background.Depth = (int)EDepth.D16_Fade;
			m_background.Alpha = 1.0f;
			// Loading text
			m_textLoading = Game.World.Texts.Create();
			m_textLoading.Font = Game.SharedState.Side == ESide.Order ? m_fontOrder : m_fontChaos;
			m_textLoading.Texture = Game.SharedState.Side == ESide.Order ? m_texFontOrder : m_texFontChaos;
			m_textLoading.Value = "Loading...";
			m_textLoading.ResizeToFitTextFixNoStretch();
			// Places the text's center three quarters of its width in from the right edge and one
			// text height up from the bottom.
			m_textLoading.CenterPos = new Vector2(Screen.width - m_textLoading.Width * 0.75f, Screen.height - m_textLoading.Height * 1.0f);
			m_textLoading.Colour = Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.DarkerOrder : Global.Consts.UI.FontColour.DefaultChaos;
			m_textLoading.Depth = (int)EDepth.D17_AboveFade;
			m_textLoading.Scale = 1.0f;
			m_textLoading.Alpha = 1.0f;
			// Loading indicator
			m_spriteLoading = Game.World.Sprites.Create();
			m_spriteLoading.Texture = m_texLoading;
			m_spriteLoading.ResizeToTextureFixNoStretch();
			m_spriteLoading.CenterPos = new Vector2(Screen.width / 2, Screen.height / 2);
			m_spriteLoading.Depth = (int)EDepth.D17_AboveFade;
			m_spriteLoading.Alpha = 1.0f;
		}
		else
		{
			if (Game.SharedState.GameType == EGameType.QuickGame)
			{
				ForceShowLoadingNow();
			}
			else // campaign
			{
				ForceShowLoadingNow();
			}
		}

		if (m_bMultiplayer)
			ResumeGame();

		// Updates the soul keeper with the entities
		m_soulKeeper.Update(0.0f, false);
	}
	//--------------------
	private void SetupTutorial(World world)
	{
		// Runs only for tutorial maps, from SetupWorld. It locks the marketplace, disables
		// attacks, and creates the hand, glow, three arrows, a full-screen black rectangle and the
		// overlay sprite. All of these start invisible. The glow is parked off screen at (-100,
		// -100).
		m_bLockMarketplaceItems = true;
		m_bAttackEnabled = false;

		m_spriteHand = world.Sprites.Create();
		m_spriteHand.Texture = m_texHandFloating;
		m_spriteHand.ResizeToTextureFix();
		m_spriteHand.Depth = (int)EDepth.D11_Dialog;
		m_spriteHand.Alpha = 0.0f;

		m_spriteGlow = world.Sprites.Create();
		m_spriteGlow.Texture = m_texGlow;
		m_spriteGlow.ResizeToTextureFix();
		m_spriteGlow.Depth = (int)EDepth.D10_BellowDialog;
		m_spriteGlow.CenterPos = new Vector2(-100.0f, -100.0f);
		m_spriteGlow.Alpha = 0.0f;

		m_spriteArrows = new Sprite2D[3];
		for (int i = 0; i < m_spriteArrows.Length; ++i)
		{
			m_spriteArrows[i] = world.Sprites.Create();
			m_spriteArrows[i].Texture = m_texArrow;
			m_spriteArrows[i].ResizeToTextureFix();
			m_spriteArrows[i].Depth = (int)EDepth.D14_Top;
			m_spriteArrows[i].Alpha = 0.0f;
		}

		m_rectTutorialOverlay = world.Rectangles.Create();
		m_rectTutorialOverlay.Colour = Color.black;
		m_rectTutorialOverlay.ResizeToFullScreen();
		m_rectTutorialOverlay.Depth = (int)EDepth.D11_Dialog;
		m_rectTutorialOverlay.Alpha = 0.0f;

		m_spriteTutorialOverlay = world.Sprites.Create();
		m_textureManager = Game.FindTextureManager(this);
		// Uses the overlay built by AddOverlayTextures, so AddGUITextures must already have run
		// for this map.
		m_spriteTutorialOverlay.Texture = m_texTutorialOverlays[0];

		m_spriteTutorialOverlay.ResizeToFullScreen();
		m_spriteTutorialOverlay.CenterPos = new Vector2(Screen.width / 2, Screen.height / 2);
		m_spriteTutorialOverlay.Depth = (int)EDepth.D11_Dialog;
		m_spriteTutorialOverlay.Alpha = 0.0f;

		// Requires m_playerMainBuilding to be set. It stores the building place of the player's
		// side nearest to the main building.
		m_NearestBuildingPlace = world.LevelObjs.FindNearestLevelObjToPos(m_playerMainBuilding.Position, ELevelObj.BuildingPlace, Game.SharedState.Side);
	}
	//--------------------
	public void CleanupTutorial()
	{
		// m_tactician is created only in single player, so this must not be called in multiplayer.
		m_tactician.AllowOffence = true;
	}
	//--------------------
	protected void SetupUsingInitialSettings(World world)
	{
		// Both main buildings are needed as recipients of the starting warriors; if either is
		// missing, no resources or warriors are set up at all.
		LevelObjModel orderMainBuilding = world.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
		LevelObjModel chaosMainBuilding = world.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp);
		if (orderMainBuilding == null || chaosMainBuilding == null) // may be null in tutorial mode
			return;

		GameObject goInitialSettings = GameObject.Find("InitialSettings");
		if (goInitialSettings != null)
		{
			// Campaign and multiplayer maps expect exactly one InitialSettings component; quick
			// games expect exactly two and interpolate between them. Any other count is only
			// logged, and other game types are ignored.
			InitialSettings[] initialSettings = goInitialSettings.GetComponents<InitialSettings>();

			switch (Game.SharedState.GameType)
			{
				case EGameType.Campaign:
				case EGameType.Multiplayer:
				{
					if (initialSettings.Length == 1)
					{
						if (initialSettings[0].m_fTimeToSurvive != 0.0f)
						{
							// The stored survival time is in days and is turned into seconds.
							// Example: 2 days with a 60-second day time and 4 day times per day
							// gives 480 seconds.
							m_fTimeToSurvive = initialSettings[0].m_fTimeToSurvive * Global.Consts.Battle.Time.DayTimeDuration * Global.Consts.Battle.Time.DayTimesPerDay;
							m_bSurvivalMap = true;
						}

						// Campaign and multiplayer maps overwrite the difficulty with the map's
						// own value; quick games keep the player's choice.
						Game.SharedState.Difficulty = initialSettings[0].m_difficulty;
						m_gameResourcesCurrent.SetResource(EBattleResource.Gold, initialSettings[0].m_nGold);
						m_gameResourcesCurrent.SetResource(EBattleResource.Faith, initialSettings[0].m_nFaith);
						m_gameResourcesCurrent.SetResource(EBattleResource.Food, initialSettings[0].m_nFood);
						m_gameResourcesCurrent.SetResource(EBattleResource.Blood, initialSettings[0].m_nBlood);

						// Order warriors always go into the castle and Chaos warriors into the
						// main camp, whichever side the player is on.
						TryPurchaseWarriorInBuilding(orderMainBuilding, EWarrior.Mercenary, initialSettings[0].m_nMercenaries);
						TryPurchaseWarriorInBuilding(orderMainBuilding, EWarrior.Knight, initialSettings[0].m_nKnights);
						TryPurchaseWarriorInBuilding(orderMainBuilding, EWarrior.Paladin, initialSettings[0].m_nPaladins);
						TryPurchaseWarriorInBuilding(chaosMainBuilding, EWarrior.Goblin, initialSettings[0].m_nGoblins);
						TryPurchaseWarriorInBuilding(chaosMainBuilding, EWarrior.Orc, initialSettings[0].m_nOrcs);
						TryPurchaseWarriorInBuilding(chaosMainBuilding, EWarrior.Mutant, initialSettings[0].m_nMutants);
					}
					else
					{
						Debug.LogError("InitialSettings game object should have only one InitialSettings component for a campaign map!");
					}
					break;
				}
				case EGameType.QuickGame:
				{
					// Override them with initial settings for the exact current difficulty of the player (so the AI will have plus)
					if (initialSettings.Length == 2)
					{
						// fT places the player's difficulty between the two components'
						// difficulties, clamped to 0 to 1 and correct whichever component holds
						// the lower one. Example: component difficulties 0.2 and 0.8 with player
						// 0.5 give (0.5-0.2)/0.6 = 0.5. If they are listed as 0.8 and 0.2, a
						// player at 0.1 gets fT = 1, which selects component 1, the 0.2 one.
						float fT = 0.0f;
						float minDifficulty = initialSettings[0].m_difficulty;
						float maxDifficulty = initialSettings[1].m_difficulty;
						float minDifficultyLimit = Mathf.Min(minDifficulty, maxDifficulty);
						float maxDifficultyLimit = Mathf.Max(minDifficulty, maxDifficulty);
						float effectiveDifficulty = this.Game.SharedState.Difficulty;
						if (effectiveDifficulty <= minDifficultyLimit)
						{
							fT = (minDifficulty < maxDifficulty) ? 0.0f : 1.0f;
						}
						else if (effectiveDifficulty >= maxDifficultyLimit)
						{
							fT = (minDifficulty < maxDifficulty) ? 1.0f : 0.0f;
						}
						else
						{
							// With equal difficulties this case cannot be reached, and fT keeps
							// its 0 only through the guard.
							if (minDifficulty != maxDifficulty)
								fT = (0.0f + effectiveDifficulty - minDifficulty) / (maxDifficulty - minDifficulty);
						}

						// Every resource and warrior count is interpolated with fT and rounded.
						// Example: gold 100 and 300 at fT 0.5 gives 200.
						int nGold    = Mathf.RoundToInt(Mathf.Lerp(initialSettings[0].m_nGold,    initialSettings[1].m_nGold,    fT));
						m_gameResourcesCurrent.SetResource(EBattleResource.Gold,    nGold);
						int nFaith   = Mathf.RoundToInt(Mathf.Lerp(initialSettings[0].m_nFaith,   initialSettings[1].m_nFaith,   fT));
						m_gameResourcesCurrent.SetResource(EBattleResource.Faith,   nFaith);
						int nFood    = Mathf.RoundToInt(Mathf.Lerp(initialSettings[0].m_nFood,    initialSettings[1].m_nFood,    fT));
						m_gameResourcesCurrent.SetResource(EBattleResource.Food,    nFood);
						int nBlood   = Mathf.RoundToInt(Mathf.Lerp(initialSettings[0].m_nBlood,   initialSettings[1].m_nBlood,   fT));
						m_gameResourcesCurrent.SetResource(EBattleResource.Blood,   nBlood);

						int nMercenaries = Mathf.RoundToInt(Mathf.Lerp(initialSettings[0].m_nMercenaries, initialSettings[1].m_nMercenaries, fT));
						TryPurchaseWarriorInBuilding(orderMainBuilding, EWarrior.Mercenary, nMercenaries);
						int nKnights     = Mathf.RoundToInt(Mathf.Lerp(initialSettings[0].m_nKnights,     initialSettings[1].m_nKnights, fT));
						TryPurchaseWarriorInBuilding(orderMainBuilding, EWarrior.Knight,    nKnights);
						int nPaladins    = Mathf.RoundToInt(Mathf.Lerp(initialSettings[0].m_nPaladins,    initialSettings[1].m_nPaladins, fT));
						TryPurchaseWarriorInBuilding(orderMainBuilding, EWarrior.Paladin,   nPaladins);
						int nGoblins     = Mathf.RoundToInt(Mathf.Lerp(initialSettings[0].m_nGoblins,     initialSettings[1].m_nGoblins, fT));
						TryPurchaseWarriorInBuilding(chaosMainBuilding, EWarrior.Goblin,    nGoblins);
						int nOrcs        = Mathf.RoundToInt(Mathf.Lerp(initialSettings[0].m_nOrcs,        initialSettings[1].m_nOrcs, fT));
						TryPurchaseWarriorInBuilding(chaosMainBuilding, EWarrior.Orc,       nOrcs);
						int nMutants     = Mathf.RoundToInt(Mathf.Lerp(initialSettings[0].m_nMutants,     initialSettings[1].m_nMutants, fT));
						TryPurchaseWarriorInBuilding(chaosMainBuilding, EWarrior.Mutant,    nMutants);
					}
					else
					{
						Debug.LogError("InitialSettings game object should have exactly two InitialSettings component for a quick duel map!");
					}
					break;
                
				}
			}
		}
		else
		{
			Debug.LogError("InitialSettings was not found!");
			return;
		}
	}
	//--------------------
	protected Mastermind GetOrderMastermind()
	{
		// Builds the AI planner for the Order side from the items that side may buy, or returns
		// null when it can buy no building or warrior. Castle upgrades alone do not count. Each
		// AddOption gets its own new list, so reusing the options variable never makes two options
		// share a list. The offence, defence and war sub-strategies are added only when their key
		// item is available; the default one is always added, last.
		bool bCanBuildCastle = IsMarketplaceItemAvailable(EMarketplaceItem.Building_Castle);
		bool bCanBuildCottage = IsMarketplaceItemAvailable(EMarketplaceItem.Building_Cottage);
		bool bCanBuildTemple = IsMarketplaceItemAvailable(EMarketplaceItem.Building_Temple);
		bool bCanBuildGuardTower = IsMarketplaceItemAvailable(EMarketplaceItem.Building_GuardTower);
		bool bCanBuildCannonTower = IsMarketplaceItemAvailable(EMarketplaceItem.Building_CannonTower);
		bool bCanBuyMercenaries = IsMarketplaceItemAvailable(EMarketplaceItem.Warrior_Mercenary);
		bool bCanBuyKnights = IsMarketplaceItemAvailable(EMarketplaceItem.Warrior_Knight);
		bool bCanBuyPaladins = IsMarketplaceItemAvailable(EMarketplaceItem.Warrior_Paladin);

		// No point in providing strategy for the Order if Chaos is in none
		if (!bCanBuildCottage && !bCanBuildTemple && !bCanBuildGuardTower && !bCanBuildCannonTower
		    && !bCanBuyMercenaries && !bCanBuyKnights && !bCanBuyPaladins)
			return null;

		// Mastermind
		Mastermind mastermind = new Mastermind();
		mastermind.Init(this, Game.SharedState.Difficulty);

		// 1 Offence
		SubStrategy attackStrategy;
		List<float> options;

		if (bCanBuildCottage)
		{
			attackStrategy = new SubStrategy(this);

			// Prefer attacking main building and tower defence if there are too many of our buildings
			attackStrategy.InvalidIfMoreThan(SubStrategy.EMeasurementType.ProductionBuildingsValue, 3);

			// A) buy warriors and attack
			if (bCanBuyKnights)
			{
				// The weight lists go to SubStrategy unchanged and have different lengths per
				// option; the code here does not say what each entry means.
				options = new List<float>(); options.Add(2.0f); options.Add(1.0f); options.Add(0.5f); // depends on number of towers
				attackStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Knight, options);
			}

			// B) defend myself
			if (bCanBuildCottage)
			{
				options = new List<float>(); options.Add(7.0f); options.Add(5.0f); options.Add(1.0f);
				attackStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_Cottage, options);
				options = new List<float>(); options.Add(1.0f); options.Add(4.0f); options.Add(6.0f);
				attackStrategy.AddOption(EStrategicOption.UpgradeBuilding, EMarketplaceItem.Building_Cottage, options);
			}

			if (bCanBuildGuardTower)
			{
				options = new List<float>(); options.Add(4.0f); options.Add(3.0f); options.Add(0.4f);
				attackStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_GuardTower, options);
			}

			if (bCanBuildTemple)
			{
				options = new List<float>(); options.Add(6.0f); options.Add(2.0f); options.Add(0.1f);
				attackStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_Temple, options);
			}

			mastermind.Add(attackStrategy);
		}

		// 2 Defence
		if (bCanBuildGuardTower)
		{
			SubStrategy defenceStrategy = new SubStrategy(this);

			// Prefer attacking main building and tower defence if there are too many of our buildings
			defenceStrategy.InvalidIfMoreThan(SubStrategy.EMeasurementType.TowerDefenseValue, 1);

			// A) buy warriors and defend
			if (bCanBuyMercenaries)
			{
				options = new List<float>(); options.Add(3.0f); options.Add(1.5f); options.Add(1.0f);
				defenceStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Mercenary, options);
			}
			if (bCanBuyKnights)
			{
				options = new List<float>(); options.Add(2.0f); options.Add(1.0f); options.Add(0.5f);
				defenceStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Knight, options);
			}
			if (bCanBuyPaladins)
			{
				options = new List<float>(); options.Add(0.1f); options.Add(0.0f);
				defenceStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Paladin, options);
			}

			// B) defend myself
			if (bCanBuildGuardTower)
			{
				options = new List<float>(); options.Add(7.0f); options.Add(5.0f); options.Add(0.0f);
				defenceStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_GuardTower, options);
			}

			if (bCanBuildCottage)
			{
				options = new List<float>(); options.Add(12.0f); options.Add(8.0f); options.Add(0.0f);
				defenceStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_Cottage, options);
			}
			mastermind.Add(defenceStrategy);
		}

		// 3 War
		if (bCanBuyMercenaries || bCanBuyKnights || bCanBuyPaladins)
		{
			SubStrategy warStrategy = new SubStrategy(this);

			// Prefer attacking main building and tower defence if there are too many of our buildings
			warStrategy.InvalidIfMoreThan(SubStrategy.EMeasurementType.WarriorsCombatValue, 5);

			// A) buy warriors and prepare for war
			if (bCanBuyMercenaries)
			{
				options = new List<float>(); options.Add(3.0f); options.Add(2.5f); options.Add(1.0f);
				warStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Mercenary, options);
			}
			if (bCanBuyKnights)
			{
				options = new List<float>(); options.Add(2.0f); options.Add(1.0f); options.Add(0.5f);
				warStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Knight, options);
			}

			if (bCanBuyPaladins)
			{
				options = new List<float>(); options.Add(0.1f); options.Add(0.0f);
				warStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Paladin, options);
			}

			mastermind.Add(warStrategy);
		}

		// Default
		SubStrategy defaultStrategy = new SubStrategy(this);

		// A) prepare economy
		if (bCanBuildCastle)
		{
			options = new List<float>(); options.Add(3.0f);
			defaultStrategy.AddOption(EStrategicOption.UpgradeBuilding, EMarketplaceItem.Building_Castle, options);
		}
		if (bCanBuyMercenaries)
		{
			options = new List<float>(); options.Add(4.0f); options.Add(4.0f); options.Add(3.0f); options.Add(2.0f); options.Add(1.0f);
			defaultStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Mercenary, options);
		}

		if (bCanBuyKnights)
		{
			options = new List<float>(); options.Add(3.0f); options.Add(1.0f);
			defaultStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Knight, options);
		}

		if (bCanBuyPaladins)
		{
			options = new List<float>(); options.Add(1.0f); options.Add(0.5f);
			defaultStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Paladin, options);
		}

		if (bCanBuildGuardTower)
		{
			options = new List<float>(); options.Add(3.0f); options.Add(2.0f); options.Add(0.2f);
			defaultStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_GuardTower, options);
			options = new List<float>(); options.Add(2.0f); options.Add(5.0f);
			defaultStrategy.AddOption(EStrategicOption.UpgradeBuilding, EMarketplaceItem.Building_GuardTower, options);
		}

		if (bCanBuildCannonTower)
		{
			options = new List<float>(); options.Add(2.0f); options.Add(1.5f); options.Add(1.0f); options.Add(0.2f);
			defaultStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_CannonTower, options);
			options = new List<float>(); options.Add(1.5f);
			defaultStrategy.AddOption(EStrategicOption.UpgradeBuilding, EMarketplaceItem.Building_CannonTower, options);
		}

		if (bCanBuildTemple)
		{
			options = new List<float>(); options.Add(7.0f); options.Add(3.0f); options.Add(0.2f);
			defaultStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_Temple, options);
			options = new List<float>(); options.Add(2.0f); options.Add(4.0f); options.Add(6.0f);
			defaultStrategy.AddOption(EStrategicOption.UpgradeBuilding, EMarketplaceItem.Building_Temple, options);
		}

		if (bCanBuildCottage)
		{
			options = new List<float>(); options.Add(10.0f); options.Add(8.0f); options.Add(7.0f); options.Add(3.0f);
			defaultStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_Cottage, options);
			options = new List<float>(); options.Add(4.0f); options.Add(4.0f); options.Add(8.0f);
			defaultStrategy.AddOption(EStrategicOption.UpgradeBuilding, EMarketplaceItem.Building_Cottage, options);
		}
		mastermind.Add(defaultStrategy);

		// Decide in which context should the order's mastermind act
		return mastermind;
	}
    //--------------------
    protected Mastermind GetChaosMastermind()
	{
		// Builds the Chaos planner the same way as GetOrderMastermind: slaughterhouse, scout tower
		// and warrior availability choose the sub-strategies, and it returns null when Chaos can
		// buy nothing. Main camp upgrades alone do not count.
		bool bCanBuildMainCamp = IsMarketplaceItemAvailable(EMarketplaceItem.Building_MainCamp);
		bool bCanBuildSlavesCage = IsMarketplaceItemAvailable(EMarketplaceItem.Building_SlavesCage);
		bool bCanBuildSlaughterhouse = IsMarketplaceItemAvailable(EMarketplaceItem.Building_Slaughterhouse);
		bool bCanBuildScoutTower = IsMarketplaceItemAvailable(EMarketplaceItem.Building_ScoutTower);
		bool bCanBuildPoisonTower = IsMarketplaceItemAvailable(EMarketplaceItem.Building_PoisonTower);
		bool bCanBuyGoblins = IsMarketplaceItemAvailable(EMarketplaceItem.Warrior_Goblin);
		bool bCanBuyOrcs = IsMarketplaceItemAvailable(EMarketplaceItem.Warrior_Orc);
		bool bCanBuyMutants = IsMarketplaceItemAvailable(EMarketplaceItem.Warrior_Mutant);

		// No point in providing strategy for the Chaos if it can buy none
		if (!bCanBuildSlavesCage && !bCanBuildSlaughterhouse && !bCanBuildScoutTower && !bCanBuildPoisonTower
		    && !bCanBuyGoblins && !bCanBuyOrcs && !bCanBuyMutants)
			return null;

		// Mastermind
		Mastermind mastermind = new Mastermind();
		mastermind.Init(this, Game.SharedState.Difficulty);

		// 1 Offence
		SubStrategy attackStrategy;
		List<float> options;

		if (bCanBuildSlaughterhouse)
		{
			attackStrategy = new SubStrategy(this);

			// Prefer attacking main building and tower defence if there are too many of our buildings
			attackStrategy.InvalidIfMoreThan(SubStrategy.EMeasurementType.ProductionBuildingsValue, 3);

			// A) buy warriors and attack
			if (bCanBuyGoblins)
			{
				options = new List<float>(); options.Add(3.0f); options.Add(2.0f); options.Add(0.5f); // depends on number of towers
				attackStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Goblin, options);
			}

			if (bCanBuyOrcs)
			{
				options = new List<float>(); options.Add(2.0f); options.Add(1.0f); options.Add(0.5f); // depends on number of towers
				attackStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Orc, options);
			}

			// B) defend myself
			if (bCanBuildSlaughterhouse)
			{
				options = new List<float>(); options.Add(7.0f); options.Add(5.0f); options.Add(1.0f);
				attackStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_Slaughterhouse, options);
				options = new List<float>(); options.Add(1.0f); options.Add(3.0f);
				attackStrategy.AddOption(EStrategicOption.UpgradeBuilding, EMarketplaceItem.Building_Slaughterhouse, options);
			}

			if (bCanBuildScoutTower)
			{
				options = new List<float>(); options.Add(4.0f); options.Add(3.0f); options.Add(0.4f);
				attackStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_ScoutTower, options);
			}

			if (bCanBuildSlavesCage)
			{
				options = new List<float>(); options.Add(4.0f); options.Add(1.0f); options.Add(0.4f);
				attackStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_SlavesCage, options);
			}

			mastermind.Add(attackStrategy);
		}

		// 2 Defence
		if (bCanBuildScoutTower)
		{
			SubStrategy defenceStrategy = new SubStrategy(this);
			
			// Prefer attacking main building and tower defence if there are too many of our buildings
			defenceStrategy.InvalidIfMoreThan(SubStrategy.EMeasurementType.TowerDefenseValue, 1);

			// A) buy warriors and defend
			if (bCanBuyGoblins)
			{
				options = new List<float>(); options.Add(3.0f); options.Add(1.5f); options.Add(1.0f);
				defenceStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Goblin, options);
			}
			if (bCanBuyOrcs)
			{
				options = new List<float>(); options.Add(2.0f); options.Add(0.5f);
				defenceStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Orc, options);
			}
			if (bCanBuyMutants)
			{
				options = new List<float>(); options.Add(0.1f); options.Add(0.0f);
				defenceStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Mutant, options);
			}

			// B) defend myself
			if (bCanBuildScoutTower)
			{
				options = new List<float>(); options.Add(7.0f); options.Add(5.0f); options.Add(0.0f);
				defenceStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_ScoutTower, options);
			}

			if (bCanBuildSlaughterhouse)
			{
				options = new List<float>(); options.Add(12.0f); options.Add(8.0f); options.Add(0.0f);
				defenceStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_Slaughterhouse, options);
			}
			mastermind.Add(defenceStrategy);
		}

		// 3 War
		if (bCanBuyGoblins || bCanBuyOrcs || bCanBuyMutants)
		{
			SubStrategy warStrategy = new SubStrategy(this);

			// Prefer attacking main building and tower defence if there are too many of our buildings
			warStrategy.InvalidIfMoreThan(SubStrategy.EMeasurementType.WarriorsCombatValue, 5);

			// A) buy warriors and prepare for war
			if (bCanBuyGoblins)
			{
				options = new List<float>(); options.Add(4.0f); options.Add(2.5f); options.Add(2.0f); options.Add(0.5f);
				warStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Goblin, options);
			}
			if (bCanBuyOrcs)
			{
				options = new List<float>(); options.Add(3.0f); options.Add(2.0f); options.Add(0.5f);
				warStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Orc, options);
			}

			if (bCanBuyMutants)
			{
				options = new List<float>(); options.Add(0.1f); options.Add(0.0f);
				warStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Mutant, options);
			}

			mastermind.Add(warStrategy);
		}

		// Default
		SubStrategy defaultStrategy = new SubStrategy(this);

		// A) prepare economy
		if (bCanBuildMainCamp)
		{
			options = new List<float>(); options.Add(4.0f);
			defaultStrategy.AddOption(EStrategicOption.UpgradeBuilding, EMarketplaceItem.Building_MainCamp, options);
		}

		if (bCanBuyGoblins)
		{
			// The lists can hold up to seven weights here; SubStrategy receives them as built.
			options = new List<float>(); options.Add(8.0f); options.Add(6.0f); options.Add(4.0f); options.Add(3.0f); options.Add(2.0f); options.Add(1.0f); options.Add(0.8f);
			defaultStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Goblin, options);
		}

		if (bCanBuyOrcs)
		{
			options = new List<float>(); options.Add(10.0f); options.Add(7.0f); options.Add(4.0f); options.Add(2.0f); options.Add(1.0f);
			defaultStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Orc, options);
		}

		if (bCanBuyMutants)
		{
			options = new List<float>(); options.Add(5.0f); options.Add(3.0f); options.Add(2.0f); options.Add(1.0f); options.Add(0.5f);
			defaultStrategy.AddOption(EStrategicOption.RecruitWarrior, EMarketplaceItem.Warrior_Mutant, options);
		}

		if (bCanBuildScoutTower)
		{
			options = new List<float>(); options.Add(6.0f); options.Add(5.0f); options.Add(3.6f); options.Add(1.7f);
			defaultStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_ScoutTower, options);
			options = new List<float>(); options.Add(3.0f); options.Add(2.0f); options.Add(1.0f);
			defaultStrategy.AddOption(EStrategicOption.UpgradeBuilding, EMarketplaceItem.Building_ScoutTower, options);
		}

		if (bCanBuildPoisonTower)
		{
			options = new List<float>(); options.Add(5.0f); options.Add(5.0f); options.Add(3.0f); options.Add(0.5f);
			defaultStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_PoisonTower, options);
			options = new List<float>(); options.Add(0.5f); options.Add(1.0f); options.Add(0.2f);
			defaultStrategy.AddOption(EStrategicOption.UpgradeBuilding, EMarketplaceItem.Building_PoisonTower, options);
		}

		if (bCanBuildSlavesCage)
		{
			options = new List<float>(); options.Add(4.0f); options.Add(3.0f); options.Add(2.0f); options.Add(1.0f); options.Add(0.2f);
			defaultStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_SlavesCage, options);
			options = new List<float>(); options.Add(1.0f); options.Add(0.5f);
			defaultStrategy.AddOption(EStrategicOption.UpgradeBuilding, EMarketplaceItem.Building_SlavesCage, options);
		}

		if (bCanBuildSlaughterhouse)
		{
			options = new List<float>(); options.Add(10.0f); options.Add(8.0f); options.Add(3.0f); options.Add(1.0f);
			defaultStrategy.AddOption(EStrategicOption.ConstructBuilding, EMarketplaceItem.Building_Slaughterhouse, options);
			options = new List<float>(); options.Add(1.0f); options.Add(3.0f); options.Add(6.0f);
			defaultStrategy.AddOption(EStrategicOption.UpgradeBuilding, EMarketplaceItem.Building_Slaughterhouse, options);
		}
		mastermind.Add(defaultStrategy);

		// Decide in which context should the chaos' mastermind act
		return mastermind;
	}
	//--------------------
	public void SetSpawningWarriors(ESide eSide, bool bShouldSpawn)
	{
		// Every side other than Order, neutral included, updates the Chaos flag.
		if (eSide == ESide.Order)
		{
			UpdateSpawningFlag(ref m_bSpawnOrderWarriors, bShouldSpawn, ESide.Order);
		}
		else
		{
			UpdateSpawningFlag(ref m_bSpawnChaosWarriors, bShouldSpawn, ESide.Chaos);
		}
	}
	//--------------------
	protected void SafetyDistanceCheck()
	{
		// warriors vs. other warriors
		// buildings vs. other

		// only during map build
		foreach (LevelObjModel olm1 in Game.World.LevelObjs.ListAll)
		{
			// Compares every pair in both orders, so each pair that is too close is logged twice.
			// Props are never checked, and the radius comes from ItemDataManager, not from the
			// model radius alone.
			foreach (LevelObjModel olm2 in Game.World.LevelObjs.ListAll)
			{
				if (olm1 == olm2) continue;
				if (olm1.LevelObj == ELevelObj.Prop) continue;
				if (olm2.LevelObj == ELevelObj.Prop) continue;

				float fRadius1 = ItemDataManager.GetBoundingRadius(olm1.LevelObj, olm1.Side, olm1.Radius);
				float fRadius2 = ItemDataManager.GetBoundingRadius(olm2.LevelObj, olm2.Side, olm2.Radius);
				float fRadius  = fRadius1 + fRadius2;

				float dist = (olm1.Position - olm2.Position).magnitude;
				if (dist <= fRadius)
				{
					Debug.LogWarning("LevelObj '" + olm1.LevelObj.ToString() + "' (pos:" + olm1.Position.ToString() + ") is too close to '" + olm2.LevelObj.ToString() + "' (pos:" + olm2.Position.ToString() + ")");
				}
			}
		}
	}
	//--------------------
	public void ForcePauseGameNow()
	{
		// Does nothing unless the game is Playing. It sets the pause menu and marketplace hiding
		// phases straight to 1, so they appear without animation.
		if (m_eGameState == EGameState.Playing)
		{
			PauseGame();
			m_battleGUI.PauseMenuPhase.Value = 1.0f;
			m_battleGUI.Marketplace.HidingPhase.Value = 1.0f;
		}
	}
	//--------------------
	public void ForceShowLoadingNow()
	{
		// Like ForcePauseGameNow, but shows the loading panel instead of the pause menu.
		if (m_eGameState == EGameState.Playing)
		{
			PauseGame();
			m_battleGUI.Marketplace.HidingPhase.Value = 1.0f;
			m_battleGUI.LoadingToPlay.ShowNow();
		}
	}
	//--------------------
	protected void ResumeGameplayMusic()
	{
		// If the game was paused, resume the music that was playing in the 'paused time'
		if (m_bMainMusicPaused)
		{
			// When m_bMainMusicPaused is set, the main track continues where it stopped, and the
			// fading track too if it was also paused.
			m_mainMusic.Play();
			m_bMainMusicPaused = false;
			if (m_bFadingMusicPaused)
			{
				m_fadingMusic.Play();
				m_bFadingMusicPaused = false;
			}
		}
		else
		{
			switch (m_gameTime.CurrentDayTime)
			{
			case global::EDayTime.Morning: m_mainMusic.clip = m_musicMorning; break;
			case global::EDayTime.Noon: m_mainMusic.clip = m_musicDay; break;
			case global::EDayTime.Evening: m_mainMusic.clip = m_musicEvening; break;
			case global::EDayTime.Night: m_mainMusic.clip = m_musicNight; break;
			}
			// A fresh start seeks into the track by how far the current day time has progressed,
			// plus the overlap. Each track begins that many seconds before its day time in
			// UpdateGameplayMusic. Example: overlap 5, day-time length 60 and phase 0.5 seek to 35
			// seconds.
			m_mainMusic.time = Global.Consts.Audio.GameplayMusicOverlapDuration + m_gameTime.DayTimePhase.Value * Global.Consts.Battle.Time.DayTimeDuration;
			m_mainMusic.volume = Game.SharedState.MusicVolume;
			m_mainMusic.Play();
			// Marks the current day time's track as already playing, so UpdateGameplayMusic only
			// crossfades toward the next one.
			m_eNextMusicForDayTime = m_gameTime.CurrentDayTime;
		}
	}
	//--------------------
	protected void OnClickAnyButton(object sender, System.EventArgs e)
	{
		// Assumes the event args are ButtonSelectedEventArgs. A button's own sound wins over the
		// default menu click.
		RelatedButtons.ButtonSelectedEventArgs eventArgs = e as RelatedButtons.ButtonSelectedEventArgs;
		Button button = eventArgs.GetSelectedButton();
		AudioClip auido = (button.CustomSound != null) ? button.CustomSound : m_sndMenuClick;
		Game.SoundSource.PlayOneShot(auido);
	}
	//--------------------
	protected void UpdateSpawningFlag(ref bool rbSpawningWarriors, bool bShouldSpawnWarriors, ESide eSide)
	{
		// Acts only on changes. Turning spawning on releases all warriors waiting in that side's
		// main building and sends each living warrior without ForceAttack to attack a random enemy
		// building and return home later, after clearing its BadBuilding.
		if (bShouldSpawnWarriors && !rbSpawningWarriors)
		{
			// Spawn warriors waiting in main building
			LevelObjModel mainBuilding = eSide == Game.SharedState.Side ? m_playerMainBuilding : m_enemyMainBuilding;
			if (mainBuilding != null)
				mainBuilding.Soul.StartSpawningAllWaitingWarriors();

			// Each warrior of this side should return home if it was attacking, or is idle with no order
			foreach (WarriorModel warrior in Game.World.Warriors.List(eSide))
			{
				if (warrior.HealthNow <= 0)
					continue;
				if (warrior.Soul.ForceAttack)
					continue;
				WarriorSoul warriorSoul = warrior.Soul;
				warriorSoul.BadBuilding = null;
				warriorSoul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();
			}
		}
		else if (!bShouldSpawnWarriors)
		{
			// Remove all targeting of buildings of given side and show warriors retreat animation
			if (rbSpawningWarriors)
			{
				if (eSide == ESide.Order)
				{
					m_orderRetreatPhase.Value = 1.0f;
				}
				else
				{
					m_chaosRetreatPhase.Value = 1.0f;
				}

				ESide eEnemySide = ItemDataManager.GetEnemySide(eSide);
				foreach (LevelObjModel building in Game.World.LevelObjs.List(eEnemySide))
				{
					if (building.Targeted)
					{
						m_targetingManager.SetVisualTargeting(building, false);
						m_targetingManager.SetEffectiveTargeting(building, eEnemySide, false);
					}
				}
			}
		}
		// Stored last, so the tests above compare against the previous value.
		rbSpawningWarriors = bShouldSpawnWarriors;
	}
	//--------------------
	protected void UpdateAISpawningFlags(ESide eAISide)
	{
		// The AI side attacks only during its own day time (Order at Noon, Chaos at Night) and
		// only while the player's side has buildings left.
		ESide ePlayerSide = ItemDataManager.GetEnemySide(eAISide);
		EDayTime eExpectedTod = (eAISide == ESide.Order ? EDayTime.Noon : EDayTime.Night);
		bool bAnyBuildingsLeft = Game.World.LevelObjs.HasBuildingsLeft(ePlayerSide);
		bool bShouldSpawnWarriors = (GameTime.CurrentDayTime == eExpectedTod && bAnyBuildingsLeft);
		if (eAISide == ESide.Order)
		{
			UpdateSpawningFlag(ref m_bSpawnOrderWarriors, bShouldSpawnWarriors, eAISide);
		}
		else
		{
			UpdateSpawningFlag(ref m_bSpawnChaosWarriors, bShouldSpawnWarriors, eAISide);
		}
	}
	//--------------------
	protected void OnTimeOfDayChanged(EDayTime eDayTime)
	{
	}
	//--------------------
	private void OnFadeFinished(object sender, System.EventArgs e)
	{
		// Picks the next scene from the state that started the fade. EndGame and GoToMainMenu
		// choose the Order or Chaos version by the player's side and record it in NextStageName
		// before loading. GoToRestart reloads the current scene. Any other state ignores the fade.
		switch (m_eGameState)
		{
			case EGameState.EndGame:
			{
				if (this.Game.SharedState.Side == ESide.Chaos)
				{
					this.Game.SharedState.NextStageName = "EndGameChaos";
					Application.LoadLevel("EndGameChaos");
				}
				else
				{
					this.Game.SharedState.NextStageName = "EndGameOrder";
					Application.LoadLevel("EndGameOrder");
				}
				break;
			}
			case EGameState.GoToRestart:
			{
				Application.LoadLevel(Application.loadedLevelName);
				break;
			}
			case EGameState.GoToMainMenu:
			{
				// Reload the main menu
				if (this.Game.SharedState.Side == ESide.Chaos)
				{
					this.Game.SharedState.NextStageName = "MainMenuChaos";
					Application.LoadLevel("MainMenuChaos");
				}
				else
				{
					this.Game.SharedState.NextStageName = "MainMenuOrder";
					Application.LoadLevel("MainMenuOrder");
				}
				break;
			}
		}
	}
	//--------------------
	public bool CanBuildAtSelectedLocation(LevelObjModel selectedLevelObj, ELevelObj eBuildingToBuild)
	{
		// Allowed only on an object of the building's own side that is either a free building
		// place or the same building type. For the same type it must have a soul, be in the
		// Building or Normal state, and be below the level cap. Example: a level-capped tower of
		// the same type returns false, and so does another building type on the spot.
		if (selectedLevelObj == null)
			return false;
		ESide eLevelObjSide = ItemDataManager.GetLevelObjSide(eBuildingToBuild);
		if (selectedLevelObj.Side != eLevelObjSide)
			return false;
		// if it has any different type than bp, then we can't change it
		if (selectedLevelObj.LevelObj != ELevelObj.BuildingPlace && selectedLevelObj.LevelObj != eBuildingToBuild)
			return false;
		if (selectedLevelObj.LevelObj == eBuildingToBuild)
		{
			// until the building is manufactured (see Fade.cs)
			if (selectedLevelObj.Soul == null || (selectedLevelObj.Soul.LevelObjState != ELevelObjState.Building && selectedLevelObj.Soul.LevelObjState != ELevelObjState.Normal) || selectedLevelObj.Soul.Level >= Global.Consts.Battle.LevelObjs.LevelUp.LevelCap)
				return false;
		}

		// this item allowed
		return true;
	}
    //--------------------
    public void NotifyPlayerSpentResources(EBattleResource eGameResource, float fAmount)
	{
        m_fResourcesSpentTotal += fAmount;
    }
	//--------------------
	public GameObject GetLevelObjPrefab(ELevelObj eLevelObj)
	{
		// Searches only the prefab array of the object's side and returns the first prefab whose
		// LevelObjData matches, or null. Every prefab in the array needs a LevelObjData component.
		ESide eSide = ItemDataManager.GetLevelObjSide(eLevelObj);
		GameObject[] aLevelObjPrefabs = (eSide == ESide.Order) ? m_prfbOrderLevelObjs : m_prfbChaosLevelObjs;
		foreach (GameObject prfb in aLevelObjPrefabs)
		{
			LevelObjData levelObjData = prfb.GetComponent<LevelObjData>();
			if (levelObjData.m_levelObj == eLevelObj)
				return prfb;
		}
		return null;
	}
	//--------------------
	public bool TryBuild(GameObject prfbLevelObj, LevelObjModel place)
	{
		// Returns false for prefabs without LevelObjData and for places that
		// CanBuildAtSelectedLocation rejects. Otherwise a free place is built on, and a place
		// already holding this type is upgraded by one level.
		LevelObjData levelObjData = prfbLevelObj.GetComponent<LevelObjData>();
		if (levelObjData == null)
			return false;
		ELevelObj eLevelObj = levelObjData.m_levelObj;

		// Check if should build (if the target is OK)
		if (!CanBuildAtSelectedLocation(place, eLevelObj))
			return false;

		// If there is a free building place, build there
		if (place.LevelObj == ELevelObj.BuildingPlace)
		{
			LevelObjModel building = m_god.BuildAtBuildingPlace(place, prfbLevelObj);
			building.Soul.ShowGUI();
			return true;
		}
		else if (place.LevelObj == eLevelObj)
		{
			// Upgrade a tower or special building
			place.Soul.LevelObjPhase.Value = Mathf.Min(place.Soul.LevelObjPhase.Value, 1.0f - Global.Consts.Battle.LevelObjs.Spawning.JumpToTime / place.Soul.BuildTime);
			place.Soul.LevelObjState = ELevelObjState.Building;
			place.Soul.Level++;
			// Because the state was just set to Building, health grows by HealthMax times
			// (HealthMult - 1). Example: max 100 and multiplier 1.5 add 50.
			place.HealthNow += place.Soul.LevelObjState == ELevelObjState.Building ? (place.HealthMax * (Global.Consts.Battle.LevelObjs.LevelUp.HealthMult - 1.0f)) : (place.HealthNow * Global.Consts.Battle.LevelObjs.LevelUp.HealthMult);
			m_god.UpdateModelAndTexture(place);

			return true;
		}
		return false;
	}
	//--------------------
	public void BuildAtGivenPosition(Vector3 vGroundPosition, GameObject prfbLevelObj)
	{
		// Unlike TryBuild, this does not check CanBuildAtSelectedLocation; God builds at any
		// ground position.
		LevelObjData levelObjData = prfbLevelObj.GetComponent<LevelObjData>();
		if (levelObjData == null)
			return;
		ELevelObj eLevelObj = levelObjData.m_levelObj;

		//--- Prepare and build a place for the building
		LevelObjModel building = m_god.BuildAtGivenPlace(vGroundPosition, prfbLevelObj);
		building.Soul.ShowGUI();
	}
	//--------------------
	public void ToggleCombat()
	{
		// Flips the player's attack mode. In multiplayer the command string is the side name plus
		// the opposite mode, for example "OrderAttack" while Order is defending; the flag changes
		// when that command runs.
		bool bIsAttacking = ShouldSpawnWarriors(Game.SharedState.Side);
		if (Multiplayer)
		{
			NetworkManager.AddCommand(Game.SharedState.Side + (bIsAttacking ? "Defend" : "Attack"));
		}
		else
		{
			SetSpawningWarriors(Game.SharedState.Side, !bIsAttacking);
		}
	}
	//--------------------
	public int GetTier(ESide eSide)
	{
		// The tier is the level of the side's main building, or 1 when that building is missing.
		int nLevel = 1;
		LevelObjModel building = eSide == Game.SharedState.Side ? m_playerMainBuilding : m_enemyMainBuilding;
		if (building != null)
		{
			nLevel = building.Soul.Level;
		}
		return nLevel;
	}
	//--------------------
	public int GetUpgradableLevelObjTotalCount(ELevelObj eLevelObj, ESide eSide)
	{
		int nResult = 0;
		// Main buildings are limited by the global level cap; every other type by the side's tier.
		// Example: at tier 2 a level-2 tower no longer counts, a level-1 tower does, and dead
		// buildings never count.
		int nLevelCapToUse = eLevelObj == ELevelObj.Castle || eLevelObj == ELevelObj.MainCamp ?
			Global.Consts.Battle.LevelObjs.LevelUp.LevelCap : 
			GetTier(eSide);
		foreach (LevelObjModel building in Game.World.LevelObjs.List(eLevelObj))
		{
			if (building.Side != eSide || building.HealthNow <= 0 || building.Soul.Level >= nLevelCapToUse)
				continue;
			nResult++;
		}
		return nResult;
	}
	//--------------------
	public int GetLevelObjTotalCount(ELevelObj eLevelObj, ESide eSide)
	{
		int nResult = 0;
		// Counts every object of the type on the side, dead ones included, unlike the overload
		// with a slot ratio.
		foreach (LevelObjModel building in Game.World.LevelObjs.List(eLevelObj))
		{
			if (building.Side != eSide)
				continue;
			nResult++;
		}
		return nResult;
	}

	//--------------------
	public int GetEnchantmentsInUseCount(EEnchantment eEnchantment)
	{
		int nResult = 0;
		ESide eSide = ItemDataManager.GetEnchantSide(eEnchantment);
		// Only buildings of the enchantment's side are examined.
		foreach (LevelObjModel building in Game.World.LevelObjs.List(eSide))
		{
			if (building.Soul.Enchantment != eEnchantment)
				continue;
			nResult++;
		}
		return nResult;
	}
    //--------------------
    public int GetLevelObjTotalCount(ELevelObj eLevelObj, ref float rfUsedBuildingSlots)
	{
		ESide eSide = ItemDataManager.GetLevelObjSide(eLevelObj);
		return GetLevelObjTotalCount(eLevelObj, eSide, ref rfUsedBuildingSlots);
	}
	//--------------------
	public int GetLevelObjTotalCount(ELevelObj eLevelObj, ESide eSide, ref float rfUsedBuildingSlots)
	{
		// Counts living objects of the type. Through rfUsedBuildingSlots it also returns the share
		// of the side's objects that are not free building places. Example: 3 occupied objects and
		// 1 free place give 0.75. Any non-place object of the side counts as occupied.
		int nResult = 0;
		int nBuildingSlotsAvailable = 0, nBuildingSlotsUsed = 0;
		foreach (LevelObjModel building in Game.World.LevelObjs.List(eSide))
		{
			ELevelObj eBuildingAtBuildingSlot = building.LevelObj;
			if (eBuildingAtBuildingSlot == ELevelObj.BuildingPlace)
			{
				// Building place available
				nBuildingSlotsAvailable++;
			}
			else
			{
				// Building place occupied (even by tower that is being built or upgraded)
				nBuildingSlotsUsed++;
			}
			if (eBuildingAtBuildingSlot != eLevelObj || building.HealthNow <= 0)
				continue;
			nResult++;
		}
		rfUsedBuildingSlots = (float) nBuildingSlotsUsed / (nBuildingSlotsUsed + nBuildingSlotsAvailable);
		return nResult;
	}
    //--------------------
    public bool TryPurchaseWarriorInMainBuilding(EWarrior eWarrior)
	{
		// Buys into the first castle or main camp of the warrior's side, and only while it is
		// alive and in the Normal state; otherwise returns false.
		ESide eWarriorSide = ItemDataManager.GetWarriorSide(eWarrior);
		ELevelObj eMainBuildingType = eWarriorSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp;
		LevelObjModel mainBuilding = Game.World.LevelObjs.FindFirstLevelObj(eMainBuildingType);
		if (mainBuilding.HealthNow > 0 && mainBuilding.Soul.LevelObjState == ELevelObjState.Normal)
			return TryPurchaseWarriorInBuilding(mainBuilding, eWarrior);
		else
			return false;
	}
	//--------------------
	public bool TryPurchaseWarriorInBuilding(LevelObjModel building, EWarrior eWarriorToBuy, int nCount)
	{
		// Buys one warrior at a time and stops at the first failure. A count of 0 or less buys
		// nothing and returns true.
		while (nCount-- > 0)
		{
			bool bSuccess = TryPurchaseWarriorInBuilding(building, eWarriorToBuy);
			if (!bSuccess)
				return false;
		}
		return true;
	}
	//--------------------
	public bool TryPurchaseWarriorInBuilding(LevelObjModel building, EWarrior eWarriorToBuy)
	{
		ESide eWarriorSide = ItemDataManager.GetWarriorSide(eWarriorToBuy);
		// Whether a warrior spawns at once or waits in the building follows the side's current
		// attack flag.
		bool bSpawnNow = ShouldSpawnWarriors(eWarriorSide);
		m_god.AddWarriorToBuilding(building, eWarriorToBuy, bSpawnNow);

		m_god.RegisterNewWarriorCreated(eWarriorToBuy);
		return true;
	}
	//--------------------
	private Vector2 GetPerpendicularLeft(Vector2 vector)
	{
		// Rotates the vector 90 degrees counter-clockwise: (1, 0) becomes (0, 1).
		return new Vector2(-vector.y, vector.x);
	}

	//------------------------
	public void PauseGame()
	{
		// Only a Playing game can be paused. The pause music starts unless it is already the
		// playing clip, and every warrior's animations are paused.
		if (m_eGameState != EGameState.Playing)
			return;
		m_eGameState = EGameState.Paused;

		if (m_bTutorial)
		{
			m_battleInput.PauseInput();
			m_storyManager.PauseStory();
		}
		m_Helper.Hide();

		// Audio
		PauseGameplayMusic();
		if (Game.MusicSource.clip != m_musicPause || !Game.MusicSource.isPlaying)
		{
			Game.MusicSource.clip = m_musicPause;
			Game.MusicSource.Play();
		}

		foreach (WarriorModel warrior in Game.World.Warriors.ListAll)
		{
			m_god.PauseWarriorAnimations(warrior);
		}
	}
	//------------------------
	public void ResumeGame()
	{
		// Only a Paused game resumes. The pause music is stopped and cleared before gameplay music
		// restarts, and warrior animation speeds go back to their normal values.
		if (m_eGameState != EGameState.Paused)
			return;
		m_eGameState = EGameState.Playing;

		// Audio
		Game.MusicSource.Stop();
		Game.MusicSource.clip = null;

		ResumeGameplayMusic();

		foreach (WarriorModel warrior in Game.World.Warriors.ListAll)
		{
			God.ResetWarriorAnimationSpeeds(warrior);
		}
	}
	//------------------------
	public void RestartLevel()
	{
		// Restart and quit work only from Paused, which is how the pause menu calls them. The
		// fade-out ends in OnFadeFinished, which reloads the scene for GoToRestart.
		if (m_eGameState != EGameState.Paused)
			return;
		m_eGameState = EGameState.GoToRestart;
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
	}
	//------------------------
	public void QuitGameplay()
	{
		if (m_eGameState != EGameState.Paused)
			return;
		m_eGameState = EGameState.EndGame;

		// Quitting counts as a defeat and updates the shared state before the fade to the end-game
		// scene.
		Game.SharedState.LastGame = ELastGame.Defeat;
		UpdateSharedStateOnEndGame();
		m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
	}
    //------------------------
	public void HideObjectivePanel()
	{
		m_spriteObjectivePanel.Alpha = 0.0f;
		m_textObjective.Alpha = 0.0f;
	}
    //------------------------
	public void ShowObjectivePanel()
	{
		m_spriteObjectivePanel.Alpha = 1.0f;
		m_textObjective.Alpha = 1.0f;
	}
    //------------------------
    protected Vector2 GetObjectivePanelPos()
	{
		// The x position is fixed; y starts 135 or 95 reference units above the screen for Order
		// or Chaos and moves down by the animated offset. Everything is scaled by FixNoStretch.
		if (Game.SharedState.Side == ESide.Order)
			return new Vector2(660 * Stage.FixNoStretch, (-135 + GetObjectivePanelOffsetY()) * Stage.FixNoStretch);
		return new Vector2(660 * Stage.FixNoStretch, (-95 + GetObjectivePanelOffsetY()) * Stage.FixNoStretch);
	}
	//---------------------
	protected float GetObjectivePanelOffsetY()
	{
		// While showing, the panel first eases out with a quadratic curve up to ExtractPhase, then
		// bounces back by BumpOffset along half a sine and ends at MaxOffset. While hiding it
		// follows MaxOffset times phase squared as the phase falls. Example: ExtractPhase 0.5 and
		// phase 0.25 give t = 0.5, an offset of 0.25 MaxOffset.
		if (m_bObjectiveVisible == true)
		{
			if (m_ObjectivePhase.Value <= Global.Consts.UI.ObjectivePanel.ExtractPhase)
			{
				float fT = m_ObjectivePhase.Value / Global.Consts.UI.ObjectivePanel.ExtractPhase;
				return Global.Consts.UI.ObjectivePanel.MaxOffset * fT*fT;
			}
			else
			{
				float fT = (m_ObjectivePhase.Value - Global.Consts.UI.ObjectivePanel.ExtractPhase) / (1.0f - Global.Consts.UI.ObjectivePanel.ExtractPhase);
				return Global.Consts.UI.ObjectivePanel.MaxOffset - Global.Consts.UI.ObjectivePanel.BumpOffset * Mathf.Sin(fT * Mathf.PI);
			}
		}
		else
		{
			return Global.Consts.UI.ObjectivePanel.MaxOffset * (m_ObjectivePhase.Value * m_ObjectivePhase.Value);
		}
	}
	//--------------------
	protected void ForceNearbyWarriorsToAttackLevelObj(LevelObjModel targetedBuilding)
	{
		// The attacking side is the enemy of the target's side, or the player's side for a neutral
		// target.
		ESide eSide = targetedBuilding.Side == ESide.Neutral ? Game.SharedState.Side : ItemDataManager.GetEnemySide(targetedBuilding.Side);

		ESide eEnemySide = ItemDataManager.GetEnemySide(eSide);
		int nNumberOfTargets = m_targetingManager.TargetedModelsCount(eEnemySide);

		// Only living warriors without ForceAttack that are moving along an AttackWaypoint can be
		// redirected; idle or fighting ones stay.
		foreach (WarriorModel warrior in Game.World.Warriors.List(eSide))
		{
			if (warrior.HealthNow <= 0)
				continue;
			if (warrior.Soul.ForceAttack)
				continue;

			// Alter its idle in a way, it should attack the building (only idle or moving)
			WarriorSoul warriorSoul = warrior.Soul;
			if (warriorSoul == null)
				continue;
			AttackWaypoint attackWaypoint = warriorSoul.Waypoint as AttackWaypoint;
			if (warriorSoul.State != EWarriorState.Moving || attackWaypoint == null)
				continue;

			// Avoid proportion 1 vs. 1 as it results in warrior attacking in periods
			bool bAttack = (Global.Random.Range(0, nNumberOfTargets) == 0);
			if (!bAttack)
				continue;

			// Allow attacking it again
			if (warriorSoul.BadBuilding == targetedBuilding)
				warriorSoul.BadBuilding = null;

			// Change target immediately
			warriorSoul.RunToAttackBuildingNow(targetedBuilding);
			// After the attack the warrior is told to go home later instead of staying at the
			// target.
			warriorSoul.ReturnHomeLater();
		}
	}

	//--------------------
	protected void ForceNearbyWarriorsToAttackWarrior(WarriorModel targetedWarrior)
	{
		// Same selection and random draw as ForceNearbyWarriorsToAttackLevelObj, but targets a
		// warrior and leaves BadBuilding untouched.
		ESide eSide = targetedWarrior.Side == ESide.Neutral ? Game.SharedState.Side : ItemDataManager.GetEnemySide(targetedWarrior.Side);

		ESide eEnemySide = ItemDataManager.GetEnemySide(eSide);
		int nNumberOfTargets = m_targetingManager.TargetedModelsCount(eEnemySide);

		foreach (WarriorModel warrior in Game.World.Warriors.List(eSide))
		{
			if (warrior.HealthNow <= 0)
				continue;
			if (warrior.Soul.ForceAttack)
				continue;

			// Alter its idle in a way, it should attack the building (only idle or moving)
			WarriorSoul warriorSoul = warrior.Soul;
			if (warriorSoul == null)
				continue;
			AttackWaypoint attackWaypoint = warriorSoul.Waypoint as AttackWaypoint;
			if (warriorSoul.State != EWarriorState.Moving || attackWaypoint == null)
				continue;

			// Avoid proportion 1 vs. 1 as it results in warrior attacking in periods
			bool bAttack = (Global.Random.Range(0, nNumberOfTargets) == 0);
			if (!bAttack)
				continue;

			// Change target immediately
			warriorSoul.RunToAttackWarriorNow(targetedWarrior);
			warriorSoul.ReturnHomeLater();
		}
	}

	//--------------------
	protected void EncourageWarriorsAvoidAttackingModel(Model untargetedModel)
	{
		// Any model that is not a LevelObjModel is treated as a warrior.
		if (untargetedModel is LevelObjModel)
		{
			EncourageWarriorsToAvoidAttackLevelObj(untargetedModel as LevelObjModel);
		}
		else
		{
			EncourageWarriorsAvoidAttackWarrior(untargetedModel as WarriorModel);
		}
	}

	//--------------------
	protected void EncourageWarriorsToAvoidAttackLevelObj(LevelObjModel untargetedBuilding)
	{
		// Affects only warriors whose current AttackWaypoint targets this building's soul. Each of
		// them gets the building as BadBuilding, and the moving ones look for another target
		// through FindRandomModelToAttack, which is given the BadBuilding. If the same building
		// comes back, the warrior keeps its course.
		ESide eSide = untargetedBuilding.Side == ESide.Neutral ? Game.SharedState.Side : ItemDataManager.GetEnemySide(untargetedBuilding.Side);
		LevelObjSoul untargetedBuildingSoul = untargetedBuilding.Soul;
		if (untargetedBuildingSoul == null)
			return;

		foreach (WarriorModel warrior in Game.World.Warriors.List(eSide))
		{
			if (warrior.HealthNow <= 0)
				continue;
			if (warrior.Soul.ForceAttack)
				continue;

			// Alter its idle in a way, it should avoid attacking the building
			WarriorSoul warriorSoul = warrior.Soul;
			if (warriorSoul == null)
				continue;
			AttackWaypoint attackWaypoint = warriorSoul.Waypoint as AttackWaypoint;
			if (attackWaypoint == null)
				continue;
			LevelObjSoul levelObjSoul = attackWaypoint.Target as LevelObjSoul;
			if (untargetedBuildingSoul != levelObjSoul)
				continue;

			warriorSoul.BadBuilding = untargetedBuilding;
			if (warriorSoul.State == EWarriorState.Moving)
			{
				Model alternativeTarget = FindRandomModelToAttack(warrior.Position, warrior.Side, warriorSoul.BadBuilding, !warriorSoul.ForceAttack);
				bool bAttack = alternativeTarget != untargetedBuilding;
				if (!bAttack)
					continue;
				warriorSoul.RunToAttackModelNow(alternativeTarget);
				warriorSoul.ReturnHomeLater();
				warriorSoul.LookForEnemyWarriorsToAttack();
			}
		}
	}
	//--------------------
	protected void EncourageWarriorsAvoidAttackWarrior(WarriorModel untargetedWarrior)
	{
		// For an untargeted warrior only moving attackers of that warrior are redirected, and the
		// new target is taken without comparing it to the old one.
		ESide eSide = untargetedWarrior.Side == ESide.Neutral ? Game.SharedState.Side : ItemDataManager.GetEnemySide(untargetedWarrior.Side);
		WarriorSoul untargetedWarriorSoul = untargetedWarrior.Soul;
		if (untargetedWarriorSoul == null)
			return;

		foreach (WarriorModel warrior in Game.World.Warriors.List(eSide))
		{
			if (warrior.HealthNow <= 0)
				continue;
			if (warrior.Soul.ForceAttack)
				continue;

			// Alter its idle in a way, it should avoid attacking the building
			WarriorSoul warriorSoul = warrior.Soul;
			if (warriorSoul == null)
				continue;

			// the Warrior is not attacking
			AttackWaypoint attackWaypoint = warriorSoul.Waypoint as AttackWaypoint;
			if (attackWaypoint == null)
				continue;

			WarriorSoul attackWaypointTargetWarriorSoul = attackWaypoint.Target as WarriorSoul;
			if (untargetedWarriorSoul != attackWaypointTargetWarriorSoul)
				continue;
			if (warriorSoul.State != EWarriorState.Moving)
				continue;

			Model alternativeTarget = FindRandomModelToAttack(warrior.Position, warrior.Side, warriorSoul.BadBuilding, !warriorSoul.ForceAttack);
			warriorSoul.RunToAttackModelNow(alternativeTarget);
			warriorSoul.ReturnHomeLater();
			warriorSoul.LookForEnemyWarriorsToAttack();
		}
	}
	//--------------------
	public void CheckForWarriorsToAttackTargetedModel(Model targetModel)
	{
		// Anything not a LevelObjModel is cast to WarriorModel; a null from that cast is ignored
		// by the callee.
		if (targetModel is LevelObjModel)
		{
			CheckForWarriorsToAttackTargetedLevelObj(targetModel as LevelObjModel);
		}
		else
		{
			CheckForWarriorsToAttackTargetedWarrior(targetModel as WarriorModel);
		}
	}
	//--------------------
	public void CheckForWarriorsToAttackTargetedLevelObj(LevelObjModel targetModel)
	{
		// Null models or models without a soul are ignored, and buildings enchanted with Fear
		// never draw warriors.
		if (targetModel != null)
		{
			LevelObjSoul levelObjSoul = targetModel.Soul;
			if (levelObjSoul != null)
			{
				// Warriors don't want to attack places with fear enchanted
				if (levelObjSoul.Enchantment != EEnchantment.Fear)
				{
					ForceNearbyWarriorsToAttackLevelObj(targetModel);
				}
			}
		}
	}
	//--------------------
	public void CheckForWarriorsToAttackTargetedWarrior(WarriorModel targetModel)
	{
		if (targetModel != null)
		{
			WarriorSoul warriorSoul = targetModel.Soul;
			if (warriorSoul != null)
			{
				ForceNearbyWarriorsToAttackWarrior(targetModel);
			}
		}
	}

	//--------------------
	public void CheckForWarriorsToNotAttackUntargetedModel(Model untargetModel)
	{
		if (untargetModel is LevelObjModel)
		{
			CheckForWarriorsToNotAttackUntargetedLevelObj(untargetModel as LevelObjModel);
		}
		else
		{
			CheckForWarriorsToNotAttackUntargetedWarrior(untargetModel as WarriorModel);
		}
	}

	//--------------------
	public void CheckForWarriorsToNotAttackUntargetedLevelObj(LevelObjModel untargetLevelObj)
	{
		if (untargetLevelObj != null)
		{
			LevelObjSoul levelObjSoul = untargetLevelObj.Soul;
			if (levelObjSoul != null)
			{
				EncourageWarriorsToAvoidAttackLevelObj(untargetLevelObj);
			}
		}
	}

	//--------------------
	public void CheckForWarriorsToNotAttackUntargetedWarrior(WarriorModel untargetWarrior)
	{
		if (untargetWarrior != null)
		{
			WarriorSoul warriorSoul = untargetWarrior.Soul;
			if (warriorSoul != null)
			{
				EncourageWarriorsAvoidAttackWarrior(untargetWarrior);
			}
		}
	}
	//--------------------
	public void ToggleTargeting(Model targetModel)
	{
		// Don't target or untarget self buildings
		if (targetModel.Side == Game.SharedState.Side)
			return;

		if (!m_targetingManager.CanTargetModel(targetModel))
			return;

		bool bIsBuildingTargeted = m_targetingManager.IsVisuallyTargeted(targetModel);

		// Toggle the targeting
		bool bSetTargeted = !bIsBuildingTargeted;
		// Visual targeting always changes first. In multiplayer the effective change is sent as a
		// command keyed by position.
		m_targetingManager.SetVisualTargeting(targetModel, bSetTargeted);

		// Network or single player?
		if (Multiplayer)
		{
			m_networkManager.AddTargetBuildingCommand(bSetTargeted, targetModel.Position);
		}
		else
		{
			// Always first visual targeting, for the case tower is being enchanted and effective targeting alters visual targeting
			ESide eSide = ItemDataManager.GetEnemySide(Game.SharedState.Side);
			// In single player effective targeting changes at once for the player's enemy side.
			// Then warriors are pulled toward the new target or away from the released one.
			m_targetingManager.SetEffectiveTargeting(targetModel, eSide, bSetTargeted);

			// Handle the logic for warriors
			if (bSetTargeted == true)
			{
				CheckForWarriorsToAttackTargetedModel(targetModel);
			}
			else
			{
				CheckForWarriorsToNotAttackUntargetedModel(targetModel);
			}
		}
	}
    //--------------------
    protected void UpdateEndGameState(float fDeltaTime)
	{
		// Does nothing until the end-game sprite exists. After that the two phases run until they
		// reach their maximum.
		if (m_endGameSprite == null)
			return;

		if (!m_endGamePhase.IsAtMax())
		{
			m_endGamePhase.Increment(fDeltaTime, Global.Consts.UI.EndGameTexture.TotalDuration);
			// fS is the elapsed time in seconds. The alpha reaches 1 after FadeInTime.
			float fS = m_endGamePhase.Value * Global.Consts.UI.EndGameTexture.TotalDuration;

			// Level 1: fade in
			m_endGameSprite.Alpha = Mathf.Min(1.0f, fS / Global.Consts.UI.EndGameTexture.FadeInTime);

			// Level 2: zoom in
			Phase lev2Phase = new Phase(Mathf.Min(1.0f, fS / Global.Consts.UI.EndGameTexture.ZoomInTime));
			// The bump rises along a quarter sine to ScaleBumpPhaseAt of the zoom-in and falls
			// back to zero by its end. Example: at bump point 0.8, zoom phase 0.4 gives 0.5 and
			// phase 0.9 gives 0.5 again.
			Phase scaleBumpPhase = new Phase(lev2Phase.Value <= Global.Consts.UI.EndGameTexture.ScaleBumpPhaseAt ?
				lev2Phase.Value / Global.Consts.UI.EndGameTexture.ScaleBumpPhaseAt :
				(1.0f - lev2Phase.Value) / (1.0f - Global.Consts.UI.EndGameTexture.ScaleBumpPhaseAt)
				);
			float fScaleBump = Global.Consts.UI.EndGameTexture.ScaleBumpStrength * Mathf.Sin(scaleBumpPhase.Value * Mathf.PI * 0.5f);

			// Level 3: zoom further out
			Phase lev3Phase = new Phase(fS <= Global.Consts.UI.EndGameTexture.ZoomInTime ?
				0 :
				(fS - Global.Consts.UI.EndGameTexture.ZoomInTime) / (Global.Consts.UI.EndGameTexture.TotalDuration - Global.Consts.UI.EndGameTexture.ZoomInTime)
				);
			// Squared so that the final zoom starts slowly after ZoomInTime.
			lev3Phase.Value *= lev3Phase.Value;

			// Summary
			m_endGameSprite.Scale = Global.Consts.UI.EndGameTexture.ScaleMin * lev2Phase.InvValue +
				Global.Consts.UI.EndGameTexture.ScaleTargetNormal * lev2Phase.Value +
				(Global.Consts.UI.EndGameTexture.ScaleTargetFinal - Global.Consts.UI.EndGameTexture.ScaleTargetNormal) * lev3Phase.Value
				+ fScaleBump;
		}
		
		if (!m_endGameBeforeFadePhase.IsAtMax())
		{
			float fSafetyTimeSubtraction = Global.Consts.Fade.FadeOutTime.Default;
			// The fade starts FadeOutTime.Default seconds before the animation ends. Example: a
			// 5-second animation with a 1-second fade starts fading at 4 seconds.
			float fIncrementTotalTime = Global.Consts.UI.EndGameTexture.TotalDuration - fSafetyTimeSubtraction;
			m_endGameBeforeFadePhase.Increment(fDeltaTime, fIncrementTotalTime);
			if (m_endGameBeforeFadePhase.IsAtMax())
			{
				// A little before ending the scene (to safely stay without NULLs etc.), start fading away
				m_fade.StartFading(Game.SharedState.Side, Fade.Type.FadeOut);
			}
		}
	}
	//--------------------
	public bool IsGameFrozen()
	{
		return IsPausedMenuVisible();
	}
	//--------------------
	public bool IsPausedMenuVisible()
	{
		// EndGame is not counted as frozen, so the world keeps updating while the end-game picture
		// plays.
		return m_eGameState == EGameState.Paused || m_eGameState == EGameState.GoToMainMenu ||m_eGameState == EGameState.GoToRestart;
	}
    //--------------------
    protected void UpdateGameplayMusic()
    {
        if (m_eGameState == EGameState.Playing)
        {
            // Always play next part of music for the next phase of day/time a little before end of this time
            float fTimeLeft = (1.0f - m_gameTime.DayTimePhase.Value) * Global.Consts.Battle.Time.DayTimeDuration;
            if (fTimeLeft <= Global.Consts.Audio.GameplayMusicOverlapDuration)
            {
                // Start fading in the next (overlapping it with previous) music
                if (m_eNextMusicForDayTime == m_gameTime.CurrentDayTime)
                {
                    AudioSource musicTmp = m_fadingMusic;
                    m_fadingMusic = m_mainMusic;
                    m_mainMusic = musicTmp;

                    switch (m_gameTime.CurrentDayTime)
                    {
                    case global::EDayTime.Morning: m_mainMusic.clip = m_musicDay; m_eNextMusicForDayTime = global::EDayTime.Noon; break;
                    case global::EDayTime.Noon: m_mainMusic.clip = m_musicEvening; m_eNextMusicForDayTime = global::EDayTime.Evening; break;
                    case global::EDayTime.Evening: m_mainMusic.clip = m_musicNight; m_eNextMusicForDayTime = global::EDayTime.Night; break;
                    case global::EDayTime.Night: m_mainMusic.clip = m_musicMorning; m_eNextMusicForDayTime = global::EDayTime.Morning; break;
                    }
                    m_mainMusic.volume = Game.SharedState.MusicVolume;
                    m_mainMusic.time = 0;
                    m_mainMusic.Play();
                }

                // During the last few seconds of current music, make it quieter and quieter
                if (m_fadingMusic.isPlaying)
                {
                    // The old track's volume falls linearly with the time left. Example: an
                    // overlap of 4 seconds and 2 seconds left give half the music volume.
                    float fT = fTimeLeft / Global.Consts.Audio.GameplayMusicOverlapDuration;
                    float fFadeStrength = fT;
                    m_fadingMusic.volume = Game.SharedState.MusicVolume * fFadeStrength;
                }
            }
            else
            {
                // Kill old track as it is not needed anymore
                if (m_fadingMusic.isPlaying)
                {
                    m_fadingMusic.Stop();
                }
            }
        }
	}
    //--------------------
    public void UpdateObjectivePanel(float fDeltaTime)
	{
		// While showing, the panel stays at full alpha and m_ObjectivePhase climbs over
		// ShowTimeOrder. While hiding it falls over HideTimeOrder and the panel is hidden only at
		// 0. Buttons are reset when either end is reached.
		if (m_bObjectiveVisible == true)
		{
			// GUI fade in/out
			if (!m_ObjectivePhase.IsAtMax())
			{
				ShowObjectivePanel();
				float fTime = Global.Consts.UI.ObjectivePanel.ShowTimeOrder;
				m_ObjectivePhase.Increment(fDeltaTime, fTime);
				if (m_ObjectivePhase.IsAtMax())
				{
					m_relatedButtons.Reset();
				}
			}
		}
		else
		{
			// GUI fade in/out
			if (!m_ObjectivePhase.IsAtMin())
			{
				float fTime = Global.Consts.UI.ObjectivePanel.HideTimeOrder;
				m_ObjectivePhase.Decrement(fDeltaTime, fTime);
				if (m_ObjectivePhase.IsAtMin())
				{
					m_relatedButtons.Reset();
					HideObjectivePanel();
				}
			}
		}
		// Positions are recomputed every frame from the phase. The text sits 3/20 of the panel
		// height below the panel center in the y sum, for example 12 for a panel 80 high.
		m_spriteObjectivePanel.CenterPos = GetObjectivePanelPos();
		m_textObjective.CenterPos = GetObjectivePanelPos() + new Vector2(0, m_spriteObjectivePanel.Height * 3 / 20);
	}
	//--------------------
	public void UpdateSurvivalTimer(float fDeltaTime)
	{
		// While frozen the countdown stops. It runs on the unscaled frame delta, not on the debug
		// time multiplier.
		if (IsGameFrozen()) return;

		// update survival timer
		if (m_fTimeToSurvive > 0.0f)
		{
			// The text changes only when the whole second changes. Example: 125.7 seconds floors
			// to 125 and shows "Reinforcements in 2:05".
			int nCurrentTime = Mathf.FloorToInt(m_fTimeToSurvive);
			if (nCurrentTime != m_nPreviousTime)
			{
				int nMin = nCurrentTime / 60;
				int nSec = nCurrentTime % 60;
				string unitString = nMin.ToString() + ":" + nSec.ToString("00");
				m_textObjective.Value = "Reinforcements in " + unitString;
				m_textObjective.ResizeToFitTextFixNoStretch();
				m_textObjective.AllignPositionToPixels();
				m_bObjectiveVisible = true;
			}
			m_nPreviousTime = nCurrentTime;
			m_fTimeToSurvive -= fDeltaTime;
		}
		else
		{
			// When the time runs out the panel is asked to hide, once, while its text is still
			// visible.
			if (m_textObjective.Alpha != 0.0f)
			{
				m_bObjectiveVisible = false;
			}
		}
	}
    //--------------------
    protected void UpdateLights()
	{
		GameObject goDirectionalLight = GameObject.Find("Directional Light");
		// Expects a scene object named "Directional Light" with a Light component.
		Light directionalLight = goDirectionalLight.GetComponent<Light>();

		bool bChaosLighting = Game.SharedState.Side == ESide.Chaos;

		Color colorDirDawn = bChaosLighting ? new Color(188.0f / 255.0f, 154.0f / 255.0f, 34.0f / 255.0f) : new Color(188.0f / 255.0f, 154.0f / 255.0f, 34.0f / 255.0f);
		Color colorDirDay = bChaosLighting ? new Color(1.0f, 216.0f / 255.0f, 179.0f / 255.0f) : new Color(1.0f, 216.0f / 255.0f, 179.0f / 255.0f);
		Color colorDirNoon = bChaosLighting ? new Color(245.0f / 255.0f, 175.0f / 255.0f, 147.0f / 255.0f) : new Color(245.0f / 255.0f, 175.0f / 255.0f, 147.0f / 255.0f);
		Color colorDirDusk = bChaosLighting ? new Color(84.0f / 255.0f, 143.0f / 255.0f, 194.0f / 255.0f) : new Color(84.0f / 255.0f, 143.0f / 255.0f, 194.0f / 255.0f);
		Color colorAmbDawn = bChaosLighting ? new Color(75.0f / 255.0f, 98.0f / 255.0f, 219.0f / 255.0f) : new Color(75.0f / 255.0f, 98.0f / 255.0f, 219.0f / 255.0f);
		Color colorAmbDay = bChaosLighting ? new Color(112.0f / 255.0f, 104.0f / 255.0f, 82.0f / 255.0f) : new Color(112.0f / 255.0f, 104.0f / 255.0f, 82.0f / 255.0f);
		Color colorAmbNoon = bChaosLighting ? new Color(86.0f / 255.0f, 56.0f / 255.0f, 56.0f / 255.0f) : new Color(86.0f / 255.0f, 56.0f / 255.0f, 56.0f / 255.0f);
		Color colorAmbDusk = bChaosLighting ? new Color(34.0f / 255.0f, 41.0f / 255.0f, 150.0f / 255.0f) : new Color(34.0f / 255.0f, 41.0f / 255.0f, 150.0f / 255.0f);

		// The day phase is split into bands: 0 to 0.2 blends dawn to day, up to 0.375 holds day,
		// up to 0.5 blends to noon, up to 0.675 holds noon, up to 0.7125 blends to dusk, up to
		// 0.925 holds dusk, and the rest blends back to dawn. Example: phase 0.45 blends day to
		// noon at (0.45-0.375)/0.125 = 0.6.
		float dayPhase = m_gameTime.GetDayPhase().Value;

		if (dayPhase <= 0.20f)
		{
			float fT = dayPhase / 0.2f;
			directionalLight.color = Color.Lerp(colorDirDawn, colorDirDay, fT);
			RenderSettings.ambientLight = Color.Lerp(colorAmbDawn, colorAmbDay, fT);
		}
		else if (dayPhase <= 0.375f)
		{
			directionalLight.color = colorDirDay;
			RenderSettings.ambientLight = colorAmbDay;
		}
		else if (dayPhase <= 0.50f)
		{
			float fT = (dayPhase - 0.375f) / 0.125f;
			directionalLight.color = Color.Lerp(colorDirDay, colorDirNoon, fT);
			RenderSettings.ambientLight = Color.Lerp(colorAmbDay, colorAmbNoon, fT);
		}
		else if (dayPhase <= 0.675f)
		{
			directionalLight.color = colorDirNoon;
			RenderSettings.ambientLight = colorAmbNoon;
		}
		else if (dayPhase <= 0.7125f)
		{
			float fT = (dayPhase - 0.675f) / 0.0375f;
			directionalLight.color = Color.Lerp(colorDirNoon, colorDirDusk, fT);
			RenderSettings.ambientLight = Color.Lerp(colorAmbNoon, colorAmbDusk, fT);
		}
		else if (dayPhase <= 0.925f)
		{
			directionalLight.color = colorDirDusk;
			RenderSettings.ambientLight = colorAmbDusk;
		}
		else
		{
			float fT = (dayPhase - 0.925f) / 0.075f;
			directionalLight.color = Color.Lerp(colorDirDusk, colorDirDawn, fT);
			RenderSettings.ambientLight = Color.Lerp(colorAmbDusk, colorAmbDawn, fT);
		}

		// override the settings by the ones loaded from a campaign file
		if (this.Game.SharedState.Brightness != 0.0f)
		{
			Color directionalLightColor = new Color(1.0f, 1.0f, 1.0f);
			Color ambientLightColor = new Color(0.5f, 0.5f, 0.5f);

			directionalLight.color = Color.Lerp(directionalLight.color, directionalLightColor, this.Game.SharedState.Brightness);
			RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, ambientLightColor, this.Game.SharedState.Brightness);
		}

		float fShadowAngleX;
		float fShadowAngleY;
		float fHighShadowAngleX = 30.0f;
		float fLowShadowAngleX = 10.0f;
		float fStartShadowAngleY = 40.0f;
		float fEndShadowAngleY = -60.0f;
		float fMinShadowStrenght = 0.0f;
		float fMaxShadowStrenght = 0.6f;
		float dayShadowPhase = 0.72f;
		float nightShadowPhase = 0.95f;

		// Phases after 0.95 or before 0.72 form one shadow arc that wraps around 1. Example: 0.95
		// maps to 0, 0.72 to 1, and 0.335 to (0.335+0.05)/0.77 = 0.5. There the sine is 1, giving
		// a 30-degree tilt and 0.6 strength, and the yaw is halfway, at -10.
		if (dayPhase < dayShadowPhase || dayPhase > nightShadowPhase)
		{
			float fShadowPhase;

			if (dayPhase > nightShadowPhase)
				fShadowPhase = (dayPhase - nightShadowPhase) / (1 + dayShadowPhase - nightShadowPhase);
			else
				fShadowPhase = (dayPhase + (1 - nightShadowPhase)) / (1 + dayShadowPhase - nightShadowPhase);

			float fShadowDiffFactor = Mathf.Sin(fShadowPhase * Mathf.PI);
			float fShadowAngleFactor = (Mathf.Cos(fShadowPhase * Mathf.PI) + 1.0f) * 0.5f;

			fShadowAngleX = Mathf.Lerp(fLowShadowAngleX, fHighShadowAngleX, fShadowDiffFactor);
			fShadowAngleY = Mathf.Lerp(fStartShadowAngleY, fEndShadowAngleY, fShadowAngleFactor);
			directionalLight.shadowStrength = Mathf.Lerp(fMinShadowStrenght, fMaxShadowStrenght, fShadowDiffFactor);
		}
		else
		{
			// During the rest of the cycle the shadows are off and the yaw swings back from 40 to
			// -60 degrees. The arc above begins at -60 and ends at 40 with zero strength, so both
			// ends meet smoothly.
			float fShadowPhase = (dayPhase - dayShadowPhase) / (nightShadowPhase - dayShadowPhase);
			float fShadowDiffFactor = (1.0f - Mathf.Cos(fShadowPhase * Mathf.PI)) * 0.5f;

			fShadowAngleX = fLowShadowAngleX;
			fShadowAngleY = Mathf.Lerp(fStartShadowAngleY, fEndShadowAngleY, fShadowDiffFactor);
			directionalLight.shadowStrength = fMinShadowStrenght;
		}
		directionalLight.transform.rotation = Quaternion.Euler(fShadowAngleX, fShadowAngleY, 0.0f);

		// Stores the average of the ambient and directional red channels.
		m_fBrightness = ((RenderSettings.ambientLight.r + directionalLight.color.r) / 2);
	}
	//--------------------
	protected void AutoSpawnWarriors(float fDeltaTime)
	{
		// Advances the 10-second cycle phase, then lets AutoSpawn run for the same step.
		m_autospawnWeakWarriors.IncrementCycled(fDeltaTime, 10.0f);

		m_autoSpawn.Update(fDeltaTime);
	}
	//--------------------
	protected void SetDebugTimeMult(float fNewTimeMult)
	{
		// Only a change of the multiplier does anything. Every warrior's animation speeds are then
		// reset through God.
		if (m_fDebugTimeMult != fNewTimeMult)
		{
			float fAnimSpeedMult = fNewTimeMult / m_fDebugTimeMult;
			m_fDebugTimeMult = fNewTimeMult;

			// Change animation speed (mult), (but multiply by the previous animation mult, as it might be a spell now).
			foreach (WarriorModel warriorModel in Game.World.Warriors.ListAll)
			{
				m_god.ResetWarriorAnimationSpeeds(warriorModel);
			}
		}
	}
	//--------------------
	protected void HealAllWarriorsInBuildingsList(List<WarriorInBuilding> listOfWarriorsInBuilding, float fDeltaTime)
	{
		foreach (WarriorInBuilding waitingWarrior in listOfWarriorsInBuilding)
		{
			// Each call adds AllWarriorsHealHP times the warrior's maximum, capped at the maximum.
			// Example: 0.1 of 200 max raises 150 to 170, and 190 stops at 200.
			waitingWarrior.HealthNow = Mathf.Min(waitingWarrior.HealthNow + Global.Consts.Battle.Warriors.AllWarriorsHealHP * waitingWarrior.HealthMax, waitingWarrior.HealthMax);
		}
	}
	//--------------------
	protected void HealAllWarriorsInBuilding(LevelObjModel building, float fDeltaTime)
	{
		HealAllWarriorsInBuildingsList(building.Soul.AllWarriorsWaiting.List, fDeltaTime);
		HealAllWarriorsInBuildingsList(building.Soul.AllWarriorsSpawning.List, fDeltaTime);
	}
	//--------------------
	protected void HealAllWarriorsInMainBuildings(World world, float fDeltaTime)
	{
		// Heals warriors waiting or spawning inside the castle and main camp once per
		// AllWarriorsHealDelay of fixed-step time; a missing building is skipped.
		if (m_allWarriorsHealPhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.Warriors.AllWarriorsHealDelay))
		{
			LevelObjModel orderMainBuilding = world.LevelObjs.FindFirstLevelObj(ELevelObj.Castle);
			if (orderMainBuilding != null)
				HealAllWarriorsInBuilding(orderMainBuilding, Global.Consts.Battle.Warriors.AllWarriorsHealDelay);
			
			LevelObjModel chaosMainBuilding = world.LevelObjs.FindFirstLevelObj(ELevelObj.MainCamp);
			if (chaosMainBuilding != null)
				HealAllWarriorsInBuilding(chaosMainBuilding, Global.Consts.Battle.Warriors.AllWarriorsHealDelay);
		}
	}

	protected Phase m_allWarriorsHealPhase = new Phase(0.0f);

	//--------------------
	protected void CheckCombatButtonState()
	{
		bool bIsAttacking = ShouldSpawnWarriors(Game.SharedState.Side);
		if (bIsAttacking)
		{
			// if the warrior vector length is zero, all ours units will be stopped and the combat button will be toggled to defencive
			bool bCheckCombatButtonActive = (this.God.GetLiveWarriorsTotalStrength( this.Game.SharedState.Side ) > 0);
			if( !bCheckCombatButtonActive ) // if the combat button is incorrectly set to the attack mode ...
			{
				ToggleCombat(); // ... perform the toggle
			}
		}
	}
	//--------------------
	public override void UpdateWorld(World world, float fDeltaTime)
	{
		// The base update runs before anything else, even while a multiplayer game waits for the
		// network.
		base.UpdateWorld(world, fDeltaTime);

		if (m_bMultiplayer)
		{
			#region Multiplayer stuff

			m_networkManager.Update(fDeltaTime);
			// Until the network lets play start, the method returns here, so nothing below runs:
			// no simulation, GUI or music.
			if( !m_networkManager.CanPlay() ) // if connecting or player is waiting
			{
				return; // let them wait
			}

			// game on!
			if (m_spriteLoading != null)
			{
				this.Game.World.Rectangles.Destroy(m_background); m_background = null;
				this.Game.World.Sprites.Destroy(m_spriteLoading); m_spriteLoading = null;
				this.Game.World.Texts.Destroy(m_textLoading); m_textLoading = null;
			}

			#endregion
		}
		else
		{
			#region debug time scale
			// F1 to F12 set the single-player debug time multiplier from 1 down to 1/2048;
			// multiplayer never reads these keys.
			if (Input.GetKeyDown(KeyCode.F1))
			{
				SetDebugTimeMult(1.0f);
			}
			if (Input.GetKeyDown(KeyCode.F2))
			{
				SetDebugTimeMult(0.5f);
			}
			if (Input.GetKeyDown(KeyCode.F3))
			{
				SetDebugTimeMult(0.25f);
			}
			if (Input.GetKeyDown(KeyCode.F4))
			{
				SetDebugTimeMult(0.125f);
			}
			if (Input.GetKeyDown(KeyCode.F5))
			{
				SetDebugTimeMult(0.0625f);   // 1/16
			}
			if (Input.GetKeyDown(KeyCode.F6))
			{
				SetDebugTimeMult(0.03125f);  // 1/32
			}
			if (Input.GetKeyDown(KeyCode.F7))
			{
				SetDebugTimeMult(0.015625f); // 1/64
			}
			if (Input.GetKeyDown(KeyCode.F8))
			{
				SetDebugTimeMult(0.0078125f); // 1/128
			}
			if (Input.GetKeyDown(KeyCode.F9))
			{
				SetDebugTimeMult(0.00390625f); // 1/256
			}
			if (Input.GetKeyDown(KeyCode.F10))
			{
				SetDebugTimeMult(0.001953125f); // 1/512
			}
			if (Input.GetKeyDown(KeyCode.F11))
			{
				SetDebugTimeMult(0.0009765625f); // 1/1024
			}
			if (Input.GetKeyDown(KeyCode.F12))
			{
				SetDebugTimeMult(0.00048828125f); // 1/2048
			}
			#endregion // debug time scale
		}


		// Start music on the first ever Update() but not before!
		if (m_bStartMusicOnFirstUpdate)
		{
			ResumeGameplayMusic();
			m_bStartMusicOnFirstUpdate = false;
		}

		// Volume up/down the marketplace item scroll loop source
		if (m_battleInput != null)
			UpdateMarketplaceAudio();

		// update tutorial overlay
		if (m_bTutorial)
			UpdateTutorialOverlay();

		// If the game is not paused 
		if (!IsGameFrozen())
		{
			// BattleInput.Update() should be always executed in Playing mode.
			if (m_eGameState != EGameState.EndGame && m_battleInput != null)
			{
				m_battleInput.Update(fDeltaTime);
			}

			// convert to fixed step
			float fFixedUpdateTimeStep = Global.Consts.Battle.Physics.FixedUpdateStep.Default * m_fDebugTimeMult;
			m_fFixedPhysicsTime += fDeltaTime * m_fDebugTimeMult;
			while (m_fFixedPhysicsTime > 0)
			{
				// Inside a step the order is: game time, spawning, souls, network commands, God,
				// AI planners, healing, level-object swap, projectiles. Later parts see what
				// earlier parts changed in the same step.
				m_gameTime.Update(fFixedUpdateTimeStep);

				// Add nwe warriors, a little randomly chosen
				AutoSpawnWarriors(fFixedUpdateTimeStep);

				// Remove old warriors from the long list blacklist
				world.DeadWarriorSoulsManager.Update(fFixedUpdateTimeStep);

				// Collision detection, processing
				m_soulKeeper.Update(fFixedUpdateTimeStep, false);

				// Network commands run after the collision update and before God acts, so commands
				// from both players take effect in the same step.
				if (m_bMultiplayer)
					m_networkManager.ExecuteCommands();

				// Order, Move, Act, render warriors and level object
				m_god.Update(fFixedUpdateTimeStep);

				// Spell glow
				world.SpellGlowManager.Update(fFixedUpdateTimeStep);

				if (m_mastermind != null)
					m_mastermind.Update(fFixedUpdateTimeStep);
				if (m_tactician != null)
					m_tactician.Update(fFixedUpdateTimeStep);
				if (m_enchanter != null)
					m_enchanter.Update(fFixedUpdateTimeStep);

				// Heal warriors waiting in the main buildings
				HealAllWarriorsInMainBuildings(world, fFixedUpdateTimeStep);

				// Change the old level object to the new one, if its state was ELevelObjState.MoveOut
				m_god.FlattenOldLevelObjs();

				// Move, Act
				m_projectilesManager.Update(fFixedUpdateTimeStep);

				// as last
				m_fFixedPhysicsTime -= fFixedUpdateTimeStep;
			}

			// day/night light stuff
			UpdateLights();

			// GUI Update
			m_cameraSoul.Update(fDeltaTime);

			// individual GUI updates
			foreach (LevelObjModel levelObj in world.LevelObjs.ListAll)
			{
				LevelObjSoul levelObjSoul = levelObj.Soul;
				// Per-object GUI updates use the scaled frame time, not the fixed step, once per
				// frame.
				levelObjSoul.UpdateGUI(fDeltaTime * m_fDebugTimeMult);
			}

			// individual GUI updates
			foreach (WarriorModel warrior in world.Warriors.ListAll)
			{
				WarriorSoul warriorSoul = warrior.Soul;
				warriorSoul.UpdateGUI(fDeltaTime * m_fDebugTimeMult);
			}

			// target
			m_targetingManager.Update(fDeltaTime * m_fDebugTimeMult);
		}

		// The battle GUI updates every frame, paused or not, and is told whether the pause menu is
		// visible.
		m_battleGUI.Update(m_gameResourcesCurrent, m_gameResourcesIncome, m_gameTime, fDeltaTime, IsPausedMenuVisible());

		// Runs every frame. If the player is attacking but has no living warrior strength, it
		// switches back to defence through ToggleCombat.
		CheckCombatButtonState();

		// update end game moves
		UpdateEndGameState(fDeltaTime);

		// update text that flies from the place of action to the place of the result
		world.FlyingResourcesTexts.Update(fDeltaTime * m_fDebugTimeMult); // should become attached to screen instead of the world space

		// Check if the played music should end now
		UpdateGameplayMusic();

		// update objective panel
		UpdateObjectivePanel(fDeltaTime);

        // Update Helper
        m_Helper.Update(fDeltaTime);

		// survival mode or not
		if (m_bSurvivalMap)
		{
			UpdateSurvivalTimer(fDeltaTime);
		}
	}

	public override void RenderParticles(World world)
	{
		// Projectile tails are drawn only when the world has an active camera.
		if (world.ActiveCamera != null)
			m_projectilesTailRenderer.Render(m_projectilesManager, world.ActiveCamera.Position);
	}

	//--------------------
	protected void UpdateMarketplaceAudio()
	{
		float fAutoScrollIdleSpeed = Global.Consts.UI.Marketplace.AutoScrollSpeed;
		// The volume grows with scroll speed above the idle auto-scroll speed and is full at 4000
		// above it. Example: idle 100 and speed -2100 give (2100-100)/4000 = 0.5, times the sound
		// volume.
		float fVolumePreliminary = Mathf.Min(1.0f, Mathf.Max(0.0f, Mathf.Abs(m_battleInput.MarketplaceAutoScrollSpeed) - fAutoScrollIdleSpeed) / 4000.0f);
		fVolumePreliminary *= Game.SharedState.SoundVolume;

		// Silent while frozen, while an item is being dragged from the marketplace, and at the end
		// of the game.
		m_marketplaceScrollLoop.volume = (IsGameFrozen() 
			|| m_battleInput.StylusDownReason == BattleInput.EStylusDownReason.MarketplaceItem 
			|| m_eGameState == EGameState.EndGame) ? 0.0f : fVolumePreliminary;
	}
	//--------------------
	public bool CanWarriorsLevelUp()
	{
		return true;
	}
	//-------------------------
	public enum EDepth
	{
		D00_Default = 0,
		D01_Background,
		D02_ProgressBarFrame,
		D03_ProgressBar,
		D04_LowestPanel,
		D05_LowestButtons,
		D06_LowestTextFrame,
		D07_LowestText,
		D08_Middle,
		D09_Tutorial,
		D10_BellowDialog,
		D11_Dialog,
		D12_Buttons,
		D13_AboveButtons,
		D14_Top,
		D15_AboveTop,
		D16_Fade,
		D17_AboveFade,
		D18_Topmost,
		D18_Last,
		MAX
	}
}
