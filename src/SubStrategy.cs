/*
 * Holds one candidate plan for an AI side: a list of purchasable options, each with importance
 * weights, plus measurements that rule the plan out once the side is already strong enough in some
 * area. AddOption fixes the plan's side from the first option and checks later ones against it.
 * IsValid tests the measurements for that side. ChooseRandomOption recomputes each option's weight
 * from what already exists in the battle and picks one at random in proportion to those weights.
 * Options must be added before ChooseRandomOption, which refuses to run while the side is unknown.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Based on integers
/// </summary>
public class SubStrategy
{
	// ------------------------------ classes ------------------------------
	
	public enum EMeasurementType
	{
		TowerDefenseValue,
		WarriorsCombatValue,
		ProductionBuildingsValue,
	}
	
	protected class Measurement
	{
		// -------- public --------
		
		public Measurement( EMeasurementType eMeasurementType, int nMinValue)
		{
			m_eMeasurementType = eMeasurementType;
			m_nMinValue = nMinValue;
		}
		
		/// <summary>
		/// Sums a weighted count for the chosen area and compares it strictly with the minimum.
		/// Towers and production buildings are counted across the whole level by type, with the
		/// type picked by side; the warrior score also adds the side's dead-soul strength. Example
		/// for Order towers: three guard towers and one cannon tower score 3 + 2 = 5, which against
		/// a minimum of 4 returns true and makes IsValid fail.
		/// </summary>
		public bool IsMoreThanValue( Battle match, ESide eSide)
		{
			int nMeasurement = 0;
			
			switch( m_eMeasurementType)
			{
				case EMeasurementType.TowerDefenseValue:
				{
					// Defense is currently static, not changing.
					
					if( eSide == ESide.Order)
					{
						nMeasurement += match.Game.World.LevelObjs.List( ELevelObj.GuardTower).Count;
						nMeasurement += 2 * match.Game.World.LevelObjs.List( ELevelObj.CannonTower).Count;
					}
					else
					{
						nMeasurement += match.Game.World.LevelObjs.List( ELevelObj.ScoutTower).Count;
						nMeasurement += 2 * match.Game.World.LevelObjs.List( ELevelObj.PoisonTower).Count;
					}
					
					break;
				}
				case EMeasurementType.ProductionBuildingsValue:
				{
					if( eSide == ESide.Order)
						nMeasurement += match.Game.World.LevelObjs.List( ELevelObj.Cottage).Count;
					else
						nMeasurement += match.Game.World.LevelObjs.List( ELevelObj.Slaughterhouse).Count;
					break;
				}
				case EMeasurementType.WarriorsCombatValue:
				{
					if( eSide == ESide.Order)
					{
						nMeasurement += match.God.GetWarriorsTotalCount( EWarrior.Mercenary);
						nMeasurement += 2 * match.God.GetWarriorsTotalCount( EWarrior.Knight);
						nMeasurement += 4 * match.God.GetWarriorsTotalCount( EWarrior.Paladin);
					}
					else
					{
						nMeasurement += match.God.GetWarriorsTotalCount( EWarrior.Goblin);
						nMeasurement += 2 * match.God.GetWarriorsTotalCount( EWarrior.Orc);
						nMeasurement += 4 * match.God.GetWarriorsTotalCount( EWarrior.Mutant);
					}
					
					nMeasurement += match.Game.World.DeadWarriorSoulsManager.GetSoulStrength( eSide);
					
					break;
				}
			}
			
			return nMeasurement > m_nMinValue;
		}
		
		// -------- member variables --------
		
		public EMeasurementType		m_eMeasurementType;
		public int					m_nMinValue;
	}
	
	// Just a struct.
	protected class Option
	{
		// -------- public --------
		
		public Option( EStrategicOption eStrategicOption, EMarketplaceItem eMarketplaceItem, List< float> importanceList)
		{
			m_eStrategicOption = eStrategicOption;
			m_eMarketplaceItem = eMarketplaceItem;
			m_importanceList = importanceList;
		}
		
		// -------- member variables --------
		
		public EStrategicOption		m_eStrategicOption;
		public EMarketplaceItem		m_eMarketplaceItem;
		public List<float>			m_importanceList;
		public float				m_fLastImportance;
	}
	
	// -------------------------------- methods ---------------------------------
	// -------- public  --------
	
	public SubStrategy( Battle match)
	{
		m_battle = match;
	}
	
	/// <summary>
	/// The plan becomes invalid only once the score exceeds nValue; a score equal to nValue still
	/// passes.
	/// </summary>
	public void InvalidIfMoreThan( EMeasurementType eMeasurementType, int nValue)
	{
		m_allMeasurementsList.Add( new Measurement( eMeasurementType, nValue));
	}
	
	public void AddOption( EStrategicOption eStrategicOption, EMarketplaceItem eMarketplaceItem, List<float> importanceList)
	{
		m_allOptionsList.Add( new Option( eStrategicOption, eMarketplaceItem, importanceList));
		
		// Safety check - check for mixes sides, establish default side.
		ESide eSide = ESide.Unknown;
		
		// The side comes from the building or warrior type behind the item. Any other option kind
		// logs an error and leaves eSide Unknown, which leaves an unset plan side unset and
		// mismatches a known one.
		switch( eStrategicOption)
		{
			case EStrategicOption.ConstructBuilding:
			case EStrategicOption.UpgradeBuilding:
				ELevelObj eLevelObj = Marketplace.GetLevelObjType( eMarketplaceItem);
				eSide = ItemDataManager.GetLevelObjSide( eLevelObj);
				break;
			case EStrategicOption.RecruitWarrior:
				EWarrior eWarrior = Marketplace.GetWarriorType( eMarketplaceItem);
				eSide = ItemDataManager.GetWarriorSide( eWarrior);
				break;
			default:
				Debug.LogError( "Unknown strategic option!");
				break;
		}
		
		if( m_eSide == ESide.Unknown)
			m_eSide = eSide;
		else if( m_eSide != eSide)
			Debug.LogError( "SubStrategy sides don't match. Trying to add: " + eMarketplaceItem.ToString() + ".");
	}
	
	public bool IsValid()
	{
		// Measurements are checked first, so a plan that has outgrown its limits returns false
		// without logging the empty-option error.
		foreach( Measurement measurement in m_allMeasurementsList)
		{
			if( measurement.IsMoreThanValue( m_battle, m_eSide))
				return false;
		}
		
		if( m_allOptionsList.Count == 0)
		{
			Debug.LogError( "SubStrategy options list is empty.");
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns the sum total of all option importances.
	/// </summary>
	protected float UpdateImportancesAndGetTotal()
	{
		float fSumTotal = 0;
		
		// Each option's weight is picked from its importance list by how many of that item already
		// exist. The last entry is used once the count runs past the list, and an empty list gives
		// zero. Example with importances {5, 3, 1}: no buildings gives 5, one gives 3, four gives
		// 1. A construction weight is also zero once fMaxBuildingsReached reaches 1.
		foreach( Option option in m_allOptionsList)
		{
			EMarketplaceItem eMarketplaceItem = option.m_eMarketplaceItem;
			option.m_fLastImportance = 0;
			
			int nExistingCountOfSameItem = 0;
			
			switch( option.m_eStrategicOption)
			{
				case EStrategicOption.ConstructBuilding:
				{
					ELevelObj eLevelObj = Marketplace.GetLevelObjType( eMarketplaceItem);
					float fMaxBuildingsReached = 0f;
					nExistingCountOfSameItem = m_battle.GetLevelObjTotalCount( eLevelObj, m_eSide, ref fMaxBuildingsReached);
					if( fMaxBuildingsReached < 1f)
					{
						if( nExistingCountOfSameItem < option.m_importanceList.Count)
							option.m_fLastImportance = option.m_importanceList[ nExistingCountOfSameItem];
						else if( option.m_importanceList.Count > 0)
							option.m_fLastImportance = option.m_importanceList[ option.m_importanceList.Count - 1];
					}
					break;
				}
				case EStrategicOption.UpgradeBuilding:
				{
					ELevelObj eLevelObj = Marketplace.GetLevelObjType( eMarketplaceItem);
					// Upgrades index by the number of upgradable buildings minus one, so a single
					// such building picks the first entry and none gives weight zero.
					int nUpgradableBuildingsCount = m_battle.GetUpgradableLevelObjTotalCount( eLevelObj, m_eSide);
					if( nUpgradableBuildingsCount > 0)
					{
						if( nUpgradableBuildingsCount <= option.m_importanceList.Count)
							option.m_fLastImportance = option.m_importanceList[ nUpgradableBuildingsCount - 1];
						else if( option.m_importanceList.Count > 0)
							option.m_fLastImportance = option.m_importanceList[ option.m_importanceList.Count - 1];
					}
					break;
				}
				case EStrategicOption.RecruitWarrior:
				{
					EWarrior eWarrior = Marketplace.GetWarriorType( eMarketplaceItem);
					// Living warriors and stored souls of that type are both counted, so fallen
					// warriors still move the index along the importance list.
					nExistingCountOfSameItem = m_battle.God.GetWarriorsTotalCount( eWarrior) + m_battle.Game.World.DeadWarriorSoulsManager.GetSoulsCount( eWarrior);
					if( nExistingCountOfSameItem < option.m_importanceList.Count)
						option.m_fLastImportance = option.m_importanceList[ nExistingCountOfSameItem];
					else if( option.m_importanceList.Count > 0)
						option.m_fLastImportance = option.m_importanceList[ option.m_importanceList.Count - 1];
					break;
				}
			}
			
			fSumTotal += option.m_fLastImportance;
		}
		
		return fSumTotal;
	}
	
	public void ChooseRandomOption( ref EMarketplaceItem reMarketplaceItem, ref LevelObjModel rLevelObj)
	{
		if( m_eSide == ESide.Unknown)
		{
			Debug.LogError( "SubStrategy is on unknown side!");
			return;
		}
		
		reMarketplaceItem = EMarketplaceItem.Unknown;
		rLevelObj = null;
		
		float fTotal = UpdateImportancesAndGetTotal();
		
		Option chosenOption = null;
		
		// Roulette selection: each option's weight is subtracted in turn, and the option that
		// brings the value to zero or below wins. Example with weights 2, 0 and 3: the total is 5,
		// and a draw of 3.5 becomes 1.5, then 1.5, then -1.5, so the third option is chosen. A
		// draw of exactly 0 picks the first option whatever its weight, and if no subtraction
		// reaches zero the last option stays chosen.
		float fRandomVal = Global.Random.Range( 0f, fTotal);
		
		foreach( Option option in m_allOptionsList)
		{
			chosenOption = option;
			reMarketplaceItem = option.m_eMarketplaceItem;
			fRandomVal -= option.m_fLastImportance;
			if( fRandomVal <= 0)
				break;
		}
		
		// The chosen option decides which level object is returned: a building site, a building to
		// upgrade, or the side's Castle or MainCamp for recruits.
		switch( chosenOption.m_eStrategicOption)
		{
			case EStrategicOption.ConstructBuilding:
			{
				ELevelObj eLevelObj = Marketplace.GetLevelObjType( reMarketplaceItem);
				rLevelObj = m_battle.Game.World.LevelObjs.FindNiceBuildingPlaceFor( eLevelObj, m_eSide);
				break;
			}
			case EStrategicOption.UpgradeBuilding:
			{
				ELevelObj eLevelObj = Marketplace.GetLevelObjType( reMarketplaceItem);
				rLevelObj = m_battle.Game.World.LevelObjs.FindRandomLevelObjForUpgrading( eLevelObj, m_eSide);
				break;
			}
			case EStrategicOption.RecruitWarrior:
			{
				ELevelObj eCamp = (m_eSide == ESide.Order) ? ELevelObj.Castle : ELevelObj.MainCamp;
				rLevelObj = m_battle.Game.World.LevelObjs.FindFirstLevelObj( eCamp);
				break;
			}
		}
		
		// Should not be.
		if( rLevelObj == null)
			reMarketplaceItem = EMarketplaceItem.Unknown;
	}
	
	// -------- member variables --------
	
	protected Battle							m_battle;
	protected ESide								m_eSide;
	protected List<Measurement>					m_allMeasurementsList = new List<Measurement>();
	protected List<Option>						m_allOptionsList = new List<Option>();
}
