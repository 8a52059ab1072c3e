/*
 * Runs a battle as the abstract base of game-specific stages. It holds the inspector assets, the
 * AI references and the shared battle state. Warrior and level-object events arrive through the
 * Notify methods, which route into MakeSureNoOneTargetsWarrior or MakeSureNoOneTargetsLevelObj.
 * Those methods detach the model from every attacker, building, AI helper, targeting list and
 * projectile. Destroying a main building calls InitEndGame, which sets the EndGame state that
 * later destruction notices check first. The current selection in m_battleInput drives
 * UpdateEntitySelection, which places the selection markers and the sell button.
 * InitPoolsAndManagers must populate the world's managers and pools, and m_god must be set, before
 * InitAllLevelObjs or any marker creation runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Base class for scripts implementing gameplay logic:
///  creating the world, managing game states according to game rules, etc.
/// Sets up world and allows for UI management and intercommunication.
/// </summary>
public abstract class Gameplay : Stage
{
    //	inspector:
    public Texture2D m_texFontResources;
    public TextAsset m_fontResourcesAsset;

    public Texture2D m_texBtnSell, m_texBtnSellDisabled;

    public Texture2D m_texSlaveInCage;
    // Resources:
    public Texture2D[] m_texAllResources;
    /// <summary>
    /// Outcome pictures passed to InitEndGame; NotifyLevelObjDestroyed picks one by comparing the
    /// destroyed main building's side with the local player's side.
    /// </summary>
    public Texture2D m_texEndInDefeat;
    public Texture2D m_texEndInVictory;

    // Warriors & enchantments
    public Texture2D[] m_texAllWarriorTextures;
    public Texture2D[] m_texAllEnchantments;

    public Texture2D[] m_texProjectileTails;

    /// <summary>
    /// Outcome fanfares, paired with the victory and defeat textures when InitEndGame is called.
    /// </summary>
    public AudioClip m_sndFanfareDefeat;
    public AudioClip m_sndFanfareVictory;

    // sounds
    protected FrequentSoundsManager m_frequentSoundsManager;
    public AudioClip m_sndItemAttach;
    public AudioClip m_sndItemSnap;
    public AudioClip m_sndMenuClick;
    public AudioClip m_sndBoughtBuilding;
    public AudioClip m_sndBoughtWarrior;
    public AudioClip m_sndBoughtEnchantment;
    public AudioClip m_sndCannonTowerFire;
    public AudioClip m_sndGuardTowerFire;
    public AudioClip m_sndPoisonTowerFire;
    public AudioClip m_sndScoutTowerFire;
    public AudioClip m_sndChaosBuildingComplete;
    public AudioClip[] m_sndChaosBuildingDamageList;
    public AudioClip m_sndChaosBuildingDestroyed;
    public AudioClip m_sndOrderBuildingComplete;
    public AudioClip[] m_sndOrderBuildingDamageList;
    public AudioClip m_sndOrderBuildingDestroyed;
    /// <summary>
    /// Played by UpdateEntitySelection only when the selected model changes, not on every refresh.
    /// </summary>
    public AudioClip m_sndSelected;
    public AudioClip m_sndSellBuilding;
    public AudioClip m_sndPauseResume;
    public AudioClip m_sndOrderDeath1;
    public AudioClip m_sndOrderDeath2;
    public AudioClip[] m_sndOrderWarriorHitSoundsList;
    public AudioClip m_sndChaosDeath1;
    public AudioClip m_sndChaosDeath2;
    public AudioClip[] m_sndChaosWarriorHitSoundsList;

    // Music
    public AudioClip
        m_musicMorning,
        m_musicDay,
        m_musicEvening,
        m_musicNight;
    public AudioClip m_musicMarketplaceScrollLoop; // used by marketplace & marketplace GUI
    public AudioClip m_musicPause;

    /// <summary>
    /// StopGameplayMusic stops the main and fading sources and PauseGameplayMusic pauses them, so
    /// both must be assigned before either is called.
    /// </summary>
    protected AudioSource
        m_fadingMusic,
        m_mainMusic,
        m_marketplaceScrollLoop; // this is shared by marketplace & marketplace GUI
    /// <summary>
    /// PauseGameplayMusic sets the two paused flags only for a source that was actually playing;
    /// StopGameplayMusic clears both.
    /// </summary>
    protected bool
        m_bStartMusicOnFirstUpdate = true,
        m_bMainMusicPaused = false,
        m_bFadingMusicPaused = false;

    //note: just one example per warrior, choose the best looking
    public GameObject m_prfbTargetBuilding;
    /// <summary>
    /// The selection marker and tower-range prefabs each get a pool of one; UpdateEntitySelection
    /// keeps at most one instance of each alive at a time.
    /// </summary>
    public GameObject m_prfbSelectedEntity;
    public GameObject m_prfbSelectedTowerRange;
    /// <summary>
    /// Pooled with a single instance in InitPoolsAndManagers.
    /// </summary>
    public GameObject m_prfbSpellRange;
    public GameObject m_prfbBuildingPlaceChaos;
    public GameObject m_prfbBuildingPlaceOrder;
    public GameObject m_prfbMercenary;
    public GameObject m_prfbKnight;
    public GameObject m_prfbPaladin;
    public GameObject m_prfbGoblin;
    public GameObject m_prfbOrc;
    public GameObject m_prfbMutant;

    public GameObject[] m_prfbOrderLevelObjs;
    public GameObject[] m_prfbChaosLevelObjs;
    public GameObject[] m_prfbOtherObjects;

    public GameObject[] m_prfbTowerProjectiles;

    // gui resources
    protected Texture2D[] m_texTutorialOverlays = new Texture2D[(int)Global.Consts.Tutorial.OverlayType.Count];

    //	basics:	
    protected AngelFont m_fontResources;
    protected Sprite2D m_endGameSprite;
    protected Sprite2D m_spriteTutorialOverlay;
    /// <summary>
    /// One sprite per tutorial arrow type; NotifyLevelObjDestroyed sets every arrow's alpha to zero
    /// when the tutorial ends with the game.
    /// </summary>
    protected Sprite2D[] m_spriteArrows = new Sprite2D[(int)Global.Consts.Tutorial.Arrow.Count];

    protected StoryManager m_storyManager;
    protected NetworkManager m_networkManager;
    protected RelatedButtons m_relatedButtons;

    //	game:
    protected TargetingManager m_targetingManager = new TargetingManager();
    protected BattleResources m_gameResourcesCurrent;
    protected BattleInput m_battleInput;
    protected God m_god;
    protected ItemDataManager m_itemManager;
    protected SoulKeeper m_soulKeeper;
    /// <summary>
    /// InitEndGame sets this to EndGame, and NotifyLevelObjDestroyed returns immediately once it
    /// holds that value.
    /// </summary>
    protected EGameState m_eGameState;
    protected CameraSoul m_cameraSoul;
    /// <summary>
    /// Read by GetCombatEffectiveness for the day time and phase, and by UpdateSharedStateOnEndGame
    /// for the total time played.
    /// </summary>
    protected BattleTime m_gameTime = new BattleTime();
    protected Helper m_Helper;

    /// <summary>
    /// Both main building references are set to null by InitEndGame.
    /// </summary>
    protected LevelObjModel m_playerMainBuilding;
    protected LevelObjModel m_enemyMainBuilding;

    // AI
    protected Mastermind m_mastermind;
    protected Enchanter m_enchanter;
    protected Tactician m_tactician;
    protected Mastermind m_mastermind2;
    protected Enchanter m_enchanter2;
    protected Tactician m_tactician2;
    /// <summary>
    /// Plain rectangle overlay; UpdateTutorialOverlay treats it as the active overlay when its
    /// alpha is nonzero and the sprite's alpha is zero.
    /// </summary>
    protected Rectangle2D m_rectTutorialOverlay;
    /// <summary>
    /// Both markers are null while nothing is selected, and UpdateEntitySelection creates them
    /// lazily from the world model pools.
    /// </summary>
    protected Model m_selectedEntityMarker;
    protected Model m_selectedTowerRange;
    /// <summary>
    /// Compared by reference with the current selection so the selection sound plays once per
    /// change.
    /// </summary>
    protected Entity3D m_lastSelectedEntity;
    /// <summary>
    /// At most one building shows its sell button at a time through this field, so hiding it needs
    /// no search of the GUI elements.
    /// </summary>
    protected LevelObjSoul m_levelObjSoulWithSellBtn = null;    // holds the LevelObjSoul that has a Sell Button

    // hardcore mode
    protected Phase m_orderRetreatPhase = new Phase();
    protected Phase m_chaosRetreatPhase = new Phase();

    /// <summary>
    /// UpdateTutorialOverlay averages this with 0.7 to set the visible overlay's alpha.
    /// </summary>
    protected float m_fBrightness;
    /// <summary>
    /// Both default to false; ShouldSpawnWarriors and GetWarriorRetreatHealth read them per side.
    /// </summary>
    protected bool m_bSpawnOrderWarriors = false;
    protected bool m_bSpawnChaosWarriors = false;

    /// <summary>
    /// Unknown marks the plain rectangle overlay shown by the parameterless ShowTutorialOverlay.
    /// </summary>
    protected int m_nTutorialOverlayType = (int)Global.Consts.Tutorial.OverlayType.Unknown;
    /// <summary>
    /// NotifyLevelObjDestroyed clears this and hides the tutorial visuals when a main building
    /// falls.
    /// </summary>
    public bool m_bTutorial = false;

    // net
    protected bool m_bMultiplayer = false;

    // spell stuff
    protected bool m_bCanOrderBuyEnchantments = false;
    protected bool m_bCanChaosBuyEnchantments = false;

	/// <summary>
	/// DeselectedIfSelected refreshes the selection visuals only while this is true.
	/// </summary>
	protected bool m_bSelectingEnabled = true;
	
    //Used on marketplace to check players buy
    protected bool m_bCheckIfSold = false;

    //Used on marketplace to handle selling building
    protected bool m_bSoldBuilding = false;

    // projectile
    protected ProjectilesManager m_projectilesManager;
	protected float m_fDebugTimeMult = 1f; // for testing purposes, multiplier on Time.fixedDeltaTime used in the unit managements classes


    // properties

    public AngelFont FontResources
    {
        get { return m_fontResources; }
    }

    public FrequentSoundsManager FrequentSoundsManager
    {
        get { return m_frequentSoundsManager; }
        set { m_frequentSoundsManager = value; }
    }

    public Sprite2D[] SpriteArrows
    {
        get { return m_spriteArrows; }
        set { m_spriteArrows = value; }
    }

    public StoryManager StoryManager
    {
        get { return m_storyManager; }
        set { m_storyManager = value; }
    }

    public TargetingManager TargetingManager
    {
        get { return m_targetingManager; }
    }

    public NetworkManager NetworkManager
    {
        get { return m_networkManager; }
    }

    public BattleResources GameResourcesCurrent
    {
        get { return m_gameResourcesCurrent; }
    }

    public BattleInput BattleInput
    {
        get { return m_battleInput; }
        set { m_battleInput = value; }
    }

    public God God
    {
        get { return m_god; }
        set { m_god = value; }
    }

    public ItemDataManager ItemManager
    {
        get { return m_itemManager; }
        set { m_itemManager = value; }
    }

    public SoulKeeper SoulKeeper
    {
        get { return m_soulKeeper; }
        set { m_soulKeeper = value; }
    }

    public EGameState GameState
    {
        get { return m_eGameState; }
        set { m_eGameState = value; }
    }

    public CameraSoul CameraSoul
    {
        get { return m_cameraSoul; }
        set { m_cameraSoul = value; }
    }

    public Helper Helper
    {
        get { return m_Helper; }
        set { m_Helper = value; }
    }

    public LevelObjModel PlayerMainBuilding
    {
        get { return m_playerMainBuilding; }
    }

    public LevelObjModel EnemyMainBuilding
    {
        get { return m_enemyMainBuilding; }
    }

    public BattleTime GameTime
    {
        get { return m_gameTime; }
        set { m_gameTime = value; }
    }

    public int TutorialOverlayType
    {
        get { return m_nTutorialOverlayType; }
        set { m_nTutorialOverlayType = value; }
    }

    public bool SpawnOrderWarriors
    {
        get { return m_bSpawnOrderWarriors; }
    }

    public bool SpawnChaosWarriors
    {
        get { return m_bSpawnChaosWarriors; }
    }

    public bool Multiplayer
    {
        get { return m_bMultiplayer; }
    }

    public bool CanOrderBuyEnchantments
    {
        get { return m_bCanOrderBuyEnchantments; }
        set { m_bCanOrderBuyEnchantments = value; }
    }

    public bool CanChaosBuyEnchantments
    {
        get { return m_bCanChaosBuyEnchantments; }
        set { m_bCanChaosBuyEnchantments = value; }
    }

	public bool SelectingEnabled
	{
		get { return m_bSelectingEnabled; }
		set { m_bSelectingEnabled = value; }
	}
	
    public bool CheckIfSold
    {
        get { return m_bCheckIfSold; }
        set { m_bCheckIfSold = value; }
    }

    public bool SoldBuilding
    {
        get { return m_bSoldBuilding; }
        set { m_bSoldBuilding = value; }
    }

    public ProjectilesManager ProjectilesManager
    {
        get { return m_projectilesManager; }
    }

	public float DebugTimeMult
	{
		get { return m_fDebugTimeMult; }
	}

    /// <summary>
    /// Redeclares the Stage method as abstract, so each concrete gameplay class must supply its own
    /// GUI textures.
    /// </summary>
    public abstract override void AddGUITextures(TextureManager manager);

    /// <summary>
    /// This method is called when a warrior moves to a different position. 
    /// Must ensure, that deleted from game warriors won't be targeted by anyone!
    /// </summary>
    /// <param name="noTargetWarrior">
    /// A <see cref="WarriorModel"/> who should not be targeted anymore.
    /// </param>
    public void MakeSureNoOneTargetsWarrior(WarriorModel noTargetWarrior)
    {
        // Only warriors and buildings of the opposing side are scanned. Matching warriors either
        // drop their target or are redirected, and matching buildings lose their target model. The
        // warrior is then removed from visual and effective targeting and from projectiles. Every
        // warrior-leaving notification funnels into this method.
        WarriorSoul noTargetWarriorSoul = noTargetWarrior.Soul;
        ESide noTargetSide = noTargetWarrior.Side;
        // Attackers are taken from the enemy of the removed warrior's side, as reported by
        // ItemDataManager.GetEnemySide.
        ESide attackerSide = ItemDataManager.GetEnemySide(noTargetSide);
        foreach (WarriorModel attacker in Game.World.Warriors.List(attackerSide))
        {
            WarriorSoul attackerSoul = attacker.Soul;
            EWarrior testWarrior = attacker.Warrior;
            // An attacker's target may be a building or nothing, so only warrior targets yield a
            // soul to compare; any other target gives null and is skipped.
            WarriorSoul targetWarriorSoul = attackerSoul.Target is WarriorModel
                    ? ((WarriorModel)attackerSoul.Target).Soul : null;
            // Comparison is by soul reference, so two different warriors with equal fields are
            // never confused.
            if (targetWarriorSoul!=null && noTargetWarriorSoul!=null && ReferenceEquals(targetWarriorSoul, noTargetWarriorSoul))
            {
                // An attacker already in the Attacking state just loses its target, while one in
                // any other state is sent after a random enemy building instead.
                if (attackerSoul.State == EWarriorState.Attacking)
                    attackerSoul.Target = null;
                else    // if during moving, might need to ignore the clean bool on the attacker as there may be an attack or action waiting
                {
                    attackerSoul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();   // warrior should still lose XP, alert everything and such as if a target was acquired at any moment along the way
                }
            }
        }

        // Towers and other enemy level objects hold the warrior model, not its soul, so the
        // reference check uses the model itself.
        foreach (LevelObjModel attacker in Game.World.LevelObjs.List(attackerSide))
        {
            if (ReferenceEquals(attacker.Soul.TargetModel, noTargetWarrior))
            {
                attacker.Soul.TargetModel=null;
            }
        }

        // Visual targeting is switched off, and effective targeting is switched off under the
        // warrior's own side.
        TargetingManager.SetVisualTargeting(noTargetWarrior, false);
        TargetingManager.SetEffectiveTargeting(noTargetWarrior, noTargetWarrior.Side, false);

        // Projectiles already in flight toward the warrior are told to stop using it as a target.
        m_projectilesManager.MakeSureToNotTarget(noTargetWarrior);
    }

    public void MakeSureNoOneTargetsLevelObj(LevelObjModel levelObjModel)
    {
        // Unlike the warrior version, this scans every warrior and level object on both sides. It
        // then tells the AI helpers, the targeting manager, the dead-soul manager and the
        // projectiles to drop the object. Called by NotifyLevelObjDestroyed and SellBuilding.
        ESide sideLevelObj= levelObjModel.Side;

        LevelObjSoul levelObjSoul= levelObjModel.Soul;
        // Only a Castle or MainCamp yields a real side here; any other object yields Unknown,
        // which no warrior's side is expected to match. For example, losing an Order Castle makes
        // every Order warrior take damage equal to its current health.
        ESide warriorCollateralSide = levelObjModel.LevelObj == ELevelObj.Castle || levelObjModel.LevelObj == ELevelObj.MainCamp
                                          ? levelObjModel.Side
                                          : ESide.Unknown;
        // Each warrior, of either side, is told not to use the object before any collateral damage
        // is applied.
        foreach (WarriorModel attacker in Game.World.Warriors.ListAll)
        {
            WarriorSoul attackerSoul = attacker.Soul;
            attackerSoul.MakeSureToNotUse(levelObjModel);
            if (attacker.Side == warriorCollateralSide)
            {
                //Kill warrior if the main camp is destroyed
                attackerSoul.TakeDamage(attacker.Position, attacker.HealthNow);
            }
        }

        // Every level object, including the destroyed one, is told to stop using it.
        foreach (LevelObjModel otherBuilding in Game.World.LevelObjs.ListAll)
        {
            LevelObjSoul otherBuildingSoul = otherBuilding.Soul;
            otherBuildingSoul.MakeSureToNotUse(levelObjModel);

            if(otherBuilding!=null && otherBuilding.Soul != null)
            {
                //Checking warriors in all towers: if any warrior is in one of these towers and their home are in this desctoyed building - the warrior get killed
                foreach(var attackerSoul in otherBuilding.Soul.AllWarriorsWaiting.List){
                    if(ReferenceEquals(attackerSoul.Home, levelObjModel)){
                        attackerSoul.Home = null;
                        God.RegisterWarriorKilled(attackerSoul.Warrior);
                    }
                }
                foreach(var attackerSoul in otherBuilding.Soul.AllWarriorsSpawning.List){
                    if(ReferenceEquals(attackerSoul.Home, levelObjModel)){
                        attackerSoul.Home = null;
                        God.RegisterWarriorKilled(attackerSoul.Warrior);
                    }
                }
            }
        }

        if (m_mastermind != null)
        {
            m_mastermind.MakeSureNoOneTargets(levelObjModel);
        }

        if (m_enchanter != null)
        {
            m_enchanter.MakeSureNoOneTargets(levelObjModel);
        }

        // for the Pro AI

        if (levelObjModel.Side!=Game.SharedState.Side)
        {
            TargetingManager.SetVisualTargeting(levelObjModel, false);
        }

        TargetingManager.SetVisualTargeting(levelObjModel, false);
        // Effective targeting is cleared under the object's own side.
        TargetingManager.SetEffectiveTargeting(levelObjModel, levelObjModel.Side, false);

        // notify all dead warrior souls that the level object is invalid
        Game.World.DeadWarriorSoulsManager.MakeSureToNotUse(levelObjModel);

        // Projectiles aimed at the object are told to stop targeting it.
        m_projectilesManager.MakeSureToNotTarget(levelObjModel);
    }
	
	/// <summary>
	/// Finds the random model (WarrioresSoul or LevelObjSoul) to
	/// to attack.
	/// </summary>
	/// <returns>
	/// The random model to attack.
	/// </returns>
	/// <param name='vFromPosition'>
	/// The position warrior is attacking from.
	/// </param>
	/// <param name='eWarriorSide'>
	/// The attacking warrior side.
	/// </param>
	/// <param name='badBuilding'>
	/// The bad building that warrior has damaged last.
	/// </param>
	/// <param name='bFocusOnTargeted'>
	/// bFocusOnTargeted=true means check if target was (going to be) attacked by another warrior,if it was check if the number of warriors attacking it is lower than the one of hit points it has,if its true then attack that target -- otherwise (bFocusOnTargeted=false) find a target normally.
	/// </param>
    public Model FindRandomModelToAttack(Vector3 vFromPosition, ESide eWarriorSide,
                                                  LevelObjModel badBuilding, bool bFocusOnTargeted)
    {
		// The latest valid candidate replaces the current pick when Range(0, nTargetCount) returns
		// 0. If that Range excludes its upper bound, as Unity's integer Range does, each of n
		// candidates ends up chosen with chance 1/n. For example, with three candidates the first
		// survives with chance 1 × 1/2 × 2/3 = 1/3.
		int nTargetCount=0;	// to get average from random sum
		Model target=null;
        ESide eEnemySide= ItemDataManager.GetEnemySide(eWarriorSide);
		// The Order list is used when the enemy side is Order; any other enemy side uses the Chaos
		// list.
		List<Model> list= eEnemySide == ESide.Order ? m_targetingManager.m_targetedOrderModelsList 
													: m_targetingManager.m_targetedChaosModelsList;
		// The list of already-targeted models is sampled only in focus mode; otherwise control
		// goes straight to the fallback below.
		if (bFocusOnTargeted)
		{
			foreach (var model in list)
			{
				// if valid; side alone means no suicides
                if (model.HealthNow > 0 && model.Side!=eWarriorSide)
                {

                    LevelObjModel levelObjModel = model as LevelObjModel;
                    if (levelObjModel != null)
                    {
                        // The building the warrior damaged last is excluded so the choice moves on
                        // to a different one.
                        if (ReferenceEquals(levelObjModel, badBuilding))
                            continue;

                        // Indestructible level objects are never chosen.
                        if (levelObjModel == null || !levelObjModel.Destructable)
                            continue;

                        // warriors can't attack frozen buildings
                        LevelObjSoul levelObjTarget = levelObjModel.Soul;
                        if (levelObjTarget == null || levelObjTarget.Enchantment == EEnchantment.Fear)
                            continue;
                        ++nTargetCount;
                        if (Global.Random.Range(0, nTargetCount) == 0)
                            target = levelObjModel;
                    }
                    else
                    {
                        // A warrior candidate counts only if it still has a soul.
                        WarriorModel warriorModel = model as WarriorModel;
                        if (warriorModel != null)
                        {
                            WarriorSoul warriorTarget = warriorModel.Soul;
                            if (warriorTarget == null)
                                continue;

                            ++nTargetCount;
                            if (Global.Random.Range(0, nTargetCount) == 0)
                                target = warriorModel;
                        }
                    }
                }
			}
		}

		// Runs when focus mode was off or no candidate survived the filters; the building chooser
		// receives the same badBuilding and focus flag.
		if (target == null)
		{
			target = Game.World.LevelObjs.ChooseTargetBuilding(vFromPosition, eEnemySide, badBuilding, bFocusOnTargeted);
		}
		return target;
	}

    /// <summary>
    /// Signal for gameplay that warrior has returned to it's building.
    /// </summary>
    public void NotifyWarriorReturnedHome(WarriorModel warrior)
    {
        // A warrior back inside its building must not stay a target, so returning home runs the
        // same cleanup as death.
        MakeSureNoOneTargetsWarrior(warrior);
    }

    /// <summary>
    /// Notifies level object is destroyed, check for win conditions here.
    /// </summary>
    /// <param name="model">
    /// A <see cref="LevelObjModel"/>
    /// </param>
    public void NotifyLevelObjDestroyed(LevelObjModel model)
    {
        // if the game is already over, don't do any of this
        if (m_eGameState == EGameState.EndGame)
            return;

        // Kind and side are read before cleanup, and cleanup runs before the prop check, so props
        // and neutral objects are also removed from targeting.
        ELevelObj eLevelObj = model.LevelObj;
        ESide eSide = model.Side;
        MakeSureNoOneTargetsLevelObj(model);

        // don't process props
        if (model.LevelObj == ELevelObj.Prop || model.Side == ESide.Neutral)
            return;
        // increment buildings lost
        if (eSide == Game.SharedState.Side)
        {
            // Only the local player's losses are counted. On the first loss, when input is not
            // busy, the camera pans to the ruin and the helper is hidden.
            ++Game.SharedState.BuildingsLost;
            if (Game.SharedState.BuildingsLost == 1 && !m_battleInput.IsBusy())
            {
                m_cameraSoul.MoveToLookAtEntity(model, Global.Consts.Battle.Camera.MoveToLookAtFirstDestroyedBuilding);
                m_Helper.Hide();
            }
        }

        // check for end game conditions
        if (eSide == ESide.Order && eLevelObj == ELevelObj.Castle)
        {
            // Tutorial overlay, story and arrows are all hidden before the end screen appears.
            if (m_bTutorial)
            {
                m_bTutorial = false;
                HideTutorialOverlay();
                StoryManager.HideStory();
                foreach (Sprite2D spriteArrow in SpriteArrows)
                    spriteArrow.Alpha = 0;
            }
            m_Helper.Hide();
            m_cameraSoul.MoveToLookAtEntity(model, Global.Consts.Battle.Camera.MoveToLookAtMainBuildingInTheEndTime);
            // A fallen Order Castle means the Chaos player wins; the branch below mirrors this for
            // the Chaos MainCamp and the Order player.
            if (Game.SharedState.Side == ESide.Chaos)
            {
                InitEndGame(m_texEndInVictory, m_sndFanfareVictory);
                Game.SharedState.LastGame = ELastGame.Victory;
            }
            else
            {
                InitEndGame(m_texEndInDefeat, m_sndFanfareDefeat);
                Game.SharedState.LastGame = ELastGame.Defeat;
            }
        }
        else if (eSide == ESide.Chaos && eLevelObj == ELevelObj.MainCamp)
        {
            if (m_bTutorial)
            {
                m_bTutorial = false;
                HideTutorialOverlay();
                StoryManager.HideStory();
                foreach (Sprite2D spriteArrow in SpriteArrows)
                    spriteArrow.Alpha = 0;
            }

            m_Helper.Hide();
            m_cameraSoul.MoveToLookAtEntity(model, Global.Consts.Battle.Camera.MoveToLookAtMainBuildingInTheEndTime);
            if (Game.SharedState.Side == ESide.Order)
            {
                InitEndGame(m_texEndInVictory, m_sndFanfareVictory);
                Game.SharedState.LastGame = ELastGame.Victory;

                // Progress events fire only in the campaign, on a nonzero map, after the combat
                // tutorial. Map 1 logs 5%, maps 2–3 log 20%, and each later block of three maps
                // logs the next step. Map 19 logs completion and maps above 19 log nothing; for
                // example, map 7 logs Progress50.
                if ((Game.SharedState.GameType == EGameType.Campaign && Game.SharedState.MapNumber != 0 && Game.SharedState.FinishedCombatTutorial)) //campaign&&finished tutorial
                { //Progress for cohorts
                    if (Game.SharedState.MapNumber == 1)
                    {
                        Game.LogCohortEvent(ECohortEvent.OrderCampaignProgress5, " OrderCampaign(First): 5% done");
                    }
                    else if (Game.SharedState.MapNumber <= 3)
                    {
                        Game.LogCohortEvent(ECohortEvent.OrderCampaignProgress20, " OrderCampaign(3/19): 20% done");
                    }
                    else if (Game.SharedState.MapNumber <= 6)
                    {
                        Game.LogCohortEvent(ECohortEvent.OrderCampaignProgress35, " OrderCampaign(6/19): 35% done");
                    }
                    else if (Game.SharedState.MapNumber <= 9)
                    {
                        Game.LogCohortEvent(ECohortEvent.OrderCampaignProgress50, " OrderCampaign(9/19): 50% done");
                    }
                    else if (Game.SharedState.MapNumber <= 12)
                    {
                        Game.LogCohortEvent(ECohortEvent.OrderCampaignProgress65, " OrderCampaign(12/19): 65% done");
                    }
                    else if (Game.SharedState.MapNumber <= 15)
                    {
                        Game.LogCohortEvent(ECohortEvent.OrderCampaignProgress80, " OrderCampaign(15/19): 80% done");
                    }
                    else if (Game.SharedState.MapNumber <= 18)
                    {
                        Game.LogCohortEvent(ECohortEvent.OrderCampaignProgress95, " OrderCampaign(18/19): 95% done");
                    }
                    else if (Game.SharedState.MapNumber == 19)
                    {
                        Game.LogCohortEvent(ECohortEvent.FinishedOrderCampaign, " OrderCampaign(Done): Won the last map");
                    }
                }
            }
            else
            {
                // The Order player lost; here the tutorial teardown runs after InitEndGame rather
                // than before it.
                InitEndGame(m_texEndInDefeat, m_sndFanfareDefeat);
                Game.SharedState.LastGame = ELastGame.Defeat;

                if (m_bTutorial)
                {
                    m_bTutorial = false;
                    HideTutorialOverlay();
                    StoryManager.HideStory();
                    foreach (Sprite2D spriteArrow in SpriteArrows)
                        spriteArrow.Alpha = 0;
                }
                m_Helper.Hide();
            }
        }
    }

    public void NotifyWarriorIsDisposed(WarriorModel warrior)
    {
        // Disposal uses the same cleanup as death and returning home.
        MakeSureNoOneTargetsWarrior(warrior);
    }

    /// <summary>
    /// Notifies income from damage dealt.
    /// </summary>
    /// <param name="fBlood">
    /// A <see cref="System.Single"/>float value of income from damage
    /// </param>
    public void NotifyBloodIncomeFromDamage(float fBlood)
    {
        // Damage is scaled by DamageToBloodMult before being added through IncrementTowardsMax;
        // for example, 10 damage with a multiplier of 0.5 adds 5 blood.
        fBlood *= Global.Consts.Battle.Resources.DamageToBloodMult;
        GameResourcesCurrent.IncrementTowardsMax(EBattleResource.Blood, fBlood);
    }

    /// <summary>
    /// Notifies faith change.
    /// </summary>
    /// <param name="fFaith">
    /// A <see cref="System.Single"/>float value of faith change
    /// </param>
    public void NotifyFaithChange(float fFaith)
    {
        // Faith and gold changes are passed unscaled to IncrementTowardsMax.
        GameResourcesCurrent.IncrementTowardsMax(EBattleResource.Faith, fFaith);
    }

    /// <summary>
    /// Notifies the gold change.
    /// </summary>
    /// <param name='fGold'>
    /// A <see cref="System.Single"/>float value of gold change
    /// </param>
    public void NotifyGoldChange(float fGold)
    {
        GameResourcesCurrent.IncrementTowardsMax(EBattleResource.Gold, fGold);
    }

    public void NotifyWarriorDied(EWarrior eWarrior)
    {
    }

	public void NotifyWarriorDied(WarriorModel warrior)
	{
        // The EWarrior overload above has an empty body; this overload performs the targeting
        // cleanup.
        MakeSureNoOneTargetsWarrior(warrior);
	}

    public void ShowTutorialOverlay(int nOverlayNum)
    {
        // The textured sprite becomes the active overlay with alpha 0.7 and the rectangle is set
        // to zero. UpdateTutorialOverlay then blends in the brightness; for example, a brightness
        // of 0.3 gives (0.7+0.3)/2 = 0.5.
        m_nTutorialOverlayType = nOverlayNum;
        m_spriteTutorialOverlay.Texture = m_texTutorialOverlays[nOverlayNum];
        m_rectTutorialOverlay.Alpha = 0.0f;
        m_spriteTutorialOverlay.Alpha = 0.7f;
        UpdateTutorialOverlay();
    }

    public void ShowTutorialOverlay()
    {
        // Shows the plain rectangle instead: the type returns to Unknown and only the rectangle
        // gets a nonzero alpha.
        m_nTutorialOverlayType = (int)Global.Consts.Tutorial.OverlayType.Unknown;
        m_rectTutorialOverlay.Alpha = 0.7f;
        m_spriteTutorialOverlay.Alpha = 0f;
        UpdateTutorialOverlay();
    }

    public void UpdateTutorialOverlay()
    {
        // The active overlay is found by nonzero alpha, checking the sprite first. When both
        // alphas are zero nothing changes, so calling this while hidden keeps the overlay hidden.
        if (m_spriteTutorialOverlay.Alpha != 0.0f)
        {
            m_spriteTutorialOverlay.Alpha = (0.7f + m_fBrightness) / 2;
        }
        else if (m_rectTutorialOverlay.Alpha != 0.0f)
        {
            m_rectTutorialOverlay.Alpha = (0.7f + m_fBrightness) / 2;
        }
    }

    public void HideTutorialOverlay()
    {
        // Both alphas are zeroed, which also makes later UpdateTutorialOverlay calls do nothing.
        if (m_spriteTutorialOverlay.Alpha != 0.0f)
        {
            m_spriteTutorialOverlay.Alpha = 0.0f;
        }
        if (m_rectTutorialOverlay.Alpha != 0.0f)
        {
            m_rectTutorialOverlay.Alpha = 0.0f;
        }
    }

    public bool ShouldSpawnWarriors(ESide eSide)
    {
        // Neutral or any other side never spawns.
        switch (eSide)
        {
            case ESide.Order:
                return m_bSpawnOrderWarriors;
            case ESide.Chaos:
                return m_bSpawnChaosWarriors;
        }
        return false;
    }

    public void DeselectedIfSelected(LevelObjModel levelObjModel)
    {
        // Clears the selection only when this exact model is selected. With selecting disabled,
        // the markers and sell button stay until the next UpdateEntitySelection call.
        if (ReferenceEquals(m_battleInput.SelectedModel, levelObjModel))
        {
            m_battleInput.SelectedModel = null;
			if (SelectingEnabled)
			{
        	    UpdateEntitySelection();
			}
        }
    }

    public void UpdateEntitySelection()
    {
		// With a selection, it places the marker and the range ring and updates the sell button,
		// then pans the camera to warriors. Without one, it destroys both markers and hides any
		// sell button.
		if (m_battleInput != null && m_battleInput.SelectedModel != null)
		{
			// Warriors give a null level object and therefore a null soul, so range and sell
			// button handling skip them.
			LevelObjModel levelObj = m_battleInput.SelectedModel as LevelObjModel;
            LevelObjSoul levelObjSoul = levelObj != null ? levelObj.Soul : null;

	        // update selectedEntityMarker
            if (!ReferenceEquals(m_battleInput.SelectedModel, m_lastSelectedEntity))
            {
                m_lastSelectedEntity = m_battleInput.SelectedModel;
                Game.SoundSource.PlayOneShot(m_sndSelected);
            }
			// Created lazily from the pool of one set up in InitPoolsAndManagers, then reused
			// across selections.
			if (m_selectedEntityMarker == null)
			{
                m_selectedEntityMarker = Game.World.Models.Create(m_prfbSelectedEntity);
        	}
            // The marker follows the model's X and Y at a fixed Z, and its scale follows the
            // model's radius.
            m_selectedEntityMarker.Position = new Vector3( m_battleInput.SelectedModel.Position.x,
			                                               m_battleInput.SelectedModel.Position.y,
			                                               Global.Consts.Battle.OtherObjects.BuildingSelectMarker.PosZ);
            m_selectedEntityMarker.Scale = m_battleInput.SelectedModel.Radius * Global.Consts.Battle.OtherObjects.BuildingSelectMarker.Scale;
			
		    // Range is zero for anything that is not a building. Explosives multiplies it; for
		    // example, a range of 4 with a multiplier of 1.5 gives a ring scaled from 6.
		    float fBuildingFiringRange = levelObjSoul != null ? m_itemManager.GetBuildingFiringRange(levelObjSoul.Model.LevelObj) : 0;
			if (levelObjSoul != null && levelObjSoul.Enchantment == EEnchantment.Explosives)
			{
                fBuildingFiringRange *= Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Explosives, Global.Consts.Battle.Enchantments.Effect.ExplosivesRadiusMult);
			}
            // Zero range removes the ring; a negative range leaves any existing ring untouched.
            if (fBuildingFiringRange == 0)
            {
                if (m_selectedTowerRange != null)
                {
                    Game.World.Models.Destroy(m_selectedTowerRange);
                    m_selectedTowerRange = null;
                }
            }
            else if (fBuildingFiringRange > 0)
            {
                if (m_selectedTowerRange == null)
                {
                    m_selectedTowerRange = Game.World.Models.Create(m_prfbSelectedTowerRange);
                }
			    m_selectedTowerRange.Position = new Vector3( m_battleInput.SelectedModel.Position.x,
			                                               m_battleInput.SelectedModel.Position.y,
			                                               Global.Consts.Battle.OtherObjects.TowerRangeMarker.PosZ);
				m_selectedTowerRange.Scale = fBuildingFiringRange * Global.Consts.Battle.OtherObjects.TowerRangeMarker.Scale;
            }

            // The sell button is swapped only when the selected building differs from the one
            // currently showing it.
            if (m_levelObjSoulWithSellBtn != levelObjSoul)
            {
                // hide it on deselect
                if (m_levelObjSoulWithSellBtn != null)
                {
                    if (m_levelObjSoulWithSellBtn.GUI != null)      // GUI gets disposed before selection sometimes
                    {
                        m_levelObjSoulWithSellBtn.GUI.SellButton.Hide();
                    }
                    m_levelObjSoulWithSellBtn = null;
                }
                
                // display it on the SELECTED it
                if (levelObjSoul != null && levelObjSoul.LevelObjState == ELevelObjState.Normal && levelObjSoul.GUI != null)
                {
                    ESide sideOfSelected = m_battleInput.SelectedModel.Side;
                    ELevelObj eLevelObj = levelObj != null ? levelObj.LevelObj : ELevelObj.Unknown;
                    // IsSellButtonVisible returns true in this class.
                    bool isSellButtonVisible = IsSellButtonVisible();

                    // The button appears only on the local player's own ordinary buildings, never
                    // on main buildings, props or unknown objects, and only if it is not already
                    // visible.
                    if (sideOfSelected == Game.SharedState.Side &&
                            eLevelObj != ELevelObj.Castle && eLevelObj != ELevelObj.MainCamp &&
                            eLevelObj != ELevelObj.Unknown && eLevelObj != ELevelObj.Prop &&
                            isSellButtonVisible &&
                            !levelObjSoul.GUI.SellButton.IsVisible())
                    {
                        // record it so we don't have to traverse big list of gui elements to hide/show it
                        m_levelObjSoulWithSellBtn = levelObjSoul;
                        levelObjSoul.GUI.SellButton.Show(m_relatedButtons);
                    }
                }
            }

			// if our last clicked on model is a warrior and we are not dragging the screen, focus camera on it
            WarriorModel warrior = m_battleInput.SelectedModel as WarriorModel;
            EWarrior eWarrior = warrior != null ? warrior.Warrior : EWarrior.Unknown;
            // Camera follow applies only to a warrior selected by a plain press, not one picked up
            // during a drag.
            if (eWarrior != EWarrior.Unknown && m_battleInput.StylusDownReason != BattleInput.EStylusDownReason.Drag && m_battleInput.StylusDownReason != BattleInput.EStylusDownReason.DragOrSelect)
			{
				m_cameraSoul.MoveToLookAtEntity(m_battleInput.SelectedModel);
			}
		}
		else
		{
            // Clearing the last entity lets the selection sound play again when the same model is
            // reselected.
            m_lastSelectedEntity = null;
	        if (m_selectedEntityMarker != null)
	        {
                Game.World.Models.Destroy(m_selectedEntityMarker);
                m_selectedEntityMarker = null;
	        }
            if (m_selectedTowerRange != null)
            {
                Game.World.Models.Destroy(m_selectedTowerRange);
                m_selectedTowerRange = null;
            }
            if (m_levelObjSoulWithSellBtn != null)
            {
                if (m_levelObjSoulWithSellBtn.GUI != null)      // GUI gets disposed before selection sometimes
                {
                    m_levelObjSoulWithSellBtn.GUI.SellButton.Hide();
                }
                m_levelObjSoulWithSellBtn = null;
            }
		}
	}

    /// <summary>
    /// Retrieves currently selected building, and tries to sell it.
    /// </summary>
    public void TryToSellSelectedBuilding()
    {
        // A selected warrior or an empty selection becomes null here, which CanSellBuilding
        // rejects.
        LevelObjModel building = m_battleInput.SelectedModel as LevelObjModel;
        if (CanSellBuilding(building))
        {
            SellBuilding(building);
        }
    }

    /// <summary>
    /// Sell the building.
    /// </summary>
    public void SellBuilding(LevelObjModel building)
    {
        // The sold flag is raised only while the marketplace check is active.
        if (m_bCheckIfSold)
        {
            m_bSoldBuilding = true;
        }

        // Payout is cost × level × SellMult × health fraction, rounded, with a minimum of 1. For
        // example, cost 100, level 2, a SellMult of 0.5 and 60 of 100 health give 60. HealthMax
        // must be nonzero; CanSellBuilding guarantees this.
        float min = Game.SharedState.ItemManager.GetBuildingCost(building.LevelObj);
        float healthPercent = building.HealthNow / building.HealthMax;
        int nGoldToEarn = Math.Max(1, Mathf.RoundToInt(min * building.Soul.Level * Global.Consts.Battle.LevelObjs.SellMult * healthPercent));

        // The currency follows the local player's side (Gold for Order, Food otherwise), not the
        // side of the building.
        EBattleResource gold = Game.SharedState.Side == ESide.Order ? EBattleResource.Gold : EBattleResource.Food;
        m_gameResourcesCurrent.IncrementTowardsMax(gold, nGoldToEarn);

        // give a visual indicator of how much the user just sold for
        // (only for our player (no need to show it for the other one))
        if (Game.SharedState.Side == building.Side)
        {
            // Floating text rises from the building's top, its position plus its height on Z, and
            // shows the amount earned.
            FlyingResourcesText flyingText = Game.World.FlyingResourcesTexts.Create();
            Vector3 pos = building.Position + new Vector3(0, 0, building.Height);
            flyingText.Setup(pos, gold, Mathf.FloorToInt(nGoldToEarn), (int)Global.Consts.Battle.FlyingResourcesText.SellResourceType.BuildingSold);
        }

        // hide this element's gui
        building.Soul.HideGUI();

        // actually make it disappear/sell
        building.Soul.Collapse();
        // Zero health after collapse makes CanSellBuilding refuse this building from now on.
        building.HealthNow = 0;

        // The sold building is detached from every attacker, manager and projectile just as a
        // destroyed one is.
        MakeSureNoOneTargetsLevelObj(building);
    }

    //	protected methods:
    protected float LessInMiddle(float fValue)
    {
        // Pushes values in [0,1] away from 0.5 while keeping 0, 0.5 and 1 fixed. For example, 0.6
        // gives 0.2^0.3/2+0.5 ≈ 0.81.
        float fSign = (fValue < 0.5f) ? -1 : 1;
        fValue = Mathf.Pow(Mathf.Abs(fValue - 0.5f) * 2, 0.3f) / 2 * fSign + 0.5f;
        return fValue;
    }

    /// <summary>
    /// Gets the combat effectiveness, base on time of day  and
    /// side of battle needed to calc.
    /// </summary>
    /// <returns>
    /// The combat effectiveness.
    /// </returns>
    /// <param name='eSide'>
    /// The side that wants to know combat effectiveness.
    /// </param>
    public float GetCombatEffectiveness(ESide eSide)
    {
        // Order is strongest by day and Chaos by night, with mirrored curves. Morning and evening
        // interpolate linearly between the Low and High constants over the phase. Noon and night
        // use the bell from GetStrongerMiddleEffect, reaching 1 or 0 at mid-phase. An unmatched
        // day time returns 0.
        float combatEffectiveness = 0.0f;
        if (eSide == ESide.Order)
        {
            switch (GameTime.CurrentDayTime)
            {
                case EDayTime.Morning:
                    combatEffectiveness = Mathf.Lerp(Global.Consts.Battle.Time.CombatEffectivenessLow, Global.Consts.Battle.Time.CombatEffectivenessHigh, GameTime.DayTimePhase.Value);
                    break;
                case EDayTime.Noon:
                    combatEffectiveness = Mathf.Lerp(Global.Consts.Battle.Time.CombatEffectivenessHigh, 1, GetStrongerMiddleEffect(GameTime.DayTimePhase.Value));
                    break;
                case EDayTime.Evening:
                    combatEffectiveness = Mathf.Lerp(Global.Consts.Battle.Time.CombatEffectivenessHigh, Global.Consts.Battle.Time.CombatEffectivenessLow, GameTime.DayTimePhase.Value);
                    break;
                case EDayTime.Night:
                    combatEffectiveness = Mathf.Lerp(Global.Consts.Battle.Time.CombatEffectivenessLow, 0, GetStrongerMiddleEffect(GameTime.DayTimePhase.Value));
                    break;
            }
        }
        else
        {
            switch (GameTime.CurrentDayTime)
            {
                case EDayTime.Morning:
                    combatEffectiveness = Mathf.Lerp(Global.Consts.Battle.Time.CombatEffectivenessHigh, Global.Consts.Battle.Time.CombatEffectivenessLow, GameTime.DayTimePhase.Value);
                    break;
                case EDayTime.Noon:
                    combatEffectiveness = Mathf.Lerp(Global.Consts.Battle.Time.CombatEffectivenessLow, 0, GetStrongerMiddleEffect(GameTime.DayTimePhase.Value));
                    break;
                case EDayTime.Evening:
                    combatEffectiveness = Mathf.Lerp(Global.Consts.Battle.Time.CombatEffectivenessLow, Global.Consts.Battle.Time.CombatEffectivenessHigh, GameTime.DayTimePhase.Value);
                    break;
                case EDayTime.Night:
                    combatEffectiveness = Mathf.Lerp(Global.Consts.Battle.Time.CombatEffectivenessHigh, 1, GetStrongerMiddleEffect(GameTime.DayTimePhase.Value));
                    break;
            }
        }
        return combatEffectiveness;
    }

    /// <summary>
    /// Gets the difficulty multiplication.
    /// </summary>
    /// <returns>
    /// The difficulty multiplication.
    /// </returns>
    /// <param name='eSide'>
    /// The side that want to get its difficulty multiplier value.
    /// </param>
    public float GetDifficultyMult(ESide eSide)
    {
        // The local player's side gets 1 − Difficulty and the other side gets Difficulty; for
        // example, a difficulty of 0.3 gives 0.7 to the player and 0.3 to the opponent.
        float fDifficultyMult = Game.SharedState.Side == eSide ? 1 - Game.SharedState.Difficulty : Game.SharedState.Difficulty;
        return fDifficultyMult;
    }

    public float GetHitStrength(ESide eSide)
    {
        float fDifficultyMult = GetDifficultyMult(eSide);
        float fHitStrengthMult = fDifficultyMult;       // leaving this tweakable for later tweaks
        // Mathf.Lerp clamps its third argument to [0,1], so the strength stays between DamageMin
        // and DamageMax.
        float fHitStrength = Mathf.Lerp(Global.Consts.Battle.Difficulty.DamageMin, Global.Consts.Battle.Difficulty.DamageMax, fHitStrengthMult);
        return fHitStrength;
    }

    public float GetWarriorRetreatHealth(ESide eSide)
    {
        // A side that is spawning warriors never retreats, so 0 is returned. Any side other than
        // Order reads the Chaos values.
        bool bSpawnWarrior = eSide == ESide.Order ? m_bSpawnOrderWarriors : m_bSpawnChaosWarriors;
        if (bSpawnWarrior)
            return 0;
        return eSide == ESide.Order ? m_orderRetreatPhase.Value : m_chaosRetreatPhase.Value;
    }

    protected float GetStrongerMiddleEffect(float fValue)
    {
        // Bell curve over the phase: 0 and 1 map to 0, 0.5 maps to 1, and 0.25 maps to 0.75.
        fValue = 1 - Mathf.Pow((fValue - 0.5f) * 2, 2);
        return fValue;
    }

    protected bool IsSellButtonVisible()
    {
        return true;
    }

    public bool CanSellBuilding(LevelObjModel levelObjModel)
    {
        // Checks run from cheapest to most specific, and the first failing check returns false.
        if (levelObjModel == null)
        {
            return false;
        }

        // if it is hp-less, can't sell it since it is already done
        if (levelObjModel.HealthNow == 0 || levelObjModel.HealthMax == 0)
        {
            // Zero HealthMax is also refused, which keeps the health fraction in SellBuilding from
            // dividing by zero.
            return false;
        }

        // Main buildings, props and unknown objects can never be sold.
        ELevelObj eLevelObj = levelObjModel.LevelObj;
        if (eLevelObj == ELevelObj.Unknown || eLevelObj == ELevelObj.Castle || eLevelObj == ELevelObj.MainCamp ||
            eLevelObj == ELevelObj.Prop)
        {
            return false;
        }

        LevelObjSoul levelObjSoul = levelObjModel.Soul;
        if (levelObjSoul == null)
        {
            return false;
        }

        // Only finished buildings in the Normal state qualify.
        if (levelObjSoul.LevelObjState != ELevelObjState.Normal)        // in other words, planning or building
        {
            return false;
        }

        // A building holding any spawning or waiting warrior cannot be sold.
        bool hasWarriorsInside = levelObjSoul.AllWarriorsSpawning.List.Count + levelObjSoul.AllWarriorsWaiting.List.Count > 0;
        if (hasWarriorsInside)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// stop all music (override on individual level basis)
    /// </summary>
    protected void StopGameplayMusic()
    {
        // Both pause flags are cleared, so stopped music is no longer recorded as paused.
        m_mainMusic.Stop();
        m_fadingMusic.Stop();

        m_bMainMusicPaused = false;
        m_bFadingMusicPaused = false;
    }

    protected void PauseGameplayMusic()
    {
        // Only sources that are playing are paused, and the flags record which ones were.
        if (m_mainMusic.isPlaying)
        {
            m_mainMusic.Pause();
            m_bMainMusicPaused = true;
        }

        if (m_fadingMusic.isPlaying)
        {
            m_fadingMusic.Pause();
            m_bFadingMusicPaused = true;
        }
    }

    protected void InitAllLevelObjs()
    {
        // Tagged scene objects are copied into a list so they can be sorted before any model is
        // created.
        List<GameObject> objList = new List<GameObject>();
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("LevelObj"))
        {
            objList.Add(go);
        }

        objList.Sort(
            delegate(GameObject objA, GameObject objB)
            {
                // Unity's X and Z form the ground plane, so sorting by their hash gives a creation
                // order that depends on position rather than on scene enumeration order.
                Vector3 posA = new Vector3(objA.transform.position.x, objA.transform.position.z, 0.0f);
                Vector3 posB = new Vector3(objB.transform.position.x, objB.transform.position.z, 0.0f);
                int nHashA = Global.Math.GetPositionXYHashCode(posA);
                int nHashB = Global.Math.GetPositionXYHashCode(posB);
                return nHashA - nHashB;
            }
        );

        foreach (GameObject obj in objList)
        {
            LevelObjData data = obj.GetComponent<LevelObjData>();
            // A missing LevelObjData only logs an error naming the object and its position.
            if (data == null)
            {
                Debug.LogError("No LevelObjData present  for " + obj.name + " at pos " + obj.transform.position);
            }

            // Scene Y-up coordinates become the game's Z-up ones as (x, z, y), and the heading is
            // the Y Euler angle.
            Vector3 pos = new Vector3(obj.transform.position.x, obj.transform.position.z, obj.transform.position.y);
            float angle = obj.transform.rotation.eulerAngles.y;

            // create new and destroy the one currently in the game
            LevelObjModel levelObj = m_god.CreateLevelObj(obj.gameObject,
                                                          data.m_level,
                                                          pos,
                                                          angle);
            // Health scales by the placed fraction, is rounded and is kept at zero or above; for
            // example, 200 with a fraction of 0.75 gives 150.
            levelObj.HealthNow = Mathf.Max(0, Mathf.Round(levelObj.HealthNow * data.m_health));
            if (levelObj.LevelObj != ELevelObj.Prop)
            {
                // Props get no GUI.
                levelObj.Soul.ShowGUI();
            }
            if (levelObj.Side == ESide.Chaos)
            {
                // Chaos buildings get a random rotation that replaces the placed angle.
                levelObj.Rotation = Global.Random.Range(0f, 360f);
            }
            // Resource production starts at a random phase in [0,1] for each object.
            levelObj.Soul.ResourceProductionPhase.Value = Global.Random.value;

            // destroy old
            UnityEngine.Object.Destroy(obj);
        }

        //We have to check this - we don't need AI tower values on the MultiplayerGame, since there's no AI
        if (!this.m_bMultiplayer)
        {
            //We call this after adding all level objs so we can have the most accurate values.
            Game.World.LevelObjs.RecalculateAllAITowerValues();
        }
    }

    protected void InitPoolsAndManagers(World world)
    {
        //Create game objects managers
        world.LevelObjs = new WorldLevelObjManager(this);
        world.Warriors = new WorldWarriorsManager(this);
        world.Models = new WorldModelManager(world);
        world.Models.InitPool(m_prfbSelectedEntity, 1);
        world.Models.InitPool(m_prfbSelectedTowerRange, 1);
        world.Models.InitPool(m_prfbSpellRange, 1);
        world.Models.InitPool(m_prfbTargetBuilding, Global.Consts.Battle.LevelObjs.MaxCountPerSide);
        world.Models.AllocateMax();

        // Flying texts are allocated up front with a capacity of 50.
        world.FlyingResourcesTexts = new FlyingResourcesTexts(this, 50);
        world.FlyingResourcesTexts.AllocateMax();

        world.DeadWarriorSoulsManager = new DeadWarriorSoulsManager(this);
        world.SpellGlowManager = new SpellGlowManager(this);
    }

    protected void InitEndGame(Texture2D texEndGame, AudioClip sndEndGame)
    {
        //Show a picture to indicate the game has ended.
        m_endGameSprite = Game.World.Sprites.Create();
        m_endGameSprite.Texture = texEndGame;
        m_endGameSprite.ResizeToTextureFixNoStretch();
        m_endGameSprite.CenterPos = new Vector2(Screen.width / 2, Screen.height * 0.45f);
        m_endGameSprite.Depth = 15;
        m_endGameSprite.Alpha = 0f;

        // stop the main music
        StopGameplayMusic();

        // play the end game music immediately
        Game.SoundSource.PlayOneShot(sndEndGame);

        // Setting EndGame here makes later NotifyLevelObjDestroyed calls return immediately.
        m_eGameState = EGameState.EndGame;

        // nullify the player and enemy main buildings; that way, other scripts can know that they are no longer in the updating loop,
        // even since Update is still being called
        m_playerMainBuilding = null;
        m_enemyMainBuilding = null;

        UpdateSharedStateOnEndGame();

        // call update to ensure that the stylus button doesn't get stuck down and give an uneven # of clicks/stylus ups
        if (Game.Stylus.IsDown)
        {
            // The stylus is briefly reported as up and input is updated with a zero step so it
            // sees a release; then the real down state is restored.
            Game.Stylus.IsDown = false;
            m_battleInput.Update(0.0f);
            Game.Stylus.IsDown = true;
        }
    }

    protected void UpdateSharedStateOnEndGame()
    {
        // Played seconds are days × day times per day × each day time's duration; for example, 1.5
        // days × 4 × 60 gives 360.
        Game.SharedState.TotalSecondsPlayed = m_gameTime.GetTimeAsDayFloat() * Global.Consts.Battle.Time.DayTimesPerDay * Global.Consts.Battle.Time.DayTimeDuration;
    }
}
