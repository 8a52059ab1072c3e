/*
 * Turns stylus presses into world selection, camera panning, marketplace scrolling and
 * drag-and-drop purchases. Update runs once per frame as a state machine keyed by
 * m_eStylusDownReason. The first pressed frame sorts the press by what lies under it: a UI button,
 * a marketplace item, the marketplace panel or the world. Later pressed frames act on that state
 * and may switch to a related one, and the release frame finishes the action and returns to None.
 * m_vLastStylusScreenPos links consecutive frames for deltas. m_fMarketplaceAutoScrollSpeed
 * carries a smoothed scroll velocity that AutoScrollMarketplace keeps applying and decaying. A
 * drop calls SelectAtScreenPos to find its target and then asks Gameplay to build, recruit or
 * upgrade.
 */
using System.Collections.Generic;
using UnityEngine;

//handles player input

public class PlayerInput
{
    /// <summary>
    /// Screen distance beyond which a world press counts as a drag; Update compares the squared
    /// distance with the literal 225, which is this value squared.
    /// </summary>
    public const float STYLUS_DIST_FOR_DRAG_ONLY = 15;
    /// <summary>
    /// Why the stylus is down; None means no press is in progress. Marketplace is an item grabbed
    /// but still in the panel, and MarketplaceItem is an item pulled out past the vertical
    /// threshold. DragOrSelect is a world press not yet moved far enough to become Drag.
    /// </summary>
    public enum EStylusDownReason
    {
        None,
        InteractWithUI,
        DragOrSelect,
        Drag,
        Marketplace,
        MarketplaceItem,
        MarketplaceScroll,
        MAX
    }

    /// <summary>
    /// Kinds of level objects that accept the grabbed item; HighlightDropTargets derives one from
    /// the item and sets ValidAsDropTarget from it.
    /// </summary>
    public enum EValidLevelObjs
    {
        Unknown,
        Home,
        BuildingPlace,
        ProductionBuilding,
        DefensiveBuilding,
        AnyBuilding,
        MAX
    }

    protected Gameplay m_gameplay;
    protected Stylus m_stylus;
    protected World m_world;

    protected RelatedButtons m_relatedButtons;
    protected Marketplace m_marketplace;

    /// <summary>
    /// Set by SelectAtScreenPos and cleared after drags and drops. Selections and drags move the
    /// prior value to m_lastSelectedModel, but a drop clears it without doing so.
    /// </summary>
    protected Model m_selectedModel = null;
    protected Model m_lastSelectedModel = null;
    
    protected EStylusDownReason m_eStylusDownReason = EStylusDownReason.None;
    /// <summary>
    /// Where the current press began; used for the drag distance, the 100-unit vertical pull-out
    /// threshold and the release sound volume.
    /// </summary>
    protected Vector2 m_vStylusDownScreenPos= Vector2.zero;
    /// <summary>
    /// Stylus position of the previous pressed frame; it is read before being overwritten at the
    /// end of each pressed frame, and a tap release selects at it.
    /// </summary>
    protected Vector2 m_vLastStylusScreenPos= Vector2.zero;

    /// <summary>
    /// Smoothed horizontal marketplace velocity in screen units per second; scrolling builds it up
    /// and AutoScrollMarketplace decays it.
    /// </summary>
    protected float m_fMarketplaceAutoScrollSpeed;

    public PlayerInput(Gameplay gameplay, World world, RelatedButtons relatedButtons, Stylus stylus, Marketplace marketplace)
    {
        m_gameplay = gameplay;
        m_world = world;
        m_relatedButtons = relatedButtons;

        m_stylus = stylus;
        m_marketplace = marketplace;
    }

    public Model SelectedModel
    {
        get { return m_selectedModel; }
        set { m_selectedModel= value;}
    }

    public Model LastSelectedModel
    {
        get { return m_lastSelectedModel; }
        set { m_lastSelectedModel = value; }
    }

    public EStylusDownReason StylusDownReason
    {
        get { return m_eStylusDownReason; }
    }

    public float MarketplaceAutoScrollSpeed
    {
        get { return m_fMarketplaceAutoScrollSpeed; }
        set { m_fMarketplaceAutoScrollSpeed= value; }
    }

    /// <summary>
    /// Picks the selectable model nearest to the ground point under vScreenPos. The old selection
    /// moves to m_lastSelectedModel first, so a miss, a missing camera or a ray that finds no
    /// ground all leave m_selectedModel null.
    /// </summary>
    public void SelectAtScreenPos(Vector2 vScreenPos)
    {
        m_lastSelectedModel = m_selectedModel;
        m_selectedModel = null;

        // Starts at MaxValue so the first fitting model always wins; the strict comparison below
        // keeps the earlier model in list order on ties.
        float fDistToResilt = float.MaxValue;

        SmartCamera camera = m_world.ActiveCamera;
        if (camera != null)
        {
            // A null result means the screen ray met no ground, and nothing is selected.
            Vector3? vWorldPos = camera.FindPointOnGround(vScreenPos);
            if (vWorldPos != null)
            {
                Vector3 vWorldPos2 = ((Vector3)vWorldPos);

                // Length of the camera-to-ground segment, used as the divisor in the sphere's
                // point-to-line distance below.
                Vector3 temp = vWorldPos2 - camera.Position;
                float fCameraToStylusDistance = temp.magnitude;

                // Every selectable is tested against its own bounding shape.
                for (LinkedListNode<Model> node = m_world.AllSelectablesList.First; node != null; node = node.Next)
                {
                    Entity model = node.Value;

                    Model modelFits = null;
                    // Only Model entries with a bounding shape can be picked; shapes other than
                    // circle or sphere leave modelFits null.
                    BoundingShape bounding = model is Model ? (model as Model).BoundingShape : null;
                    if (bounding != null)
                    {
                        if (bounding is BoundingCircle)
                        {
                            BoundingCircle bc = (bounding as BoundingCircle);
                            // The circle test is 2D, comparing the ground point's x and y with the
                            // circle centre, widened by CircleSensitiveAreaAdd. Squared values
                            // avoid a square root; for example, radius 2 plus 1 hits when distSqr
                            // ≤ 9.
                            Vector2 d = bc.Position - new Vector2(vWorldPos2.x, vWorldPos2.y);
                            float distSqr = d.sqrMagnitude;
                            float ra = bc.Radius + Global.Consts.UI.Map.CircleSensitiveAreaAdd;
                            if (distSqr <= ra * ra)
                                modelFits = model as Model;
                            else
                                continue;
                        }
                        else if (bounding is BoundingSphere)
                        {
                            BoundingSphere bs = (bounding as BoundingSphere);
                            // The sphere centre is raised to z = Height so the test works against
                            // the 3D ray rather than the ground footprint.
                            Vector3 spherePos= new Vector3(bs.Position.x, bs.Position.y,bs.Height);
                            // |(S−C)×(S−G)| / |G−C| is the distance from sphere centre S to the
                            // line through camera C and ground point G. A raised sphere can
                            // therefore be hit where the ray passes it, even if its footprint is
                            // not under the stylus.
                            float distance = Vector3.Cross(spherePos-camera.Position, spherePos-vWorldPos2).magnitude/ fCameraToStylusDistance;

                            float ra = bs.Radius + Global.Consts.UI.Map.SphereSensitiveAreaAdd;
                            if (distance<=ra)
                                modelFits = model as Model;
                            else
                                continue;
                        }
                    }
                    else
                        continue;

                    if (modelFits != null)
                    {
                        // Among hits, nearness is measured from the model's Position to the ground
                        // point, not from its bounding shape.
                        float distance= (modelFits.Position - vWorldPos2).magnitude;
                        if (distance < fDistToResilt)
                        {
                            m_selectedModel = modelFits;
                            fDistToResilt = distance;
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// True while a world press may still select or is dragging, or while an item is carried
    /// outside the marketplace. A grab still inside the panel, panel scrolling, UI presses and idle
    /// all return false.
    /// </summary>
    public bool IsBusy()
    {
        return m_eStylusDownReason == EStylusDownReason.MarketplaceItem || 
            m_eStylusDownReason == EStylusDownReason.DragOrSelect ||
            m_eStylusDownReason == EStylusDownReason.Drag;
    }

    //highlight those levelobj that can be drop targets for grabbedItem
    protected void HighlightDropTargets()
    {
        MarketplaceItem item = m_marketplace.GetSelectedItem();
        if (item == null) 
            return;

        // Warriors target homes and buildings target empty build places. Upgrade_Damage targets
        // defensive buildings and every other upgrade targets any building. Item types without a
        // case stay Unknown, which matches no case below, so no flags change.
        EValidLevelObjs valid= EValidLevelObjs.Unknown;
        switch (item.ItemType)
        {
            case EMarketplaceItemType.Warrior: valid = EValidLevelObjs.Home;break;
            case EMarketplaceItemType.Building: valid = EValidLevelObjs.BuildingPlace; break;
            case EMarketplaceItemType.Upgrade: 
                switch(item.Item)
                {
                    case EMarketplaceItem.Upgrade_DoubleEffort: valid = EValidLevelObjs.AnyBuilding; break;
                    case EMarketplaceItem.Upgrade_Damage: valid = EValidLevelObjs.DefensiveBuilding; break;
                    default: valid = EValidLevelObjs.AnyBuilding; break;
                }
                break;
        }

        foreach (LevelObjModel m in m_gameplay.Game.World.LevelObjs.List)
        {
            // Only the local side's objects that are not collapsing are considered; all others
            // keep whatever flag they had.
            if (m.Side != m_gameplay.Game.SharedState.Side || 
                m.Soul.LevelObjState == ELevelObjState.Collapsing)
                continue;

            switch (valid)
            {
                // Any building qualifies while HealthNow is positive.
                case EValidLevelObjs.AnyBuilding: m.Soul.ValidAsDropTarget = m.HealthNow > 0; break;
                // Build places of either side qualify with no health check.
                case EValidLevelObjs.BuildingPlace: m.Soul.ValidAsDropTarget = m.LevelObj == ELevelObj.BuildingPlaceChaos || m.LevelObj == ELevelObj.BuildingPlaceOrder; break;
                case EValidLevelObjs.Home: m.Soul.ValidAsDropTarget = m.HealthNow>0 && (m.LevelObj == ELevelObj.Castle || m.LevelObj == ELevelObj.MainCamp); break;
                // For the defensive and production kinds, objects outside the listed cases are
                // left untouched; DeHighlightDropTargets is what clears their flag.
                case EValidLevelObjs.DefensiveBuilding: 
                    switch(m.LevelObj)
                    {
                        case ELevelObj.GuardTower:
                        case ELevelObj.CannonTower: 
                        case ELevelObj.SlavesCage:
                        case ELevelObj.ScoutTower:
                        case ELevelObj.PoisonTower:
                            m.Soul.ValidAsDropTarget = m.HealthNow > 0;
                            break;
                    }
                    break;
                case EValidLevelObjs.ProductionBuilding:
                    switch (m.LevelObj)
                    {
                        case ELevelObj.Castle:
                        case ELevelObj.House:
                        case ELevelObj.BarracksForMercenaries:
                        case ELevelObj.BarracksForKnights:
                        case ELevelObj.BarracksForPaladins:
                        case ELevelObj.Church:
                        case ELevelObj.MainCamp:
                        case ELevelObj.SlavesCage:
                        case ELevelObj.HutForGoblins:
                        case ELevelObj.HutForOrcs:
                        case ELevelObj.HutForMutants:
                        case ELevelObj.Brewery:
                            m.Soul.ValidAsDropTarget = m.HealthNow > 0;
                            break;
                    }
                    break;

            }
        }
    }

    protected void DeHighlightDropTargets()
    {
        // Clears the flag on every level object of both sides, including those the highlight pass
        // skipped.
        foreach (LevelObjModel m in m_gameplay.Game.World.LevelObjs.List)
            m.Soul.ValidAsDropTarget = false;
    }

    /// <summary>
    /// Branches first on whether the stylus is down, then on m_eStylusDownReason. Every release
    /// path sets the reason back to None, so each new press is sorted afresh.
    /// </summary>
    public void Update(float fDeltaTime)
    {
        //update stylus state

        if (m_stylus.IsDown)
        {
            Vector2 stylusPos = new Vector2(m_stylus.PosX, m_stylus.PosY);

            // First pressed frame: record the press origin and sort the press in priority order,
            // UI button, marketplace item, marketplace panel, then world.
            if (m_eStylusDownReason == EStylusDownReason.None)
            {
                m_vStylusDownScreenPos.x = m_stylus.PosX;
                m_vStylusDownScreenPos.y = m_stylus.PosY;

                // Found before the UI check but used only when no button is under the stylus.
                EMarketplaceSelect marketplaceSelect = m_marketplace.IsWithinArea(m_stylus.PosX, m_stylus.PosY);

                // A related button under the stylus wins even inside the marketplace area.
                bool bUI = m_relatedButtons.FindButtonAtPoint(m_stylus.PosX, m_stylus.PosY)!= null;

                if (bUI)
                {
                    m_eStylusDownReason = EStylusDownReason.InteractWithUI;

                    // UI and world presses let the marketplace keep coasting at its current speed.
                    AutoScrollMarketplace(fDeltaTime);
                }
                else
                    if (marketplaceSelect == EMarketplaceSelect.Item)
                    {
                        // If no item can be grabbed at that point, the press falls back to
                        // scrolling the panel.
                        bool bItemGrabbed = m_marketplace.GrabAnItem((int)stylusPos.x, (int)stylusPos.y);
                        m_eStylusDownReason = bItemGrabbed ? EStylusDownReason.Marketplace : EStylusDownReason.MarketplaceScroll;
                    }
                    else
                        if (marketplaceSelect == EMarketplaceSelect.Panel)
                            m_eStylusDownReason = EStylusDownReason.MarketplaceScroll;
                        else
                        {
                            // A world press starts as DragOrSelect; later movement decides between
                            // panning and a tap selection.
                            m_eStylusDownReason = EStylusDownReason.DragOrSelect;

                            AutoScrollMarketplace(fDeltaTime);
                        }
            }
            else
            {
                // Both a grabbed item still in the panel and a plain panel press scroll the
                // marketplace.
                if (m_eStylusDownReason == EStylusDownReason.Marketplace ||
                    m_eStylusDownReason == EStylusDownReason.MarketplaceScroll)
                {
                    //scrolling the marketplace
                    float offsetY = stylusPos.x - m_vLastStylusScreenPos.x;

                    // offsetY above is the horizontal delta since the previous frame, because
                    // m_vLastStylusScreenPos still holds that frame here. With a selected item,
                    // 0.4 of its GetItemPicAndTagOffetXIn800 value is added to the delta on each
                    // frame.
                    float fItemAndTitleCorrectionIn800 = 0;
                    MarketplaceItem marketplaceItem = m_marketplace.GetSelectedItem();
                    if (marketplaceItem != null)
                    {
                        fItemAndTitleCorrectionIn800 = marketplaceItem.GetItemPicAndTagOffetXIn800() * 0.4f;
                    }

                    // The combined delta is divided by Stage.FixX before HorisontalMove.
                    m_marketplace.HorisontalMove(((offsetY + fItemAndTitleCorrectionIn800)) / (Stage.FixX));
                    // The guard avoids dividing by zero. Speed blends 0.6 of the old value with
                    // 0.4 of this frame's units per second. Example: old 0 and offsetY 10 over
                    // 0.02 s give 500 per second, so the speed becomes 200; the same move again
                    // gives 320.
                    if (fDeltaTime > 0)
                    {
                        m_fMarketplaceAutoScrollSpeed = m_fMarketplaceAutoScrollSpeed * 0.6f +
                                                        (offsetY / fDeltaTime) * 0.4f;
                    }

                    m_vLastStylusScreenPos.x = m_stylus.PosX;
                    m_vLastStylusScreenPos.y = m_stylus.PosY;

                    // Only a grabbed item follows the stylus; plain panel scrolls skip this part.
                    if (m_eStylusDownReason == EStylusDownReason.Marketplace)
                    {
                        //if grabbed something from the inventory, update its position
                        m_marketplace.MoveAnItem((int)stylusPos.x, (int)stylusPos.y);

                        // d is press minus current position, so the item leaves the panel once the
                        // stylus Y has dropped at least 100 below the press Y. Leaving lights up
                        // valid targets and plays the attach sound. Example: press at 500, stylus
                        // at 395 gives 105 and switches.
                        Vector2 d = m_vStylusDownScreenPos - stylusPos;
                        if (d.y >= 100)
                        {
                            m_eStylusDownReason = EStylusDownReason.MarketplaceItem;
                            HighlightDropTargets();

                            m_gameplay.Game.SoundSource.PlayOneShot(m_gameplay.m_sndItemAttach);
                        }
                    }
                }
                else if (m_eStylusDownReason == EStylusDownReason.MarketplaceItem)
                {
                    m_marketplace.MoveAnItem((int)stylusPos.x, (int)stylusPos.y);

                    // The item returns to the panel only when |Y − press Y| < 100. Entry needed a
                    // decrease of 100, so moving to Y ≥ press + 100 keeps item mode. Example:
                    // press 500, stylus 420 gives 80, which returns it and clears the targets.
                    Vector2 d = stylusPos - m_vStylusDownScreenPos;
                    float dy = Mathf.Abs(d.y);
                    if (dy < 100)
                    {
                        m_eStylusDownReason = EStylusDownReason.Marketplace;
                        DeHighlightDropTargets();

                        m_gameplay.Game.SoundSource.PlayOneShot(m_gameplay.m_sndItemAttach);
                    }
                }
                else
                    if (m_eStylusDownReason == EStylusDownReason.DragOrSelect ||
                        m_eStylusDownReason == EStylusDownReason.Drag)
                    {
                        // Once the press becomes Drag it can no longer turn into a selection on
                        // release.
                        if (m_eStylusDownReason == EStylusDownReason.DragOrSelect)
                        {
                            Vector2 d = stylusPos - m_vStylusDownScreenPos;
                            float dist = d.sqrMagnitude;
                            // dist is squared, so more than 225 means more than 15 units from the
                            // press. Example: a move of (10, 12) gives 244, which becomes Drag.
                            if (dist > 225)
                                m_eStylusDownReason = EStylusDownReason.Drag;
                        }

                        // Panning already runs while the press is still DragOrSelect, not only
                        // after the switch to Drag.
                        SmartCamera camera = m_world.ActiveCamera;
                        if (camera != null)
                        {
                            Vector3? wp1 = camera.FindPointOnGround(m_vLastStylusScreenPos);
                            Vector3? wp2 = camera.FindPointOnGround(stylusPos);
                            if (wp1 != null && wp2 != null)
                            {
                                // Previous ground point minus current one keeps the ground under
                                // the stylus as the camera moves. If either ray misses the ground,
                                // the camera stays put this frame.
                                Vector3 moveBy = ((Vector3)wp1) - ((Vector3)wp2);
                                camera.Move(moveBy);
                            }
                        }

                        AutoScrollMarketplace(fDeltaTime);
                    }
                    else
                        if (m_eStylusDownReason == EStylusDownReason.InteractWithUI)
                            AutoScrollMarketplace(fDeltaTime);
            }


            // Written after all pressed-state handling so the branches above read the previous
            // frame's position; on the first pressed frame this seeds the origin for the next
            // delta.
            m_vLastStylusScreenPos.x = m_stylus.PosX;
            m_vLastStylusScreenPos.y = m_stylus.PosY;
        }
        else
        {
            // A press released within 15 units is a tap, which selects at the last pressed
            // position.
            if (m_eStylusDownReason == EStylusDownReason.DragOrSelect)
            {
                //select something in the world
                SelectAtScreenPos(m_vLastStylusScreenPos);
                AutoScrollMarketplace(fDeltaTime);
                m_eStylusDownReason = EStylusDownReason.None;
            }
            else
                if (m_eStylusDownReason == EStylusDownReason.Drag)
                {
                    // A drag ends with nothing selected, while the former selection stays in
                    // m_lastSelectedModel.
                    m_lastSelectedModel = m_selectedModel;
                    m_selectedModel = null;
                    m_eStylusDownReason = EStylusDownReason.None;
                }
                else
                    if (m_eStylusDownReason == EStylusDownReason.MarketplaceItem)
                    {
                        //grabbed something from the inventory and dropped it over the world
                        m_fMarketplaceAutoScrollSpeed = 0;

                        // The speed was just zeroed so the panel does not coast after a drop;
                        // bSuccess stays false unless a branch below succeeds.
                        bool bSuccess = false;
                        Vector3 prevPos = Vector3.zero; //save the position when something was purchased

                        MarketplaceItem marketplaceItem = m_marketplace.GetSelectedItem();
                        // The target is found from the item's own screen position rather than the
                        // stylus. Only warriors pass without a hit, and their branch then needs a
                        // LevelObjModel and fails without one.
                        if (marketplaceItem != null && marketplaceItem.CanBeGrabbed())
                        {
                            SelectAtScreenPos(marketplaceItem.Position);
                            if (m_selectedModel != null || marketplaceItem.ItemType == EMarketplaceItemType.Warrior)
                            {
                                //if for example a new building is built on previous point, it would be next selectable, so remember the prev screen pos
                                if (m_selectedModel != null)
                                    prevPos = m_selectedModel.Position;

                                // Each branch sets bSuccess only when Gameplay accepts the
                                // purchase or an upgrade is applied; unmatched items leave it
                                // false.
                                switch (marketplaceItem.ItemType)
                                {
                                    // Building items map one-to-one onto the ELevelObj kinds
                                    // passed to TryBuild.
                                    case EMarketplaceItemType.Building:
                                        switch (marketplaceItem.Item)
                                        {
                                            case EMarketplaceItem.Building_House: bSuccess = m_gameplay.TryBuild(ELevelObj.House); break;
                                            case EMarketplaceItem.Building_BarracksForMercenaries: bSuccess = m_gameplay.TryBuild(ELevelObj.BarracksForMercenaries); break;
                                            case EMarketplaceItem.Building_BarracksForKnights: bSuccess = m_gameplay.TryBuild(ELevelObj.BarracksForKnights); break;
                                            case EMarketplaceItem.Building_BarracksForPaladins: bSuccess = m_gameplay.TryBuild(ELevelObj.BarracksForPaladins); break;
                                            case EMarketplaceItem.Building_Church: bSuccess = m_gameplay.TryBuild(ELevelObj.Church); break;
                                            case EMarketplaceItem.Building_GuardTower: bSuccess = m_gameplay.TryBuild(ELevelObj.GuardTower); break;
                                            case EMarketplaceItem.Building_CannonTower: bSuccess = m_gameplay.TryBuild(ELevelObj.CannonTower); break;
                                            case EMarketplaceItem.Building_HutForGoblins: bSuccess = m_gameplay.TryBuild(ELevelObj.HutForGoblins); break;
                                            case EMarketplaceItem.Building_HutForOrcs: bSuccess = m_gameplay.TryBuild(ELevelObj.HutForOrcs); break;
                                            case EMarketplaceItem.Building_HutForMutants: bSuccess = m_gameplay.TryBuild(ELevelObj.HutForMutants); break;
                                            case EMarketplaceItem.Building_SlavesCage: bSuccess = m_gameplay.TryBuild(ELevelObj.SlavesCage); break;
                                            case EMarketplaceItem.Building_Brewery: bSuccess = m_gameplay.TryBuild(ELevelObj.Brewery); break;
                                            case EMarketplaceItem.Building_ScoutTower: bSuccess = m_gameplay.TryBuild(ELevelObj.ScoutTower); break;
                                            case EMarketplaceItem.Building_PoisonTower: bSuccess = m_gameplay.TryBuild(ELevelObj.PoisonTower); break;
                                        }
                                        break;
                                    case EMarketplaceItemType.Warrior:
                                        LevelObjModel lom = m_selectedModel as LevelObjModel;
                                        if (lom != null)
                                        {
                                            LevelObjSoul lo_soul = lom.Soul;
                                            if (lo_soul != null)
                                            {
                                                // Warriors are bought only in a Normal Castle
                                                // (Mercenary, Knight, Paladin) or MainCamp (Goblin,
                                                // Orc, Mutant); other pairings fall through with
                                                // bSuccess false.
                                                if (lo_soul.LevelObjState == ELevelObjState.Normal)
                                                {
                                                    ELevelObj levelObj = lom.LevelObj;
                                                    if (levelObj == ELevelObj.Castle)
                                                    {
                                                        switch (marketplaceItem.Item)
                                                        {
                                                            case EMarketplaceItem.Warrior_Mercenary: bSuccess = m_gameplay.TryPurchaseWarriorInBuilding(lom, EWarrior.Mercenary); break;
                                                            case EMarketplaceItem.Warrior_Knight: bSuccess = m_gameplay.TryPurchaseWarriorInBuilding(lom, EWarrior.Knight); break;
                                                            case EMarketplaceItem.Warrior_Paladin: bSuccess = m_gameplay.TryPurchaseWarriorInBuilding(lom, EWarrior.Paladin); break;
                                                            default: break;
                                                        }
                                                    }

                                                    if (levelObj == ELevelObj.MainCamp)
                                                    {
                                                        switch (marketplaceItem.Item)
                                                        {
                                                            case EMarketplaceItem.Warrior_Goblin: bSuccess = m_gameplay.TryPurchaseWarriorInBuilding(lom, EWarrior.Goblin); break;
                                                            case EMarketplaceItem.Warrior_Orc: bSuccess = m_gameplay.TryPurchaseWarriorInBuilding(lom, EWarrior.Orc); break;
                                                            case EMarketplaceItem.Warrior_Mutant: bSuccess = m_gameplay.TryPurchaseWarriorInBuilding(lom, EWarrior.Mutant); break;
                                                            default: break;
                                                        }
                                                    }
                                                }

                                                if (bSuccess)
                                                    m_gameplay.Game.SoundSource.PlayOneShot(m_gameplay.m_sndBoughtWarrior);
                                            }
                                        }
                                        break;
                                    case EMarketplaceItemType.Upgrade:
                                        LevelObjModel lom2 = m_selectedModel as LevelObjModel;
                                        if (lom2 != null)
                                        {
                                            LevelObjSoul lo_soul = lom2.Soul;
                                            if (lo_soul != null)
                                            {
                                                // Upgrades apply to objects still under construction
                                                // as well as finished ones, but only on the player's
                                                // own side.
                                                if (lo_soul.LevelObjState == ELevelObjState.Normal ||
                                                    lo_soul.LevelObjState == ELevelObjState.Building)
                                                {
                                                    ESide side = lom2.Side;
                                                    if (side == m_gameplay.Game.SharedState.Side)
                                                    {
                                                        ELevelObj lo = lom2.LevelObj;

                                                        switch (marketplaceItem.Item)
                                                        {
                                                            case EMarketplaceItem.Upgrade_Armour:
                                                                // Empty build places of either side take no upgrade.
                                                                if (lo != ELevelObj.Unknown && lo != ELevelObj.None && lo != ELevelObj.BuildingPlaceChaos && lo != ELevelObj.BuildingPlaceOrder)
                                                                {
                                                                    lo_soul.ApplyUpgrade(EUpgrade.Armour);
                                                                    lo_soul.ShowGUI();
                                                                    bSuccess = true;
                                                                }
                                                                break;
                                                            case EMarketplaceItem.Upgrade_AutoRepair:
                                                                if (lo != ELevelObj.Unknown && lo != ELevelObj.None && lo != ELevelObj.BuildingPlaceChaos && lo != ELevelObj.BuildingPlaceOrder)
                                                                {
                                                                    lo_soul.ApplyUpgrade(EUpgrade.AutoRepair);
                                                                    lo_soul.ShowGUI();
                                                                    bSuccess = true;
                                                                }
                                                                break;
                                                            // Damage is limited to guard and cannon towers;
                                                            // every other upgrade accepts any object that is not
                                                            // Unknown, None or a build place.
                                                            case EMarketplaceItem.Upgrade_Damage:
                                                                if (lo == ELevelObj.GuardTower || lo == ELevelObj.CannonTower)
                                                                {
                                                                    lo_soul.ApplyUpgrade(EUpgrade.Damage);
                                                                    lo_soul.ShowGUI();
                                                                    bSuccess = true;
                                                                }
                                                                break;
                                                            case EMarketplaceItem.Upgrade_DoubleEffort:
                                                                if (lo != ELevelObj.Unknown && lo != ELevelObj.None && lo != ELevelObj.BuildingPlaceChaos && lo != ELevelObj.BuildingPlaceOrder)
                                                                {
                                                                    lo_soul.ApplyUpgrade(EUpgrade.DoubleEffort);
                                                                    lo_soul.ShowGUI();
                                                                    bSuccess = true;
                                                                }
                                                                break;
                                                            case EMarketplaceItem.Upgrade_PatchUp:
                                                                if (lo != ELevelObj.Unknown && lo != ELevelObj.None && lo != ELevelObj.BuildingPlaceChaos && lo != ELevelObj.BuildingPlaceOrder)
                                                                {
                                                                    lo_soul.ApplyUpgrade(EUpgrade.PatchUp);
                                                                    lo_soul.ShowGUI();
                                                                    bSuccess = true;
                                                                }
                                                                break;
                                                            case EMarketplaceItem.Upgrade_Fear:
                                                                if (lo != ELevelObj.Unknown && lo != ELevelObj.None && lo != ELevelObj.BuildingPlaceChaos && lo != ELevelObj.BuildingPlaceOrder)
                                                                {
                                                                    lo_soul.ApplyUpgrade(EUpgrade.Fear);
                                                                    lo_soul.ShowGUI();
                                                                    bSuccess = true;
                                                                }
                                                                break;
                                                            case EMarketplaceItem.Upgrade_Overwork:
                                                                if (lo != ELevelObj.Unknown && lo != ELevelObj.None && lo != ELevelObj.BuildingPlaceChaos && lo != ELevelObj.BuildingPlaceOrder)
                                                                {
                                                                    lo_soul.ApplyUpgrade(EUpgrade.Overwork);
                                                                    lo_soul.ShowGUI();
                                                                    bSuccess = true;
                                                                }
                                                                break;
                                                            case EMarketplaceItem.Upgrade_Spikes:
                                                                if (lo != ELevelObj.Unknown && lo != ELevelObj.None && lo != ELevelObj.BuildingPlaceChaos && lo != ELevelObj.BuildingPlaceOrder)
                                                                {
                                                                    lo_soul.ApplyUpgrade(EUpgrade.Spikes);
                                                                    lo_soul.ShowGUI();
                                                                    bSuccess = true;
                                                                }
                                                                break;
                                                        }
                                                    }
                                                }
                                            }

                                            if (bSuccess)
                                                m_gameplay.Game.SoundSource.PlayOneShot(m_gameplay.m_sndBoughtUpgrade);
                                        }
                                        break;
                                }
                            }
                        }

                        // On success the spend effect starts from the item's screen position for
                        // warriors. Other items use the target's pre-purchase world position
                        // projected to the screen, falling back to the item position if projection
                        // fails.
                        if (bSuccess)
                        {
                            Vector2 vResourceOrigin = marketplaceItem.Position;
                            if (marketplaceItem.ItemType != EMarketplaceItemType.Warrior)
                            {
                                Vector3? screen = m_world.ActiveCamera.GetWorldToScreen(prevPos);
                                if (screen != null)
                                {
                                    Vector3 s = ((Vector3)screen);
                                    vResourceOrigin = new Vector2(s.x, s.y);
                                }
                            }

                            // Resources are reported as spent only here, after the action has
                            // succeeded.
                            m_gameplay.NotifyPlayerSpentResources(marketplaceItem.Resource, marketplaceItem.FinalPrice);
                            marketplaceItem.ConsumeAtScreenPos(vResourceOrigin);
                        }
                        else
                            m_gameplay.Game.SoundSource.PlayOneShot(m_gameplay.m_sndItemSnap);

                        // These steps run on success and failure alike: release the item, end the
                        // press, clear the selection without touching m_lastSelectedModel, and
                        // remove all highlights.
                        m_marketplace.ReleaseGrabbedItem();
                        m_eStylusDownReason = EStylusDownReason.None;

                        m_selectedModel = null;

                        DeHighlightDropTargets();
                    }
                    else
                        if (m_eStylusDownReason == EStylusDownReason.Marketplace ||
                            m_eStylusDownReason == EStylusDownReason.MarketplaceScroll)
                        {
                            // Releasing an item still in the panel plays the snap sound, louder
                            // the further the stylus Y rose above the press Y.
                            if (m_marketplace.GetSelectedItem() != null)
                            {
                                m_marketplace.ReleaseGrabbedItem();

                                float scroll = 0;
                                if (m_vStylusDownScreenPos.y >= m_stylus.PosY)
                                {
                                    scroll = (m_vStylusDownScreenPos.y - m_stylus.PosY);
                                }

                                // Volume is capped at 1. Example: press Y 500 and release Y 450
                                // give 50/100 = 0.5; releasing below the press gives 0.
                                float fVolume = Mathf.Min(1, scroll / 100);
                                m_gameplay.Game.SoundSource.PlayOneShot(m_gameplay.m_sndItemSnap, fVolume);
                            }

                            m_eStylusDownReason = EStylusDownReason.None;
                        }
                        else
                        {
                            // Covers None and InteractWithUI; idle frames with the stylus up also
                            // land here, so the marketplace keeps coasting.
                            m_eStylusDownReason = EStylusDownReason.None;
                            AutoScrollMarketplace(fDeltaTime);
                        }
        }

    }

    /// <summary>
    /// Decays the smoothed speed, then scrolls the marketplace by speed × fDeltaTime.
    /// </summary>
    private void AutoScrollMarketplace(float fDeltaTime)
    {
        float fMaxThreshold = Global.Consts.UI.Marketplace.AutoScrollSpeed;
        float fAbsSpeed = Mathf.Abs(m_fMarketplaceAutoScrollSpeed);

        // The decay step s' = 0.99 s / (1 + |s|/20000) shrinks fast speeds far more than slow
        // ones. Example: 1000 becomes 990/1.05 ≈ 943, while 20000 becomes 19800/2 = 9900.
        float fSmartThreshold = (m_fMarketplaceAutoScrollSpeed * 0.99f) / (1+(Mathf.Abs(m_fMarketplaceAutoScrollSpeed) / 20000f));
        // A step that would carry a speed above AutoScrollSpeed down past it is clamped to exactly
        // that value with the same sign; later calls decay normally from there.
        if (fAbsSpeed > fMaxThreshold && Mathf.Abs(fSmartThreshold) < fMaxThreshold)
            m_fMarketplaceAutoScrollSpeed = fMaxThreshold* Mathf.Sign(fSmartThreshold);
        else
            m_fMarketplaceAutoScrollSpeed= fSmartThreshold;

        m_marketplace.HorisontalMove(m_fMarketplaceAutoScrollSpeed * fDeltaTime);
    }
}
