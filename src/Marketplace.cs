/*
 * Keeps a horizontal strip of marketplace items plus a queue of holes (gaps that open and then
 * contract around a position) and maps between the unified item enum and the separate building,
 * warrior, enchantment and spell enums. Scrolling moves items in pixels and holes in units of one
 * item slot width, wrapping holes that leave the strip. Each UpdateMarketplace call advances every
 * hole's contraction animation, pushes items and other holes apart by half the hole's size change,
 * then drops finished holes from the front of the queue. Dragging uses the selected item and a
 * grab point that MoveAnItem updates on every call until ReleaseGrabbedItem clears the selection.
 */
using UnityEngine;
using System.Collections.Generic;

public enum EMarketplaceItemType
{
	Building,
	Enchantment,
	Spell,
	Warrior,
	Unknown
};

public class Marketplace
{
	public Game Game
	{
		get { return m_game; }
	}
	
	public Phase HidingPhase
	{
		get { return m_hidingPhase; }
		set { m_hidingPhase = value; }
	}
	
	public List<MarketplaceItem> AllItems
	{ 
		get { return m_allItems; }
		set { m_allItems = value; }
	}
	
	public float MarketplaceScrollMult
	{
		get { return m_fMarketplaceScrollMult; }
	}
	
	public MarketplaceItem SelectedItem
	{
		get { return m_selectedItem; }
		set { m_selectedItem = value; }
	}
	
	public bool LastBigSpacing
	{
		get { return m_bLastBigSpacing; }
		set { m_bLastBigSpacing = value; }
	}
	
	public float OffsetSum
	{
		get { return m_fOffsetSum; }
		set { m_fOffsetSum = value; }
	}
	
	public List<EMarketplaceItem> AllValidItemTypes
	{
		get { return m_allValidItemTypes; }
		set { m_allValidItemTypes = value; }
	}
	
	public List<EMarketplaceItem> AvailableItemTypes
	{
		get { return m_allAvailableItemTypes; }
		set { m_allAvailableItemTypes = value; }
	}
	
	/// <summary>
	/// Spacing is the offset sum spread over the gaps between items, so 5 items with an offset sum
	/// of 4 gives 1. With one item the integer divisor is 0 and the float division yields infinity
	/// or NaN.
	/// </summary>
	public float GetHorizontalDistanceBetweenItems()
	{
		return m_fOffsetSum / (AllItems.Count - 1);
	}
	
	/// <summary>
	/// Linear scan with a strict comparison, so on equal positions the earlier item in the list
	/// wins; an empty list returns null.
	/// </summary>
	public MarketplaceItem GetRightmostItem()
	{
		MarketplaceItem rightmost = null;
		float maxPosition = float.MinValue;
		foreach (var item in m_allItems)
		{
			if (item.HorizontalPosition > maxPosition)
			{
				maxPosition = item.HorizontalPosition;
				rightmost   = item;
			}
		}
		return rightmost;
	}
	
	/// <summary>
	/// Mirror of GetRightmostItem: strict comparison keeps the first of equal minima, and an empty
	/// list returns null.
	/// </summary>
	public MarketplaceItem GetLeftmostItem()
	{
		MarketplaceItem leftmost = null;
		float minPosition = float.MaxValue;
		foreach (var item in m_allItems)
		{
			if (item.HorizontalPosition < minPosition)
			{
				minPosition = item.HorizontalPosition;
				leftmost    = item;
			}
		}
		return leftmost;
	}
	
	/// <summary>
	/// Wraps any integer, negative included, onto the valid type list. With 5 types and id -7, C#
	/// remainder gives -2, adding 5 gives 3. The list must not be empty, since an integer remainder
	/// by zero throws DivideByZeroException.
	/// </summary>
	public EMarketplaceItem GetItemByItemTypeID(int nItemTypeID)
	{
		nItemTypeID %= m_allValidItemTypes.Count;
		if (nItemTypeID < 0)
		{
			nItemTypeID += m_allValidItemTypes.Count;
		}
		return m_allValidItemTypes[nItemTypeID % m_allValidItemTypes.Count];
	}
	
	/// <summary>
	/// The new hole starts at one item's share of this marketplace's offset sum, divided by the
	/// item count of the marketplace passed in. It is appended at the back, and UpdateMarketplace
	/// removes holes only from the front.
	/// </summary>
	public void AddHole(Marketplace marketplace, float fPosition)
	{
		Hole hole = new Hole();
		hole.Size     = m_fOffsetSum / marketplace.AllItems.Count;
		hole.Position = fPosition;
		
		m_allHoles.AddLast(hole);
	}
	
	/// <summary>
	/// Returns 0 when there are no holes; HorizontalMove adds this to the offset sum to get the
	/// strip's wrap length.
	/// </summary>
	public float GetTotalHolesSize()
	{
		float total = 0;
		foreach (var hole in m_allHoles)
		{
			total += hole.Size;
		}
		
		return total;
	}
	
	/// <summary>
	/// fChange is in slot units, so items are moved by fChange times one slot's pixel width: with
	/// fChange 0.1 and a 100 pixel slot, items left of fPosition move 10 pixels left and all others
	/// move 10 right. Holes move by fChange directly, because hole positions are already in slot
	/// units.
	/// </summary>
	public void AdjustItemsAndHoles(float fPosition, float fChange)
	{
		float maxItemWidth           = Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX;
		float extraMargin            = fChange * maxItemWidth;
		
		foreach (MarketplaceItem item in m_allItems)
		{
			float midExtraMargin = item.HorizontalPosition < fPosition ? -extraMargin : extraMargin;
			item.HorizontalMove(midExtraMargin);
		}
		
		foreach (Hole hole in m_allHoles)
		{
			// The hole sitting exactly at fPosition is the one whose growth is being applied, so
			// it keeps its place while its neighbours are pushed away from it.
			if (hole.Position == fPosition)
			    continue;
			
			hole.Position += hole.Position < fPosition ? -fChange : fChange;
		}
	}
	
	/// <summary>
	/// Cases fall through across the blank lines, so each group of four labels shares the return
	/// below it. Values that are listed in neither group, including Unknown, map to ESide.Unknown.
	/// </summary>
	public static ESide GetMarketplaceItemSide(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
			case EMarketplaceItem.Building_Castle:
			case EMarketplaceItem.Building_Cottage:
			case EMarketplaceItem.Building_Temple:
			case EMarketplaceItem.Building_GuardTower:
			case EMarketplaceItem.Building_CannonTower:
				
			case EMarketplaceItem.Warrior_Mercenary:
			case EMarketplaceItem.Warrior_Knight:
			case EMarketplaceItem.Warrior_Paladin:
				
			case EMarketplaceItem.Enchantment_Armour:
			case EMarketplaceItem.Enchantment_Repair:
			case EMarketplaceItem.Enchantment_Explosives:
			case EMarketplaceItem.Enchantment_DoubleEffort:
				
			case EMarketplaceItem.Spell_Heal:
			case EMarketplaceItem.Spell_Sprint:
			case EMarketplaceItem.Spell_Might:
			case EMarketplaceItem.Spell_Duplicate:
				return ESide.Order;
				
			case EMarketplaceItem.Building_MainCamp:
			case EMarketplaceItem.Building_Slaughterhouse:
			case EMarketplaceItem.Building_SlavesCage:
			case EMarketplaceItem.Building_ScoutTower:
			case EMarketplaceItem.Building_PoisonTower:
				
			case EMarketplaceItem.Warrior_Goblin:
			case EMarketplaceItem.Warrior_Orc:
			case EMarketplaceItem.Warrior_Mutant:
				
			case EMarketplaceItem.Enchantment_PatchUp:
			case EMarketplaceItem.Enchantment_Fear:
			case EMarketplaceItem.Enchantment_Overwork:
			case EMarketplaceItem.Enchantment_Spikes:
				
			case EMarketplaceItem.Spell_Berserker:
			case EMarketplaceItem.Spell_StoneSkin:
			case EMarketplaceItem.Spell_Reanimate:
			case EMarketplaceItem.Spell_Invisibility:
				return ESide.Chaos;
				
			default:
				return ESide.Unknown;
		}
	}
	
	/// <summary>
	/// Classifies by category only, ignoring side; each category has both sides' members listed,
	/// and anything else returns Unknown.
	/// </summary>
	public static EMarketplaceItemType GetMarketplaceItemType(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
			case EMarketplaceItem.Warrior_Mercenary:
			case EMarketplaceItem.Warrior_Knight:
			case EMarketplaceItem.Warrior_Paladin:
			case EMarketplaceItem.Warrior_Goblin:
			case EMarketplaceItem.Warrior_Orc:
			case EMarketplaceItem.Warrior_Mutant:
				return EMarketplaceItemType.Warrior;
				
			case EMarketplaceItem.Building_Castle:
			case EMarketplaceItem.Building_Cottage:
			case EMarketplaceItem.Building_Temple:
			case EMarketplaceItem.Building_GuardTower:
			case EMarketplaceItem.Building_CannonTower:
			case EMarketplaceItem.Building_MainCamp:
			case EMarketplaceItem.Building_Slaughterhouse:
			case EMarketplaceItem.Building_SlavesCage:
			case EMarketplaceItem.Building_ScoutTower:
			case EMarketplaceItem.Building_PoisonTower:
				return EMarketplaceItemType.Building;
				
			case EMarketplaceItem.Enchantment_Armour:
			case EMarketplaceItem.Enchantment_Repair:
			case EMarketplaceItem.Enchantment_Explosives:
			case EMarketplaceItem.Enchantment_DoubleEffort:
			case EMarketplaceItem.Enchantment_PatchUp:
			case EMarketplaceItem.Enchantment_Fear:
			case EMarketplaceItem.Enchantment_Overwork:
			case EMarketplaceItem.Enchantment_Spikes:
				return EMarketplaceItemType.Enchantment;
				
			case EMarketplaceItem.Spell_Heal:
			case EMarketplaceItem.Spell_Sprint:
			case EMarketplaceItem.Spell_Might:
			case EMarketplaceItem.Spell_Duplicate:
			case EMarketplaceItem.Spell_Berserker:
			case EMarketplaceItem.Spell_StoneSkin:
			case EMarketplaceItem.Spell_Reanimate:
			case EMarketplaceItem.Spell_Invisibility:
				return EMarketplaceItemType.Spell;
				
			default:
				return EMarketplaceItemType.Unknown;
		}
	}
	
	/// <summary>
	/// Only buildings have a level object counterpart; GetLevelObjType is the inverse for these ten
	/// values.
	/// </summary>
	public static EMarketplaceItem GetMarketplaceItem(ELevelObj eLevelObj)
	{
		switch (eLevelObj)
		{
			case ELevelObj.Castle:         return EMarketplaceItem.Building_Castle;
			case ELevelObj.CannonTower:    return EMarketplaceItem.Building_CannonTower;
			case ELevelObj.GuardTower:     return EMarketplaceItem.Building_GuardTower;
			case ELevelObj.Cottage:        return EMarketplaceItem.Building_Cottage;
			case ELevelObj.Temple:         return EMarketplaceItem.Building_Temple;
				
			case ELevelObj.MainCamp:       return EMarketplaceItem.Building_MainCamp;
			case ELevelObj.ScoutTower:     return EMarketplaceItem.Building_ScoutTower;
			case ELevelObj.PoisonTower:    return EMarketplaceItem.Building_PoisonTower;
			case ELevelObj.Slaughterhouse: return EMarketplaceItem.Building_Slaughterhouse;
			case ELevelObj.SlavesCage:     return EMarketplaceItem.Building_SlavesCage;
				
			default:                       return EMarketplaceItem.Unknown;
		}
	}
	
	/// <summary>
	/// Inverse of GetEnchantmentType for the eight enchantments; other values map to
	/// EMarketplaceItem.Unknown.
	/// </summary>
	public static EMarketplaceItem GetMarketplaceItem(EEnchantment eEnchant)
	{
		switch (eEnchant)
		{
			case EEnchantment.Armour:
				return EMarketplaceItem.Enchantment_Armour;
			case EEnchantment.Repair:
				return EMarketplaceItem.Enchantment_Repair;
			case EEnchantment.Explosives:
				return EMarketplaceItem.Enchantment_Explosives;
			case EEnchantment.DoubleEffort:
				return EMarketplaceItem.Enchantment_DoubleEffort;
				
			case EEnchantment.Fear:
				return EMarketplaceItem.Enchantment_Fear;
			case EEnchantment.Overwork:
				return EMarketplaceItem.Enchantment_Overwork;
			case EEnchantment.PatchUp:
				return EMarketplaceItem.Enchantment_PatchUp;
			case EEnchantment.Spikes:
				return EMarketplaceItem.Enchantment_Spikes;
				
			default:
				return EMarketplaceItem.Unknown;
		}
	}
	
	public static EMarketplaceItem GetMarketplaceItem(ESpell eSpell)
	{
		switch (eSpell)
		{
			case ESpell.Heal: return EMarketplaceItem.Spell_Heal;
			case ESpell.Sprint: return EMarketplaceItem.Spell_Sprint;
			case ESpell.Might: return EMarketplaceItem.Spell_Might;
			case ESpell.Duplicate: return EMarketplaceItem.Spell_Duplicate;
			case ESpell.Berserker: return EMarketplaceItem.Spell_Berserker;
			case ESpell.StoneSkin: return EMarketplaceItem.Spell_StoneSkin;
			case ESpell.Reanimate: return EMarketplaceItem.Spell_Reanimate;
			case ESpell.Invisibility: return EMarketplaceItem.Spell_Invisibility;
			default:								return EMarketplaceItem.Unknown;
		}
	}
	
	public static EMarketplaceItem GetMarketplaceItem(EWarrior eWarrior)
	{
		switch (eWarrior)
		{
			case EWarrior.Mercenary: return EMarketplaceItem.Warrior_Mercenary;
			case EWarrior.Knight: return EMarketplaceItem.Warrior_Knight;
			case EWarrior.Paladin: return EMarketplaceItem.Warrior_Paladin;
				
			case EWarrior.Goblin: return EMarketplaceItem.Warrior_Goblin;
			case EWarrior.Orc: return EMarketplaceItem.Warrior_Orc;
			case EWarrior.Mutant: return EMarketplaceItem.Warrior_Mutant;
			default:								 return EMarketplaceItem.Unknown;
		}
	}
	
	/// <summary>
	/// Inverse of GetMarketplaceItem(ESpell); non-spell items return ESpell.Unknown.
	/// </summary>
	public static ESpell GetSpellType(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
			case EMarketplaceItem.Spell_Heal: return ESpell.Heal;
			case EMarketplaceItem.Spell_Sprint: return ESpell.Sprint;
			case EMarketplaceItem.Spell_Might: return ESpell.Might;
			case EMarketplaceItem.Spell_Duplicate: return ESpell.Duplicate;
				
			case EMarketplaceItem.Spell_Berserker: return ESpell.Berserker;
			case EMarketplaceItem.Spell_StoneSkin: return ESpell.StoneSkin;
			case EMarketplaceItem.Spell_Reanimate: return ESpell.Reanimate;
			case EMarketplaceItem.Spell_Invisibility: return ESpell.Invisibility;
				
			default: return ESpell.Unknown;
		}
	}
	
	public static EEnchantment GetEnchantmentType(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
			case EMarketplaceItem.Enchantment_Armour: return EEnchantment.Armour;
			case EMarketplaceItem.Enchantment_Repair: return EEnchantment.Repair;
			case EMarketplaceItem.Enchantment_Explosives: return EEnchantment.Explosives;
			case EMarketplaceItem.Enchantment_DoubleEffort: return EEnchantment.DoubleEffort;
				
			case EMarketplaceItem.Enchantment_Fear: return EEnchantment.Fear;
			case EMarketplaceItem.Enchantment_Overwork: return EEnchantment.Overwork;
			case EMarketplaceItem.Enchantment_PatchUp: return EEnchantment.PatchUp;
			case EMarketplaceItem.Enchantment_Spikes: return EEnchantment.Spikes;
				
			default: return EEnchantment.Unknown;
		}
	}
	
	public static EWarrior GetWarriorType(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
			case EMarketplaceItem.Warrior_Mercenary: return EWarrior.Mercenary;
			case EMarketplaceItem.Warrior_Knight: return EWarrior.Knight;
			case EMarketplaceItem.Warrior_Paladin: return EWarrior.Paladin;
				
			case EMarketplaceItem.Warrior_Goblin: return EWarrior.Goblin;
			case EMarketplaceItem.Warrior_Orc: return EWarrior.Orc;
			case EMarketplaceItem.Warrior_Mutant: return EWarrior.Mutant;
				
			default: return EWarrior.Unknown;
		}
	}
	
	public static ELevelObj GetLevelObjType(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
			case EMarketplaceItem.Building_Castle: return ELevelObj.Castle;
			case EMarketplaceItem.Building_Cottage: return ELevelObj.Cottage;
			case EMarketplaceItem.Building_Temple: return ELevelObj.Temple;
			case EMarketplaceItem.Building_GuardTower: return ELevelObj.GuardTower;
			case EMarketplaceItem.Building_CannonTower: return ELevelObj.CannonTower;
				
			case EMarketplaceItem.Building_MainCamp: return ELevelObj.MainCamp;
			case EMarketplaceItem.Building_Slaughterhouse: return ELevelObj.Slaughterhouse;
			case EMarketplaceItem.Building_SlavesCage: return ELevelObj.SlavesCage;
			case EMarketplaceItem.Building_ScoutTower: return ELevelObj.ScoutTower;
			case EMarketplaceItem.Building_PoisonTower: return ELevelObj.PoisonTower;
				
			default: return ELevelObj.Unknown;
		}
	}
	
	/// <summary>
	/// Normalised time t is 1 at fFromTime and 0 at fToTime, eased as 1-(1-t)^2, so the curve is
	/// flat at fFromTime and steepest at fToTime. Example: times 1 to 0, Y 10 to 0, fTime 0.5 gives
	/// t 0.5, eased 0.75, y 7.5.
	/// </summary>
	protected float AcceleratedMove(float fTime, float fFromTime, float fToTime, 
	                                float fFromY, float fToY)
	{
		float invTime = (fTime - fToTime) / (fFromTime - fToTime);
		invTime = 1 - (1 - invTime) * (1 - invTime);
		float y = fToY + (fFromY - fToY) * (invTime);
		
		return y;
	}
	
	/// <summary>
	/// Same mapping without easing: fTime at fFromTime gives fFromY, at fToTime gives fToY, linear
	/// between.
	/// </summary>
	protected float NormalMove(float fTime, float fFromTime, float fToTime, 
	                           float fFromY, float fToY)
	{
		float invTime = (fTime - fToTime) / (fFromTime - fToTime);
		float y = fToY + (fFromY - fToY) * (invTime);
		
		return y;
	}
	
	public void Show(bool bShow)
	{
		m_bShow = bShow;
	}
	
	// Only move the items (and the holes) horizontally
	public void HorizontalMove(float fMovePixels)
	{
		foreach (MarketplaceItem item in m_allItems)
		{
			item.HorizontalMove(fMovePixels);
		}
		
		float s = Global.Consts.UI.Marketplace.ItemPosToX - Global.Consts.UI.Marketplace.ItemPosFromX;
		// Holes are stored in slot units, so the pixel offset is converted first: moving 50 pixels
		// with a 100 pixel slot shifts each hole by 0.5.
		float g = fMovePixels / s;
		// The wrap length covers the item offsets plus every hole's current size, the total span
		// the strip occupies.
		float h = m_fOffsetSum + GetTotalHolesSize();
		
		foreach (Hole hole in m_allHoles)
		{
			hole.Position += g;
			// A hole pushed off either end is wrapped back into range (Repeat(-0.2, 5) gives 4.8)
			// and collapsed at once: phase set to 1 and size 0, so it no longer widens the strip.
			if (hole.Position < 0 || hole.Position > h)
			{
				hole.Position = Mathf.Repeat(hole.Position, h);
				hole.ContractionPhase.Value = 1;
				hole.Size = 0;
			}
		}
	}
	
	/// <summary>
	/// Moves the selected item by the pointer's change since the last grab point, then limits how
	/// far down it can go. Does nothing when no item is selected.
	/// </summary>
	public void MoveAnItem(int nX, int nY)
	{
		if (m_selectedItem == null) 
			return;
		
		Vector2 vNewPos = new Vector2(nX, nY);
		
		m_selectedItem.Position += vNewPos - m_vSelectedItemGrabPos;
		
		// The picture height for the item's new x limits its vertical position; the side flag
		// passed in depends on whether the player is Chaos.
		float fItemPos = MarketplaceItem.GetItemPicPosY(m_selectedItem.Position.x, 0, m_game.SharedState.Side == ESide.Chaos);
		
		// we want the top, not the anchor point
		float fTopY = (int) Mathf.Min(m_selectedItem.Position.y, fItemPos);
		// Min keeps y at or above the limit, truncated to an integer. Example: y 120 with a limit
		// of 100 gives fTopY 100 and fDeltaY -20.
		float fDeltaY = fTopY - m_selectedItem.Position.y;
		
		m_selectedItem.Position += new Vector2(0, fDeltaY);
		
		// update our new "grab point"
		m_vSelectedItemGrabPos.x = vNewPos.x;
		// The grab point absorbs the clamp: storing pointer y plus fDeltaY means the next call's
		// delta is measured from where the item really is, so pulling further down while clamped
		// does not build up a hidden offset.
		m_vSelectedItemGrabPos.y = vNewPos.y + fDeltaY;
	}
	
	/// <summary>
	/// Restores full opacity before clearing the selection; with nothing selected the call does
	/// nothing, so repeated releases are harmless.
	/// </summary>
	public void ReleaseGrabbedItem()
	{
		if (m_selectedItem != null)
		{
			m_selectedItem.ItemPic.Alpha = 1.0f;
			m_selectedItem = null;
		}
	}
	
	public MarketplaceItem GetSelectedItem()
	{
		return m_selectedItem;
	}
	
	protected void UpdateMarketplace(float fDeltaTime)
	{
		foreach (Hole hole in m_allHoles)
		{
			// Each hole recomputes its size and half change first, then that change is applied
			// around its position, so every hole pushes the items on both sides apart by its half
			// change in the same frame.
			hole.Update(this, fDeltaTime);
			AdjustItemsAndHoles(hole.Position, hole.Change);
		}
		
		// Eliminate all done holes
		while (m_allHoles.Count > 0)
		{
			// Removal stops at the first unfinished hole, so a finished hole queued behind one
			// still animating stays in the list until everything ahead of it is done.
			if (!m_allHoles.First.Value.ContractionPhase.IsAtMax())
				break;
			
			m_allHoles.RemoveFirst();
		}
	}
	
	/// <summary>
	/// A gap in slot units at a position along the strip. Size is its current width and Change is
	/// half of the last size step, because AdjustItemsAndHoles applies Change to each side.
	/// </summary>
	protected class Hole
	{
		public Phase ContractionPhase
		{
			get { return m_contractionPhase; }
			set { m_contractionPhase = value; }
		}
		
		public float Position
		{
			get { return m_fPosition; }
			set { m_fPosition = value; }
		}
		
		public float Size
		{
			get { return m_fSize; }
			set { m_fSize = value; }
		}
		
		public float Change
		{
			get { return m_fChange; }
			set { m_fChange = value; }
		}
		
		protected float AcceleratedMove(float fTime, float fFromTime, float fToTime, 
		float fFromY, float fToY)
		{
			float invTime = (fTime - fToTime) / (fFromTime - fToTime);
			invTime = 1 - (1 - invTime) * (1 - invTime);
			float y = fToY + (fFromY - fToY) * (invTime);
			
			return y;
		}
		
		/// <summary>
		/// Eases with t squared, so unlike AcceleratedMove the curve is steepest at fFromTime and
		/// flat at fToTime.
		/// </summary>
		protected float InvAcceleratedMove(float fTime, float fFromTime, float fToTime, 
		float fFromY, float fToY)
		{
			float invTime = (fTime - fToTime) / (fFromTime - fToTime);
			invTime = invTime * invTime;
			
			float y = fToY + (fFromY - fToY) * (invTime);
			
			return y;
		}
		
		protected float NormalMove(float fTime, float fFromTime, float fToTime, 
		float fFromY, float fToY)
		{
			float invTime = (fTime - fToTime) / (fFromTime - fToTime);
			float y = fToY + (fFromY - fToY) * (invTime);
			
			return y;
		}
		
		/// <summary>
		/// Piecewise curve over the phase value, read downward from 1: 1.0 to 0.98, back to 1.0,
		/// down to 0.90, back to 1.0, down to -0.1, then up to 0 at phase 0. Read from phase 0 to
		/// 1, the result dips below zero, climbs to 1 and then bounces near 1. Update turns it into
		/// a hole size of ideal times (1 - result), so the hole overshoots to about 1.1 slots,
		/// closes, and briefly reopens twice. A phase below 0 matches no branch and returns 0.
		/// </summary>
		protected float GetChaosSizeFromPhase()
		{
			const float groupSizeFrom  = 1.0f, groupSizeTo     = 0.98f;
			const float groupSizeFrom2 = 1.0f, groupSizeTo2    = 0.90f;
			const float groupSizeFrom3 = 1.0f, groupSizeTo3    = 0;
			
			const float groupPhaseFrom  = 1.0f, groupPhaseTo = 0.875f;
			const float groupPhaseFrom2 = 0.875f, groupPhaseTo2 = .75f;
			const float groupPhaseFrom3 = .75f, groupPhaseTo3 = .625f;
			const float groupPhaseFrom4 = .625f, groupPhaseTo4 = .5f;
			const float groupPhaseFrom5 = .5f, groupPhaseTo5 = 0.08f;
			const float groupPhaseFrom6 = 0.08f, groupPhaseTo6 = 0;
			
			float currPhase = m_contractionPhase.Value;
			float chaosSize = 0;
			
			if (currPhase >= groupPhaseTo)
			{
				chaosSize = NormalMove(currPhase, groupPhaseFrom, groupPhaseTo,
				                       groupSizeFrom, groupSizeTo);
			}
			else if (currPhase >= groupPhaseTo2)
			{
				chaosSize = AcceleratedMove(currPhase, groupPhaseTo, groupPhaseTo2,
				                            groupSizeTo, groupSizeFrom2);
			}
			else if (currPhase >= groupPhaseTo3)
			{
				chaosSize = InvAcceleratedMove(currPhase, groupPhaseTo2, groupPhaseTo3,
				                               groupSizeFrom2, groupSizeTo2);
			}
			else if (currPhase >= groupPhaseTo4)
			{
				chaosSize = AcceleratedMove(currPhase, groupPhaseTo3, groupPhaseTo4,
				                            groupSizeTo2, groupSizeFrom3);
			}
			else if (currPhase >= groupPhaseTo5)
			{
				chaosSize = InvAcceleratedMove(currPhase, groupPhaseTo4, groupPhaseTo5,
				                               groupSizeFrom3, -0.1f);
			}
			else if (currPhase >= groupPhaseTo6)
			{
				// Example: phase 0.04 gives t 0.5, eased 0.75, result -0.075, so Update sets the
				// hole to 1.075 times the ideal size.
				chaosSize = AcceleratedMove(currPhase, groupPhaseTo5, groupPhaseTo6,
				                            -0.1f, groupSizeTo3);
			}
			
			return chaosSize;
		}
		
		/// <summary>
		/// Steps the contraction phase using the animation length for the player's side, then
		/// rebuilds the size from the phase rather than the previous size, so the size never drifts
		/// between frames.
		/// </summary>
		public void Update(Marketplace marketplace, float fDeltaTime)
		{
			float oldSize   = m_fSize;
			
			bool isOrder    = marketplace.Game.SharedState.Side == ESide.Order;
			float animLen   = isOrder ? Global.Consts.UI.Marketplace.Contraction.AnimationTime.Order
			                          : Global.Consts.UI.Marketplace.Contraction.AnimationTime.Chaos;
			
			m_contractionPhase.Increment(fDeltaTime, animLen);
			
			// One slot's share of the offset sum, the size every hole is scaled against; with no
			// items the integer divisor is zero.
			float idealSize = marketplace.OffsetSum / marketplace.AllItems.Count;
			m_fSize = 0.0f;
			
			if (isOrder)
			{
				// Maps InvValue onto -1..1, eases its magnitude with 1-(1-x)^2 keeping the sign,
				// then maps back to 0..1. The resulting S-curve is steep in the middle and flat at
				// both ends. Example: InvValue 0.75 gives 0.5, eased 0.75, then 0.875 of the ideal
				// size; InvValue 0.5 gives exactly half.
				m_fSize = m_contractionPhase.InvValue * 2 - 1;
				float sgn = Mathf.Sign(m_fSize);
				
				m_fSize = Mathf.Abs(m_fSize);
				m_fSize = 1.0f - (1.0f - m_fSize) * (1.0f - m_fSize);
				m_fSize *= sgn;
				
				m_fSize = (m_fSize + 1) / 2;
				m_fSize = idealSize * m_fSize;
			}
			else
			{
				m_fSize = idealSize * (1 - GetChaosSizeFromPhase());
			}
			
			// Halved because AdjustItemsAndHoles moves each side by Change, so the two sides
			// together spread by the full size difference.
			m_fChange = (m_fSize - oldSize) / 2;
		}
		
		protected Phase m_contractionPhase = new Phase(0);
		protected float m_fPosition;
		protected float m_fSize;
		protected float m_fChange;
	}
	
	protected Phase     m_hidingPhase = new Phase();
	protected List<MarketplaceItem> m_allItems = new List<MarketplaceItem>();
	protected float     m_fMarketplaceScrollMult = 1f;
	protected bool      m_bShow = true;
	
	/// <summary>
	/// Lookup table for GetItemByItemTypeID, which indexes it cyclically.
	/// </summary>
	protected List<EMarketplaceItem> m_allValidItemTypes = new List<EMarketplaceItem>(32);
	protected List<EMarketplaceItem> m_allAvailableItemTypes = new List<EMarketplaceItem>(32);
	
	// Contraction stuff
	protected List<float> m_allItemWeights = new List<float>(32);
	/// <summary>
	/// Queue of active holes: AddHole appends at the back, and UpdateMarketplace removes finished
	/// ones from the front only.
	/// </summary>
	protected LinkedList<Hole> m_allHoles = new LinkedList<Hole>();
	
	protected Game m_game;
	protected BattleResources m_currentResources;
	protected Texture2D m_texMarketplacePanel;
	protected int nDepth;
	protected Sprite2D m_MarketplacePanel;
	protected MarketplaceItem m_selectedItem;
	
	/// <summary>
	/// Pointer position that MoveAnItem measures the next drag delta from; its y includes any clamp
	/// correction.
	/// </summary>
	protected Vector2 m_vSelectedItemGrabPos;
	
	protected int m_nItemsBought;
	protected bool m_bLastBigSpacing;
	/// <summary>
	/// Total horizontal extent of the item offsets: divided by item count minus one for spacing and
	/// by item count for a hole's ideal size.
	/// </summary>
	protected float m_fOffsetSum;
	protected float m_fLastItemPosition;	
}
