/*
 * Keeps the per-battle item state for both sides and turns the fixed base numbers in Global.Consts
 * into battle stats, applying purchased upgrade levels wherever a stat is tied to a marketplace
 * item. The constructor creates one ItemUpgrade for each marketplace value 0 to 31, sorts the
 * matching ItemData into an Order list or a Chaos list, then marks the starting items as
 * available. Many getters follow the same path. A switch picks a base constant for a building,
 * warrior, enchantment or spell. Marketplace maps that type to a marketplace item, and if the item
 * is known, GetModifiedItemStat scales the base by the item's stat level. GetItemData returns the
 * stored ItemData objects themselves, so changing their levels or availability changes what later
 * stat queries return. The static helpers (sides, types, radii, level multipliers) read only
 * constants and need no instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contains the values per item/stat. It's the original ItemData 
/// but with the Level of each stat instead of the value
/// </summary>
public class ItemDataManager {
	// Battle Data
	protected List<ItemData> m_itemsDataOrder;
	/// <summary>
	/// Holds the ItemData for each marketplace value 0 to 31 whose side is not Order, so items with
	/// an Unknown side also end up here. m_itemsDataOrder above holds the Order ones. Both lists
	/// are filled once, in ascending enum order, and that order is what GetValidOrderItemArray and
	/// GetValidChaosItemArray report.
	/// </summary>
	protected List<ItemData> m_itemsDataChaos;
	/// <summary>
	/// Indexed directly by (int)EMarketplaceItem, so an item's slot is its enum value. The 32 slots
	/// match the constructor loop, and GetModifiedItemStat indexes this array directly, so any item
	/// passed there must have a value from 0 to 31 or the access throws IndexOutOfRangeException.
	/// </summary>
	protected ItemUpgrade[] m_itemUpgrades;

	/// <summary>
	/// Building the state takes two passes. The first pass creates upgrades and data for the 32
	/// marketplace values. The second flags the default items of both sides, and it must come after
	/// the first because it finds the entries through GetItemData.
	/// </summary>
	public ItemDataManager() {
		// Set the default values for each item per player
		ESide side = ESide.Unknown;
		EMarketplaceItem marketItem = EMarketplaceItem.Unknown;

		m_itemUpgrades = new ItemUpgrade[32];
		m_itemsDataOrder = new List<ItemData>();
		m_itemsDataChaos = new List<ItemData>();
		// The integers 0 to 31 are cast to EMarketplaceItem, and the ItemUpgrade for value i is
		// stored at slot i. That one-to-one layout is what lets GetModifiedItemStat find an item's
		// upgrade with m_itemUpgrades[(int)item].
		for (int i = 0; i < 32; ++i) {
			marketItem = (EMarketplaceItem)i;
			m_itemUpgrades[i] = new ItemUpgrade(marketItem);

			// Create the item data
			side = Marketplace.GetMarketplaceItemSide(marketItem);
			// The side from Marketplace decides which list receives the data. Any side other than
			// Order, Unknown included, sends the item to the Chaos list, and GetItemData later
			// uses the same test to know which list to search.
			if (side == ESide.Order) {
				m_itemsDataOrder.Add(new ItemData(marketItem));
			} else {
				m_itemsDataChaos.Add(new ItemData(marketItem));
			}
		}

		// Make available the items at the battle start
		foreach (EMarketplaceItem item in Global.Consts.Battle.Marketplace.OrderDefaultItems) {
			// GetItemData returns the stored object, so setting Available here changes the entry
			// in the list directly. A default item that was not created in the loop above would
			// make GetItemData return null, and this line would throw NullReferenceException.
			GetItemData(item).Available = true;
		}
		foreach (EMarketplaceItem item in Global.Consts.Battle.Marketplace.ChaosDefaultItems) {
			GetItemData(item).Available = true;
		}
	}

	//----------------------------------------------------------
	// Properties
	public ItemUpgrade[] ItemUpgrades {
		// Returns the stored array itself, not a copy, so changes callers make to its ItemUpgrade
		// entries affect every later GetModifiedItemStat call on this manager.
		get { return m_itemUpgrades; }
	}

	//----------------------------------------------------------
	// Settings / Stats methods

	/// <summary>
	/// Return the data for a specified item depending of the side
	/// </summary>
	public ItemData GetItemData(EMarketplaceItem eMarketItem) {
		// Repeats the constructor's side test so that only the list the item was placed into is
		// searched. Order searches the Order list, and every other side, including Unknown,
		// searches the Chaos list. The search is linear over at most 32 entries and stops at the
		// first match.
		ESide side = Marketplace.GetMarketplaceItemSide(eMarketItem);
		if (side == ESide.Order) {
			foreach (ItemData itemData in m_itemsDataOrder) {
				if (itemData.MarketItem == eMarketItem) {
					return itemData;
				}
			}
		} else {
			foreach (ItemData itemData in m_itemsDataChaos) {
				if (itemData.MarketItem == eMarketItem) {
					return itemData;
				}
			}
		}
		// Reached when no entry matches, for example for an item value the constructor never
		// created. Callers that use the result without checking, such as GetModifiedItemStat, then
		// throw NullReferenceException.
		return null;
	}

	/// <summary>
	/// Return the modified value depending on the upgrades for a specified item AND stat type
	/// Use the EMarketplaceItem enum as the EStatType is common for several items
	/// </summary>
	public float GetModifiedItemStat(float fStatValue, EMarketplaceItem eMarketItem, EStatType eStat) {
		// Calculate the modifiers of the stat value
		float fStatMultiplier = 0f;
		float fStatAdd = 0f;
		// When the stat exists, the result is base × StatMultiplier[n] ^ Level + StatAdd[n] ×
		// Level, where n is the slot GetStatNum gives for the stat type. For example, base 100,
		// multiplier 1.1, add 5 and level 2 give 100 × 1.21 + 10 = 131. At level 0 the power is 1
		// and the add term is 0, so the base comes back unchanged, the same as when the item has
		// no such stat.
		ItemData itemData = GetItemData(eMarketItem);
		ItemData.Stat stat = itemData.GetStat(eStat);

		// The stat slot is looked up before the null check, but it is used only in the else
		// branch. The stat type alone does not fix the slot, because each item's ItemUpgrade maps
		// stat types to its own arrays.
		int nStat = m_itemUpgrades[(int)eMarketItem].GetStatNum(eStat);
		if (stat == null) {
			fStatMultiplier = 1f;
			fStatAdd = 0f;
		} else {
			// The multiplier compounds with each level while the additive part grows linearly.
			// Going from level 1 to 2 with multiplier 1.1 and add 5 therefore raises the factor
			// from 1.1 to 1.21 and the bonus from 5 to 10.
			fStatMultiplier = Mathf.Pow(m_itemUpgrades[(int)eMarketItem].StatMultiplier[nStat], (float)stat.Level);
			fStatAdd = m_itemUpgrades[(int)eMarketItem].StatAdd[nStat] * stat.Level;
		}

		return (fStatValue * fStatMultiplier + fStatAdd);
	}

	//----------------------------------------------------------
	// Marketplace
	public EMarketplaceItem[] GetValidOrderItemArray() {
		// Collects the Order items whose Available flag is set, in the lists' ascending enum
		// order. When none are available, an empty array is returned, not null.
		List<EMarketplaceItem> eItems = new List<EMarketplaceItem>();
		foreach (ItemData data in m_itemsDataOrder) {
			if (data.Available) {
				eItems.Add(data.MarketItem);
			}
		}

		return eItems.ToArray();
	}

	/// <summary>
	/// Same scan as GetValidOrderItemArray over the Chaos list. Because items with an Unknown side
	/// were also stored in that list, they appear here too once marked available.
	/// </summary>
	public EMarketplaceItem[] GetValidChaosItemArray() {
		List<EMarketplaceItem> eItems = new List<EMarketplaceItem>();
		foreach (ItemData data in m_itemsDataChaos) {
			if (data.Available) {
				eItems.Add(data.MarketItem);
			}
		}

		return eItems.ToArray();
	}

	//----------------------------------------------------------
	// LevelObj methods

	public float GetLevelObjHealth(ELevelObj eLevelObj) {
		// The base health comes from the HP constants, and objects not listed, such as
		// BuildingPlace, fall back to HP.Default rather than 0. The BuildingHealth upgrade of the
		// object's marketplace item is then applied if it has one.
		float fDefaultStat = 0f;
		switch (eLevelObj) {
			case (ELevelObj.MainCamp): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.HP.MainCamp;
				break;
			}
			case (ELevelObj.SlavesCage): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.HP.SlavesCage;
				break;
			}
			case (ELevelObj.Slaughterhouse): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.HP.Slaughterhouse;
				break;
			}
			case (ELevelObj.ScoutTower): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.HP.ScoutTower;
				break;
			}
			case (ELevelObj.PoisonTower): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.HP.PoisonTower;
				break;
			}
			case (ELevelObj.Castle): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.HP.Castle;
				break;
			}
			case (ELevelObj.Cottage): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.HP.Cottage;
				break;
			}
			case (ELevelObj.Temple): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.HP.Temple;
				break;
			}
			case (ELevelObj.GuardTower): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.HP.GuardTower;
				break;
			}
			case (ELevelObj.CannonTower): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.HP.CannonTower;
				break;
			}
			case (ELevelObj.Prop): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.HP.Prop;
				break;
			}
			default:
				fDefaultStat = Global.Consts.Battle.LevelObjs.HP.Default;
				break;
		}

		// Check the MarketItem of this LevelObj type
		EMarketplaceItem marketItem = Marketplace.GetMarketplaceItem(eLevelObj);
		// Object types that Marketplace maps to Unknown skip the upgrade and return the raw
		// constant. This check also keeps Unknown out of the m_itemUpgrades index inside
		// GetModifiedItemStat.
		if (marketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, marketItem, EStatType.BuildingHealth);
		}

		return fDefaultStat;
	}

	/// <summary>
	/// Production
	/// </summary>
	public float GetBuildingProductionQuantity(ELevelObj eLevelObj) {
		// The base resource differs by building: MainCamp and Slaughterhouse read food, SlavesCage
		// reads the blood value for an empty cage, Castle and Cottage read gold, and Temple reads
		// faith. Other objects keep a base of 0. If they still map to a marketplace item, only the
		// additive part of the upgrade remains: base 0, add 2 and level 3 give 0 × multiplier + 6
		// = 6.
		float fDefaultStat = 0f;
		switch (eLevelObj) {
			case (ELevelObj.MainCamp): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Production.Food.MainCamp;
				break;
			}
			case (ELevelObj.SlavesCage): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Production.Blood.SlavesCageNoPrisoner;
				break;
			}
			case (ELevelObj.Slaughterhouse): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Production.Food.Slaughterhouse;
				break;
			}
			case (ELevelObj.Castle): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Production.Gold.Castle;
				break;
			}
			case (ELevelObj.Cottage): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Production.Gold.Cottage;
				break;
			}
			case (ELevelObj.Temple): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Production.Faith.Temple;
				break;
			}
		}

		// Check the MarketItem of this LevelObj type
		EMarketplaceItem marketItem = Marketplace.GetMarketplaceItem(eLevelObj);
		if (marketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, marketItem, EStatType.ProductionQuantity);
		}

		return fDefaultStat;
	}

	/// <summary>
	/// The base here is a production time from ResourceProductionTime, not a rate, and it is passed
	/// through the ProductionSpeed stat. Only SlavesCage, Slaughterhouse, Cottage and Temple have a
	/// base; other objects start from 0.
	/// </summary>
	public float GetBuildingProductionSpeed(ELevelObj eLevelObj) {
		float fDefaultStat = 0f;
		switch (eLevelObj) {
			case (ELevelObj.SlavesCage): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.SlavesCage;
				break;
			}
			case (ELevelObj.Slaughterhouse): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.Slaughterhouse;
				break;
			}
			case (ELevelObj.Cottage): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.Cottage;
				break;
			}
			case (ELevelObj.Temple): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Production.ResourceProductionTime.Temple;
				break;
			}
		}

		// Check the MarketItem of this LevelObj type
		EMarketplaceItem marketItem = Marketplace.GetMarketplaceItem(eLevelObj);
		if (marketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, marketItem, EStatType.ProductionSpeed);
		}

		return fDefaultStat;
	}

	/// <summary>
	/// The cost is passed through the Discount stat, so a multiplier below 1 lowers it with each
	/// level. For example, cost 200, multiplier 0.9, level 2 and add 0 give 200 × 0.81 = 162. The
	/// destruction rewards and GetItemPriceForAI also call this method, so a discount upgrade
	/// changes those results as well.
	/// </summary>
	public float GetBuildingCost(ELevelObj eLevelObj) {
		float fDefaultStat = 0f;
		switch (eLevelObj) {
			case (ELevelObj.MainCamp): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Cost.MainCamp;
				break;
			}
			case (ELevelObj.SlavesCage): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Cost.SlavesCage;
				break;
			}
			case (ELevelObj.Slaughterhouse): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Cost.Slaughterhouse;
				break;
			}
			case (ELevelObj.ScoutTower): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Cost.ScoutTower;
				break;
			}
			case (ELevelObj.PoisonTower): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Cost.PoisonTower;
				break;
			}
			case (ELevelObj.Castle): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Cost.Castle;
				break;
			}
			case (ELevelObj.Cottage): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Cost.Cottage;
				break;
			}
			case (ELevelObj.Temple): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Cost.Temple;
				break;
			}
			case (ELevelObj.GuardTower): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Cost.GuardTower;
				break;
			}
			case (ELevelObj.CannonTower): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Cost.CannonTower;
				break;
			}
		}

		// Check the MarketItem of this LevelObj type
		EMarketplaceItem marketItem = Marketplace.GetMarketplaceItem(eLevelObj);
		if (marketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, marketItem, EStatType.Discount);
		}

		return fDefaultStat;
	}

	/// <summary>
	/// Towers Defense
	/// </summary>
	public float GetBuildingReloadTime(ELevelObj eLevelObj) {
		// Six armed objects have reload constants; any other object starts from 0 before the
		// Reload stat is applied.
		float fDefaultStat = 0f;
		switch (eLevelObj) {
			case (ELevelObj.Castle): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.Castle;
				break;
			}
			case (ELevelObj.GuardTower): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.GuardTower;
				break;
			}
			case (ELevelObj.CannonTower): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.CannonTower;
				break;
			}
			case (ELevelObj.MainCamp): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.MainCamp;
				break;
			}
			case (ELevelObj.ScoutTower): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.ScoutTower;
				break;
			}
			case (ELevelObj.PoisonTower): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Weapons.ReloadTime.PoisonTower;
				break;
			}
		}

		// Check the MarketItem of this LevelObj type
		EMarketplaceItem marketItem = Marketplace.GetMarketplaceItem(eLevelObj);
		if (marketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, marketItem, EStatType.Reload);
		}

		return fDefaultStat;
	}

	/// <summary>
	/// The explicit default of 0 matches the initial value, so objects without a weapon range
	/// return 0 unless their marketplace item has a FiringRange bonus.
	/// </summary>
	public float GetBuildingFiringRange(ELevelObj eLevelObj) {
		float fDefaultStat = 0f;
		switch (eLevelObj) {
			case (ELevelObj.Castle): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Weapons.Range.Castle;
				break;
			}
			case (ELevelObj.GuardTower): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Weapons.Range.GuardTower;
				break;
			}
			case (ELevelObj.CannonTower): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Weapons.Range.CannonTower;
				break;
			}
			case (ELevelObj.MainCamp): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Weapons.Range.MainCamp;
				break;
			}
			case (ELevelObj.ScoutTower): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Weapons.Range.ScoutTower;
				break;
			}
			case (ELevelObj.PoisonTower): {
				fDefaultStat = Global.Consts.Battle.LevelObjs.Weapons.Range.PoisonTower;
				break;
			}
			default:
				fDefaultStat = 0f;
				break;
		}

		// Check the MarketItem of this LevelObj type
		EMarketplaceItem marketItem = Marketplace.GetMarketplaceItem(eLevelObj);
		if (marketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, marketItem, EStatType.FiringRange);
		}

		return fDefaultStat;
	}

	//----------------------------------------------------------
	// Warriors methods

	public static float GetWarriorResurrectTime(EWarrior eWarrior) {

		// Static and free of upgrades, so it can be called without a manager. Warriors not listed
		// return 1 directly rather than 0.
		float fDefaultStat = 0f;
		switch (eWarrior) {
			case (EWarrior.Mercenary): {
				fDefaultStat = Global.Consts.Battle.Warriors.ResurrectTime.Mercenary;
				break;
			}
			case (EWarrior.Knight): {
				fDefaultStat = Global.Consts.Battle.Warriors.ResurrectTime.Knight;
				break;
			}
			case (EWarrior.Paladin): {
				fDefaultStat = Global.Consts.Battle.Warriors.ResurrectTime.Paladin;
				break;
			}
			case (EWarrior.Goblin): {
				fDefaultStat = Global.Consts.Battle.Warriors.ResurrectTime.Goblin;
				break;
			}
			case (EWarrior.Orc): {
				fDefaultStat = Global.Consts.Battle.Warriors.ResurrectTime.Orc;
				break;
			}
			case (EWarrior.Mutant): {
				fDefaultStat = Global.Consts.Battle.Warriors.ResurrectTime.Mutant;
				break;
			}
			default:
				return 1f;
		}

		return fDefaultStat;
	}

	/// <summary>
	/// The base health is passed through the WarriorHealth stat. The first GetWarriorData overload
	/// uses this value for a new warrior's HealthMax, so upgrades held at creation time are built
	/// into that record.
	/// </summary>
	public float GetWarriorHealth(EWarrior eWarrior) {

		float fDefaultStat = 0f;
		switch (eWarrior) {
			case (EWarrior.Mercenary): {
				fDefaultStat = Global.Consts.Battle.Warriors.HP.Mercenary;
				break;
			}
			case (EWarrior.Knight): {
				fDefaultStat = Global.Consts.Battle.Warriors.HP.Knight;
				break;
			}
			case (EWarrior.Paladin): {
				fDefaultStat = Global.Consts.Battle.Warriors.HP.Paladin;
				break;
			}
			case (EWarrior.Goblin): {
				fDefaultStat = Global.Consts.Battle.Warriors.HP.Goblin;
				break;
			}
			case (EWarrior.Orc): {
				fDefaultStat = Global.Consts.Battle.Warriors.HP.Orc;
				break;
			}
			case (EWarrior.Mutant): {
				fDefaultStat = Global.Consts.Battle.Warriors.HP.Mutant;
				break;
			}
		}

		// Check the MarketItem of this LevelObj type
		EMarketplaceItem marketItem = Marketplace.GetMarketplaceItem(eWarrior);
		if (marketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, marketItem, EStatType.WarriorHealth);
		}

		return fDefaultStat;
	}

	/// <summary>
	/// GetWarriorDamageMin and GetWarriorDamageMax both use the Damage stat type, so one upgrade
	/// scales both ends of the range with the same multiplier and add. For example, min 10 and max
	/// 20 with multiplier 1.2, level 1 and add 0 become 12 and 24. Warriors not listed return 0
	/// before the marketplace lookup is made.
	/// </summary>
	public float GetWarriorDamageMin(EWarrior eWarrior) {

		float fDefaultStat = 0f;
		switch (eWarrior) {
			case (EWarrior.Mercenary): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.Damage.MercenaryMin;
				break;
			}
			case (EWarrior.Knight): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.Damage.KnightMin;
				break;
			}
			case (EWarrior.Paladin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.Damage.PaladinMin;
				break;
			}
			case (EWarrior.Goblin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.Damage.GoblinMin;
				break;
			}
			case (EWarrior.Orc): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.Damage.OrcMin;
				break;
			}
			case (EWarrior.Mutant): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.Damage.MutantMin;
				break;
			}
			default:
				return 0f;
		}

		// Check the MarketItem of this LevelObj type
		EMarketplaceItem marketItem = Marketplace.GetMarketplaceItem(eWarrior);
		if (marketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, marketItem, EStatType.Damage);
		}

		return fDefaultStat;
	}

	/// <summary>
	/// Mirrors GetWarriorDamageMin but reads the Max constants. The same Damage level applies, so
	/// an additive bonus shifts both ends of the range by the same amount.
	/// </summary>
	public float GetWarriorDamageMax(EWarrior eWarrior) {

		float fDefaultStat = 0f;
		switch (eWarrior) {
			case (EWarrior.Mercenary): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.Damage.MercenaryMax;
				break;
			}
			case (EWarrior.Knight): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.Damage.KnightMax;
				break;
			}
			case (EWarrior.Paladin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.Damage.PaladinMax;
				break;
			}
			case (EWarrior.Goblin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.Damage.GoblinMax;
				break;
			}
			case (EWarrior.Orc): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.Damage.OrcMax;
				break;
			}
			case (EWarrior.Mutant): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.Damage.MutantMax;
				break;
			}
			default:
				return 0f;
		}

		// Check the MarketItem of this LevelObj type
		EMarketplaceItem marketItem = Marketplace.GetMarketplaceItem(eWarrior);
		if (marketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, marketItem, EStatType.Damage);
		}

		return fDefaultStat;
	}

	/// <summary>
	/// The base speed is passed through the WarriorSpeed stat; warriors not listed start from 0.
	/// </summary>
	public float GetWarriorSpeed(EWarrior eWarrior) {

		float fDefaultStat = 0f;
		switch (eWarrior) {
			case (EWarrior.Knight): {
				fDefaultStat = Global.Consts.Battle.Warriors.Speed.Knight;
				break;
			}
			case (EWarrior.Mercenary): {
				fDefaultStat = Global.Consts.Battle.Warriors.Speed.Mercenary;
				break;
			}
			case (EWarrior.Paladin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Speed.Paladin;
				break;
			}
			case (EWarrior.Orc): {
				fDefaultStat = Global.Consts.Battle.Warriors.Speed.Orc;
				break;
			}
			case (EWarrior.Goblin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Speed.Goblin;
				break;
			}
			case (EWarrior.Mutant): {
				fDefaultStat = Global.Consts.Battle.Warriors.Speed.Mutant;
				break;
			}
		}

		// Check the MarketItem of this LevelObj type
		EMarketplaceItem marketItem = Marketplace.GetMarketplaceItem(eWarrior);
		if (marketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, marketItem, EStatType.WarriorSpeed);
		}

		return fDefaultStat;
	}

	/// <summary>
	/// Takes the marketplace item directly instead of an EWarrior, so no Marketplace conversion is
	/// needed. The check against Unknown guards the upgrade-array index. Any other non-warrior item
	/// still reaches GetModifiedItemStat with a base of 0 and the Discount stat.
	/// </summary>
	public float GetWarriorCost(EMarketplaceItem eMarketItem) {
		float fDefaultStat = 0f;
		switch (eMarketItem) {
			case (EMarketplaceItem.Warrior_Mercenary): {
				fDefaultStat = Global.Consts.Battle.Warriors.Cost.Mercenary;
				break;
			}
			case (EMarketplaceItem.Warrior_Knight): {
				fDefaultStat = Global.Consts.Battle.Warriors.Cost.Knight;
				break;
			}
			case (EMarketplaceItem.Warrior_Paladin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Cost.Paladin;
				break;
			}
			case (EMarketplaceItem.Warrior_Goblin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Cost.Goblin;
				break;
			}
			case (EMarketplaceItem.Warrior_Orc): {
				fDefaultStat = Global.Consts.Battle.Warriors.Cost.Orc;
				break;
			}
			case (EMarketplaceItem.Warrior_Mutant): {
				fDefaultStat = Global.Consts.Battle.Warriors.Cost.Mutant;
				break;
			}
		}

		// Check the MarketItem of this LevelObj type
		if (eMarketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, eMarketItem, EStatType.Discount);
		}

		return fDefaultStat;
	}

	//----------------------------------------------------------
	// Enchantments methods

	public float GetEnchantmentDuration(EEnchantment eEnchantment) {
		// The base duration is passed through the EnchantDuration stat of the enchantment's
		// marketplace item; enchantments not listed start from 0.
		float fDefaultStat = 0f;
		switch (eEnchantment) {
			case (EEnchantment.Armour): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Duration.Armour;
				break;
			}
			case (EEnchantment.Repair): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Duration.Repair;
				break;
			}
			case (EEnchantment.Explosives): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Duration.Explosives;
				break;
			}
			case (EEnchantment.DoubleEffort): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Duration.DoubleEffort;
				break;
			}
			case (EEnchantment.PatchUp): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Duration.PatchUp;
				break;
			}
			case (EEnchantment.Fear): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Duration.Fear;
				break;
			}
			case (EEnchantment.Overwork): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Duration.Overwork;
				break;
			}
			case (EEnchantment.Spikes): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Duration.Spikes;
				break;
			}
		}

		// Check the MarketItem of this LevelObj type
		EMarketplaceItem marketItem = Marketplace.GetMarketplaceItem(eEnchantment);
		if (marketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, marketItem, EStatType.EnchantDuration);
		}

		return fDefaultStat;
	}

	/// <summary>
	/// The area comes from the Range constants and is scaled by the EnchantArea stat.
	/// </summary>
	public float GetEnchantmentArea(EEnchantment eEnchantment) {
		float fDefaultStat = 0f;
		switch (eEnchantment) {
			case (EEnchantment.Armour): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Range.Armour;
				break;
			}
			case (EEnchantment.Repair): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Range.Repair;
				break;
			}
			case (EEnchantment.Explosives): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Range.Explosives;
				break;
			}
			case (EEnchantment.DoubleEffort): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Range.DoubleEffort;
				break;
			}
			case (EEnchantment.PatchUp): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Range.PatchUp;
				break;
			}
			case (EEnchantment.Fear): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Range.Fear;
				break;
			}
			case (EEnchantment.Overwork): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Range.Overwork;
				break;
			}
			case (EEnchantment.Spikes): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Range.Spikes;
				break;
			}
		}

		// Check the MarketItem of this LevelObj type
		EMarketplaceItem marketItem = Marketplace.GetMarketplaceItem(eEnchantment);
		if (marketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, marketItem, EStatType.EnchantArea);
		}

		return fDefaultStat;
	}

	/// <summary>
	/// No constant table here: the caller supplies the base effect, and only the EnchantStrength
	/// upgrade is applied. For example, base 30 with multiplier 1.1, level 1 and add 0 gives 33.
	/// </summary>
	public float GetEnchantmentEffect(EEnchantment eEnchantment, float fBaseEffect) {
		// Check the MarketItem of this LevelObj type
		EMarketplaceItem marketItem = Marketplace.GetMarketplaceItem(eEnchantment);
		if (marketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fBaseEffect, marketItem, EStatType.EnchantStrength);
		}

		return fBaseEffect;
	}

	/// <summary>
	/// Same pattern as GetWarriorCost: the marketplace item is used directly, Unknown skips the
	/// upgrade, and the Discount stat lowers the cost constant.
	/// </summary>
	public float GetEnchantmentCost(EMarketplaceItem eMarketItem) {
		float fDefaultStat = 0f;
		switch (eMarketItem) {
			case (EMarketplaceItem.Enchantment_Armour): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Cost.Armour;
				break;
			}
			case (EMarketplaceItem.Enchantment_Repair): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Cost.Repair;
				break;
			}
			case (EMarketplaceItem.Enchantment_Explosives): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Cost.Explosives;
				break;
			}
			case (EMarketplaceItem.Enchantment_Fear): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Cost.Fear;
				break;
			}
			case (EMarketplaceItem.Enchantment_Overwork): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Cost.Overwork;
				break;
			}
			case (EMarketplaceItem.Enchantment_PatchUp): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Cost.PatchUp;
				break;
			}
			case (EMarketplaceItem.Enchantment_DoubleEffort): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Cost.DoubleEffort;
				break;
			}
			case (EMarketplaceItem.Enchantment_Spikes): {
				fDefaultStat = Global.Consts.Battle.Enchantments.Cost.Spikes;
				break;
			}
		}

		// Check the MarketItem of this LevelObj type
		if (eMarketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, eMarketItem, EStatType.Discount);
		}

		return fDefaultStat;
	}

	//----------------------------------------------------------
	// Spells methods

	public float GetSpellDuration(ESpell eSpell) {
		// Spells use the EnchantDuration stat type, the same one as enchantments. The two are told
		// apart only by their marketplace item, whose ItemUpgrade holds the levels.
		float fDefaultStat = 0f;
		switch (eSpell) {
			case (ESpell.Heal): {
				fDefaultStat = Global.Consts.Battle.Spells.Duration.Heal;
				break;
			}
			case (ESpell.Sprint): {
				fDefaultStat = Global.Consts.Battle.Spells.Duration.Sprint;
				break;
			}
			case (ESpell.Might): {
				fDefaultStat = Global.Consts.Battle.Spells.Duration.Might;
				break;
			}
			case (ESpell.Duplicate): {
				fDefaultStat = Global.Consts.Battle.Spells.Duration.Duplicate;
				break;
			}
			case (ESpell.Berserker): {
				fDefaultStat = Global.Consts.Battle.Spells.Duration.Berserker;
				break;
			}
			case (ESpell.StoneSkin): {
				fDefaultStat = Global.Consts.Battle.Spells.Duration.StoneSkin;
				break;
			}
			case (ESpell.Reanimate): {
				fDefaultStat = Global.Consts.Battle.Spells.Duration.Reanimate;
				break;
			}
			case (ESpell.Invisibility): {
				fDefaultStat = Global.Consts.Battle.Spells.Duration.Invisibility;
				break;
			}
		}

		// Check the MarketItem of this LevelObj type
		EMarketplaceItem marketItem = Marketplace.GetMarketplaceItem(eSpell);
		if (marketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, marketItem, EStatType.EnchantDuration);
		}

		return fDefaultStat;
	}

	/// <summary>
	/// The spell area comes from the Range constants and, like enchantments, is scaled through
	/// EnchantArea.
	/// </summary>
	public float GetSpellArea(ESpell eSpell) {
		float fDefaultStat = 0f;
		switch (eSpell) {
			case (ESpell.Heal): {
				fDefaultStat = Global.Consts.Battle.Spells.Range.Heal;
				break;
			}
			case (ESpell.Sprint): {
				fDefaultStat = Global.Consts.Battle.Spells.Range.Sprint;
				break;
			}
			case (ESpell.Might): {
				fDefaultStat = Global.Consts.Battle.Spells.Range.Might;
				break;
			}
			case (ESpell.Duplicate): {
				fDefaultStat = Global.Consts.Battle.Spells.Range.Duplicate;
				break;
			}
			case (ESpell.Berserker): {
				fDefaultStat = Global.Consts.Battle.Spells.Range.Berserker;
				break;
			}
			case (ESpell.StoneSkin): {
				fDefaultStat = Global.Consts.Battle.Spells.Range.StoneSkin;
				break;
			}
			case (ESpell.Reanimate): {
				fDefaultStat = Global.Consts.Battle.Spells.Range.Reanimate;
				break;
			}
			case (ESpell.Invisibility): {
				fDefaultStat = Global.Consts.Battle.Spells.Range.Invisibility;
				break;
			}
		}

		// Check the MarketItem of this LevelObj type
		EMarketplaceItem marketItem = Marketplace.GetMarketplaceItem(eSpell);
		if (marketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, marketItem, EStatType.EnchantArea);
		}

		return fDefaultStat;
	}

	/// <summary>
	/// Only Heal and Sprint have a base effect, and Sprint's is a run-speed multiplier. Other
	/// spells start from 0, so the EnchantStrength upgrade can add only its additive part to them.
	/// </summary>
	public float GetSpellBaseEffect(ESpell eSpell) {
		float fDefaultStat = 0f;
		switch (eSpell) {
			case (ESpell.Heal): {
				fDefaultStat = Global.Consts.Battle.Spells.Effect.Heal;
				break;
			}
			case (ESpell.Sprint): {
				fDefaultStat = Global.Consts.Battle.Spells.Effect.SprintRunSpeedMult;
				break;
			}
		}

		// Check the MarketItem of this LevelObj type
		EMarketplaceItem marketItem = Marketplace.GetMarketplaceItem(eSpell);
		if (marketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, marketItem, EStatType.EnchantStrength);
		}

		return fDefaultStat;
	}

	/// <summary>
	/// Same pattern as GetWarriorCost and GetEnchantmentCost, using the spell cost constants and
	/// the Discount stat.
	/// </summary>
	public float GetSpellCost(EMarketplaceItem eMarketItem) {
		float fDefaultStat = 0f;
		switch (eMarketItem) {
			case (EMarketplaceItem.Spell_Heal): {
				fDefaultStat = Global.Consts.Battle.Spells.Cost.Heal;
				break;
			}
			case (EMarketplaceItem.Spell_Sprint): {
				fDefaultStat = Global.Consts.Battle.Spells.Cost.Sprint;
				break;
			}
			case (EMarketplaceItem.Spell_Might): {
				fDefaultStat = Global.Consts.Battle.Spells.Cost.Might;
				break;
			}
			case (EMarketplaceItem.Spell_Duplicate): {
				fDefaultStat = Global.Consts.Battle.Spells.Cost.Duplicate;
				break;
			}
			case (EMarketplaceItem.Spell_Berserker): {
				fDefaultStat = Global.Consts.Battle.Spells.Cost.Berserker;
				break;
			}
			case (EMarketplaceItem.Spell_StoneSkin): {
				fDefaultStat = Global.Consts.Battle.Spells.Cost.StoneSkin;
				break;
			}
			case (EMarketplaceItem.Spell_Reanimate): {
				fDefaultStat = Global.Consts.Battle.Spells.Cost.Reanimate;
				break;
			}
			case (EMarketplaceItem.Spell_Invisibility): {
				fDefaultStat = Global.Consts.Battle.Spells.Cost.Invisibility;
				break;
			}
		}

		// Check the MarketItem of this LevelObj type
		if (eMarketItem != EMarketplaceItem.Unknown) {
			return GetModifiedItemStat(fDefaultStat, eMarketItem, EStatType.Discount);
		}

		return fDefaultStat;
	}

	//-----------------------------------------------

	public float GetConstructionTime(ELevelObj eBuilding) {
		// Construction time is a plain constant with no upgrade applied. MainCamp, Castle and any
		// other object not listed get BuildTime.Default.
		switch (eBuilding) {
			case ELevelObj.SlavesCage:
				return Global.Consts.Battle.LevelObjs.BuildTime.SlavesCage;

			case ELevelObj.Slaughterhouse:
				return Global.Consts.Battle.LevelObjs.BuildTime.Slaughterhouse;

			case ELevelObj.ScoutTower:
				return Global.Consts.Battle.LevelObjs.BuildTime.ScoutTower;

			case ELevelObj.PoisonTower:
				return Global.Consts.Battle.LevelObjs.BuildTime.PoisonTower;

			case ELevelObj.Cottage:
				return Global.Consts.Battle.LevelObjs.BuildTime.Cottage;

			case ELevelObj.Temple:
				return Global.Consts.Battle.LevelObjs.BuildTime.Temple;

			case ELevelObj.GuardTower:
				return Global.Consts.Battle.LevelObjs.BuildTime.GuardTower;

			case ELevelObj.CannonTower:
				return Global.Consts.Battle.LevelObjs.BuildTime.CanonTower;

			default:
				return Global.Consts.Battle.LevelObjs.BuildTime.Default;
		}
	}

	/// <summary>
	/// BuildingPlace has its own height here, while objects not listed, such as Prop, use
	/// Height.Default.
	/// </summary>
	public float GetLevelObjHeight(ELevelObj eLevelObj) {
		switch (eLevelObj) {
			case (ELevelObj.BuildingPlace):
				return Global.Consts.Battle.LevelObjs.Height.BuildingPlace;

			case (ELevelObj.MainCamp):
				return Global.Consts.Battle.LevelObjs.Height.MainCamp;

			case (ELevelObj.SlavesCage):
				return Global.Consts.Battle.LevelObjs.Height.SlavesCage;

			case (ELevelObj.Slaughterhouse):
				return Global.Consts.Battle.LevelObjs.Height.Slaughterhouse;

			case (ELevelObj.ScoutTower):
				return Global.Consts.Battle.LevelObjs.Height.ScoutTower;

			case (ELevelObj.PoisonTower):
				return Global.Consts.Battle.LevelObjs.Height.PoisonTower;

			case (ELevelObj.Castle):
				return Global.Consts.Battle.LevelObjs.Height.Castle;

			case (ELevelObj.Cottage):
				return Global.Consts.Battle.LevelObjs.Height.Cottage;

			case (ELevelObj.Temple):
				return Global.Consts.Battle.LevelObjs.Height.Temple;

			case (ELevelObj.GuardTower):
				return Global.Consts.Battle.LevelObjs.Height.GuardTower;

			case (ELevelObj.CannonTower):
				return Global.Consts.Battle.LevelObjs.Height.CannonTower;

			default:
				return Global.Consts.Battle.LevelObjs.Height.Default;
		}
	}

	/// <summary>
	/// Gold is paid only for destroyed Chaos-side objects. The upgraded cost from GetBuildingCost
	/// is multiplied by the level and by GoldOnDestructionCostMult, then rounded. For example, cost
	/// 120, level 2 and multiplier 0.25 give 60. Mathf.RoundToInt sends halves to the even integer,
	/// so 2.5 becomes 2. Objects on other sides return 0.
	/// </summary>
	public int GetLevelObjGoldOnDestruction(ELevelObj eLevelObj, int nLevel) {
		int nDeathReward = 0;

		ESide eSide = GetLevelObjSide(eLevelObj);
		if (eSide == ESide.Chaos) {
			float fCostTotal = GetBuildingCost(eLevelObj) * nLevel;
			nDeathReward = Mathf.RoundToInt(fCostTotal * Global.Consts.Battle.LevelObjs.GoldOnDestructionCostMult);
		}

		return nDeathReward;
	}

	/// <summary>
	/// The mirror of GetLevelObjGoldOnDestruction: only Order-side objects give food, using
	/// FoodOnDestructionCostMult, and other sides return 0.
	/// </summary>
	public int GetLevelObjFoodOnDestruction(ELevelObj eLevelObj, int nLevel) {
		int nDeathReward = 0;

		ESide eSide = GetLevelObjSide(eLevelObj);
		if (eSide == ESide.Order) {
			float fCostTotal = GetBuildingCost(eLevelObj) * nLevel;
			nDeathReward = Mathf.RoundToInt(fCostTotal * Global.Consts.Battle.LevelObjs.FoodOnDestructionCostMult);
		}

		return nDeathReward;
	}

	//-----------------------------------------------

	public float GetWarriorDefaultHeight(EWarrior eWarrior) {
		// Returns the per-warrior height constant; warriors not listed return 0.
		switch (eWarrior) {
			case (EWarrior.Mercenary):
				return Global.Consts.Battle.Warriors.Height.Mercenary;

			case (EWarrior.Knight):
				return Global.Consts.Battle.Warriors.Height.Knight;

			case (EWarrior.Paladin):
				return Global.Consts.Battle.Warriors.Height.Paladin;

			case (EWarrior.Goblin):
				return Global.Consts.Battle.Warriors.Height.Goblin;

			case (EWarrior.Orc):
				return Global.Consts.Battle.Warriors.Height.Orc;

			case (EWarrior.Mutant):
				return Global.Consts.Battle.Warriors.Height.Mutant;

			default:
				return 0f;
		}
	}

	/// <summary>
	/// Static, with no upgrade applied. Only the six armed objects have a projectile speed, and the
	/// rest return 0.
	/// </summary>
	public static float GetProjectileSpeed(ELevelObj eLevelObj) {
		switch (eLevelObj) {
			case (ELevelObj.Castle):
				return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.Castle;

			case (ELevelObj.GuardTower):
				return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.GuardTower;

			case (ELevelObj.CannonTower):
				return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.CannonTower;

			case (ELevelObj.MainCamp):
				return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.MainCamp;

			case (ELevelObj.ScoutTower):
				return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.ScoutTower;

			case (ELevelObj.PoisonTower):
				return Global.Consts.Battle.LevelObjs.Weapons.ProjectileSpeed.PoisonTower;

			default:
				return 0f;
		}
	}

	/// <summary>
	/// Static, so it can be used without a manager. Warriors not listed keep 0.
	/// </summary>
	public static float GetWarriorMass(EWarrior eWarrior) {
		float fDefaultStat = 0f;
		switch (eWarrior) {
			case (EWarrior.Knight): {
				fDefaultStat = Global.Consts.Battle.Warriors.Mass.Knight;
				break;
			}
			case (EWarrior.Mercenary): {
				fDefaultStat = Global.Consts.Battle.Warriors.Mass.Mercenary;
				break;
			}
			case (EWarrior.Paladin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Mass.Paladin;
				break;
			}
			case (EWarrior.Orc): {
				fDefaultStat = Global.Consts.Battle.Warriors.Mass.Orc;
				break;
			}
			case (EWarrior.Goblin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Mass.Goblin;
				break;
			}
			case (EWarrior.Mutant): {
				fDefaultStat = Global.Consts.Battle.Warriors.Mass.Mutant;
				break;
			}
		}

		return fDefaultStat;
	}

	/// <summary>
	/// Plain per-warrior constants without upgrades; warriors not listed get 0.
	/// </summary>
	public float GetWarriorNormalAttackDuration(EWarrior eWarrior) {
		float fDefaultStat = 0f;
		switch (eWarrior) {
			case (EWarrior.Knight): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration.Knight;
				break;
			}
			case (EWarrior.Mercenary): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration.Mercenary;
				break;
			}
			case (EWarrior.Paladin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration.Paladin;
				break;
			}
			case (EWarrior.Orc): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration.Orc;
				break;
			}
			case (EWarrior.Goblin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration.Goblin;
				break;
			}
			case (EWarrior.Mutant): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.NormalAttackDuration.Mutant;
				break;
			}
		}

		return fDefaultStat;
	}

	/// <summary>
	/// Same shape as GetWarriorNormalAttackDuration, but reads the RareAttackDuration constants.
	/// </summary>
	public float GetWarriorRareAttackDuration(EWarrior eWarrior) {
		float fDefaultStat = 0f;
		switch (eWarrior) {
			case (EWarrior.Knight): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Knight;
				break;
			}
			case (EWarrior.Mercenary): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Mercenary;
				break;
			}
			case (EWarrior.Paladin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Paladin;
				break;
			}
			case (EWarrior.Orc): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Orc;
				break;
			}
			case (EWarrior.Goblin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Goblin;
				break;
			}
			case (EWarrior.Mutant): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.RareAttackDuration.Mutant;
				break;
			}
		}

		return fDefaultStat;
	}

	/// <summary>
	/// Reads the NormalHitAtPhase constant for the warrior, with no upgrade; warriors not listed
	/// get 0.
	/// </summary>
	public float GetWarriorNormalHitAtPhase(EWarrior eWarrior) {
		float fDefaultStat = 0f;
		switch (eWarrior) {
			case (EWarrior.Knight): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase.Knight;
				break;
			}
			case (EWarrior.Mercenary): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase.Mercenary;
				break;
			}
			case (EWarrior.Paladin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase.Paladin;
				break;
			}
			case (EWarrior.Orc): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase.Orc;
				break;
			}
			case (EWarrior.Goblin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase.Goblin;
				break;
			}
			case (EWarrior.Mutant): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.NormalHitAtPhase.Mutant;
				break;
			}
		}

		return fDefaultStat;
	}

	/// <summary>
	/// Same shape as GetWarriorNormalHitAtPhase, but for the RareHitAtPhase constants.
	/// </summary>
	public float GetWarriorRareHitAtPhase(EWarrior eWarrior) {
		float fDefaultStat = 0f;
		switch (eWarrior) {
			case (EWarrior.Knight): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Knight;
				break;
			}
			case (EWarrior.Mercenary): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Mercenary;
				break;
			}
			case (EWarrior.Paladin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Paladin;
				break;
			}
			case (EWarrior.Orc): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Orc;
				break;
			}
			case (EWarrior.Goblin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Goblin;
				break;
			}
			case (EWarrior.Mutant): {
				fDefaultStat = Global.Consts.Battle.Warriors.Weapons.RareHitAtPhase.Mutant;
				break;
			}
		}

		return fDefaultStat;
	}

	/// <summary>
	/// A per-warrior chance constant with no upgrade; warriors not listed get 0.
	/// </summary>
	public float GetWarriorNormalChangeTargetChance(EWarrior eWarrior) {
		float fDefaultStat = 0f;
		switch (eWarrior) {
			case (EWarrior.Knight): {
				fDefaultStat = Global.Consts.Battle.Warriors.NormalChangeTargetChance.Knight;
				break;
			}
			case (EWarrior.Mercenary): {
				fDefaultStat = Global.Consts.Battle.Warriors.NormalChangeTargetChance.Mercenary;
				break;
			}
			case (EWarrior.Paladin): {
				fDefaultStat = Global.Consts.Battle.Warriors.NormalChangeTargetChance.Paladin;
				break;
			}
			case (EWarrior.Orc): {
				fDefaultStat = Global.Consts.Battle.Warriors.NormalChangeTargetChance.Orc;
				break;
			}
			case (EWarrior.Goblin): {
				fDefaultStat = Global.Consts.Battle.Warriors.NormalChangeTargetChance.Goblin;
				break;
			}
			case (EWarrior.Mutant): {
				fDefaultStat = Global.Consts.Battle.Warriors.NormalChangeTargetChance.Mutant;
				break;
			}
		}

		return fDefaultStat;
	}

	/// <summary>
	/// A per-warrior chance constant read the same way as GetWarriorNormalChangeTargetChance;
	/// warriors not listed get 0.
	/// </summary>
	public float GetWarriorTargetAttackChance(EWarrior eWarrior) {
		float fDefaultStat = 0f;
		switch (eWarrior) {
			case (EWarrior.Knight): {
				fDefaultStat = Global.Consts.Battle.Warriors.TargetAttackChance.Knight;
				break;
			}
			case (EWarrior.Mercenary): {
				fDefaultStat = Global.Consts.Battle.Warriors.TargetAttackChance.Mercenary;
				break;
			}
			case (EWarrior.Paladin): {
				fDefaultStat = Global.Consts.Battle.Warriors.TargetAttackChance.Paladin;
				break;
			}
			case (EWarrior.Orc): {
				fDefaultStat = Global.Consts.Battle.Warriors.TargetAttackChance.Orc;
				break;
			}
			case (EWarrior.Goblin): {
				fDefaultStat = Global.Consts.Battle.Warriors.TargetAttackChance.Goblin;
				break;
			}
			case (EWarrior.Mutant): {
				fDefaultStat = Global.Consts.Battle.Warriors.TargetAttackChance.Mutant;
				break;
			}
		}

		return fDefaultStat;
	}

	/// <summary>
	/// Only Mercenary, Knight and Paladin have entries, so Goblin, Orc, Mutant and unknown warriors
	/// get 0.
	/// </summary>
	public float GetWarriorFearChangeTargetChance(EWarrior eWarrior) {
		float fDefaultStat = 0f;
		switch (eWarrior) {
			case (EWarrior.Mercenary): {
				fDefaultStat = Global.Consts.Battle.Warriors.FearChangeTargetChance.Mercenary;
				break;
			}
			case (EWarrior.Knight): {
				fDefaultStat = Global.Consts.Battle.Warriors.FearChangeTargetChance.Knight;
				break;
			}
			case (EWarrior.Paladin): {
				fDefaultStat = Global.Consts.Battle.Warriors.FearChangeTargetChance.Paladin;
				break;
			}
		}

		return fDefaultStat;
	}

	/// <summary>
	/// Static, so the first GetWarriorData overload can call it through the class name to set
	/// ExperienceMax. Warriors not listed use LevelUpExperience.Default rather than 0.
	/// </summary>
	public static int GetWarriorLevelUpExperience(EWarrior eWarrior) {
		int nExpMax = 0;
		switch (eWarrior) {
			case (EWarrior.Knight): {
				nExpMax = Global.Consts.Battle.Warriors.LevelUpExperience.Knight;
				break;
			}
			case (EWarrior.Mercenary): {
				nExpMax = Global.Consts.Battle.Warriors.LevelUpExperience.Mercenary;
				break;
			}
			case (EWarrior.Paladin): {
				nExpMax = Global.Consts.Battle.Warriors.LevelUpExperience.Paladin;
				break;
			}
			case (EWarrior.Orc): {
				nExpMax = Global.Consts.Battle.Warriors.LevelUpExperience.Orc;
				break;
			}
			case (EWarrior.Goblin): {
				nExpMax = Global.Consts.Battle.Warriors.LevelUpExperience.Goblin;
				break;
			}
			case (EWarrior.Mutant): {
				nExpMax = Global.Consts.Battle.Warriors.LevelUpExperience.Mutant;
				break;
			}
			default:
				nExpMax = Global.Consts.Battle.Warriors.LevelUpExperience.Default;
				break;
		}

		return nExpMax;
	}

	/// <summary>
	/// Only Mercenary, Knight and Paladin have their own values; every other warrior gets
	/// FoodOnKill.Default.
	/// </summary>
	public int GetWarriorFoodOnKill(EWarrior eWarrior) {
		int nResource = 0;
		switch (eWarrior) {
			case (EWarrior.Mercenary):
				nResource = Global.Consts.Battle.Warriors.FoodOnKill.Mercenary;
				break;

			case (EWarrior.Knight):
				nResource = Global.Consts.Battle.Warriors.FoodOnKill.Knight;
				break;

			case (EWarrior.Paladin):
				nResource = Global.Consts.Battle.Warriors.FoodOnKill.Paladin;
				break;

			default:
				nResource = Global.Consts.Battle.Warriors.FoodOnKill.Default;
				break;
		}

		return nResource;
	}

	/// <summary>
	/// Only Goblin, Orc and Mutant have their own values; every other warrior gets
	/// FaithOnKill.Default.
	/// </summary>
	public int GetWarriorFaithOnKill(EWarrior eWarrior) {
		int nResource = 0;
		switch (eWarrior) {
			case (EWarrior.Goblin):
				nResource = Global.Consts.Battle.Warriors.FaithOnKill.Goblin;
				break;

			case (EWarrior.Orc):
				nResource = Global.Consts.Battle.Warriors.FaithOnKill.Orc;
				break;

			case (EWarrior.Mutant):
				nResource = Global.Consts.Battle.Warriors.FaithOnKill.Mutant;
				break;

			default:
				nResource = Global.Consts.Battle.Warriors.FaithOnKill.Default;
				break;
		}

		return nResource;
	}

	/// <summary>
	/// Only Goblin, Orc and Mutant have their own values, and the rest fall back to
	/// GoldOnKill.Default. The result is read straight from the constant.
	/// </summary>
	public int GetWarriorGoldOnKill(EWarrior eWarrior, int nLevel) {
		int nResource = 0;
		switch (eWarrior) {
			case (EWarrior.Goblin):
				nResource = Global.Consts.Battle.Warriors.GoldOnKill.Goblin;
				break;

			case (EWarrior.Orc):
				nResource = Global.Consts.Battle.Warriors.GoldOnKill.Orc;
				break;

			case (EWarrior.Mutant):
				nResource = Global.Consts.Battle.Warriors.GoldOnKill.Mutant;
				break;

			default:
				nResource = Global.Consts.Battle.Warriors.GoldOnKill.Default;
				break;
		}

		return nResource;
	}

	/// <summary>
	/// Builds the record for a newly created warrior: level 1, zero experience, level-up experience
	/// from the static table, full health at the upgraded maximum, no poison, and not summoned.
	/// </summary>
	public WarriorInBuilding GetWarriorData(EWarrior eWarrior, LevelObjModel home) {
		WarriorInBuilding data = new WarriorInBuilding();
		data.Warrior = eWarrior;
		data.Level = 1;
		data.ExperienceNow = 0;
		data.ExperienceMax = ItemDataManager.GetWarriorLevelUpExperience(eWarrior);
		// Health is read once, at creation time, and stored as a float in the record. Later health
		// upgrades therefore do not change this record's maximum.
		data.HealthMax = GetWarriorHealth(eWarrior);
		data.HealthNow = data.HealthMax;
		data.Home = home;
		data.PoisonDamage = 0f;

		// Saveable
		data.Summoned = false;

		return data;
	}

	/// <summary>
	/// Takes a snapshot of a live WarriorModel. Level, experience, home and poison come from
	/// warrior.Soul, while health and Summoned come from the model itself, so warrior.Soul must be
	/// set or this throws NullReferenceException.
	/// </summary>
	public WarriorInBuilding GetWarriorData(WarriorModel warrior) {
		WarriorInBuilding data = new WarriorInBuilding();
		data.Warrior = warrior.Warrior;
		data.Level = warrior.Soul.Level;
		data.ExperienceNow = warrior.Soul.ExperienceNow;
		data.ExperienceMax = warrior.Soul.ExperienceMax;
		data.HealthMax = warrior.HealthMax;
		data.HealthNow = warrior.HealthNow;
		data.Home = warrior.Soul.Home;
		data.PoisonDamage = warrior.Soul.PoisonDamage;

		// Saveable
		data.Summoned = warrior.Summoned;

		return data;
	}

	//-----------------------------------------------
	// Marketplace
	public float GetItemPriceForAI(EMarketplaceItem eItem, ref EBattleResource reGameResource) {

		// Picks the cost getter and the resource by item group. The Cottage, Temple, GuardTower
		// and CannonTower buildings cost gold, and the other four buildings cost food. Goblin, Orc
		// and Mutant cost food, while Mercenary, Knight and Paladin cost gold. The first four
		// enchantments cost faith and the last four cost blood. Items not listed, such as spells,
		// give price 0 and leave reGameResource unchanged, so the caller's initial value comes
		// back.
		float fPrice = 0f;
		switch (eItem) {
			// Buildings
			case (EMarketplaceItem.Building_Cottage):
			case (EMarketplaceItem.Building_Temple):
			case (EMarketplaceItem.Building_GuardTower):
			case (EMarketplaceItem.Building_CannonTower): {
					// Marketplace converts the marketplace item back to its ELevelObj, so the
					// building price includes any Discount upgrade applied by GetBuildingCost.
					fPrice = GetBuildingCost(Marketplace.GetLevelObjType(eItem));
					reGameResource = EBattleResource.Gold;

					break;
				}
			case (EMarketplaceItem.Building_Slaughterhouse):
			case (EMarketplaceItem.Building_SlavesCage):
			case (EMarketplaceItem.Building_ScoutTower):
			case (EMarketplaceItem.Building_PoisonTower): {
					fPrice = GetBuildingCost(Marketplace.GetLevelObjType(eItem));
					reGameResource = EBattleResource.Food;

					break;
				}

			// Warriors
			case (EMarketplaceItem.Warrior_Goblin):
			case (EMarketplaceItem.Warrior_Orc):
			case (EMarketplaceItem.Warrior_Mutant): {
					fPrice = GetWarriorCost(eItem);
					reGameResource = EBattleResource.Food;

					break;
				}
			case (EMarketplaceItem.Warrior_Mercenary):
			case (EMarketplaceItem.Warrior_Knight):
			case (EMarketplaceItem.Warrior_Paladin): {
					fPrice = GetWarriorCost(eItem);
					reGameResource = EBattleResource.Gold;

					break;
				}

			// Enchant
			case (EMarketplaceItem.Enchantment_Armour):
			case (EMarketplaceItem.Enchantment_Repair):
			case (EMarketplaceItem.Enchantment_Explosives):
			case (EMarketplaceItem.Enchantment_DoubleEffort): {
					fPrice = GetEnchantmentCost(eItem);
					reGameResource = EBattleResource.Faith;

					break;
				}
			case (EMarketplaceItem.Enchantment_PatchUp):
			case (EMarketplaceItem.Enchantment_Fear):
			case (EMarketplaceItem.Enchantment_Overwork):
			case (EMarketplaceItem.Enchantment_Spikes): {
					fPrice = GetEnchantmentCost(eItem);
					reGameResource = EBattleResource.Blood;

					break;
				}
		}

		// The price is rounded to an int and then stored back as a float, so fractions are dropped
		// from the result. For example, 162.4 becomes 162, and 148.5 becomes 148 because halves go
		// to the even integer.
		float fRoundPrice = Mathf.RoundToInt(fPrice);
		return fRoundPrice;
	}

	//-----------------------------------------------
	// Static Methods
	public static ESide GetWarriorSide(EWarrior eWarrior) {
		// The three warriors Mercenary, Knight and Paladin belong to Order, and Goblin, Orc and
		// Mutant belong to Chaos. Anything else is Unknown.
		ESide eSide = ESide.Unknown;
		switch (eWarrior) {
			case (EWarrior.Mercenary):
			case (EWarrior.Knight):
			case (EWarrior.Paladin):
				eSide = ESide.Order;
				break;

			case (EWarrior.Goblin):
			case (EWarrior.Orc):
			case (EWarrior.Mutant):
				eSide = ESide.Chaos;
				break;

			default:
				eSide = ESide.Unknown;
				break;
		}

		return eSide;
	}

	/// <summary>
	/// Enchantments not in the switch keep the initial Unknown side.
	/// </summary>
	public static ESide GetEnchantSide(EEnchantment eEnchantment) {
		ESide eSide = ESide.Unknown;
		switch (eEnchantment) {
			case (EEnchantment.Armour):
			case (EEnchantment.Repair):
			case (EEnchantment.Explosives):
			case (EEnchantment.DoubleEffort):
				eSide = ESide.Order;
				break;

			case (EEnchantment.PatchUp):
			case (EEnchantment.Fear):
			case (EEnchantment.Overwork):
			case (EEnchantment.Spikes):
				eSide = ESide.Chaos;
				break;
		}

		return eSide;
	}

	/// <summary>
	/// BuildingPlace is set to Unknown explicitly, and objects not listed, such as Prop, also stay
	/// Unknown. The destruction-reward methods rely on this, so those objects give no gold or food.
	/// </summary>
	public static ESide GetLevelObjSide(ELevelObj eLevelObj) {
		ESide eSide = ESide.Unknown;
		switch (eLevelObj) {
			case (ELevelObj.BuildingPlace):
				eSide = ESide.Unknown;
				break;

			case (ELevelObj.Castle):
			case (ELevelObj.Cottage):
			case (ELevelObj.Temple):
			case (ELevelObj.GuardTower):
			case (ELevelObj.CannonTower):
				eSide = ESide.Order;
				break;

			case (ELevelObj.MainCamp):
			case (ELevelObj.Slaughterhouse):
			case (ELevelObj.SlavesCage):
			case (ELevelObj.ScoutTower):
			case (ELevelObj.PoisonTower):
				eSide = ESide.Chaos;
				break;
		}

		return eSide;
	}

	/// <summary>
	/// Swaps Order and Chaos. Unknown, or any other side, maps to Unknown rather than to one of the
	/// two.
	/// </summary>
	public static ESide GetEnemySide(ESide eSide) {
		switch (eSide) {
			case ESide.Order:
				return ESide.Chaos;
			case ESide.Chaos:
				return ESide.Order;
			default:
				return ESide.Unknown;
		}
	}

	/// <summary>
	/// Heal, Sprint, Might and Duplicate are Order spells, and Berserker, StoneSkin, Reanimate and
	/// Invisibility are Chaos spells. Anything else falls through to Unknown.
	/// </summary>
	public static ESide GetSpellSide(ESpell eSpell) {
		switch (eSpell) {
			case ESpell.Heal:
			case ESpell.Sprint:
			case ESpell.Might:
			case ESpell.Duplicate:
				return ESide.Order;

			case ESpell.Berserker:
			case ESpell.StoneSkin:
			case ESpell.Reanimate:
			case ESpell.Invisibility:
				return ESide.Chaos;
		}

		return ESide.Unknown;
	}

	/// <summary>
	/// MainCamp, Slaughterhouse, Castle, Cottage and Temple return Production. SlavesCage,
	/// ScoutTower, PoisonTower, GuardTower and CannonTower return Defense. BuildingPlace has its
	/// own type, and Prop and anything not listed return Unknown.
	/// </summary>
	public static ELevelObjType GetLevelObjType(ELevelObj eLevelObj) {
		switch (eLevelObj) {
			case (ELevelObj.BuildingPlace):
				return ELevelObjType.BuildingPlace;

			// Production
			case (ELevelObj.MainCamp):
			case (ELevelObj.Slaughterhouse):
				return ELevelObjType.Production;

			// Troops / Warriors
			case (ELevelObj.SlavesCage):
			case (ELevelObj.ScoutTower):
			case (ELevelObj.PoisonTower):
				return ELevelObjType.Defense;

			//Castle
			case (ELevelObj.Castle):
			case (ELevelObj.Cottage):
			case (ELevelObj.Temple):
				return ELevelObjType.Production;

			// Defense
			case (ELevelObj.GuardTower):
			case (ELevelObj.CannonTower):
				return ELevelObjType.Defense;

			// Props
			case (ELevelObj.Prop):
				return ELevelObjType.Unknown; // Props doesn't belong to ELevelObjType
		}

		return ELevelObjType.Unknown;
	}

	// Used to set boundingRadius
	public static float GetBoundingRadius(ELevelObj eLevelObj, ESide eSide, float fRadius) {
		// MainCamp, Castle and Prop keep the radius the caller passes in. Every other object uses
		// its side's maximum building radius, and Chaos is used for any side that is not Order.
		// Half of a scaled warrior radius is then added to either value.
		float fBoundingRadius = 0f;
		if (eLevelObj == ELevelObj.MainCamp ||
			eLevelObj == ELevelObj.Castle ||
			eLevelObj == ELevelObj.Prop) {
			// Special building with large sizes or idle cannot be averaged.
			fBoundingRadius = fRadius;
		} else {
			// Common normal building sizes
			fBoundingRadius = (eSide == ESide.Order) ?
				Global.Consts.Battle.LevelObjs.MaxOrderBuildingRadius :
				Global.Consts.Battle.LevelObjs.MaxChaosBuildingRadius;
		}

		// At least, a building always bounds X warriors in the order corner. 
		float fRaidiusBoundingWarrior = 0f;
		// Scans the integers 0 to 5 cast to EWarrior and keeps the largest default radius. Values
		// that match no warrior case return 0 from GetWarriorDefaultRadius and cannot raise the
		// maximum.
		for (int i = 0; i < 6; ++i) {
			if (fRaidiusBoundingWarrior <= GetWarriorDefaultRadius((EWarrior)i)) {
				fRaidiusBoundingWarrior = GetWarriorDefaultRadius((EWarrior)i);
			}
		}
		// The largest radius is enlarged by 1 + (ScaleMult − 1) × 3. With ScaleMult 1.1 that
		// factor is 1.3, so a largest radius of 0.5 becomes 0.65, and half of it, 0.325, is added
		// below. For example, a Castle passed with radius 4 ends at 4.325.
		fRaidiusBoundingWarrior *= 1f + (Global.Consts.Battle.Warriors.LevelUp.ScaleMult - 1f) * 3; //avg scale
		fBoundingRadius += (fRaidiusBoundingWarrior / 2);

		return fBoundingRadius;
	}

	/// <summary>
	/// Returns the per-warrior radius constant; values that match no warrior return 0, which
	/// GetBoundingRadius depends on when scanning indexes.
	/// </summary>
	public static float GetWarriorDefaultRadius(EWarrior eWarrior) {
		switch (eWarrior) {
			case (EWarrior.Mercenary):
				return Global.Consts.Battle.Warriors.Radius.Mercenary;

			case (EWarrior.Knight):
				return Global.Consts.Battle.Warriors.Radius.Knight;

			case (EWarrior.Paladin):
				return Global.Consts.Battle.Warriors.Radius.Paladin;

			case (EWarrior.Goblin):
				return Global.Consts.Battle.Warriors.Radius.Goblin;

			case (EWarrior.Orc):
				return Global.Consts.Battle.Warriors.Radius.Orc;

			case (EWarrior.Mutant):
				return Global.Consts.Battle.Warriors.Radius.Mutant;

			default:
				return 0f;
		}
	}


	/// <summary>
	/// Static scale constant with no upgrade; warriors not listed get 0.
	/// </summary>
	public static float GetWarriorScale(EWarrior eWarrior) {
		float fDefaultStat = 0f;
		switch (eWarrior) {
			case (EWarrior.Knight): {
				fDefaultStat = Global.Consts.Battle.Warriors.Scale.Knight;
				break;
			}
			case (EWarrior.Mercenary): {
				fDefaultStat = Global.Consts.Battle.Warriors.Scale.Mercenary;
				break;
			}
			case (EWarrior.Paladin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Scale.Paladin;
				break;
			}
			case (EWarrior.Orc): {
				fDefaultStat = Global.Consts.Battle.Warriors.Scale.Orc;
				break;
			}
			case (EWarrior.Goblin): {
				fDefaultStat = Global.Consts.Battle.Warriors.Scale.Goblin;
				break;
			}
			case (EWarrior.Mutant): {
				fDefaultStat = Global.Consts.Battle.Warriors.Scale.Mutant;
				break;
			}
		}

		return fDefaultStat;
	}

	// Warrior Level

	public static int GetWarriorEffectiveLevel(int nLevel) {
		// Only a level equal to LevelCap is raised by one; with a cap of 4, levels 1 to 3 stay as
		// they are and level 4 counts as 5.
		int nResult = (nLevel == Global.Consts.Battle.Warriors.LevelCap) ?
						nLevel + 1 : nLevel;
		return nResult;
	}

	/// <summary>
	/// Raises DeathRewardMult to the effective level minus one. With a multiplier of 1.5 and a cap
	/// of 4, level 1 gives 1, level 2 gives 1.5, level 3 gives 2.25, and level 4 counts as 5 and
	/// gives 1.5 ^ 4 = 5.0625.
	/// </summary>
	public static float GetWarriorDeathRewardMult(int nLevel) {
		int nEffective = GetWarriorEffectiveLevel(nLevel);
		float fResult = Mathf.Pow(Global.Consts.Battle.Warriors.LevelUp.DeathRewardMult, nEffective - 1);

		return fResult;
	}
	//-----------------------------------------------
}
