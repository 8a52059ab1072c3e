/*
 * Holds the upgrade tree for one marketplace item as parallel lists, where index i of every Stat
 * list refers to the same stat. The constructor creates the empty lists and then SetupItem fills
 * them from the item enum, choosing one of four item families or a fallback. Each family gets four
 * stats with five levels each. The getters find a stat's index by a linear search over StatTypes
 * and then read that index's per-level array, so every lookup depends on all lists being filled in
 * the same order. The unlock costs are single values set by the same switch.
 */
using UnityEngine;
using System.Collections.Generic;
public class ItemUpgrade
{
	public string Name;
	public List<string> StatNames;
	public List<string> StatDescriptions;
	/// <summary>
	/// This is the key for every lookup. The first entry with a matching type wins, and its
	/// position is the index into every other Stat list.
	/// </summary>
	public List<EStatType> StatTypes;
	/// <summary>
	/// Each array holds one value per upgrade level and is read as array[nLevel]. Every array set
	/// up here has five entries, so only levels 0 to 4 are valid.
	/// </summary>
	public List<int[]> StatPricesCrowns;
	public List<int[]> StatPricesDiamonds;
	public List<int[]> StatLvlRequirements;
	public List<int[]> StatWaitTimes;
	/// <summary>
	/// One multiplier and one additive value per stat, appended alongside the other lists; every
	/// stat set up here gets 1 and 0.
	/// </summary>
	public List<float> StatMultiplier;
	public List<float> StatAdd;
	
	/// <summary>
	/// These are the cost and requirements to unlock the item itself rather than one of its stats,
	/// and each SetupItem call overwrites them.
	/// </summary>
	public int UnlockPriceCrowns;
	public int UnlockPriceDiamonds;
	public int UnlockLvlRequirement;
	public int UnlockWaitTime;
	
	/// <summary>
	/// The lists must exist before SetupItem runs, because it only appends to them.
	/// </summary>
	public ItemUpgrade(EMarketplaceItem eMarketItem)
	{
		StatTypes = new List<EStatType>();
		StatNames = new List<string>();
		StatDescriptions = new List<string>();
		StatPricesCrowns = new List<int[]>();
		StatPricesDiamonds = new List<int[]>();
		StatLvlRequirements = new List<int[]>();
		StatWaitTimes = new List<int[]>();
		StatMultiplier = new List<float>();
		StatAdd = new List<float>();
		SetupItem (eMarketItem);
	}
	
	/// <summary>
	/// Finds the stat's position and returns its crown price at nLevel. An unknown type logs a
	/// warning naming the type and returns 0, but an nLevel outside the array throws instead of
	/// returning 0. Example: for Building_Castle, ProductionQuantity sits at index 1, so level 2
	/// returns 3000.
	/// </summary>
	public int GetStatPriceCrowns(EStatType eType, int nLevel)
	{
		for(int i = 0; i < StatTypes.Count; i++)
		{
			if (StatTypes[i] == eType)
			{
				return StatPricesCrowns[i][nLevel];
			}
		}
		
		Debug.LogWarning("No such stat type found, returning 0. Given type : " + eType);
		
		return 0;
	}
	
	/// <summary>
	/// Uses the same search as GetStatPriceCrowns but reads the diamond arrays. For a Castle's
	/// Discount (index 3) at level 4 it returns 50. An unknown type logs a warning without naming
	/// the type and returns 0.
	/// </summary>
	public int GetStatPriceDiamonds(EStatType eType, int nLevel)
	{
		for(int i = 0; i < StatTypes.Count; i++)
		{
			if (StatTypes[i] == eType)
			{
				return StatPricesDiamonds[i][nLevel];
			}
		}
		
		Debug.LogWarning("No such stat type found, returning 0");
		
		return 0;
	}
	
	/// <summary>
	/// Returns the player level needed to buy stat level nLevel, with the same search and the same
	/// 0 fallback. In every family here, stat level n requires level n + 1.
	/// </summary>
	public int GetStatLvlRequirement(EStatType eType, int nLevel)
	{
		for(int i = 0; i < StatTypes.Count; i++)
		{
			if (StatTypes[i] == eType)
			{
				return StatLvlRequirements[i][nLevel];
			}
		}
		
		Debug.LogWarning("No such stat type found, returning 0");
		
		return 0;
	}
	
	/// <summary>
	/// Returns the wait time by the same lookup. With the tables here, level 0 waits 10 and each
	/// further level adds 10.
	/// </summary>
	public int GetStatWaitTime(EStatType eType, int nLevel)
	{
		for(int i = 0; i < StatTypes.Count; i++)
		{
			if (StatTypes[i] == eType)
			{
				return StatWaitTimes[i][nLevel];
			}
		}
		
		Debug.LogWarning("No such stat type found, returning 0");
		
		return 0;
	}
	
	/// <summary>
	/// Returns the index of the first stat with this type, which can be used with StatNames,
	/// StatDescriptions and the other lists. No match also returns 0, with no warning, which is the
	/// same value as a match on the first stat.
	/// </summary>
	public int GetStatNum(EStatType eType)
	{
		for(int i = 0; i < StatTypes.Count; i++)
		{
			if (StatTypes[i] == eType)
			{
				return i;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Appends four stats and sets the unlock values for the item's family; grouped case labels
	/// make every item in a family share identical data. It never clears the lists, so a second
	/// call leaves the first four stats in front and the getters keep returning their values.
	/// </summary>
	public void SetupItem(EMarketplaceItem eItem)
	{
		switch (eItem)
		{
		case EMarketplaceItem.Building_Castle:
		case EMarketplaceItem.Building_Cottage:
		case EMarketplaceItem.Building_Temple:
			Name = "Generator";
			// Every family shares these unlock prices and this wait time. Only
			// UnlockLvlRequirement differs: 0 for generators, warriors and towers, 7 for
			// enchantments and 5 in the fallback.
			UnlockPriceCrowns = 1500;
            UnlockPriceDiamonds = 20;
			UnlockWaitTime = 10;
			UnlockLvlRequirement = 0;

            //------- Health
            StatTypes.Add(EStatType.BuildingHealth);
            // The Adds for one stat must stay together and in this order. Adding a stat to one
            // list but not the others shifts every later index, and the getters then read another
            // stat's arrays.
            StatNames.Add("Better walls");
            StatDescriptions.Add("Improves wall strength");
            // Prices rise by 1000 crowns and 10 diamonds per level, so the five levels sum to
            // 15000 crowns and 150 diamonds.
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			//------- ProdQuantity
			StatTypes.Add(EStatType.ProductionQuantity);
            StatNames.Add("More gold");
            StatDescriptions.Add("Increases quantity of produced gold");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			//------- Prod Speed
			StatTypes.Add(EStatType.ProductionSpeed);
            StatNames.Add("Faster gold");
            StatDescriptions.Add("Increases gold production speed");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			//------- Discount
			StatTypes.Add(EStatType.Discount);
            // Discount is the fourth stat, index 3, in every family, so a Discount lookup succeeds
            // for any item.
            StatNames.Add("Cheaper houses");
            StatDescriptions.Add("Decreases generator price");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			break;
		
		// Warriors use their own WarriorHealth and WarriorSpeed types. Towers reuse BuildingHealth
		// from the generator family.
		case EMarketplaceItem.Warrior_Mercenary:
		case EMarketplaceItem.Warrior_Knight:
		case EMarketplaceItem.Warrior_Paladin:
			Name = "Warrior";
			UnlockPriceCrowns = 1500;
            UnlockPriceDiamonds = 20;
			UnlockWaitTime = 10;
			UnlockLvlRequirement = 0;

            //------- Health
            StatTypes.Add(EStatType.WarriorHealth);
            StatNames.Add("Health");
            StatDescriptions.Add("Improves health");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			//------- Damage
			StatTypes.Add(EStatType.Damage);
            StatNames.Add("Strength");
            StatDescriptions.Add("Increases dmg");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			//------- Speed
			StatTypes.Add(EStatType.WarriorSpeed);
            StatNames.Add("Spd");
            StatDescriptions.Add("Increases spd");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			//------- Discount
			StatTypes.Add(EStatType.Discount);
            StatNames.Add("Price");
            StatDescriptions.Add("Decreasesprice");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);

			break;

		// Towers replace the two production stats with FiringRange and Reload. Because lookups go
		// by type, asking a tower for ProductionQuantity logs a warning and returns 0.
		case EMarketplaceItem.Building_GuardTower:
		case EMarketplaceItem.Building_CannonTower:
			Name = "Tower";
			UnlockPriceCrowns = 1500;
            UnlockPriceDiamonds = 20;
			UnlockWaitTime = 10;
			UnlockLvlRequirement = 0;

            //------- Health
            StatTypes.Add(EStatType.BuildingHealth);
            StatNames.Add("Health");
            StatDescriptions.Add("Improves health");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			//------- Range
			StatTypes.Add(EStatType.FiringRange);
            StatNames.Add("Range");
            StatDescriptions.Add("Increases range");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			//------- Reload
			StatTypes.Add(EStatType.Reload);
            StatNames.Add("Reload");
            StatDescriptions.Add("Increases spd");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			//------- Discount
			StatTypes.Add(EStatType.Discount);
            StatNames.Add("Price");
            StatDescriptions.Add("Decreases price");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);

			break;
		
		// All four stats here are enchantment-specific types except Discount, so asking these
		// items for building or warrior types falls through to the 0 result.
		case EMarketplaceItem.Enchantment_Armour:
		case EMarketplaceItem.Enchantment_Repair:
		case EMarketplaceItem.Enchantment_Explosives:
		case EMarketplaceItem.Enchantment_DoubleEffort:
			Name = "Enchantment";
			UnlockPriceCrowns = 1500;
            UnlockPriceDiamonds = 20;
			UnlockWaitTime = 10;
			UnlockLvlRequirement = 7;

            //------- Duration
            StatTypes.Add(EStatType.EnchantDuration);
            StatNames.Add("Duration");
            StatDescriptions.Add("Improves enchantment duration");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			//------- area
			StatTypes.Add(EStatType.EnchantArea);
            StatNames.Add("Area");
            StatDescriptions.Add("Bigger enchantment area");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			//------- Strength
			StatTypes.Add(EStatType.EnchantStrength);
            StatNames.Add("Strength");
            StatDescriptions.Add("stronger enchantment");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			//------- Discount
			StatTypes.Add(EStatType.Discount);
            StatNames.Add("Discount");
            StatDescriptions.Add("costs less faith");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			break;
		// Any item value not listed above lands here. It still gets four stats with the same
		// tables, so the getters never search an empty list; its types are BuildingHealth,
		// ProductionQuantity, WarriorSpeed and Discount.
		default:
			Name = "NOTIMPLEMENTED";
			UnlockPriceCrowns = 1500;
            UnlockPriceDiamonds = 20;
			UnlockWaitTime = 10;
			UnlockLvlRequirement = 5;

            //------- Health
            StatTypes.Add(EStatType.BuildingHealth);
            StatNames.Add("randomblah");
            StatDescriptions.Add("Wharrgarbl whaawrawr");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			//------- ProdQuantity
			StatTypes.Add(EStatType.ProductionQuantity);
            StatNames.Add("yahowwhray");
            StatDescriptions.Add("orchawawrhawrorc");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			//------- Speed
			StatTypes.Add(EStatType.WarriorSpeed);
            StatNames.Add("Faster gold");
            StatDescriptions.Add("for the horde!");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);
			
			//------- Discount
			StatTypes.Add(EStatType.Discount);
            StatNames.Add("awffwa");
            StatDescriptions.Add("randomrandomrandom blah");
            StatPricesCrowns.Add(new int[] { 1000, 2000, 3000, 4000, 5000 });
            StatPricesDiamonds.Add(new int[] { 10, 20, 30, 40, 50 });
            StatLvlRequirements.Add(new int[] { 1, 2, 3, 4, 5 });
            StatWaitTimes.Add(new int[] { 10, 20, 30, 40, 50 });
			StatMultiplier.Add(1f);
			StatAdd.Add(0f);

			break;

		}
	}
}
