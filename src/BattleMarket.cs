/*
 * Battle-time marketplace panel built on Marketplace. The constructor picks the item list for the
 * player's side, recording every building and warrior plus any other item the battle reports as
 * available as valid, and only reported items as available. Setup must run once after
 * construction: it creates the panel sprite and two copies of every valid item spaced along the
 * strip. Update then advances the hiding phase, repositions the panel and items from an offset
 * derived from that phase, decays the scroll multiplier and hands over to UpdateMarketplace.
 * IsWithinArea, GrabAnItem and ForceGrabAnItem hit-test a screen point against the items and the
 * panel.
 */
using UnityEngine;

public class BattleMarket : Marketplace
{
    protected Battle m_battle;
    /// <summary>
    /// Type of the last item placed in Setup, used to choose the gap before the next one; it starts
    /// at the enum's default value.
    /// </summary>
    protected EMarketplaceItemType m_ePreviousItemType;
    
    public BattleMarket(Game game, Battle match, BattleResources currentResources)
    {
        m_game = game;
        m_battle = match;
        m_texMarketplacePanel = m_battle.m_texMarketplacePanel;
        m_currentResources = currentResources;
        
        // Panel depth; Setup gives every item depth one higher so items draw on the panel.
        nDepth = 4;
        
        AddAllAvailableItemTypes();
    }
    
    protected void AddMarketplaceItemIfAvailable(EMarketplaceItem eMarketplaceItem)
    {
        EMarketplaceItemType eItemType = GetMarketplaceItemType(eMarketplaceItem);
        
        bool bBuilding = (eItemType == EMarketplaceItemType.Building);
        bool bWarrior = (eItemType == EMarketplaceItemType.Warrior);
        bool bEnchantment = (eItemType == EMarketplaceItemType.Enchantment);
        bool bSpell = (eItemType == EMarketplaceItemType.Spell);
        
        // Buildings and warriors are always listed even when not available; spells and
        // enchantments appear only if available.
        bool bAvailable = m_battle.IsMarketplaceItemAvailableForPlayer(eMarketplaceItem);
        
        // Add Valid Item Type
        if (bBuilding || bWarrior || bAvailable)
            m_allValidItemTypes.Add(eMarketplaceItem);
    
        // Add Available Item Type
        if (bAvailable)
            m_allAvailableItemTypes.Add(eMarketplaceItem);
    }
    
    protected void AddAllAvailableItemTypes()
    {
        // Any side other than Order gets the Chaos item list.
        if (m_game.SharedState.Side == ESide.Order)
        {
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_Cottage);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_Temple);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_GuardTower);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_CannonTower);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_Castle);
        
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Mercenary);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Knight);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Paladin);
        
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Sprint);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Heal);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Might);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Duplicate);
            
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Repair);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Armour);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_DoubleEffort);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Explosives);
        }
        else
        {
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_SlavesCage);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_Slaughterhouse);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_ScoutTower);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_PoisonTower);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Building_MainCamp);
            
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Goblin);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Orc);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Warrior_Mutant);
            
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Invisibility);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_StoneSkin);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Berserker);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Spell_Reanimate);
            
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_PatchUp);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Fear);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Spikes);
            AddMarketplaceItemIfAvailable(EMarketplaceItem.Enchantment_Overwork);
        }
    }
    
    /// <summary>
    /// Classifies a point as over a usable item, over the panel or outside it.
    /// </summary>
    public EMarketplaceSelect IsWithinArea(int nX, int nY)
    {
        float fOffsetY = GetMarketplaceOffsetY();

        foreach (MarketplaceItem item in m_allItems)
        {
            bool result = item.IsPointWithinItem(fOffsetY, nX, nY);
        
            if (result)
            {
                // Only the first item under the point is considered; if it is not in the Normal
                // state the search stops and the point falls through to the panel test.
                if (item.State == MarketplaceItem.EState.Normal)
                    return EMarketplaceSelect.Item;
                
                break;
            }
        }

        // The panel edge comes from the item picture row at this x plus a scaled margin; nY at or
        // past that edge counts as panel.
        float fPanelPosY = MarketplaceItem.GetItemPicPosY(nX, fOffsetY, m_game.SharedState.Side == ESide.Chaos);
        fPanelPosY += Global.Consts.Battle.Marketplace.PanelScrollAddY * Stage.FixY;
        if (fPanelPosY <= nY)
        {
            return EMarketplaceSelect.Panel;   
        }

        return EMarketplaceSelect.Outside;
    }
    
    /// <summary>
    /// Selects the first item under the point if it can be grabbed and records where it was
    /// grabbed; overlapping items behind a non-grabbable one are never tried.
    /// </summary>
    public bool GrabAnItem(int nX, int nY)
    {
        m_selectedItem = null;
        
        foreach (MarketplaceItem item in m_allItems)
        {
            bool result = item.IsPointWithinItem(GetMarketplaceOffsetY(), nX, nY);
        
            if (result)
            {
                if (item.CanBeGrabbed())
                {
                    m_selectedItem = item;
                    m_vSelectedItemGrabPos = new Vector2(nX, nY);
                    return true;
                }
                
                return false;
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Same hit test as GrabAnItem but selects the item without asking CanBeGrabbed.
    /// </summary>
    public bool ForceGrabAnItem(int nX, int nY)
    {
        m_selectedItem = null;
        
        foreach (MarketplaceItem item in m_allItems)
        {
            bool result = item.IsPointWithinItem(GetMarketplaceOffsetY(), nX, nY);
        
            if (result)
            {
                m_selectedItem = item;
                m_vSelectedItemGrabPos = new Vector2(nX, nY);
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Centred horizontally; with a zero offset the panel sits flush with the screen edge at
    /// Screen.height, and the hiding offset shifts it from there.
    /// </summary>
    public Vector2 GetMarketplacePanelPos()
    {
        return new Vector2(
            Screen.width / 2,
            Screen.height - m_MarketplacePanel.Height / 2f + GetMarketplaceOffsetY()
            );
    }
    
    /// <summary>
    /// Turns the hiding phase (0 shown, 1 hidden) into a vertical offset in scaled pixels.
    /// </summary>
    protected float GetMarketplaceOffsetY()
    {
        if (m_game.SharedState.Side == ESide.Order)
        {
            // Order side uses a square curve: phase 0.5 gives 0.25 × 115 = 28.75 units before
            // scaling by FixY.
            float fPanelHeight = 115f * Stage.FixY;
            
            float fEffect = m_hidingPhase.Value;
            fEffect *= fEffect;
            
            return fEffect * fPanelHeight;
        }
        else
        {
            float fBottomBarHeight = 125f * Stage.FixY;
            
            // While the pause menu is up, the Chaos side uses the same square curve over its bar
            // height.
            if (m_battle.IsPausedMenuVisible())
            {
                float fEffect = m_hidingPhase.Value;
                fEffect *= fEffect;
                
                return fEffect * fBottomBarHeight;
            }
            
            // Offsets at each band edge, as fractions of the bar height; they do not fall
            // steadily, since 0.5 at 0.7 is followed by 0.55 at 0.65, and 0.2 at 0.35 by 0.225 at
            // 0.32.
            float fMaxShowingOffset = 1f;
            float fShowingHalfwayOffset = 0.5f;
            float fShowingHalfwayRatioOffset = 0.55f;
            float fHidingHalfwayRatioOffset = 0.2f;
            float fHidingHalfwayOffset = 0.225f;
            float fMaxHidingOffset = 0f;
            
            float fMaxShowingRatio = 1f;
            float fShowingHalfwayRatio = 0.7f;
            float fShowingCriticalRatio = 0.65f;
            float fHidingCriticalRatio = 0.35f;
            float fHidingHalfwayRatio = 0.32f;
            float fMaxHidingRatio = 0f;
            
            // Each band passes its two phase bounds and the offsets at those bounds to
            // AcceleratedMove or NormalMove; a phase of 1 maps to offset 1 × 125 × FixY and 0 to
            // 0.
            if (m_hidingPhase.Value >= fShowingHalfwayRatio)
            {
                return AcceleratedMove(m_hidingPhase.Value, fMaxShowingRatio, fShowingHalfwayRatio, fMaxShowingOffset, fShowingHalfwayOffset) * fBottomBarHeight;
            }
            else if (m_hidingPhase.Value >= fShowingCriticalRatio)
            {
                return NormalMove(m_hidingPhase.Value, fShowingHalfwayRatio, fShowingCriticalRatio, fShowingHalfwayOffset, fShowingHalfwayRatioOffset) * fBottomBarHeight;
            }
            else if (m_hidingPhase.Value >= fHidingCriticalRatio)
            {
                return AcceleratedMove(m_hidingPhase.Value, fShowingCriticalRatio, fHidingCriticalRatio, fShowingHalfwayRatioOffset, fHidingHalfwayRatioOffset) * fBottomBarHeight;
            }
            else if (m_hidingPhase.Value >= fHidingHalfwayRatio)
            {
                return NormalMove(m_hidingPhase.Value, fHidingCriticalRatio, fHidingHalfwayRatio, fHidingHalfwayRatioOffset, fHidingHalfwayOffset) * fBottomBarHeight;
            }
            else if (m_hidingPhase.Value >= fMaxHidingRatio)
            {
                return AcceleratedMove(m_hidingPhase.Value, fHidingHalfwayRatio, fMaxHidingRatio, fHidingHalfwayOffset, fMaxHidingOffset) * fBottomBarHeight;
            }  
            
            // Reached only for a negative phase.
            return 0f;
        }
    }
    
    /// <summary>
    /// Creates the panel sprite and item objects; m_allItems and the position totals are added to,
    /// not reset, so this must run once.
    /// </summary>
    public void Setup()
    {
        m_MarketplacePanel = m_game.World.Sprites.Create();
        m_MarketplacePanel.Texture = m_texMarketplacePanel;
        m_MarketplacePanel.ResizeToTextureFix();
        m_MarketplacePanel.CenterPos = GetMarketplacePanelPos();
        m_MarketplacePanel.Depth = nDepth;
        
        // Duplicate marketplace items for scrolling
        int nAllItemsCount = AllValidItemTypes.Count * 2;
        for (int i = 0; i < nAllItemsCount; ++i)
        {
            // Wraps the index so the second copy repeats the list; with 6 valid items, i = 7 uses
            // type index 1.
            int nValidItemTypeIndex = i % AllValidItemTypes.Count;
            EMarketplaceItem eItem = m_allValidItemTypes[nValidItemTypeIndex];
            EMarketplaceItemType eItemType = GetMarketplaceItemType(eItem);
            
            // Determine offset between neightboring items if it is the same or not
            float fItemPositionOffset = 0f;
            // Items of the same type as the previous one get the plain gap; a change of type adds
            // twice ItemTypeSpacing.
            if (m_ePreviousItemType == eItemType)
            {
                fItemPositionOffset = m_fLastItemPosition + Global.Consts.UI.Marketplace.ItemSpacing;
                m_bLastBigSpacing = false;
            }
            else
            {
                fItemPositionOffset = m_fLastItemPosition + Global.Consts.UI.Marketplace.ItemSpacing + Global.Consts.UI.Marketplace.ItemTypeSpacing * 2f;
                m_bLastBigSpacing = true;
            }
            
            // Sums absolute positions, not gaps, because fItemPositionOffset already includes the
            // previous position.
            m_fOffsetSum += fItemPositionOffset;
            
            m_ePreviousItemType = eItemType;
            m_fLastItemPosition = fItemPositionOffset;
            
            MarketplaceItem newItem = new MarketplaceItem(m_battle, m_game.World, this, m_currentResources, fItemPositionOffset, eItem, i, m_allAvailableItemTypes, nDepth + 1);
            m_allItems.Add(newItem);
        }
        
        // Divides by half the item count, which is exact integer division because the count is
        // always even.
        m_fOffsetSum /= AllItems.Count / 2;
        
        // Final correction depends on whether the last gap placed was the large type-change gap.
        if (m_bLastBigSpacing)
        {
            m_fOffsetSum -= Global.Consts.UI.Marketplace.ItemSpacing - Global.Consts.UI.Marketplace.ItemTypeSpacing;
        }
        else
        {
            m_fOffsetSum -= Global.Consts.UI.Marketplace.ItemSpacing + Global.Consts.UI.Marketplace.ItemTypeSpacing;
        }
    }
    
    public void Update(float fDeltaTime)
    {
        // Showing drives the phase toward 0 over ShowTime, hiding toward 1 over HideTime.
        if (m_bShow)
        {
            m_hidingPhase.Decrement(fDeltaTime, Global.Consts.UI.Marketplace.ShowTime);
        }
        else
        {
            m_hidingPhase.Increment(fDeltaTime, Global.Consts.UI.Marketplace.HideTime);
        }
        
        m_MarketplacePanel.CenterPos = GetMarketplacePanelPos();
        
        float fAccelerationScrollerDamper = 0.25f;
        // Scroll multiplier decays by 0.25 per second and never drops below 1; for example 2 falls
        // to 1.5 after two seconds.
        m_fMarketplaceScrollMult = Mathf.Max(1f, m_fMarketplaceScrollMult - fDeltaTime * fAccelerationScrollerDamper);

        for (int i = 0; i < m_allItems.Count; ++i)
        {
            // The item currently dragged is told it is not in the market, so it is updated apart
            // from the strip.
            bool bMarket = !(m_allItems[i] == m_selectedItem);
            bool bActive = m_allAvailableItemTypes.Contains(m_allItems[i].Item);
            m_allItems[i].Update(fDeltaTime, GetMarketplaceOffsetY(), bMarket, bActive);
        }
        
        UpdateMarketplace(fDeltaTime);
    }
}
