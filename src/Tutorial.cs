
/*
 * Runs two scripted in-battle tutorials as step counters, and animates a hand sprite that
 * demonstrates marketplace purchases by writing positions and press state into the shared Stylus.
 * Because the demo goes through the Stylus, it drives marketplace input the same way a player's
 * touch would. UpdateBasicTutorial and UpdateCombatTutorial each advance at most one step per
 * call, and only while the story panel is hidden and its wait phase is at max, so every ShowStory
 * or Wait call holds back the next step. ShowHowItsDone plays the hand animation while no player
 * action is pending, picking one movement from a chain of flags; when a purchase demo finishes it
 * sets m_bPlayerAction, which hands control to the player. The basic script clears that flag after
 * two purchases, or replays the demo when a failed drop still lands in view.
 */
using Global;

using UnityEngine;
using TPair = System.Collections.Generic.KeyValuePair < string, string >;

/// <summary>
/// All state lives in protected fields shared by both scripts, so one instance should run only one
/// of UpdateBasicTutorial or UpdateCombatTutorial, because both read and advance the same
/// m_nTutorialPart.
/// </summary>
public class Tutorial
{
    /// <summary>
    /// Caches the battle, world, stylus and marketplace from the given BattleInput. Screen-space
    /// anchors for the hand demo are computed only when the battle is flagged as a tutorial;
    /// otherwise every anchor vector keeps its zero default.
    /// </summary>
    public Tutorial(BattleInput playerInput)
    {
        m_battle = playerInput.Battle;
        m_world  = playerInput.World;
        m_stylus = playerInput.Stylus;
        m_marketplace = playerInput.BattleMarket;
        m_battleInput = playerInput;
        if (m_battle.m_bTutorial)
        {
            // m_marketplace in this case wont be altered during tutorial, so we can save its position for later
            m_vStartingPos = new Vector2(m_marketplace.GetMarketplacePanelPos().x, Screen.height/ 2);
            
            // The demo's start point sits 140 * Stage.FixX to the right of the marketplace panel
            // at mid-screen height. Example with FixX = 1, a panel at x = 300 and a 768-pixel-high
            // screen: m_vStartingPos = (300, 384) and m_vInitialPos = (440, 384).
            m_vInitialPos = new Vector2(m_vStartingPos.x +140f * Stage.FixX, m_vStartingPos.y);
            m_vMarketplacePos = m_marketplace.GetMarketplacePanelPos();
            
            m_vCastlePos = new Vector2(Screen.width/2, Screen.height/2);
            m_battle.CameraSoul.MoveToLookAtEntity(m_battle.PlayerMainBuilding);
            // m_vBuildingPos gets the screen position of the nearest building place only when one
            // exists; otherwise it stays (0, 0) until UpdateBasicTutorial re-targets it after a
            // failed purchase.
            if(m_battle.NearestBuildingPlace != null)
                m_vBuildingPos = m_world.ActiveCamera.GetWorldToScreen(m_battle.NearestBuildingPlace.Position).Value;
            
            // The hand starts at the initial anchor, so the first MoveHand call places the stylus
            // and sprite there.
            m_vTutorialItemPos = m_vInitialPos;
            
            // Anchor for the drag-to-search moves: a fixed x of 200 * Stage.FixX on the
            // marketplace row. The right-hand search mirrors this x as Screen.width - x.
            m_vThirdIconPos = new Vector2(200f * Stage.FixX, m_vMarketplacePos.y);
            
            // The hand sprite is drawn at the touch point plus this offset. Example: a 96x96 hand
            // with FixX = FixY = 1 gives (96/3, 96/3 - 5) = (32, 27).
            m_vHandOffset = new Vector2( (float) m_battle.SpriteHand.Width / 3f * Stage.FixX, (float) m_battle.SpriteHand.Height / 3f - 5f * Stage.FixY);
            // ShowHowItsDone subtracts this from the hand's center to place the glow. With the
            // 96x96 example this is (32, 32), so the glow centre lands at touch point + (32, 27) -
            // (32, 32) = touch point + (0, -5).
            m_vGlowOffset = new Vector2( m_battle.SpriteHand.Width * Stage.FixX, m_battle.SpriteHand.Height * Stage.FixY) / 3;
        }
    }
    
    #region Variables
    protected Battle m_battle;
    protected Stylus m_stylus;
    protected World m_world;
    protected RelatedButtons m_relatedButtons;
    protected BattleMarket m_marketplace;
    protected Vector2 m_vCameraPrevPos = Vector2.zero;
    protected BattleInput m_battleInput;
    
    /// <summary>
    /// These two flags choose which item the demo drags and which item stays enabled.
    /// UpdateBasicTutorial also uses them to decide when the awaited player action is complete.
    /// </summary>
    protected bool m_bPurchaseBuilding = false;
    protected bool m_bPurchaseWarrior = false;
    /// <summary>
    /// While true, ShowHowItsDone moves the floating hand from m_vInitialPos into the marketplace;
    /// the flag is cleared when that move reaches the end of its phase.
    /// </summary>
    protected bool m_bInitialMove = false;
    /// <summary>
    /// Set by ReachForItem when the wanted item is outside the reachable band. ShowHowItsDone then
    /// plays a press-and-drag that scrolls the marketplace, to the left for the cottage and to the
    /// right otherwise.
    /// </summary>
    protected bool m_bDragToSearchLeft = false;
    protected bool m_bDragToSearchRight = false;
    /// <summary>
    /// Set by ReachForItem when the item is reachable; it makes ShowHowItsDone glide the hand onto
    /// the icon before the purchase drag starts.
    /// </summary>
    protected bool m_bMoveToDragPos = false;
    /// <summary>
    /// While true, ShowHowItsDone re-aims the camera at the player's main building on every call.
    /// </summary>
    protected bool m_bCenterToCastle = false;
    protected bool m_bDemoTarget = false;
    /// <summary>
    /// Enables UpdateTimerText. The combat script turns it on while waiting for noon and off once
    /// noon arrives.
    /// </summary>
    protected bool m_bTimerEnabled = false;
    protected bool m_bPlayerAction = false; // Player has been asked to perform an action and we are waiting for its completation.
    protected bool m_bPreviousClick = false; // used to determine if the selection has been changed
    protected bool m_bEnchantCastle = false;
    protected bool m_bSellBuilding = false;
    /// <summary>
    /// When set, UpdateBasicTutorial re-targets the nearest building place under the stylus and may
    /// replay the building demo. It stays true through the replay so the demo starts from
    /// mid-screen, and the building demo's completion clears it.
    /// </summary>
    protected bool m_bFailedToBuyBuilding = false;
    protected bool m_bFailedToBuyWarrior = false;
    protected bool m_bEnchantmentApplied = false;
    
    /// <summary>
    /// Index of the current script step, shared by both scripts. Most cases simply increment it; a
    /// few hold until a game condition is met.
    /// </summary>
    protected int m_nTutorialPart = 0;
    /// <summary>
    /// Last seconds value written by UpdateTimerText, so the objective text is rebuilt only when
    /// the displayed number changes.
    /// </summary>
    protected int m_nPreviousTime = 0;
    /// <summary>
    /// Compared with 2 by UpdateBasicTutorial; reaching 2 ends the pending player action and resets
    /// the count to 0.
    /// </summary>
    protected int m_nPurchasedItemCount = 0;    
    
    /// <summary>
    /// Progress of the current hand movement. Every movement branch in ShowHowItsDone shares it and
    /// resets it to 0 on completion, so only one movement advances per call.
    /// </summary>
    protected Phase m_HandMovementPhase = new Phase();
    /// <summary>
    /// Starting at max makes the glow's alpha (1 - value) zero, so no glow shows until MoveHand
    /// resets the phase at the start of a press.
    /// </summary>
    protected Phase m_GlowFadePhase = new Phase(1f); // Starts at max
    protected Phase m_HandDelayPhase = new Phase();
    /// <summary>
    /// Counts toward Consts.Tutorial.Narrator.PlayerSuggestionDelay during step 13; when it reads
    /// exactly 1, the drag hint is shown again.
    /// </summary>
    protected Phase m_SuggestionPhase = new Phase();
    
    
    /// <summary>
    /// Time one hand movement should take. ShowHowItsDone sets it to 0.75 at the start of a move,
    /// 0.25 after a fresh click, and never below eight frames.
    /// </summary>
    protected float m_fDemoPhaseDuration = 0.0f;
    /// <summary>
    /// The simulated touch point. MoveHand copies it into the stylus and hand sprite, and (-100,
    /// -100) parks it off screen after a purchase demo.
    /// </summary>
    protected Vector2 m_vTutorialItemPos;
    protected Vector2 m_vInitialPos;
    protected Vector2 m_vStartingPos;
    /// <summary>
    /// Start point of the current drag. The value (0, 0) means the item still has to be located
    /// through ReachForItem.
    /// </summary>
    protected Vector2 m_vCurrentIconPos;
    /// <summary>
    /// Icon position found by ReachForItem for the glide-to-icon move. The value (0, 0) means it
    /// has not been looked up yet.
    /// </summary>
    protected Vector2 m_vIconPos;
    protected Vector2 m_vThirdIconPos;
    protected Vector2 m_vMarketplacePos;
    protected Vector2 m_vCastlePos;
    /// <summary>
    /// Screen position of the building place used as the drop target in the building demo.
    /// </summary>
    protected Vector2 m_vBuildingPos;
    protected Vector2 m_vHandOffset;
    protected Vector2 m_vGlowOffset;
    
    protected string m_sTimerText;
    
    protected EMarketplaceItem m_eBuilding, m_eWarrior, m_eEnchantment;
    protected Model m_selectedModel;
    #endregion
    
    #region Properties
    /// <summary>
    /// Replacing the stylus changes which input object the demo writes to, and which one the
    /// scripts enable and disable.
    /// </summary>
    public Stylus Stylus
    {
        get
        {
            return m_stylus;
        }
        set
        {
            m_stylus = value;
        }
    }
    
    /// <summary>
    /// True while the script waits for the player to repeat a demonstrated action. It is read-only;
    /// only this class's methods change it.
    /// </summary>
    public bool PlayerAction
    {
        get {return m_bPlayerAction; }
    }
    
    public bool FailedToBuyBuilding
    {
        get {return m_bFailedToBuyBuilding; }
        set {m_bFailedToBuyBuilding = value; }
    }
    
    public bool FailedToBuyWarrior
    {
        get {return m_bFailedToBuyWarrior; }
        set {m_bFailedToBuyWarrior = value; }
    }
    
    public bool EnchantmentApplied
    {
        get {return m_bEnchantmentApplied; }
        set {m_bEnchantmentApplied = value; }
    }
    
    /// <summary>
    /// The basic script expects this to be raised once per purchase and resets it to 0 when it
    /// reaches 2.
    /// </summary>
    public int PurchasedItemCount
    {
        get { return m_nPurchasedItemCount; }
        set { m_nPurchasedItemCount = value; }
    }
    
    /// <summary>
    /// The marketplace item used by the building demo. These three item selections should be
    /// assigned before a demo runs, otherwise they hold the enum's default value.
    /// </summary>
    public EMarketplaceItem Building
    {
        get { return m_eBuilding; }
        set { m_eBuilding = value; }
    }
    
    public EMarketplaceItem Warrior
    {
        get { return m_eWarrior; }
        set { m_eWarrior = value; }
    }
    
     public EMarketplaceItem Enchantment
    {
        get { return m_eEnchantment; }
        set { m_eEnchantment = value; }
    }
    #endregion
    
    /// <summary>
    /// Ends a demo and hands control to the player: hides the hand, releases the simulated press
    /// and resets the movement phase. Zeroing m_vCurrentIconPos makes the next purchase demo locate
    /// its item again through ReachForItem.
    /// </summary>
    public void SwitchToPlayerAction()
    {
        m_bPlayerAction = true;
        m_battle.SpriteHand.Alpha = 0f;
        m_stylus.IsDown = false;
        m_vCurrentIconPos = Vector2.zero;
        m_HandMovementPhase.Value = 0f;
    }
    
    /// <summary>
    /// Applies the current m_vTutorialItemPos to the stylus and hand sprite, and picks the touching
    /// or floating hand texture. Movement branches call it before recomputing the position, so what
    /// is shown is the point computed on the previous call.
    /// </summary>
    public void MoveHand(bool bIsDown)
    {
        if (bIsDown)
        {
            m_battle.SpriteHand.Texture = m_battle.m_texHandTouching;
            // Only a transition from released to pressed restarts the glow, so the glow pulses
            // once per simulated tap instead of every call.
            if (!m_stylus.IsDown && bIsDown)
            {
                m_GlowFadePhase.Value = 0f;
            }
        }
        else
        {
            m_battle.SpriteHand.Texture = m_battle.m_texHandFloating;
        }
        
        // The stylus stores integer coordinates, so fractions are dropped: (440.7, 384.2) becomes
        // (440, 384).
        m_stylus.PosX = (int)m_vTutorialItemPos.x;
        m_stylus.PosY = (int)m_vTutorialItemPos.y;
        m_stylus.IsDown = bIsDown;
        m_battle.SpriteHand.Alpha = 1f;
        m_battle.SpriteHand.CenterPos = m_vTutorialItemPos + m_vHandOffset;
    }
    
    /// <summary>
    /// Returns the first matching item whose x lies strictly inside a band 150 * Stage.FixX away
    /// from both screen edges, and sets m_bMoveToDragPos. Otherwise it sets a search flag and
    /// returns (0, 0), which callers treat as not found. Example on a 1024-wide screen with FixX =
    /// 1: an item at x = 500 is returned, while one at x = 900 starts a right-hand search.
    /// </summary>
    public Vector2 ReachForItem(EMarketplaceItem eDesiredItem)
    {
        foreach (MarketplaceItem item in m_marketplace.AllItems)
        {
            if (item.Item == eDesiredItem)
            {
                if (item.Position.x > 150 * Stage.FixX && item.Position.x < Screen.width - 150 * Stage.FixX)
                {
                    // Item is well within the screen, so we can easily access it. No need to scroll.
                    m_bMoveToDragPos = true;
                    return item.Position;
                }
            }
        }
        
        // The search direction depends only on the requested item: Building_Cottage scrolls left,
        // and every other item scrolls right.
        if (eDesiredItem == EMarketplaceItem.Building_Cottage)
        {
            m_bDragToSearchLeft = true;
        }
        else
        {
            m_bDragToSearchRight = true;
        }
        return Vector2.zero;
        
    }
    
    /// <summary>
    /// Updates every matching marketplace entry, not just the first. The flag is set before
    /// UpdateItemAvailability so the refresh sees the new value.
    /// </summary>
    public void EnableItem(EMarketplaceItem eItem)
    {
        foreach (MarketplaceItem item in m_marketplace.AllItems)
        {
            if (item.Item == eItem)
            {
                item.AvailableForTutorial = true;
                item.UpdateItemAvailability();
            }
        }
    }
    
    public void DisableItem(EMarketplaceItem eItem)
    {
        foreach (MarketplaceItem item in m_marketplace.AllItems)
        {
            if (item.Item == eItem)
            {
                item.AvailableForTutorial = false;
                item.UpdateItemAvailability();
            }
        }
    }
    
    /// <summary>
    /// Step script of the basic tutorial. While a player action is pending, it keeps only the
    /// demonstrated item enabled and watches for two purchases or a failed drop. Otherwise it plays
    /// the hand demo whenever the story panel is hidden. The step switch then runs only when the
    /// story gate is open.
    /// </summary>
    public void UpdateBasicTutorial(float fDeltaTime)
    {
        if (m_bPlayerAction)
        {
            
            if (m_bPurchaseBuilding)
            {
                // Re-applied on every call while the player acts, so the player can only buy the
                // demonstrated item until two purchases are counted.
                if (m_nPurchasedItemCount < 2)
                {
                    EnableItem(m_eBuilding);
                    DisableItem(m_eWarrior);
                }
                else
                {
                    m_bPlayerAction = false;
                    m_nPurchasedItemCount = 0;
                    m_bPurchaseBuilding = false;
                }
            }
            else
            {
                if (m_nPurchasedItemCount < 2)
                {
                    EnableItem(m_eWarrior);
                    DisableItem(m_eBuilding);
                }
                else
                {
                    m_bPlayerAction = false;
                    m_nPurchasedItemCount = 0;
                    m_bPurchaseWarrior = false;
                }
            }
            
            // A failed drop is mapped from the stylus's screen point to the ground, then to the
            // nearest building place on the player's side. If that place is in view, clearing
            // m_bPlayerAction while setting m_bPurchaseBuilding lets ShowHowItsDone replay the
            // building demo toward it.
            if (m_bFailedToBuyBuilding)
            {
                
                Vector2 vecScreenPos = new Vector2((float)m_stylus.PosX, (float)m_stylus.PosY);
                Vector3? groundPoint = m_battle.CameraSoul.Camera.FindPointOnGround( vecScreenPos);
                if(groundPoint != null )
                {
                    // NearestBuildingPlace is replaced here, so later demos target the place
                    // nearest the failed drop rather than the one chosen in the constructor.
                    m_battle.NearestBuildingPlace = m_world.LevelObjs.FindNearestLevelObjToPos((Vector2) groundPoint.Value, ELevelObj.BuildingPlace, m_battle.Game.SharedState.Side );
                    m_vBuildingPos = m_world.ActiveCamera.GetWorldToScreen(m_battle.NearestBuildingPlace.Position).Value;
                    if (IsInBounds(m_battle.NearestBuildingPlace.Position))
                    {
                        m_bPurchaseBuilding = true;
                        m_bPlayerAction = false;
                    }
                    else
                    {
                        // Out of view: the failure flag is dropped and the player keeps control
                        // without a replay.
                        m_bFailedToBuyBuilding = false;
                    }
                }
                else
                {
                    m_bFailedToBuyBuilding = false;
                }
            }
            
            // Same recovery as for buildings, except the target is the nearest castle on the
            // player's side and the warrior demo is re-armed.
            if (m_bFailedToBuyWarrior)
            {
                Vector2 vecScreenPos = new Vector2((float)m_stylus.PosX, (float)m_stylus.PosY);
                Vector3? groundPoint = m_battle.CameraSoul.Camera.FindPointOnGround( vecScreenPos);
                if(groundPoint != null )
                {
                    Model castle = m_world.LevelObjs.FindNearestLevelObjToPos((Vector2) groundPoint.Value, ELevelObj.Castle, m_battle.Game.SharedState.Side );
                    m_vCastlePos = m_world.ActiveCamera.GetWorldToScreen( castle.Position).Value;
                    if (IsInBounds(castle.Position))
                    {
                        m_bPurchaseWarrior = true;
                        m_bPlayerAction = false;
                    }
                    else
                    {
                        m_bFailedToBuyWarrior = false;
                    }
                }
                else
                {
                    m_bFailedToBuyWarrior = false;
                }
            }
        }
        else
        {
            // The demo animates only while the story panel is hidden, so the hand freezes during
            // narration.
            if ( !m_battle.StoryManager.Visible )
                ShowHowItsDone(fDeltaTime);
        }
        
        // The attack step marks the story as not hideable. As soon as warriors are ordered to
        // spawn, this dismisses the story so the gate below can open.
        if (m_battle.SpawnOrderWarriors && ! m_battle.StoryManager.Hideable)
        {
            m_battle.StoryManager.Hideable = true;
            m_battle.StoryManager.HideStory();
        }
        
        // Gate for every scripted step: the story must be hidden and its wait phase at max. A case
        // that calls Wait or ShowStory therefore holds the next case until the wait elapses or the
        // story is dismissed.
        if (!m_battle.StoryManager.Visible && m_battle.StoryManager.WaitPhase.IsAtMax())
        {
     
        switch (m_nTutorialPart)
        {
            // Locks selection and the stylus before the introduction, then waits one second.
            case 0:
                m_battle.SelectingEnabled = false;
                m_stylus.Enabled = false;
                m_battle.StoryManager.Wait(1f);
                ++m_nTutorialPart;
                break;
            case 1:
                m_battle.StoryManager.ShowStory("Welcome to your first battle!");
                m_battle.StoryManager.HideNarrator = false;
                m_battle.StoryManager.Wait();
                m_battle.ShowTutorialOverlay();
                ++m_nTutorialPart;
                break;
            case 2:
                m_battle.Game.LogCohortEvent(ECohortEvent.FirstTapInBasicTutorial, " BasicTutorial(1/6): First tap");
                m_battle.StoryManager.ShowStory("We need to destroy our enemy's main camp!");
                m_battle.StoryManager.Wait();
                ++m_nTutorialPart;
                break;
            // Pass-through steps: each one costs a single call in which the gate is open, and does
            // nothing else.
            case 3:
                ++m_nTutorialPart;
                break;
            case 4:
                ++m_nTutorialPart;
                break;
            case 5:
                ++m_nTutorialPart;
                break;
            case 6:
                ++m_nTutorialPart;
                break;
            // Arms the building demo. m_bInitialMove makes the hand glide into the marketplace
            // first, and m_bPurchaseBuilding makes the demo drag m_eBuilding afterwards.
            case 7:
                m_battle.StoryManager.ShowStory("You need warriors to attack. This is how to buy them");
                m_battle.StoryManager.HideNarrator = true;
                m_battle.ShowTutorialOverlay();
                m_bInitialMove = true;
                m_bPurchaseBuilding = true;
                ++m_nTutorialPart;
                break;
            case 8:
                m_battle.Game.LogCohortEvent(ECohortEvent.ShowBuildingPurchaseDemo, " BasicTutorial(2/6): Show building purchase demo");
                m_battle.HideTutorialOverlay();
                ++m_nTutorialPart;
                break;
            // Holds until the building demo ends with m_bPlayerAction set. It then hides the hand
            // off screen and waits 0.7 seconds.
            case 9:
                if (m_bPlayerAction)
                {
                    MoveHand(false);
                    m_vTutorialItemPos = new Vector2(-100, -100);
                    m_battle.StoryManager.Wait(0.7f);
                    ++m_nTutorialPart;
                }
                break;
            // SwitchToPlayerAction hides the hand and releases the stylus before the player is
            // asked to buy barracks.
            case 10:
                SwitchToPlayerAction();
                m_battle.StoryManager.Wait(2.5f);
                ++m_nTutorialPart;
                break;
            case 11:
                m_battle.StoryManager.ShowStory("Buy new barracks or upgrade existing ones");
                m_battle.ShowTutorialOverlay();
                m_battle.StoryManager.Wait();
                ++m_nTutorialPart;
                break;
            case 12:
                m_battle.HideTutorialOverlay();
                ++m_nTutorialPart;
                break;
            // Holds until UpdateBasicTutorial has counted two purchases and cleared both the
            // action and purchase flags. Meanwhile the drag hint is re-shown each time the
            // suggestion phase fills up, except while a failed drop is being handled.
            case 13:
                if ( !m_bPlayerAction && !m_bPurchaseBuilding )
                {
                    m_stylus.Enabled = false;
                    m_bCenterToCastle = false;
                    DisableItem(m_eBuilding);
                    m_battle.StoryManager.Wait();
                    ++m_nTutorialPart;
                    m_battle.StoryManager.Hideable = true;
                    m_battle.StoryManager.HideStory();
                }
                else
                {
                    // The hint fires only when the phase reads exactly 1, then the phase restarts
                    // from 0. On every other pass the overlay is hidden and the phase advances.
                    if (m_SuggestionPhase.Value == 1f && !m_bFailedToBuyBuilding)
                    {
                        m_battle.ShowTutorialOverlay();
                        m_battle.StoryManager.ShowStory("Drag Mercenary barracks on a building place");
                        m_battle.StoryManager.Wait();
                        m_SuggestionPhase.Value = 0f;
                    }
                    else
                    {
                        m_battle.HideTutorialOverlay();
                        m_SuggestionPhase.Increment(fDeltaTime,Consts.Tutorial.Narrator.PlayerSuggestionDelay);
                    }
                    m_battle.TextObjective.Value = "Buy Mercenary barracks";
                }
                // Runs on every pass through this case, including the one that advances. The
                // stylus therefore stays enabled until the next case disables it.
                m_stylus.Enabled = true;
                m_battle.ObjectiveVisible = true;
                 m_battle.TextObjective.ResizeToFitTextFix();
                m_battle.TextObjective.AllignPositionToPixels();
                break;
                
            // Ends the purchase phase: hides the hand, stops marketplace auto-scroll, drops any
            // grabbed item and locks input for 1.5 seconds.
            case 14:
                m_battle.SpriteHand.Alpha = 0f;
                m_battleInput.MarketplaceAutoScrollSpeed = 0f;
                m_marketplace.ReleaseGrabbedItem();
                m_stylus.Enabled = false;
                m_battle.ObjectiveVisible = false;
                m_battle.StoryManager.Wait(1.5f);
                ++m_nTutorialPart;
                break;
            case 15:
                m_battle.Game.LogCohortEvent(ECohortEvent.PlayerBoughtABuilding, " BasicTutorial(3/6): Player bought a building");
                m_battle.StoryManager.HideNarrator = false;
                ++m_nTutorialPart;
                break;
            case 16:
                ++m_nTutorialPart;
                break;
            case 17:
                ++m_nTutorialPart;
                break;
            case 18:
                m_battle.ShowTutorialOverlay();
                m_battle.StoryManager.HideNarrator = false;
                ++m_nTutorialPart;
                break;
            case 19:
                ++m_nTutorialPart;
                break;
            // Hides the first arrow before the upgrade message.
            case 20:
                m_battle.SpriteArrows[0].Alpha = 0f;
                m_battle.StoryManager.ShowStory("All buildings can be upgraded up to 3rd level");
                m_battle.StoryManager.HideNarrator = true;
                m_battle.ShowTutorialOverlay();
                m_battle.StoryManager.Wait();
                ++m_nTutorialPart;
                break;
            case 21:
                
                ++m_nTutorialPart;
                break;
            case 22:
                ++m_nTutorialPart;
                break;
            case 23:
                ++m_nTutorialPart;
                break;
            case 24:
                ++m_nTutorialPart;
                break;
            case 25:
                ++m_nTutorialPart;
                break;
            case 26:
                ++m_nTutorialPart;
                
                break;
            case 27:
                ++m_nTutorialPart;
                break;
            case 28:
                ++m_nTutorialPart;
                break;
            case 29:
                m_battle.StoryManager.HideNarrator = false;
                m_battle.ShowTutorialOverlay();
                ++m_nTutorialPart;
                break;
            case 30:
                m_battle.StoryManager.ShowStory("Now you are ready to fight");
                m_battle.ShowTutorialOverlay();
                m_battle.StoryManager.Wait();
                ++m_nTutorialPart;
                break;
            // Points the first arrow at a fixed scaled screen spot; with FixX = FixY = 1 that is
            // (340, 130), with rotation 5.4.
            case 31:
                m_battle.ShowTutorialOverlay(0);
                m_battle.StoryManager.ArrowPos[0] = new Vector2(340 * Stage.FixX, 130 * Stage.FixY);
                m_battle.SpriteArrows[0].Alpha = 1f;
                m_battle.SpriteArrows[0].Rotation = 5.4f;
                ++m_nTutorialPart;
                break;
            // Lets the player attack while blocking camera drag. Making the story unhideable keeps
            // the prompt up until warriors are spawned, which the dismissal check near the top of
            // this method handles.
            case 32:
                m_battle.Game.LogCohortEvent(ECohortEvent.AskPlayerToAttack, " BasicTutorial(4/6): Ask player to attack");
                m_battle.AttackEnabled = true;
                m_stylus.Enabled = true;
                m_battleInput.DragEnabled = false;
                m_battle.StoryManager.Hideable = false;
                m_battle.StoryManager.ShowStory("Tap combat button to attack!");
                m_battle.StoryManager.HideNarrator = true;
                ++m_nTutorialPart;
                break;
            case 33:
                ++m_nTutorialPart;
                break;
            // Holds until warriors are ordered to spawn, then removes the prompt, disables attack
            // and the stylus, and waits 1.7 seconds.
            case 34:
                if (m_battle.SpawnOrderWarriors)
                {
                    m_battle.HideTutorialOverlay();
                    m_battle.SpriteArrows[0].Alpha = 0f;
                    m_battle.AttackEnabled = false;
                    m_battle.ObjectiveVisible = false;
                    m_stylus.Enabled = false;
                    m_battle.StoryManager.Wait(1.7f);
                    ++m_nTutorialPart;
                }
                break;
            // The camera pan and the following wait use the same value: the required camera move's
            // length divided by 20. Example: a move of length 60 gives 3, so the next step starts
            // when the pan's duration is over.
            case 35:
                m_battle.Game.LogCohortEvent(ECohortEvent.PlayerClickAttackButton, " BasicTutorial(5/6): Player clicked attack button");
                Vector2 m_vCameraMove = m_battle.EnemyMainBuilding.Position;
                float fArrowSpeed = m_battle.CameraSoul.MoveRequiredToLookAt(m_vCameraMove).magnitude / 20f;
                m_battle.CameraSoul.MoveToLookAtPos((Vector3) m_vCameraMove, fArrowSpeed);
                m_battle.StoryManager.Wait(fArrowSpeed);
                ++m_nTutorialPart;
                break;
            case 36:
                ++m_nTutorialPart;
                break;
            case 37:
                ++m_nTutorialPart;
                break;
            case 38:
                ++m_nTutorialPart;
                break;
            case 39:
                ++m_nTutorialPart;
                break;
            case 40:
                ++m_nTutorialPart;
                break;
            case 41:
                ++m_nTutorialPart;
                break;
            case 42:
                ++m_nTutorialPart;
                break;
            case 43:
                ++m_nTutorialPart;
                break;
            case 44:
                ++m_nTutorialPart;
                break;
            case 45:
                ++m_nTutorialPart;
                break;
            case 46:
                m_battleInput.DragEnabled = true;
                m_battle.ShowTutorialOverlay();
                m_battle.StoryManager.ShowStory("Destroy your enemy Camp to win. Good Luck!");
                m_battle.StoryManager.HideNarrator = true;
                m_battle.StoryManager.Wait();
                ++m_nTutorialPart;
                break;
            case 47:
                ++m_nTutorialPart;
                break;
            case 48:
                ++m_nTutorialPart;
                break;
            // Final step: re-enables attack, the stylus and the marketplace, and clears the
            // battle's tutorial flag. It does not advance the counter, so another call while the
            // gate is open re-applies the same settings.
            case 49:
                m_battle.AttackEnabled = true;
                m_battle.HideTutorialOverlay();
                m_battle.m_bTutorial = false;
                m_battle.CleanupTutorial();
                m_battle.LockMarketplaceItems = false;
                m_stylus.Enabled = true;
                break;
        }
        
        }
    }
    
    /// <summary>
    /// Step script of the combat tutorial, driven by the same gate as the basic one. Story prompts
    /// marked unhideable are closed here once the requested click (attack, retreat or target) has
    /// happened.
    /// </summary>
    public void UpdateCombatTutorial(float fDeltaTime)
    {
        
        // Only set to true; compared against the StoryManager click flags so a prompt closes only
        // when that kind of click was requested.
        bool given = true;
        if (!m_bPlayerAction && !m_battle.StoryManager.Visible)
        {
            ShowHowItsDone(fDeltaTime);
        }
        
        // A prompt closes on attack when warriors are spawning, on retreat when they are not, and
        // on target when at least one chaos model is targeted. In each case the matching Click
        // flag must also be set.
        if(!m_battle.StoryManager.Hideable)
        {
            bool bAttackClicked = m_battle.SpawnOrderWarriors  && m_battle.StoryManager.ClickAttack == given;
            bool bDefendClicked = !m_battle.SpawnOrderWarriors && m_battle.StoryManager.ClickDefend == given;
            bool bTargetClicked = m_battle.TargetingManager.m_targetedChaosModelsList.Count > 0 && m_battle.StoryManager.ClickTarget == given;
            
            if(bAttackClicked || bDefendClicked || bTargetClicked) 
            {
                m_battle.StoryManager.Hideable = true;
                m_battle.StoryManager.HideStory();
            }
        }
        
        // m_vCameraMove is reset on each gated call and is only filled in by the camera steps.
        if (!m_battle.StoryManager.Visible && m_battle.StoryManager.WaitPhase.IsAtMax())
        {
            Vector3 m_vCameraMove = Vector2.zero;
            
            switch (m_nTutorialPart)
            {
                case 0:
                    m_bCenterToCastle = false;
                    m_battle.StoryManager.Wait(1f);
                    m_stylus.Enabled = false;
                    ++m_nTutorialPart;
                    break;
                case 1:
                    m_battle.Game.LogCohortEvent(ECohortEvent.FirstStepInCombatTutorial, " CombatTutorial(1/9): First step");
                    m_battle.StoryManager.ShowStory("Hello again! Let's learn how to be more efficient.");
                    m_battle.StoryManager.HideNarrator = false;
                    m_battle.ShowTutorialOverlay();
                    m_battle.StoryManager.Wait();
                    ++m_nTutorialPart;
                    break;
                case 2:
                    ++m_nTutorialPart;
                    break;
                case 3:
                    ++m_nTutorialPart;
                    break;
                // Takes manual control of the battle GUI's icons so only the order icon is visible
                // while the arrow points at it; step 7 gives control back.
                case 4:
                    m_battle.StoryManager.ShowStory("This indicator shows the best time to attack.");
                    m_battle.ShowTutorialOverlay(1);
                    m_battle.BattleGUI.ManualIconUpdate = true;
                    m_battle.BattleGUI.OrderIconSprite.Alpha = 1f;
                    m_battle.BattleGUI.ChaosIconSprite.Alpha = 0f;
                    m_battle.StoryManager.ArrowPos[0] = new Vector2(310 * Stage.FixX, 110 * Stage.FixY);
                    m_battle.SpriteArrows[0].Alpha = 1f;
                    m_battle.SpriteArrows[0].Rotation = 5.2f;
                    ++m_nTutorialPart;
                    break;
                case 5:
                    m_battle.SpriteArrows[0].Alpha = 0f;
                    m_battle.ShowTutorialOverlay();
                    m_battle.BattleGUI.OrderIconSprite.Alpha = 0f;
                    ++m_nTutorialPart;
                    break;
                case 6:
                    ++m_nTutorialPart;
                    break;
                case 7:
                    m_battle.BattleGUI.ManualIconUpdate = false;
                    m_battle.SpriteArrows[0].Alpha = 0f;
                    m_battle.ShowTutorialOverlay();
                    m_battle.StoryManager.ShowStory("Let's attack when it shines.");
                    m_battle.StoryManager.HideNarrator = true;
                    m_stylus.Enabled = true;
                    ++m_nTutorialPart;
                    break;
                // Starts the noon countdown. UpdateTimerText fills the objective text while
                // m_bTimerEnabled is set.
                case 8:
                    m_battle.HideTutorialOverlay();
                    m_battle.Game.LogCohortEvent(ECohortEvent.WaitingForMiddayInCombatTutorial, " CombatTutorial(2/9): Waiting for midday");
                    m_sTimerText = "Wait for midday ";
                    m_bTimerEnabled = true;
                    m_battle.ObjectiveVisible = true;
                    ++m_nTutorialPart;
                    break;
                // Polled on each gated call until the game time reports Noon. Then camera drag and
                // selection are locked, attack is enabled, and an unhideable "Attack now!" prompt
                // is shown with ClickAttack set.
                case 9:
                    if (m_battle.GameTime.CurrentDayTime == EDayTime.Noon)
                    {
                        m_battleInput.DragEnabled = false;
                        m_battle.ShowTutorialOverlay(0);
                        m_battle.Game.LogCohortEvent(ECohortEvent.AskPlayerToAttackDuringMidday, " CombatTutorial(3/9): Ask player to attack");
                        m_battle.StoryManager.ArrowPos[0] = new Vector2(340 * Stage.FixX, 130 * Stage.FixY);
                        m_battle.SpriteArrows[0].Alpha = 1f;
                        m_battle.SpriteArrows[0].Rotation = 5.4f;
                        m_battle.AttackEnabled = true;
                        m_stylus.Enabled = true;
                        m_battle.StoryManager.ShowStory("Attack now!");
                        m_battle.SelectingEnabled = false;
                        m_battle.StoryManager.Hideable = false;
                        m_battle.StoryManager.HideNarrator = true;
                        m_battle.StoryManager.ClickAttack = true;
                        m_bTimerEnabled = false;
                        m_battle.ObjectiveVisible = false;
                        ++m_nTutorialPart;
                    }
                    break;
                case 10:
                    ++m_nTutorialPart;
                    break;
                // Holds until warriors are spawning, then clears the attack prompt state and waits
                // 0.7 seconds.
                case 11:
                    if (m_battle.SpawnOrderWarriors)
                    {
                        m_battle.HideTutorialOverlay();
                        m_battle.Game.LogCohortEvent(ECohortEvent.PlayerClickAttackButtonDuringMidday, " CombatTutorial(4/9): Player clicked attack button");
                        m_battle.SpriteArrows[0].Alpha = 0f;
                        m_battle.ObjectiveVisible = false;
                        m_battle.AttackEnabled = false;
                        m_battle.StoryManager.ClickAttack = false;
                        m_stylus.Enabled = false;
                        m_battle.StoryManager.Wait(0.7f);
                        ++m_nTutorialPart;
                    }
                    break;
                case 12:
                    ++m_nTutorialPart;
                    break;
                case 13:
                    ++m_nTutorialPart;
                    break;
                case 14:
                    ++m_nTutorialPart;
                    break;
                case 15:
                    ++m_nTutorialPart;
                    break;
                case 16:
                    ++m_nTutorialPart;
                    break;
                case 17:
                    ++m_nTutorialPart;
                    break;
                case 18:
                    ++m_nTutorialPart;
                    break;
                case 19:
                    ++m_nTutorialPart;
                    break;
                case 20:
                    ++m_nTutorialPart;
                    break;
                case 21:
                    ++m_nTutorialPart;
                    break;
                case 22:
                    ++m_nTutorialPart;
                    break;
                case 23:
                    ++m_nTutorialPart;
                    break;
                // Parks the hand, forces the glow invisible and pans the camera toward a point
                // computed from the enemy main building and nearby chaos objects over 2 seconds.
                // The story is made unhideable before waiting.
                case 24:
                    m_battle.ShowTutorialOverlay();
                    MoveHand(false);
                    m_GlowFadePhase.Value = 1f;
                    m_battle.SpriteHand.Alpha = 0f;
                    m_vCameraMove = m_world.LevelObjs.FindPosBetweenTargetAndNearestObjs(m_battle.EnemyMainBuilding.Position, ESide.Chaos);
                    m_battle.CameraSoul.MoveToLookAtPos(m_vCameraMove, 2f, new Vector2(3f,0f), new Vector2(0f,5f));
                    m_battle.StoryManager.Hideable = false;
                    m_battle.StoryManager.ClickAttack = false;
                    m_battle.StoryManager.Wait(2f);
                    ++m_nTutorialPart;
                    break;
                // Points the two arrows at fixed scaled spots, (400, 130) and (350, 250) with FixX
                // = FixY = 1.
                case 25:
                    m_battle.StoryManager.Hideable = true;
                    m_battle.Game.LogCohortEvent(ECohortEvent.AskPlayerToTargetAnyBuilding, " CombatTutorial(5/9): Ask player to target a building");
                    m_battle.ShowTutorialOverlay(2);
                    m_battle.StoryManager.ArrowPos[0] = new Vector2(400 * Stage.FixX, 130 * Stage.FixY);
                    m_battle.SpriteArrows[0].Alpha = 1f;
                    m_battle.SpriteArrows[0].Rotation = 6f;
                    m_battle.StoryManager.ArrowPos[1] = new Vector2(350 * Stage.FixX, 250 * Stage.FixY);
                    m_battle.SpriteArrows[1].Alpha = 1f;
                    m_battle.SpriteArrows[1].Rotation = 0.4f;
                    ++m_nTutorialPart;
                    break;
                case 26:
                    ++m_nTutorialPart;
                    break;
                // Asks for a target with an unhideable prompt; ClickTarget lets the dismissal
                // check close it once a chaos model is targeted.
                case 27:
                    m_battle.StoryManager.ShowStory("Tap on enemy building to order a focused attack.");
                    m_battle.StoryManager.HideNarrator = true;
                    m_battle.StoryManager.Hideable = false;
                    m_battle.StoryManager.ClickTarget = true;
                    m_stylus.Enabled = true;
                    m_battle.SelectingEnabled = true;
                    ++m_nTutorialPart;
                    break;
                // Holds until at least one chaos model is targeted, then hides every arrow,
                // disables the stylus and waits 0.5 seconds.
                case 28:
                    if (m_battle.TargetingManager.m_targetedChaosModelsList.Count > 0)
                    {
                        m_battle.HideTutorialOverlay();
                        m_battle.Game.LogCohortEvent(ECohortEvent.PlayerTargetedAnyBuilding, " CombatTutorial(6/9): Player targeted any building");
                        m_stylus.Enabled = false;
                        m_battle.ObjectiveVisible = false;
                        m_battle.StoryManager.Hideable = true;
                        m_battle.StoryManager.ClickTarget = false;
                        foreach(Sprite2D arrow in m_battle.SpriteArrows)
                        {
                            arrow.Alpha = 0f;
                        }
                        m_battle.StoryManager.Wait(0.5f);
                        ++m_nTutorialPart;
                    }
                    // Runs on every pass of this case whether or not it advances, so the camera
                    // keeps re-aiming at the enemy area while the player picks a target.
                    m_vCameraMove = m_world.LevelObjs.FindPosBetweenTargetAndNearestObjs(m_battle.EnemyMainBuilding.Position, ESide.Chaos);
                    m_battle.CameraSoul.MoveToLookAtPos(m_vCameraMove);
                    break;
                case 29:
                    m_battle.ObjectiveVisible = false;
                    m_battle.SelectingEnabled = false;
                    m_battle.StoryManager.Wait(0.5f);
                    ++m_nTutorialPart;
                    break;
                case 30:
                    m_battle.StoryManager.HideNarrator = false;
                    ++m_nTutorialPart;
                    break;
                case 31:
                    ++m_nTutorialPart;
                    break;
                // Asks for a retreat with an unhideable prompt. ClickDefend lets the dismissal
                // check close it once warriors stop spawning.
                case 32:
                    m_battle.ShowTutorialOverlay(0);
                    m_battle.StoryManager.ShowStory("Your army is injured, retreat now!");
                    m_battle.StoryManager.HideNarrator = true;
                    m_battle.Game.LogCohortEvent(ECohortEvent.AskPlayerToRetreat, " CombatTutorial(7/9): Ask player to retreat");
                    m_stylus.Enabled = true;
                    m_battle.AttackEnabled = true;
                    m_battle.StoryManager.Hideable = false;
                    m_battle.StoryManager.ClickDefend = true;
                    m_battle.StoryManager.ArrowPos[0] = new Vector2(340 * Stage.FixX, 130 * Stage.FixY);
                    m_battle.SpriteArrows[0].Alpha = 1f;
                    m_battle.SpriteArrows[0].Rotation = 5.4f;
                    ++m_nTutorialPart;
                    break;
                case 33:
                    ++m_nTutorialPart;
                    break;
                case 34:
                    ++m_nTutorialPart;
                    break;
                // Advances once warriors are no longer spawning, which this script treats as the
                // retreat having happened.
                case 35:
                    if (!m_battle.SpawnOrderWarriors)
                    {
                        m_battle.HideTutorialOverlay();
                        m_battle.StoryManager.Hideable = true;
                        m_battle.StoryManager.ClickDefend = false;
                        m_battle.Game.LogCohortEvent(ECohortEvent.PlayerClickedRetreat, " CombatTutorial(8/9): Player clicked retreat button");
                        m_battle.SpriteArrows[0].Alpha = 0f;
                        m_battle.AttackEnabled = false;
                        m_stylus.Enabled = false;
                        ++m_nTutorialPart;
                    }
                    break;
                // Pans back to the player's main building only when the required move is longer
                // than 1, for a duration of length / 20. Example: a length of 40 pans and waits 2
                // seconds. A length of 0.5 skips both and advances at once.
                case 36:
                    m_battle.ObjectiveVisible = false;
                    float fMoveTimeValue = m_battle.CameraSoul.MoveRequiredToLookAt(m_battle.PlayerMainBuilding.Position ).magnitude  / 20f;
                    if  (m_battle.CameraSoul.MoveRequiredToLookAt( m_battle.PlayerMainBuilding.Position ).magnitude  > 1f )
                    {
                        m_battle.StoryManager.HideNarrator = true;
                        m_battle.HideTutorialOverlay();
                        m_battle.CameraSoul.MoveToLookAtEntity( m_battle.PlayerMainBuilding , fMoveTimeValue, new Vector2(0, -2f), new Vector2(0, 0));
                        m_battle.StoryManager.Wait(fMoveTimeValue);
                    }
                    
                    ++m_nTutorialPart;
                    break;
                case 37:
                    m_battleInput.DragEnabled = true;
                    m_battle.StoryManager.ShowStory("Warriors heal and ressurect in the barracks");
                    m_battle.StoryManager.HideNarrator = true;
                    m_battle.SelectingEnabled = true;
                    m_battle.ShowTutorialOverlay();
                    m_battle.StoryManager.Wait();
                    ++m_nTutorialPart;
                    break;
                case 38:
                    ++m_nTutorialPart;
                    break;
                case 39:
                    ++m_nTutorialPart;
                    break;
                case 40:
                    ++m_nTutorialPart;
                    break;
                case 41:
                    ++m_nTutorialPart;
                    break;
                case 42:
                    ++m_nTutorialPart;
                    break;
                    case 43:
                    ++m_nTutorialPart;
                    break;
                case 44:
                    ++m_nTutorialPart;
                    break;
                case 45:
                    ++m_nTutorialPart;
                    break;
                case 46:
                    ++m_nTutorialPart;
                break;
                case 47:
                    ++m_nTutorialPart;
                    break;
                    case 48:
                    m_battle.ShowTutorialOverlay();
                    m_battle.StoryManager.ShowStory("Destroy the enemy to win.");
                    m_battle.StoryManager.Wait();
                    ++m_nTutorialPart;
                    break;
                case 49:
                    ++m_nTutorialPart;
                    break;
                // Final combat step: returns attack, the stylus and the marketplace to the player
                // and clears the battle's tutorial flag. Like the basic script's last step, it
                // does not advance the counter.
                case 50:
                    m_battle.HideTutorialOverlay();
                    m_battle.AttackEnabled = true;
                    m_stylus.Enabled = true;
                    m_battle.m_bTutorial = false;
                    m_battle.LockMarketplaceItems = false;
                    break;
            }
        }
    }
    
    /// <summary>
    /// Plays one frame of the hand demo. First it applies item availability and timing, then it
    /// runs exactly one movement branch chosen by flag priority: initial move, left search, right
    /// search, glide to icon, warrior drag, building drag, enchant drag, sell. The target demo runs
    /// after the chain, independently of it.
    /// </summary>
    public void ShowHowItsDone (float fDeltaTime)
    {
        // Keeps only the demonstrated item purchasable during the demo; enchantment enables its
        // item without disabling others.
        if (m_bPurchaseBuilding)
        {
            EnableItem(m_eBuilding);
            DisableItem(m_eWarrior);
        }
        else if (m_bPurchaseWarrior)
        {
            EnableItem(m_eWarrior);
            DisableItem(m_eBuilding);
        }
        else if (m_bEnchantCastle)
        {
            EnableItem(m_eEnchantment);
        }
        
		// At the start of a move (phase at min), the initial, target and sell movements use a
		// 0.75-second duration.
		bool bInitialMove = m_bInitialMove || m_bDemoTarget || m_bSellBuilding;
        
        if (m_HandMovementPhase.IsAtMin() && bInitialMove)
            m_fDemoPhaseDuration = 0.75f;
        
        // A new click, meaning ClickAttempt turned on since the last call, shortens the duration
        // to 0.25 seconds.
        if (m_stylus.ClickAttempt && m_bPreviousClick != m_stylus.ClickAttempt)
            m_fDemoPhaseDuration = 0.25f;
        
        // Keeps every movement at least eight frames long. Example: at fDeltaTime = 0.05, a
        // 0.25-second duration gives 0.25 / 0.05 = 5, below 8, so it becomes 0.4 seconds.
        if (m_fDemoPhaseDuration / fDeltaTime < 8f)
        {
            m_fDemoPhaseDuration = 8f *fDeltaTime;
        }
        
        m_bPreviousClick = m_stylus.ClickAttempt;
        
        // The glow fades four times faster than real time. Alpha is 1 - phase and scale is 0.1 + 2
        // * phase, so phase 0 gives (1, 0.1), 0.5 gives (0.5, 1.1) and 1 gives (0, 2.1).
        float fDeltaDemoTime = fDeltaTime * 4f;
        m_battle.SpriteGlow.Alpha = 1f - m_GlowFadePhase.Value;
        m_battle.SpriteGlow.Scale = (0.1f + 2f * (m_GlowFadePhase.Value));
        
        // The glow follows the hand only while it is visible, so a fully faded glow stays where it
        // ended.
        if (m_battle.SpriteGlow.Alpha != 0f)
        {
            m_battle.SpriteGlow.CenterPos = m_battle.SpriteHand.CenterPos - m_vGlowOffset;
        }

        m_GlowFadePhase.Increment(fDeltaDemoTime);
        if (m_bCenterToCastle)
        {
            m_battle.CameraSoul.MoveToLookAtEntity(m_battle.PlayerMainBuilding, 1f);
        }
        
        // Glides the floating hand from m_vInitialPos to the marketplace row. GetSpline blends
        // four control values by the eased progress, with an extra 140 * Stage.FixY on the
        // vertical path and 50 * Stage.FixX on the horizontal one.
        if (m_bInitialMove)
        {
            MoveHand(false);
            
            m_vTutorialItemPos.x = Global.Math.GetSpline(m_vInitialPos.x, m_vInitialPos.x, m_vMarketplacePos.x + 50 * Stage.FixX , m_vMarketplacePos.x,  GetHandMovementUpdate() );
            m_vTutorialItemPos.y = Global.Math.GetSpline(m_vInitialPos.y, m_vInitialPos.y + 140 * Stage.FixY, m_vMarketplacePos.y, m_vMarketplacePos.y,  GetHandMovementUpdate() );
            
            if (m_HandMovementPhase.Value == 1f)
            {
                m_bInitialMove = false;
                m_HandMovementPhase.Value = 0f;
                m_battleInput.MarketplaceAutoScrollSpeed = 0f;           
            }
            else
            {
                m_HandMovementPhase.Increment(fDeltaTime, m_fDemoPhaseDuration);
            }
        }
        else if (m_bDragToSearchLeft)
        {
            // Second half of the left search: pressed, the hand drags from the third-icon anchor
            // back toward the marketplace point. Because MoveHand writes the stylus position, this
            // drag scrolls the marketplace. Releasing at the end lets the purchase branch call
            // ReachForItem again.
            if (m_stylus.IsDown)
            {
                MoveHand(true);
                
                m_vTutorialItemPos.x = Global.Math.GetSpline(m_vThirdIconPos.x, m_vThirdIconPos.x - 100 * Stage.FixX, m_vMarketplacePos.x, m_vMarketplacePos.x,  GetHandMovementUpdate() );
                m_vTutorialItemPos.y = Global.Math.GetSpline( m_vThirdIconPos.y, m_vThirdIconPos.y, m_vThirdIconPos.y, m_vMarketplacePos.y, GetHandMovementUpdate() );
                
                if (m_HandMovementPhase.Value == 1f)
                {
                    m_bDragToSearchLeft = false;
                    m_stylus.IsDown = false;
                    m_battle.SpriteHand.Texture = m_battle.m_texHandTouching;
                    m_battleInput.MarketplaceAutoScrollSpeed = 0f;
                    m_HandMovementPhase.Value = 0f;
                }
                else
                {
                    m_HandMovementPhase.Increment(fDeltaTime, m_fDemoPhaseDuration);
                }
            }
            else
            {
                // First half of the left search: the floating hand moves from the marketplace
                // point to the third-icon anchor, then presses so the next call starts the drag.
                MoveHand(false);
                m_vTutorialItemPos.x = Global.Math.GetSpline(m_vMarketplacePos.x, m_vMarketplacePos.x, m_vThirdIconPos.x - 100 * Stage.FixX, m_vThirdIconPos.x, GetHandMovementUpdate() );
                m_vTutorialItemPos.y = Global.Math.GetSpline(m_vMarketplacePos.y, m_vThirdIconPos.y - 100 * Stage.FixY , m_vThirdIconPos.y, m_vThirdIconPos.y, GetHandMovementUpdate() );
                
                if (m_HandMovementPhase.Value == 1f)
                {
                    m_stylus.IsDown = true;
                    
                    m_battle.SpriteHand.Texture = m_battle.m_texHandTouching;
                    m_HandMovementPhase.Value = 0f;
                    m_battleInput.MarketplaceAutoScrollSpeed = 0f;   
                }
                else
                {
                    m_HandMovementPhase.Increment(fDeltaTime, m_fDemoPhaseDuration);
                }
            }
        }
        else if (m_bDragToSearchRight)
        {
            // Mirror of the left search around the screen's right edge. Example on a 1024-wide
            // screen with FixX = 1 and the anchor at x = 200: the drag starts at 824 and uses 924
            // as a control value.
            if (m_stylus.IsDown)
            {
                MoveHand(true);
                
                m_vTutorialItemPos.x = Global.Math.GetSpline(Screen.width - m_vThirdIconPos.x, Screen.width - (m_vThirdIconPos.x - 100 * Stage.FixX), m_vMarketplacePos.x, m_vMarketplacePos.x, GetHandMovementUpdate() );
                m_vTutorialItemPos.y = Global.Math.GetSpline( m_vThirdIconPos.y, m_vThirdIconPos.y, m_vThirdIconPos.y, m_vMarketplacePos.y, GetHandMovementUpdate() );
                
                if (m_HandMovementPhase.Value == 1f)
                {
                    m_bDragToSearchRight = false;
                    m_stylus.IsDown = false;
                    m_battle.SpriteHand.Texture = m_battle.m_texHandTouching;
                    m_battleInput.MarketplaceAutoScrollSpeed = 0f;
                    m_HandMovementPhase.Value = 0f;
                }
                else
                {
                    m_HandMovementPhase.Increment(fDeltaTime, m_fDemoPhaseDuration);
                }
            }
            else
            {
                MoveHand(false);
                m_vTutorialItemPos.x = Global.Math.GetSpline(m_vMarketplacePos.x, m_vMarketplacePos.x, Screen.width - (m_vThirdIconPos.x - 100 * Stage.FixX), Screen.width - m_vThirdIconPos.x, GetHandMovementUpdate() );
                m_vTutorialItemPos.y = Global.Math.GetSpline(m_vMarketplacePos.y, m_vThirdIconPos.y - 100 * Stage.FixY , m_vThirdIconPos.y, m_vThirdIconPos.y, GetHandMovementUpdate() );
                
                if (m_HandMovementPhase.Value == 1f)
                {
                    m_stylus.IsDown = true;
                    
                    m_battle.SpriteHand.Texture = m_battle.m_texHandTouching;
                    m_HandMovementPhase.Value = 0f;
                    m_battleInput.MarketplaceAutoScrollSpeed = 0f;   
                }
                else
                {
                    m_HandMovementPhase.Increment(fDeltaTime, m_fDemoPhaseDuration);
                }
            }
        }
        else if (m_bMoveToDragPos)
        {
            // Looks up the icon once (m_vIconPos at zero) for whichever demo is active, and starts
            // the glide from the current touch point.
            if (m_vIconPos == Vector2.zero)
            {
                EMarketplaceItem eItem = m_bPurchaseWarrior ? m_eWarrior : m_bEnchantCastle ? m_eEnchantment : m_eBuilding;
                m_vIconPos = ReachForItem(eItem);
                m_vCurrentIconPos = m_vTutorialItemPos;
            }
            
            // After a finished demo the touch point is parked at (-100, -100). During a
            // failed-purchase replay the glide starts from mid-screen instead; otherwise it starts
            // from the parked point.
            if ( m_vCurrentIconPos == new Vector2(-100,-100))
            {
                if (m_bFailedToBuyBuilding || m_bFailedToBuyWarrior)
                {
                    m_vCurrentIconPos = new Vector2(Screen.width / 2, Screen.height / 2); 
                }
            }
            MoveHand( false);
            
            m_vTutorialItemPos.x = Global.Math.GetSpline(m_vCurrentIconPos.x, m_vCurrentIconPos.x, m_vIconPos.x, m_vIconPos.x, GetHandMovementUpdate() );
            m_vTutorialItemPos.y = Global.Math.GetSpline(m_vCurrentIconPos.y, m_vCurrentIconPos.y - 50 * Stage.FixY, m_vIconPos.y, m_vIconPos.y ,  GetHandMovementUpdate() );
            
            // On arrival the icon becomes the drag's start point, which the purchase branch below
            // picks up on the next call.
            if (m_HandMovementPhase.Value == 1f)
            {
                m_bMoveToDragPos = false;
                m_HandMovementPhase.Value = 0f;
                m_battleInput.MarketplaceAutoScrollSpeed = 0f; 
                m_vCurrentIconPos = m_vIconPos;
            }
            else
            {
                m_HandMovementPhase.Increment(fDeltaTime, m_fDemoPhaseDuration);
            }
        }
        else if (m_bPurchaseWarrior)
        {
            // Warrior demo: first locates the warrior icon, then drags it, pressed, toward
            // m_vCastlePos, using an extra control value 50 * Stage.FixY above the icon on the
            // vertical path.
            if ( m_vCurrentIconPos == Vector2.zero)
            {
                m_vCurrentIconPos = ReachForItem(m_eWarrior);
            }
            else
            {
                MoveHand( true);
                
                m_vTutorialItemPos.x = Global.Math.GetSpline(m_vCurrentIconPos.x, m_vCurrentIconPos.x, m_vCastlePos.x, m_vCastlePos.x, GetHandMovementUpdate() );
                m_vTutorialItemPos.y = Global.Math.GetSpline(m_vCurrentIconPos.y, m_vCurrentIconPos.y, m_vCurrentIconPos.y - 50 * Stage.FixY, m_vCastlePos.y , GetHandMovementUpdate() );
                
                // Completion hands control to the player and parks the hand off screen.
                // m_vCurrentIconPos is left non-zero, so ReachForItem is not called again until
                // something resets it to zero, as SwitchToPlayerAction does.
                if (m_HandMovementPhase.Value == 1f)
                {
                    m_bPlayerAction = true;
                    m_HandMovementPhase.Value = 0f;
                    m_battleInput.MarketplaceAutoScrollSpeed = 0f;
                    m_vCurrentIconPos = new Vector2(Screen.width,0);
                    m_vIconPos = Vector2.zero;
                    m_bFailedToBuyWarrior = false;
                    MoveHand( false);
                    m_vTutorialItemPos = new Vector2( -100,-100);
                }
                else
                {
                    // The drag runs at 1.5 times the normal movement duration.
                    m_HandMovementPhase.Increment(fDeltaTime, m_fDemoPhaseDuration * 1.5f);
                }
            }
        }
        else if (m_bPurchaseBuilding)
        {
            // Building demo: first locates the building icon, then drags it, pressed, toward
            // m_vBuildingPos. The horizontal path uses controls 200 and 100 * Stage.FixX right of
            // the icon, and the vertical path a control 50 * Stage.FixY above it.
            if (m_vCurrentIconPos == Vector2.zero)
            {
                m_vCurrentIconPos = ReachForItem(m_eBuilding);
            }
            else
            {
                MoveHand(true);
                
                m_vTutorialItemPos.x = Global.Math.GetSpline(m_vCurrentIconPos.x, m_vCurrentIconPos.x + 200 * Stage.FixX, m_vCurrentIconPos.x + 100 * Stage.FixX, m_vBuildingPos.x, GetHandMovementUpdate() );
                m_vTutorialItemPos.y = Global.Math.GetSpline(m_vCurrentIconPos.y, m_vCurrentIconPos.y, m_vCurrentIconPos.y - 50 * Stage.FixY, m_vBuildingPos.y , GetHandMovementUpdate() );
                
                // Same hand-over as the warrior demo. It also clears the failed-building flag, so
                // a later replay again needs a fresh failure report.
                if (m_HandMovementPhase.Value == 1f)
                {
                    m_bPlayerAction = true;
                    m_HandMovementPhase.Value = 0f;
                    m_battleInput.MarketplaceAutoScrollSpeed = 0f;
                    m_vCurrentIconPos = new Vector2(Screen.width, 0);
                    m_vIconPos = Vector2.zero;
                    m_bFailedToBuyBuilding = false;
                    
                    MoveHand( false);
                    m_vTutorialItemPos = new Vector2( -100,-100);
                }
                else
                {
                    // The building drag runs at twice the normal duration.
                    m_HandMovementPhase.Increment(fDeltaTime, m_fDemoPhaseDuration * 2f);
                }
            }
        }
        else if (m_bEnchantCastle)
        {
            // Enchantment demo: drags the enchantment icon to m_vCastlePos like the warrior demo.
            // Completion zeroes both icon positions, so the next run locates the icon again.
            if (m_vCurrentIconPos == Vector2.zero)
            {
                m_vCurrentIconPos = ReachForItem(m_eEnchantment);
            }
            else
            {
                MoveHand(true);
                
                m_vTutorialItemPos.x = Global.Math.GetSpline(m_vCurrentIconPos.x, m_vCurrentIconPos.x, m_vCastlePos.x, m_vCastlePos.x, GetHandMovementUpdate() ); 
                m_vTutorialItemPos.y = Global.Math.GetSpline(m_vCurrentIconPos.y, m_vCurrentIconPos.y, m_vCurrentIconPos.y - 50 * Stage.FixY, m_vCastlePos.y, GetHandMovementUpdate() );
                
                if (m_HandMovementPhase.Value == 1f)
                {
                    m_bPlayerAction = true;
                    m_HandMovementPhase.Value = 0f;
                    m_battleInput.MarketplaceAutoScrollSpeed = 0f;
                    m_vCurrentIconPos = Vector2.zero;
                    m_vIconPos = Vector2.zero;
                }
                else
                {
                    m_HandMovementPhase.Increment(fDeltaTime, m_fDemoPhaseDuration * 1.5f);
                }
            }
        }
        else if ( m_bSellBuilding)
        {
            // Sell demo: the floating hand stays at the current x and moves vertically to 80 *
            // Stage.FixY above mid-screen.
            MoveHand(false);
            m_vTutorialItemPos.x = Global.Math.GetSpline(m_vCurrentIconPos.x, m_vCurrentIconPos.x, m_vCurrentIconPos.x ,m_vCurrentIconPos.x, GetHandMovementUpdate() );
            m_vTutorialItemPos.y = Global.Math.GetSpline(m_vCurrentIconPos.y, m_vCurrentIconPos.y, m_vCurrentIconPos.y, Screen.height/2 - 80 * Stage.FixY, GetHandMovementUpdate() );
            
            if (m_HandMovementPhase.Value == 1f)
            {
                m_bSellBuilding = false;
                m_HandMovementPhase.Value = 0f;
            }
            else
            {
                m_HandMovementPhase.Increment(fDeltaTime, m_fDemoPhaseDuration);
            }
        }
        
        // Runs after the chain and only while the stylus is released. The floating hand sweeps in
        // from 100 * Stage.FixX left of and 100 * Stage.FixY away from m_vStartingPos, and ends 8
        // * Stage.FixX right of it.
        if (m_bDemoTarget && !m_stylus.IsDown)
        {
            MoveHand(false);
            m_vTutorialItemPos.x = Global.Math.GetSpline(m_vStartingPos.x - 100 * Stage.FixX, m_vStartingPos.x - 20 * Stage.FixX, m_vStartingPos.x, m_vStartingPos.x + 8 * Stage.FixX, GetHandMovementUpdate() );
            m_vTutorialItemPos.y = Global.Math.GetSpline(m_vStartingPos.y + 100 * Stage.FixY, m_vStartingPos.y, m_vStartingPos.y , Screen.height/2 - 10 * Stage.FixY, GetHandMovementUpdate() );
            
            if (m_HandMovementPhase.Value == 1f)
            {
                m_bDemoTarget = false;
                m_HandMovementPhase.Value = 0f;
            }
            else
            {
                m_HandMovementPhase.Increment(fDeltaTime, m_fDemoPhaseDuration);
            }
        }
    }
    
    /// <summary>
    /// Eases the movement phase p by averaging a cosine ease, (1 - cos(p * pi)) / 2, with p itself.
    /// Example: p = 0 gives 0, p = 0.25 gives 0.5 * 0.146 + 0.125 = 0.198, p = 0.5 gives 0.5, and p
    /// = 1 gives 1.
    /// </summary>
    public float GetHandMovementUpdate()
    {
        float fTemp1 = (1 + Mathf.Sin(m_HandMovementPhase.Value * Mathf.PI - Mathf.PI/2) )/2;
        return 0.5f * fTemp1 + m_HandMovementPhase.Value * 0.5f;
    }
    
    /// <summary>
    /// Projects the screen points (0, 100) and (Screen.width, Screen.height - 150) onto the ground.
    /// It accepts positions whose x lies between them and whose y lies between the bottom-right y
    /// and the top-left y. A null ground point makes .Value throw InvalidOperationException.
    /// </summary>
    protected bool IsInBounds(Vector2 m_vPos)
    {
        Vector3 m_vTopLeft = m_battle.CameraSoul.Camera.FindPointOnGround(new Vector2( 0, 100)).Value;
        Vector3 m_vBottomRight = m_battle.CameraSoul.Camera.FindPointOnGround(new Vector2( Screen.width, Screen.height - 150)).Value;
        if (m_vPos.x < m_vTopLeft.x || m_vPos.x > m_vBottomRight.x || m_vPos.y > m_vTopLeft.y ||  m_vPos.y < m_vBottomRight.y)
        {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Shows the seconds left in the current day phase: DayTimeDuration minus floor(phase *
    /// DayTimeDuration), taken modulo 60. Example with a duration of 120 and a phase of 0.3: 120 -
    /// 36 = 84, shown as "Wait for midday (24)".
    /// </summary>
    public void UpdateTimerText()
    {
        if (m_bTimerEnabled == true)
        {
            int currentSeconds = (int)(Consts.Battle.Time.DayTimeDuration - (Mathf.FloorToInt(m_battle.GameTime.DayTimePhase.Value * Consts.Battle.Time.DayTimeDuration ) ));
            // The text is rebuilt and resized only when the seconds value changes, but the last
            // value is recorded on every call.
            if ( currentSeconds != m_nPreviousTime)
            {
                string sText = ( currentSeconds % 60).ToString();
                string sTimerText = sText;
                m_battle.TextObjective.Value = m_sTimerText + "(" + sTimerText + ")";
                m_battle.TextObjective.ResizeToFitTextFix();
                m_battle.TextObjective.AllignPositionToPixels();
                m_battle.TextObjective.Alpha = 1f;

            }
            m_nPreviousTime = currentSeconds;
        }
    }
}
