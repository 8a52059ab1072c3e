/*
 * Turns stylus input in the shop into marketplace scrolling and grabbing, world selection and
 * dragging, stat-panel picks, and hold-to-show helper popups. Update runs once per frame. On the
 * first frame of a press it classifies the touch into an EStylusDownReason, and later frames
 * follow that reason until release, when a matching branch finishes the action and sets the reason
 * back to None. Holding still on a marketplace item, the 3D frame or a world model fills
 * m_ItemHoldPhase until a helper is shown. Horizontal marketplace movement feeds a smoothed speed,
 * which AutoScrollMarketplace keeps applying as decaying momentum in fixed time steps.
 * SelectAtScreenPos finds the nearest selectable model under a screen point.
 */
using UnityEngine;

/// <summary>
/// Handles the input interpretation in Shop to create to interactive game.
/// </summary>
public class ShopInput
{
    /// <summary>
    /// Records what the current press started on. It is chosen once when the reason is None, and it
    /// changes only through the transitions in Update.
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

    /// <summary>
    /// The press origin, recorded on the frame the reason is classified. It is used for the drag
    /// threshold and for the vertical drag-out test.
    /// </summary>
    protected Vector2 m_vStylusDownScreenPos = Vector2.zero;
    /// <summary>
    /// The stylus position from the previous down frame. It gives the per-frame horizontal delta
    /// and the point used for world selection.
    /// </summary>
    protected Vector2 m_vLastStylusScreenPos = Vector2.zero;
    /// <summary>
    /// Where the marketplace helper is anchored. Vector2.zero means not placed yet, so the helper
    /// is pinned at its first position instead of following the scrolling item.
    /// </summary>
    protected Vector2 m_vMarketHelperPos = Vector2.zero;
    /// <summary>
    /// True after an idle release. The next down frame that checks it only hides the helper and
    /// clears the flag, so a hold can start counting only from the second frame of a touch.
    /// </summary>
    protected bool m_bReleasedStylus = true;

    protected Shop m_shop;
    protected Stylus m_stylus;
    protected ESide m_eSide;
    protected World m_world;
    protected ShopMarket m_marketplace;

    protected LevelObjModel m_selectedModel = null;
    protected LevelObjModel m_lastSelectedModel = null;

    protected EStylusDownReason m_eStylusDownReason = EStylusDownReason.None;

    protected EGameState m_PrevGameState = EGameState.Playing;

    /// <summary>
    /// A speed in stylus x units per second, smoothed from stylus motion while scrolling.
    /// AutoScrollMarketplace keeps applying it after release.
    /// </summary>
    protected float m_fMarketplaceAutoScrollSpeed = 0f;

    protected bool m_bPrevStylusState = false;
    protected float m_fNewScrollSpeed;
    protected float m_fMarketplaceAutoScrollTime;

    /// <summary>
    /// The item or model seen under the stylus on the previous frame. The hold keeps filling only
    /// while the same one stays under it.
    /// </summary>
    protected MarketplaceItem m_prevMarketItem = null;
    protected LevelObjModel m_prevLvlObjModel = null;

    /// <summary>
    /// Filled toward max over ItemHoldDuration while the stylus is held still. A helper is shown
    /// once it reaches max.
    /// </summary>
    protected Phase m_ItemHoldPhase = new Phase();

    public Stylus Stylus
    {
        get { return m_stylus; }
        set { m_stylus = value; }
    }
    public World World
    {
        get { return m_world; }
        set { m_world = value; }
    }

    public ShopMarket Marketplace
    {
        get { return m_marketplace; }
        set { m_marketplace = value; }
    }

    public LevelObjModel SelectedModel
    {
        get { return m_selectedModel; }
        set { m_selectedModel = value; }
    }

    public LevelObjModel LastSelectedModel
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
        set { m_fMarketplaceAutoScrollSpeed = value; }
    }

    public Phase ItemHoldPhase
    {
        get { return m_ItemHoldPhase; }
        set { m_ItemHoldPhase = value; }
    }

    public ShopInput(Shop shop, World world, Stylus stylus, ShopMarket marketplace)
    {
        m_shop = shop;
        m_eSide = m_shop.Game.SharedState.Side;
        m_world = world;
        m_stylus = stylus;
        m_marketplace = marketplace;
    }

    /// <summary>
    /// The previous selection is moved to LastSelectedModel and the current selection is cleared
    /// first. It stays null if there is no active camera or the screen point misses the ground.
    /// </summary>
    public void SelectAtScreenPos(Vector2 vScreenPos)
    {
        m_lastSelectedModel = m_selectedModel;
        m_selectedModel = null;

        float fShortestDistSqrToModel = float.MaxValue;

        SmartCamera smartCamera = m_world.ActiveCamera;
        if (smartCamera == null)
            return;

        System.Nullable<Vector3> v3PointOnGround = smartCamera.FindPointOnGround(vScreenPos);
        if (!v3PointOnGround.HasValue)
            return;

        Vector3 v3PointOnGroundVal = v3PointOnGround.Value;
        Vector3 v3DistFromCamToPoint = v3PointOnGroundVal - smartCamera.Position;
        // The length of the camera-to-ground ray segment. It is used below to turn a cross product
        // into a point-to-line distance.
        float fDistFromCamToPoint = v3DistFromCamToPoint.magnitude;

        // Only LevelObjModels with a BoundingCircle or BoundingSphere can be hit. Other
        // selectables are skipped.
        foreach (Entity model in m_world.AllSelectablesList)
        {
            LevelObjModel lvlObjModel = null;

            LevelObjModel castLvlObjModel = model as LevelObjModel;
            BoundingShape boundingShape = castLvlObjModel != null ? castLvlObjModel.BoundingShape : null;
            if (boundingShape != null)
            {
                BoundingCircle boundingCircle = boundingShape as BoundingCircle;
                if (boundingCircle != null)
                {
                    // Circles are tested in the x,y ground plane against their radius enlarged by
                    // CircleSensitiveAreaAdd. Squared values are compared. For example, radius 2
                    // plus 1 gives 3, so a ground point at squared distance 8 hits because 8 ≤ 9.
                    Vector2 distV2 = boundingCircle.Position - new Vector2(v3PointOnGroundVal.x, v3PointOnGroundVal.y);
                    float fDistancefSqr = distV2.sqrMagnitude;
                    float fRadius = boundingCircle.Radius + Global.Consts.UI.Map.CircleSensitiveAreaAdd;
                    if (fDistancefSqr <= fRadius * fRadius)
                    {
                        lvlObjModel = castLvlObjModel;
                    }
                    else //if not
                        continue;
                }
                else
                {
                    BoundingSphere boundingSphere = boundingShape as BoundingSphere;
                    if (boundingSphere != null)
                    {
                        // The sphere centre is raised to Height on the third axis, so the test is
                        // done against the sphere's real position along the view ray.
                        Vector3 sphereV3 = new Vector3(boundingSphere.Position.x,
                                                              boundingSphere.Position.y,
                                                              boundingSphere.Height);
                        // The magnitude of the cross product of the centre-to-camera and
                        // centre-to-ground vectors, divided by the ray length, is the distance
                        // from the centre to the line through the camera and the ground point. It
                        // hits when that distance is within the enlarged radius.
                        Vector3 crossedV3 = Vector3.Cross(sphereV3 - smartCamera.Position, sphereV3 - v3PointOnGroundVal);
                        float fCross = crossedV3.magnitude / fDistFromCamToPoint;
                        float fRadiusSph = boundingSphere.Radius + Global.Consts.UI.Map.SphereSensitiveAreaAdd;

                        if (fCross <= fRadiusSph)
                        {
                            lvlObjModel = castLvlObjModel;
                        }
                        else //if not
                            continue;
                    }
                }
            }
            else
                continue;

            if (lvlObjModel != null)
            {
                // Among all hits, the model whose position is closest to the ground point wins.
                // The test is strict, so on a tie the earlier model in the list is kept.
                float fSqrDistanceModelToPoint = (lvlObjModel.Position - v3PointOnGroundVal).magnitude;
                if (fSqrDistanceModelToPoint < fShortestDistSqrToModel)
                {
                    m_selectedModel = lvlObjModel;
                    fShortestDistSqrToModel = fSqrDistanceModelToPoint;
                }
            }
        }
    }

    public void Update(float fDeltaTime)
    {
        // If the stylus is down...
        if (m_stylus.IsDown && !m_shop.MessageBox.Visible)
        {
            // A showing message box makes the frame count as a release, so no touch is processed
            // behind it.
            Vector2 screenPos = new Vector2(m_stylus.PosX, m_stylus.PosY);

            Vector2 stylusMovement = screenPos - m_vStylusDownScreenPos;
            float squaredMag = stylusMovement.sqrMagnitude;

            // Compares the current point with the recorded press origin. On the first frame of a
            // touch, that origin is still the one left from the previous press.
            bool bNoDrag = squaredMag < Global.Consts.UI.Drag.activationDistance *
                                        Global.Consts.UI.Drag.activationDistance;
            
            //if in stat panel, hold for description has to be separated
            int StatItemNum = m_shop.GetClickedOnRectangleNum(screenPos);
            // GetClickedOnRectangleNum returns -1 outside the stat rectangles. A hit only changes
            // the selected stat when the selected item is available.
            if (StatItemNum != -1 
             && m_shop.SelectedItemData.Available) // if you clicked on any panel rectangle
            {
                m_shop.SelectedStatNum = StatItemNum;
                m_shop.UpdateUpgrades(m_shop.SelectedItemNum);
            }

            //if in 3d frame, only hold to enable item helpers
            bool b3DHelper = m_shop.Helper.ClickedOn3dFrame(m_shop.Sprite3DFrame, screenPos);
            // Holding still on the 3D frame fills the hold phase and then shows a helper for the
            // marketplace's centre item. Any movement, or the first frame after a release, hides
            // the helper instead.
            if (b3DHelper)
            {
                if (bNoDrag && !m_bReleasedStylus)
                {
                    m_eStylusDownReason = EStylusDownReason.InteractWithUI;

                    if (m_ItemHoldPhase.IsAtMax())
                    {
                        EMarketplaceItem eMktItem = m_shop.Marketplace.CenterItem;
                        // The helper is placed 100 units, scaled by Stage.FixNoStretch, above the
                        // stylus.
                        Vector2 screenPosAboveItem = new Vector2(m_stylus.PosX,
                                                                        m_stylus.PosY
                                                                        - 100f
                                                                        * Stage.FixNoStretch);

                        m_shop.Helper.Show(new Helper.HelperStrings(m_eSide, eMktItem), 
                                           screenPosAboveItem,
                                           true);
                    }
                    else
                    { m_ItemHoldPhase.Increment(fDeltaTime, Global.Consts.UI.Helper.ItemHoldDuration); }
                }
                else
                {
                    m_bReleasedStylus = false;
                    m_shop.Helper.Hide();
                }
            }
           
            // On the first down frame, the touch is classified as an item grab, a marketplace
            // scroll or a world touch. It is classified from where it lands.
            if (m_eStylusDownReason == EStylusDownReason.None)
            {
                m_vStylusDownScreenPos.x = m_stylus.PosX;
                m_vStylusDownScreenPos.y = m_stylus.PosY;

                EMarketplaceSelect eMarketPlaceSelect = m_marketplace.IsWithinArea(m_stylus.PosX, m_stylus.PosY);
                if (eMarketPlaceSelect == EMarketplaceSelect.Item)
                {
                    bool bGrabbed = m_marketplace.GrabAnItem((int)screenPos.x, (int)screenPos.y);
                    // A press on an item that cannot be grabbed still scrolls the marketplace.
                    m_eStylusDownReason = bGrabbed ? EStylusDownReason.Marketplace : EStylusDownReason.MarketplaceScroll;
                }
                else
                    if (eMarketPlaceSelect == EMarketplaceSelect.Panel)
                {
                    m_eStylusDownReason = EStylusDownReason.MarketplaceScroll;
                }
                else
                {
                    m_eStylusDownReason = EStylusDownReason.DragOrSelect;
                    // A world touch lets any remaining marketplace momentum keep running.
                    AutoScrollMarketplace(fDeltaTime);
                }
                    
            }
            else if (m_eStylusDownReason == EStylusDownReason.Marketplace ||
                     m_eStylusDownReason == EStylusDownReason.MarketplaceScroll)
            {
                // Deal with market scroll
                float fStylusXMovement = screenPos.x - m_vLastStylusScreenPos.x;
                float fOffsetX = 0;
                MarketplaceItem selMktItem = m_marketplace.GetSelectedItem();
                if (selMktItem != null)
                {
                    // The selected item's snap offset, scaled by SnapMoveMult, is added to the
                    // finger's motion. This pulls the strip toward that item while it moves.
                    fOffsetX = (selMktItem.GetItemPicAndTagOffetXIn800() * Global.Consts.Input.SnapMoveMult);
                }

                // The combined move is divided by Stage.FixX before it is passed to the
                // marketplace.
                m_marketplace.HorizontalMove((fStylusXMovement + fOffsetX) / Stage.FixX);

                // Deal with market item scroll
                if (fDeltaTime > 0)
                {
                    // An exponential moving average: 60% of the old speed plus 40% of this frame's
                    // speed. For example, with an old speed of 0, a move of 10 and a delta of
                    // 0.02, the frame speed is 500 and the stored speed becomes 200. A zero delta
                    // skips the update to avoid dividing by zero.
                    m_fMarketplaceAutoScrollSpeed = m_fMarketplaceAutoScrollSpeed * 0.6f
                        + fStylusXMovement / fDeltaTime * 0.4f;
                }

                m_vLastStylusScreenPos.x = m_stylus.PosX;
                m_vLastStylusScreenPos.y = m_stylus.PosY;

                // Deal with helpers
                bool bNuking = false;
                // When nothing is grabbed, an item is force-grabbed under the stylus only to find
                // which item the helper refers to. The selection is cleared again below.
                if (m_marketplace.GetSelectedItem() == null)
                {
                    m_marketplace.ForceGrabAnItem(m_stylus.PosX, m_stylus.PosY);
                    bNuking = true;
                }

                MarketplaceItem itemInMarkt = m_marketplace.GetSelectedItem();
                // The hold fills only while the touch has not moved past the drag distance, an
                // item is found, the first frame has passed and the same item is under the stylus
                // as on the last frame.
                if (bNoDrag && itemInMarkt != null && !m_bReleasedStylus && m_prevMarketItem == itemInMarkt )
                {
                    if (m_ItemHoldPhase.IsAtMax())
                    {
                        float fOffsetAboveItem = ((m_shop.Game.SharedState.Side == ESide.Order) ?
                                                    150 :
                                                    110)
                                            * Stage.FixNoStretch;

                        if(m_vMarketHelperPos == Vector2.zero)
                        { m_vMarketHelperPos = new Vector2(itemInMarkt.ItemPic.CenterPos.x,
                                                               itemInMarkt.ItemPic.CenterPos.y - fOffsetAboveItem); }

                        m_shop.Helper.Show(new Helper.HelperStrings(m_eSide, itemInMarkt.Item),
                                           m_vMarketHelperPos,
                                           true);
                    }
                    else
                    { 
                        m_ItemHoldPhase.Increment(fDeltaTime, Global.Consts.UI.Helper.ItemHoldDuration);
                        m_vMarketHelperPos = Vector2.zero;
                    }
                }
                else
                {
                    m_bReleasedStylus = false;
                    m_shop.Helper.Hide();
                    m_vMarketHelperPos = Vector2.zero;
                }

                m_prevMarketItem = itemInMarkt;
                // Clearing the temporary grab keeps a scroll from turning into an item grab.
                if (bNuking)
                { m_marketplace.SelectedItem = null; }

                // Exit marketplace if exceeded vertical movement
                if (m_eStylusDownReason == EStylusDownReason.Marketplace )
                {
                    // A grabbed item follows the stylus. Once the press y has decreased by at
                    // least CriticalVerticalDist, the touch switches to dragging the item out of
                    // the strip.
                    m_marketplace.MoveAnItem((int)screenPos.x, (int)screenPos.y);

                    Vector2 totalMovement = m_vStylusDownScreenPos - screenPos;
                    if (totalMovement.y >= Global.Consts.Input.CriticalVerticalDist)
                    { m_eStylusDownReason = EStylusDownReason.MarketplaceItem; }
                }
            }
            else if (m_eStylusDownReason == EStylusDownReason.MarketplaceItem)
            {
                m_marketplace.MoveAnItem((int)screenPos.x, (int)screenPos.y);

                Vector2 totalMovement = screenPos - m_vStylusDownScreenPos;
                float fTotalMovY = Mathf.Abs(totalMovement.y);

                // The item returns to strip mode when the absolute vertical offset from the press
                // drops below the same distance.
                if (fTotalMovY < Global.Consts.Input.CriticalVerticalDist)
                { m_eStylusDownReason = EStylusDownReason.Marketplace; }
            }
            else if (m_eStylusDownReason == EStylusDownReason.DragOrSelect ||
                     m_eStylusDownReason == EStylusDownReason.Drag )
            {
                if (m_eStylusDownReason == EStylusDownReason.DragOrSelect)
                {
                    Vector2 stylusDownMovement = screenPos - m_vStylusDownScreenPos;

                    // Moving past the activation distance turns the touch into a drag and hides
                    // any helper. Otherwise the model under the stylus is selected again on every
                    // frame.
                    if (squaredMag > Global.Consts.UI.Drag.activationDistance * Global.Consts.UI.Drag.activationDistance)
                    {
                        m_eStylusDownReason = EStylusDownReason.Drag;
                        m_shop.Helper.Hide();
                    }
                    else
                    {
                        // Uses the previous frame's position, which on the first frame is the
                        // press point recorded by the classification branch.
                        SelectAtScreenPos(m_vLastStylusScreenPos);

                        // As with marketplace items, the hold fills only while the same model
                        // stays under a still stylus. The helper is then placed 100 scaled units
                        // above the model's screen position.
                        if (bNoDrag && SelectedModel != null && !m_bReleasedStylus && m_prevLvlObjModel == SelectedModel)
                        {
                            if (m_ItemHoldPhase.IsAtMax())
                            {
                                Vector2 modelScreenPos = (Vector2)
                                    (m_world.ActiveCamera.GetWorldToScreen(SelectedModel.Position).Value);

                                Vector2 screenPosAboveItem = new Vector2(modelScreenPos.x,
                                                                                modelScreenPos.y
                                                                                - 100f
                                                                                * Stage.FixNoStretch);

                                m_shop.Helper.Show(new Helper.HelperStrings(m_eSide, SelectedModel),
                                                   screenPosAboveItem,
                                                   false);
                            }
                            else
                            { m_ItemHoldPhase.Increment(fDeltaTime, Global.Consts.UI.Helper.ItemHoldDuration); }
                        }
                        else
                        {
                            m_bReleasedStylus = false;
                            m_shop.Helper.Hide();
                        }

                        m_prevLvlObjModel = SelectedModel;
                    }
                }

                AutoScrollMarketplace(fDeltaTime);
            }
            else if(m_eStylusDownReason == EStylusDownReason.InteractWithUI)
            {
                AutoScrollMarketplace(fDeltaTime);
            }

            // Recorded last so that the next frame's horizontal delta and selection use this
            // frame's position.
            m_vLastStylusScreenPos.x = m_stylus.PosX;
            m_vLastStylusScreenPos.y = m_stylus.PosY;
        }
        else //State as when the user has "released" the stylus.
        {
            // If we were about to select the object, select it now.
            if (m_eStylusDownReason == EStylusDownReason.DragOrSelect)
            {
                // Releasing without having dragged selects what is under the last stylus position.
                SelectAtScreenPos(m_vLastStylusScreenPos);

                AutoScrollMarketplace(fDeltaTime);

                m_eStylusDownReason = EStylusDownReason.None;
            }
            else if (m_eStylusDownReason == EStylusDownReason.Drag)
            {
                // Ending a drag clears the selection but keeps it as LastSelectedModel.
                m_lastSelectedModel = m_selectedModel;
                m_selectedModel = null;

                m_eStylusDownReason = EStylusDownReason.None;
            }
            else if (m_eStylusDownReason == EStylusDownReason.MarketplaceItem)
            {
                // Dropping an item that was dragged out stops any momentum and releases the item.
                m_fMarketplaceAutoScrollSpeed = 0.0f;

                Vector3 vMarketItemPos = Vector3.zero;
                MarketplaceItem selectedItem = m_marketplace.GetSelectedItem();
                if (selectedItem != null)
                {
                    m_marketplace.ReleaseGrabbedItem();
                }

                m_eStylusDownReason = EStylusDownReason.None;

                m_selectedModel = null;
                
            }
            else if (m_eStylusDownReason == EStylusDownReason.Marketplace ||
                     m_eStylusDownReason == EStylusDownReason.MarketplaceScroll )
            {
                // Releasing a scroll leaves the smoothed speed as it is. On following idle frames,
                // AutoScrollMarketplace keeps the strip coasting.
                if (m_marketplace.GetSelectedItem() != null)
                {
                    m_marketplace.ReleaseGrabbedItem();

                    float fMouseVerticalMovement = Mathf.Max(0.0f, m_vStylusDownScreenPos.y - m_stylus.PosY);
                }
                m_eStylusDownReason = EStylusDownReason.None;
            }
            else
            {
                // The idle branch runs on every frame without a touch. It arms the first-frame
                // gate, unpins the helper and runs marketplace momentum.
                m_bReleasedStylus = true;
                m_vMarketHelperPos = Vector2.zero;
                m_eStylusDownReason = EStylusDownReason.None;
                AutoScrollMarketplace(fDeltaTime);
            }
        }
    }

    /// <summary>
    /// Applies the momentum in fixed steps from an accumulator, so the result does not depend on
    /// frame rate. For example, a frequency of 60 with a 0.05 delta runs three steps, and the
    /// remainder carries over to the next call.
    /// </summary>
    private void AutoScrollMarketplace(float fDeltaTime)
    {
        float fTimeStep = 1.0f / Global.Consts.Battle.Marketplace.AutoScrollUpdateFrequency;
        m_fMarketplaceAutoScrollTime += fDeltaTime;

        while (m_fMarketplaceAutoScrollTime >= fTimeStep)
        {
            // Each step shrinks the speed by 1% and divides it by 1 plus |speed|/10000, so fast
            // scrolls brake harder. For example, 1000 becomes 990 / 1.1 = 900, while 100 becomes
            // about 98.
            float fNewSpeed = m_fMarketplaceAutoScrollSpeed * 0.990f / (1.0f + Mathf.Abs(m_fMarketplaceAutoScrollSpeed) / 10000f);
            m_fMarketplaceAutoScrollSpeed = fNewSpeed;

            // Whatever HorizontalMoveSnap returns for this step's distance is divided by the step
            // to give the new speed. This lets the marketplace's snapping change the momentum.
            m_fNewScrollSpeed = m_marketplace.HorizontalMoveSnap(m_fMarketplaceAutoScrollSpeed * fTimeStep);
            m_fMarketplaceAutoScrollSpeed = m_fNewScrollSpeed / fTimeStep;

            m_fMarketplaceAutoScrollTime -= fTimeStep;
        }
    }
}
