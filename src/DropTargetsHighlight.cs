/*
 * Draws a ground marker under the marketplace item being dragged and flags the warriors or level
 * objects it could be dropped on through their Soul.ValidAsDropTarget. Show reads the selected
 * item, stores a range for its type in m_fRange, creates the marker and runs Update(0) at once.
 * Each frame after that, Update finds the ground point for the item, grows the marker through
 * m_rangeModelAppearPhase, sets the target flags and hands the result to UpdateRangeModel. Hide
 * clears the flags of the player's level objects and of all warriors and destroys both markers;
 * Update does nothing until Show creates the marker and again after Hide.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class DropTargetsHighlight
{
    public enum EValidLevelObjs
    {
        Unknown,
        Home,
        BuildingPlace,
        ProductionBuilding,
        DefensiveBuilding,
        AnyBuilding,

        MAX,
    };

    public DropTargetsHighlight( Battle battle, Marketplace marketplace )
    {
        m_battle = battle;
        m_marketplace = marketplace;
    }
    
    /// <summary>
    /// Creates the main-building marker once, at the XY of the first Castle for an Order player or
    /// MainCamp otherwise, and at the marker's fixed Z. If no such building exists, nothing is
    /// created and a later call tries again. The range is kept in m_fMainBuiltingRange for
    /// UpdateMainBuildingRangeModel.
    /// </summary>
    protected void ShowMainBuildingRangeModel( float fRange )
    {
        if ( m_mainBuildingRangeModel == null )
        {
            ELevelObj eRangeBuilding =
                ( m_battle.Game.SharedState.Side == ESide.Order ) ? ELevelObj.Castle : ELevelObj.MainCamp;
            LevelObjModel rangeBuilding = m_battle.Game.World.LevelObjs.FindFirstLevelObj( eRangeBuilding );
            
            if ( rangeBuilding != null )
            {
                m_mainBuildingRangeModel = m_battle.Game.World.Models.Create( m_battle.m_prfbSpellRange );
                m_mainBuildingRangeModel.TintColor = Global.Consts.Battle.OtherObjects.DropTargetMarker.ValidColour;
                m_mainBuildingRangeModel.Position =
                    new Vector3( rangeBuilding.Position.x,
                        rangeBuilding.Position.y,
                        Global.Consts.Battle.OtherObjects.DropTargetMarker.PosZ );
                m_mainBuildingRangeModel.Scale = fRange;
                m_fMainBuiltingRange = fRange;
            }
        }
    }
    
    protected void HideMainBuildingRangeModel()
    {
        if ( m_mainBuildingRangeModel != null )
        {
            m_battle.Game.World.Models.Destroy( m_mainBuildingRangeModel );
            m_mainBuildingRangeModel = null;
        }
    }
    
    /// <summary>
    /// Reuses an existing marker, but always restarts the appear phase so the marker grows in from
    /// zero again.
    /// </summary>
    protected void ShowRangeModel()
    {
        if ( m_itemRangeModel == null )
        {
            m_itemRangeModel = m_battle.Game.World.Models.Create( m_battle.m_prfbSpellRange );
        }
        m_rangeModelAppearPhase.Value = 0.0f;
    }
    
    public void Show()
    {
        // With nothing selected, Show returns before any marker is created.
        MarketplaceItem selectedMarketplaceItem = m_marketplace.GetSelectedItem();
        if ( selectedMarketplaceItem == null )
        {
            return;
        }
        // Item types without a case leave m_fRange at its previous value.
        switch ( selectedMarketplaceItem.ItemType )
        {
            case EMarketplaceItemType.Warrior:
            {
                EWarrior warriorType = Marketplace.GetWarriorType( selectedMarketplaceItem.Item );
                
                m_fRange = ItemDataManager.GetWarriorDefaultRadius( warriorType );
                
                break;
            }
            case EMarketplaceItemType.Building:
            {
                ELevelObj levelObjType = Marketplace.GetLevelObjType( selectedMarketplaceItem.Item );
                // The building range is the item's footprint radius plus the icon drop distance.
                // Update uses it as the snap distance to the nearest upgradable or empty place.
                m_fRange = selectedMarketplaceItem.LevelObjRadius + Global.Consts.Battle.LevelObjs.LevelUp.IconDropDistance;
                
                // Forgetting the last snapped building makes the first target found in Update
                // count as a change, which restarts the appear animation.
                m_lastGoodClosesLevelObj = null;
                break;
            }
            case EMarketplaceItemType.Enchantment:
            {
                EEnchantment enchantmentType = Marketplace.GetEnchantmentType( selectedMarketplaceItem.Item );
                
                m_fRange = m_battle.ItemManager.GetEnchantmentArea( enchantmentType );
                
                break;
            }
            case EMarketplaceItemType.Spell:
            {
                ESpell spellType = Marketplace.GetSpellType( selectedMarketplaceItem.Item );
                
                m_fRange = m_battle.ItemManager.GetSpellArea( spellType );
                
                break;
            }
        }
        ShowRangeModel();
        // A zero delta places and tints the marker immediately without advancing the appear phase.
        Update( 0.0f );
    }
    
    protected void HideRangeModel()
    {
        if ( m_itemRangeModel != null )
        {
            m_battle.Game.World.Models.Destroy( m_itemRangeModel );
            m_itemRangeModel = null;
        }
    }
    
    public void Hide()
    {
        LinkedList<LevelObjModel> playerLevelObjModels = m_battle.Game.World.LevelObjs.List( m_battle.Game.SharedState.Side );
        // The Building case of Update only ever sets flags to true, so these loops are where those
        // flags are cleared.
        foreach ( LevelObjModel levelObjModel in playerLevelObjModels )
        {
            levelObjModel.Soul.ValidAsDropTarget = false;
        }
        LinkedList<WarriorModel> allWarriorModels = m_battle.Game.World.Warriors.ListAll;
        foreach ( WarriorModel warriorModel in allWarriorModels )
        {
            warriorModel.Soul.ValidAsDropTarget = false;
        }
        HideRangeModel();
        HideMainBuildingRangeModel();
    }
    
    public void Update( float fDeltaTime )
    {
        UpdateRangeModels( fDeltaTime );
    }
    
    protected void UpdateRangeModels( float fDeltaTime )
    {
        // Runs only while the item marker exists, that is, between Show and Hide.
        if ( m_itemRangeModel != null )
        {
            Vector3 vGroundPos = Vector3.zero;
            bool bPosFound = false;
            
            SmartCamera camera = m_battle.Game.World.ActiveCamera;
            MarketplaceItem selectedMarketplaceItem = m_marketplace.GetSelectedItem();
            // Returning here leaves every flag as the previous frame set it.
            if ( selectedMarketplaceItem == null )
            {
                return;
            }

            if ( selectedMarketplaceItem != null && camera != null )
            {
                // A null camera or a miss keeps bPosFound false, which resets the appear phase
                // below and leaves vGroundPos at the origin. Building items snap the hit point
                // with Global.Math.SnapGroundPos.
                Vector3? vHit = camera.FindPointOnGround( selectedMarketplaceItem.Position );
                if ( vHit != null )
                {
                    vGroundPos = vHit.Value;
                    if ( selectedMarketplaceItem.ItemType == EMarketplaceItemType.Building )
                    {
                        vGroundPos = Global.Math.SnapGroundPos( vGroundPos );
                    }
                    bPosFound = true;
                }
            }
            if ( bPosFound )
            {
                m_rangeModelAppearPhase
                    .Increment( fDeltaTime, Global.Consts.Battle.OtherObjects.DropTargetMarker.AppearingDelay );
            }
            else
            {
                m_rangeModelAppearPhase.Value = 0.0f;
            }
            // The raw effect is 1 minus InvValue squared: InvValue 1 gives 0, 0.5 gives 0.75, and
            // 0 gives 1.
            float fAlphaEffectRaw = 1.0f - Mathf.Pow( (float)m_rangeModelAppearPhase.InvValue, 2 );
            
            // Adds an overshoot hump. Raw 0.5 gives 0.5 + 0.5 * 1 * 0.5 = 0.75, raw 0.85 gives
            // about 1.04, and raw 1 gives about 1, so the marker swells slightly past full size
            // before settling.
            float fAlphaEffect = fAlphaEffectRaw + fAlphaEffectRaw * Mathf.Sin( Mathf.PI * fAlphaEffectRaw ) * 0.5f;
            
            // This radius sizes the marker and is also the reach for the spell and enchantment
            // target tests, so those targets light up only as the marker grows.
            float fRangeWithOverride = m_fRange * fAlphaEffect * Global.Consts.Battle.OtherObjects.DropTargetMarker.Scale;
            
            float sqrEffectiveRange = fRangeWithOverride * fRangeWithOverride;
            
            ESide side = m_battle.Game.SharedState.Side;
            bool bValidDropTargetFound = false;
            bool bTooFarFromMainBuilding = false;

            // The selected item is known to be non-null here. When the camera is null but an item
            // is selected, the switch still runs using the zero ground position.
            switch ( selectedMarketplaceItem.ItemType )
            {
                case EMarketplaceItemType.Spell:
                {
                    ESpell spellType = Marketplace.GetSpellType( selectedMarketplaceItem.Item );
                    // Reanimate may target warriors of either side, so it scans all of them; every
                    // other spell scans only the player's side.
                    LinkedList<WarriorModel> warriorModels =
                        ( spellType == ESpell.Reanimate ) ?
                            m_battle.Game.World.Warriors.ListAll :
                            m_battle.Game.World.Warriors.List( side );
                    
                    switch ( spellType )
                    {
                        case ESpell.Reanimate:
                        {
                            foreach ( WarriorModel warriorModel in warriorModels )
                            {
                                // A warrior counts when the marker edge reaches its radius. With
                                // reach 2 and radius 0.5 the limit is 2.5, squared 6.25, so a
                                // warrior 2.4 away (5.76) qualifies. Comparing squared distances
                                // avoids a square root.
                                float fRange = ( fRangeWithOverride + warriorModel.Radius );
                                float fSqrRange = fRange * fRange;
                                bool bValidDropTarget;
                                // Reanimate needs a dead warrior that is not already descending to
                                // its grave. Summoned warriors qualify only on the Chaos side.
                                if ( warriorModel.HealthNow <= 0 &&
                                    ( !warriorModel.Summoned || warriorModel.Side == ESide.Chaos ) &&
                                    !warriorModel.Soul.IsDescendingToGrave() )
                                {
                                    bValidDropTarget = ( warriorModel.Position - vGroundPos ).sqrMagnitude <= fSqrRange;
                                }
                                else
                                {
                                    bValidDropTarget = false;
                                }
                                // Each listed warrior's flag is rewritten every frame, so leaving
                                // the reach clears it again.
                                warriorModel.Soul.ValidAsDropTarget = bValidDropTarget;
                                bValidDropTargetFound |= bValidDropTarget;
                            }
                            break;
                        }
                        case ESpell.Duplicate:
                        {
                            foreach ( WarriorModel warriorModel in warriorModels )
                            {
                                float fRange = ( fRangeWithOverride + warriorModel.Radius );
                                float fSqrRange = fRange * fRange;
                                bool bValidDropTarget;
                                // Duplicate accepts only living, non-summoned warriors, the same
                                // rule the default case applies.
                                if ( warriorModel.HealthNow > 0 && !warriorModel.Summoned )
                                {
                                    bValidDropTarget = ( warriorModel.Position - vGroundPos ).sqrMagnitude <= fSqrRange;
                                }
                                else
                                {
                                    bValidDropTarget = false;
                                }
                                
                                warriorModel.Soul.ValidAsDropTarget = bValidDropTarget;
                                bValidDropTargetFound |= bValidDropTarget;
                            }
                            break;
                        }
                        default:
                        {
                            foreach ( WarriorModel warriorModel in warriorModels )
                            {
                                float fRange = ( fRangeWithOverride + warriorModel.Radius );
                                float fSqrRange = fRange * fRange;
                                bool bValidDropTarget = warriorModel.HealthNow > 0 && !warriorModel.Summoned && ( warriorModel.Position - vGroundPos ).sqrMagnitude <= fSqrRange;
                                
                                warriorModel.Soul.ValidAsDropTarget = bValidDropTarget;
                                bValidDropTargetFound |= bValidDropTarget;
                            }
                            break;
                        }
                    }
                    break;
                }
                case EMarketplaceItemType.Enchantment:
                {
                    EEnchantment enchantmentType = Marketplace.GetEnchantmentType( selectedMarketplaceItem.Item );
                    LinkedList<LevelObjModel> playerLevelObjModels = m_battle.Game.World.LevelObjs.List( side );
                    foreach ( LevelObjModel levelObjModel in playerLevelObjModels )
                    {
                        // The level object's position is rebuilt with Z 0 before it is measured
                        // against the ground point.
                        Vector3 vTempLevelObjWorldPos = new Vector3( levelObjModel.Position.x, levelObjModel.Position.y, 0 );
                        // A level object qualifies only if its Soul accepts this enchantment and
                        // the marker edge reaches the object's radius. For spells and
                        // enchantments, bValidDropTargetFound only picks the valid or invalid
                        // tint; the marker stays visible either way.
                        bool bValidDropTarget = levelObjModel.Soul.CanApplyEnchantment( enchantmentType ) &&
                                                ( vTempLevelObjWorldPos - vGroundPos ).sqrMagnitude <= ( fRangeWithOverride + levelObjModel.Radius ) * ( fRangeWithOverride + levelObjModel.Radius );
                        levelObjModel.Soul.ValidAsDropTarget = bValidDropTarget;
                        bValidDropTargetFound |= bValidDropTarget;
                    }
                    break;
                }
                case EMarketplaceItemType.Warrior:
                {
                    EWarrior warriorType = Marketplace.GetWarriorType( selectedMarketplaceItem.Item );
                    float fWarriorRadius = ItemDataManager.GetWarriorDefaultRadius( warriorType );
                    
                    // Warriors need no target, so this is always true here, which makes
                    // UpdateRangeModel collapse the marker for warrior items.
                    bValidDropTargetFound = true;
                    break;
                }
                case EMarketplaceItemType.Building:
                {
                    ELevelObj levelObjType = Marketplace.GetLevelObjType( selectedMarketplaceItem.Item );
                    
                    ESide targetBuildingSide = ItemDataManager.GetLevelObjSide( levelObjType );
                    float fRadius = selectedMarketplaceItem.LevelObjRadius;
                    
                    bValidDropTargetFound = false;
                    LevelObjModel closestTargetBuilding = null;
                    LinkedList<LevelObjModel> listProductionTargetLevelObjs =
                        m_battle.Game.World.LevelObjs.List( targetBuildingSide );
                    // Castle and MainCamp may rise to the global LevelCap, while every other
                    // building is capped at the battle's current tier for the target side. For
                    // example, with tier 2, a level 1 building of the same type is an upgrade
                    // target and a level 2 one is not.
                    int nMaxTierIfNotCastle =
                        ( levelObjType == ELevelObj.Castle || levelObjType == ELevelObj.MainCamp ) ?
                            Global.Consts.Battle.LevelObjs.LevelUp.LevelCap : m_battle.GetTier( targetBuildingSide );
                    foreach ( LevelObjModel listedLevelObj in listProductionTargetLevelObjs )
                    {
                        bool bIsUpgrade = listedLevelObj.LevelObj == levelObjType &&
                                          listedLevelObj.Soul.Level < nMaxTierIfNotCastle && 
                                          listedLevelObj.HealthNow > 0;
                        // An empty BuildingPlace of the target side accepts any building except
                        // Castle and MainCamp.
                        bool bIsNotConstructedYet = ( listedLevelObj.LevelObj == ELevelObj.BuildingPlace )
                            && listedLevelObj.Side == targetBuildingSide &&
                            levelObjType != ELevelObj.Castle &&
                            levelObjType != ELevelObj.MainCamp;
                        
                        if ( bIsUpgrade || bIsNotConstructedYet )
                        {
                            Vector3 vTempLevelObjWorldPos = new Vector3( listedLevelObj.Position.x, listedLevelObj.Position.y, 0 );
                            // Every candidate is flagged regardless of distance, so all upgradable
                            // or empty places light up while the closest one is tracked for
                            // snapping.
                            listedLevelObj.Soul.ValidAsDropTarget = true;
                            if ( closestTargetBuilding == null )
                            {
                                closestTargetBuilding = listedLevelObj;
                            }
                            else
                            {
                                if ( Global.Math.IsPos1CloserToTargetPos( vTempLevelObjWorldPos,
                                    closestTargetBuilding.Position, vGroundPos ) )
                                {
                                    closestTargetBuilding = listedLevelObj;
                                }
                            }
                        }
                    }
                    if ( closestTargetBuilding != null )
                    {
                        Vector3 vClosestTargetBuildingPos =
                            new Vector3( closestTargetBuilding.Position.x, closestTargetBuilding.Position.y, 0 );
                        // The snap test uses the unscaled m_fRange and a plain distance. With
                        // m_fRange 3, a place 2.5 away snaps the marker onto it, and one 3.2 away
                        // does not.
                        if ( ( vClosestTargetBuildingPos - vGroundPos ).magnitude < m_fRange )
                        {
                            bValidDropTargetFound = true;
                            vGroundPos = vClosestTargetBuildingPos;
                            // Switching to a different building restarts the appear phase and
                            // zeroes this frame's radius, so the marker regrows from the new spot.
                            // Staying on the same building lets it keep growing.
                            if ( m_lastGoodClosesLevelObj != closestTargetBuilding )
                            {
                                m_lastGoodClosesLevelObj = closestTargetBuilding;
                                m_rangeModelAppearPhase.Value = 0.0f;
                                fRangeWithOverride = 0.0f;
                            }
                        }
                        else
                        {
                            // When the closest place is out of reach, the phase and radius reset
                            // and bValidDropTargetFound stays false, so UpdateRangeModel hides the
                            // marker for building items.
                            m_rangeModelAppearPhase.Value = 0.0f;
                            fRangeWithOverride = 0.0f;
                        }
                    }
                    break;
                }
            }
            // The tint fades with the raw appear phase rather than with the overshooting size
            // factor.
            float fFinalAlphaEffect = m_rangeModelAppearPhase.Value;

            UpdateMainBuildingRangeModel( bTooFarFromMainBuilding );
            UpdateRangeModel( vGroundPos,
                selectedMarketplaceItem,
                fFinalAlphaEffect,
                fRangeWithOverride,
                bValidDropTargetFound,
                bTooFarFromMainBuilding );
        }
    }
    
    /// <summary>
    /// To hide the marker, it is tinted black and scaled to zero, keeping its last position.
    /// Otherwise the tint is blended from black toward the valid or invalid colour by fAlphaEffect,
    /// the marker is placed at the ground point's XY with the fixed marker Z, and it is scaled to
    /// the effective range.
    /// </summary>
    protected void UpdateRangeModel( Vector3 vGroundPos,
                                     MarketplaceItem marketplaceItem,
                                     float fAlphaEffect,
                                     float fEffectiveRange,
                                     bool bCanDropHere,
                                     bool bTooFarFromMainBuilding )
    {
        if ( m_itemRangeModel != null )
        {
            // The marker is hidden when the item is too far from the main building, when a warrior
            // can be dropped, or when a building has no snap target.
            bool bHideRangeModel =
                bTooFarFromMainBuilding ||
                ( marketplaceItem.ItemType == EMarketplaceItemType.Warrior && bCanDropHere ) ||
                   ( marketplaceItem.ItemType == EMarketplaceItemType.Building && !bCanDropHere );
            
            if ( bHideRangeModel )
            {
                m_itemRangeModel.TintColor = Color.black;
                m_itemRangeModel.Scale = 0;
            }
            else
            {
                Color endColor =
                    bCanDropHere ?
                    Global.Consts.Battle.OtherObjects.DropTargetMarker.ValidColour :
                    Global.Consts.Battle.OtherObjects.DropTargetMarker.InvalidColour;
                
                m_itemRangeModel.TintColor = Global.Math.Blend( Color.black, endColor, fAlphaEffect );
                
                m_itemRangeModel.Position =
                    new Vector3( vGroundPos.x,
                        vGroundPos.y,
                        Global.Consts.Battle.OtherObjects.DropTargetMarker.PosZ );
                m_itemRangeModel.Scale = fEffectiveRange;
            }
        }
    }
    
    /// <summary>
    /// Shows the main-building marker at its stored range only while the item is too far from it,
    /// and otherwise scales it to zero. Does nothing if ShowMainBuildingRangeModel found no
    /// building.
    /// </summary>
    protected void UpdateMainBuildingRangeModel( bool bTooFarFromMainBuilding )
    {
        if ( m_mainBuildingRangeModel != null )
        {
            m_mainBuildingRangeModel.Scale = bTooFarFromMainBuilding ? m_fMainBuiltingRange : 0;
        }
    }


    protected Battle					m_battle;
    protected Marketplace				m_marketplace;
    /// <summary>
    /// Created by Show and destroyed by Hide; while it is null, Update does nothing.
    /// </summary>
    protected Model						m_itemRangeModel;
    protected Model						m_mainBuildingRangeModel;
    /// <summary>
    /// Set by Show from the selected item type and read each frame in Update.
    /// </summary>
    protected float						m_fRange;
    protected float						m_fMainBuiltingRange;
    /// <summary>
    /// Restarted by Show, by a missing ground point and by snap-target changes. Its Value drives
    /// both the marker's growth and its tint.
    /// </summary>
    protected Phase						m_rangeModelAppearPhase = new Phase();
    /// <summary>
    /// The building the marker last snapped to; Show clears it for building items.
    /// </summary>
    protected LevelObjModel				m_lastGoodClosesLevelObj;
}
