/*
 * Runs a side's army as a state machine: gather strength, wait for a reason or a good time of day
 * to attack, turn warrior spawning on, decide when to stop, then wait for the warriors to return
 * and heal before starting again. Update advances an initial 31-unit wait phase every frame but
 * steps the state machine only when m_actionPhase cycles, so a stronger AI, with a shorter
 * m_fActionDelay, decides more often. SwitchIntoAttackMode turns spawning on, snapshots field HP
 * into the side's health statistics and sets the damage ratio at which WaitToRetreat stops
 * spawning.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Decides what to do with existing troops.
/// </summary>
public class Tactician
{
	// -------------------------------- enum ----------------------------------
	
	protected enum EState
	{
		WaitForArmyToAssemble,
		WaitToAttack,
		SpawnWarriorsForAttack,
		WaitToRetreat,
		WaitForWarriorsToReturn,
		WaitForWarriorsToHeal,
	}
	
	// -------------------------------- methods ---------------------------------
	// -------- public  --------
	
	public Tactician( Battle match, ESide eOurSide, float fAIStrength)
	{
		m_battle = match;
		m_eOurSide = eOurSide;
		// Mathf.Lerp clamps its blend, so strength 0 gives 1 between decisions, strength 1 gives
		// 0.5, and strength 0.5 gives 0.75.
		m_fActionDelay = Mathf.Lerp( 1, 0.5f, fAIStrength);
	}
	
	/*
	 * Allow offence is a mainly defensive kind of allowance.
	 */
	public bool AllowOffence
	{
		get
		{
			return m_bAllowOffence;
		}
		set
		{
			m_bAllowOffence = value;
		}
	}
	
	// ------------- protected --------------------
	
	protected int GetWarriorsAtHome( bool bWaiting)
	{
		int nWarriorsAtHome = 0;
		
		if( m_eOurSide == ESide.Order)
		{
			nWarriorsAtHome += m_battle.God.GetWarriorsInBuildingsCount( EWarrior.Mercenary);
			nWarriorsAtHome += m_battle.God.GetWarriorsInBuildingsCount( EWarrior.Knight);
			nWarriorsAtHome += m_battle.God.GetWarriorsInBuildingsCount( EWarrior.Paladin);
		}
		else
		{
			nWarriorsAtHome += m_battle.God.GetWarriorsInBuildingsCount( EWarrior.Goblin);
			nWarriorsAtHome += m_battle.God.GetWarriorsInBuildingsCount( EWarrior.Orc);
			nWarriorsAtHome += m_battle.God.GetWarriorsInBuildingsCount( EWarrior.Mutant);
		}
		
		return nWarriorsAtHome;
	}
	
	protected bool EnemiesInOurTerritory( ESide eEnemySide)
	{
		LinkedList<WarriorModel> enemyWarriors = m_battle.Game.World.Warriors.List( eEnemySide);
		
		foreach( WarriorModel enemy in enemyWarriors)
		{
			// Alive?
			if( enemy.HealthNow > 0)
			{
				// An Order enemy at positive x, or an enemy of the other side at negative x,
				// counts as inside our territory; entries with zero health are skipped.
				bool bIsInOurTerritory = ( eEnemySide == ESide.Order) ? ( enemy.Position.x > 0) : ( enemy.Position.x < 0);
				
				if( bIsInOurTerritory)
					return true;
			}
		}
		
		return false;
	}
	
	protected bool HaveOurWarriorsOnField()
	{
		LinkedList<WarriorModel> ourWarriors = m_battle.Game.World.Warriors.List( m_eOurSide);
		
		foreach( WarriorModel ourWarrior in ourWarriors)
		{
			// Alive?
			if( ourWarrior.HealthNow > 0)
				return true;
		}
		
		return false;
	}
	
	protected bool AllWarriorsAtHomeHealthy()
	{
		IEnumerable<LevelObjModel> levelObjs = m_battle.Game.World.LevelObjs.List( m_eOurSide);
		
		foreach( LevelObjModel levelObj in levelObjs)
		{
			if( levelObj.LevelObj == ELevelObj.Castle || levelObj.LevelObj == ELevelObj.MainCamp)
			{
				foreach( WarriorInBuilding warrior in levelObj.Soul.AllWarriorsWaiting.List)
				{
					// A single waiting warrior below 75% health in a Castle or MainCamp makes the
					// whole check fail; other buildings are not looked at.
					float fHealth = warrior.HealthNow / warrior.HealthMax;
					if( fHealth < 0.75f)
						return false;
				}
			}
		}
		
		return true;
	}
	
	protected bool IsHomeLowOnHealth()
	{
		// Home is the Castle for Order and the MainCamp otherwise. Home counts as low at or below
		// 40% health, and also when it is missing.
		ELevelObj eTargetLevelObj = ( m_eOurSide == ESide.Order) ? ELevelObj.Castle : ELevelObj.MainCamp;
		LevelObjModel targetLevelObj = m_battle.Game.World.LevelObjs.FindFirstLevelObj( eTargetLevelObj);
		if( targetLevelObj != null)
		{
			float fHealth = targetLevelObj.HealthNow/ targetLevelObj.HealthMax;
			return fHealth <= 0.4f;
		}
		else
			return true;
	}
	
	protected int HaveTotalWarriorsCount()
	{
		int nWarriorsCount = 0;
		
		if( m_eOurSide == ESide.Order)
		{
			nWarriorsCount += m_battle.God.GetWarriorsTotalCount( EWarrior.Mercenary);
			nWarriorsCount += m_battle.God.GetWarriorsTotalCount( EWarrior.Knight);
			nWarriorsCount += m_battle.God.GetWarriorsTotalCount( EWarrior.Paladin);
		}
		else
		{
			nWarriorsCount += m_battle.God.GetWarriorsTotalCount( EWarrior.Goblin);
			nWarriorsCount += m_battle.God.GetWarriorsTotalCount( EWarrior.Orc);
			nWarriorsCount += m_battle.God.GetWarriorsTotalCount( EWarrior.Mutant);
		}
		
		return nWarriorsCount;
	}
	
	protected float GetTotalWarriorsOnFieldHP()
	{
		float fTotalHP = 0;
		
		// Brute force, but unreliable since some warriors could be dying at the moment, but still in the list.
		LinkedList<WarriorModel> ourWarriors = m_battle.Game.World.Warriors.List( m_eOurSide);
		foreach( WarriorModel ourWarrior in ourWarriors)
		{
			fTotalHP += ourWarrior.HealthNow;
		}
		
		// Special case: Spawned warriors from slave cages are also on the field, but do not move and thus are not added to the warriors list.
		if( m_eOurSide == ESide.Order)
		{
			foreach( LevelObjModel levelObj in m_battle.Game.World.LevelObjs.List( ELevelObj.SlavesCage))
			{
				foreach( WarriorInBuilding warrior in levelObj.Soul.AllWarriorsWaiting.List)
				{
					fTotalHP += warrior.HealthNow;
				}
				foreach( WarriorInBuilding warrior in levelObj.Soul.AllWarriorsSpawning.List)
				{
					fTotalHP += warrior.HealthNow;
				}
			}
		}
		
		return fTotalHP;
	}
	
	protected float GetTotalEnemyBuildingsHP()
	{
		float fTotalHP = 0;
		
		ESide eEnemySide = ItemDataManager.GetEnemySide( m_eOurSide);
		
		IEnumerable<LevelObjModel> enemyLevelObjs = m_battle.Game.World.LevelObjs.List( eEnemySide);
		foreach( LevelObjModel levelObj in enemyLevelObjs)
		{
			fTotalHP += levelObj.HealthNow;
		}
		
		return fTotalHP;
	}
	
	protected bool IsNowBestTimeToAttack()
	{
		// Both timing checks require the initial wait phase to be full, so no timed attack starts
		// until it fills.
		EDayTime eBestTimeToAttack = ( m_eOurSide == ESide.Order) ? EDayTime.Noon : EDayTime.Night;
		
		bool bBestTimeToAttack = m_initialWaitPhase.IsAtMax() && m_battle.GameTime.CurrentDayTime == eBestTimeToAttack;
		
		return bBestTimeToAttack;
	}
	
	protected bool IsNowOKTimeToAttack()
	{
		EDayTime eGoodTimeToAttack = ( m_eOurSide == ESide.Order) ? EDayTime.Morning : EDayTime.Evening;
		EDayTime eOKTimeToAttack = ( m_eOurSide == ESide.Order) ? EDayTime.Evening : EDayTime.Morning;
		
		// Order's good time is Morning and its OK time is Evening; the other side has the reverse.
		// In the good period an attack is allowed once DayTimePhase times 1.2 exceeds Difficulty,
		// and in the OK period only while DayTimePhase is under a quarter of Difficulty. Example
		// with Difficulty 0.5: Morning counts after its phase passes about 0.42, and Evening only
		// before 0.125.
		bool bBestTimeToAttackForDifficulty = m_battle.GameTime.CurrentDayTime == eGoodTimeToAttack && m_battle.GameTime.DayTimePhase.Value * 1.2f > m_battle.Game.SharedState.Difficulty;
			bBestTimeToAttackForDifficulty |= m_battle.GameTime.CurrentDayTime == eOKTimeToAttack && m_battle.GameTime.DayTimePhase.Value < m_battle.Game.SharedState.Difficulty * 0.25f;
		
		bool bOKTimeToAttack = m_initialWaitPhase.IsAtMax() && bBestTimeToAttackForDifficulty;
		
		return bOKTimeToAttack;
	}
	
	protected bool IsEnemyWeak()
	{
		float fOurWarriorsHP = GetTotalWarriorsOnFieldHP();
		float fEnemyBuildingsHP = GetTotalEnemyBuildingsHP();
		
		return fEnemyBuildingsHP < fOurWarriorsHP;
	}
	
	public void Update( float fDeltaTime)
	{
		bool bPotentiallyBestTimeToAttack = IsNowBestTimeToAttack() || IsNowOKTimeToAttack();
		
		m_initialWaitPhase.Increment( fDeltaTime, 31f);
		
		if( m_actionPhase.IncrementCycled( fDeltaTime, m_fActionDelay))
		{
			ESide eEnemySide = ItemDataManager.GetEnemySide( m_eOurSide);
			
			switch( m_eState)
			{
				case EState.WaitForArmyToAssemble:
				{
					bool bEnemiesInOurTerritory = m_battle.Game.World.Warriors.HaveEnemyWarriorsInOurTerritory( eEnemySide);
					int ourLiveWarriorsStrength = m_battle.God.GetLiveWarriorsTotalStrength( m_eOurSide);
					int ourDeadSoulStrength = m_battle.Game.World.DeadWarriorSoulsManager.GetSoulStrength( m_eOurSide);
					
					// Assembly ends once living strength beats the strength stored in dead souls,
					// or at once when enemies are inside our territory and any living strength
					// exists.
					if( ourLiveWarriorsStrength > ourDeadSoulStrength || (bEnemiesInOurTerritory && ourLiveWarriorsStrength > 0))
						m_eState = EState.WaitToAttack;
					
					break;
				}
				case EState.WaitToAttack:
				{
					bool bEnemyHasBuildingLeft = m_battle.Game.World.LevelObjs.HasBuildingsLeft( eEnemySide);
					bool bEnemiesInOurTerritory = m_battle.Game.World.Warriors.HaveEnemyWarriorsInOurTerritory( eEnemySide);
					
					bool bOKTimeToAttack = IsNowBestTimeToAttack() || IsNowOKTimeToAttack();
					
					// An intrusion forces an attack regardless of AllowOffence or the time of day,
					// but only while the enemy still has buildings. bOKTimeToAttack is passed on
					// to choose the retreat threshold.
					bool bShouldAttack = ( bEnemiesInOurTerritory || ( bOKTimeToAttack && m_bAllowOffence)) && bEnemyHasBuildingLeft;
					
					if( bShouldAttack)
					{
						SwitchIntoAttackMode( bOKTimeToAttack);
					}
					break;
				}
				case EState.SpawnWarriorsForAttack:
				{
					int nWarriorsAtHome = GetWarriorsAtHome( false);
					if( nWarriorsAtHome == 0)
					{
						m_eState = EState.WaitToRetreat;
					}
					break;
				}
				case EState.WaitToRetreat:
				{
					// No use surviving if we didn't even deal blows.
					if( m_battle.God.HealthStatistics( m_eOurSide).m_fSpawnedHP == 0)
					{
						m_eState = EState.WaitForArmyToAssemble;
						break;
					}
					
					// Ratio of m_fDamageHP to the HP snapshot taken when the attack began; for
					// example, 90 against 200 gives 0.45, which meets a 0.4 threshold.
					float fDamageDone = m_battle.God.HealthStatistics( m_eOurSide).m_fDamageHP / m_battle.God.HealthStatistics( m_eOurSide).m_fSpawnedHP;
					bool bDamageDone = fDamageDone >= m_fDamageDoneToRetreat;
					
					bool bEnemiesInOurTerritory = m_battle.Game.World.Warriors.HaveEnemyWarriorsInOurTerritory( eEnemySide);
						
					// Am I waiting till they reach our home and help fight there, or waiting for them to heal?
					bool bOnDefense = IsHomeLowOnHealth() && bEnemiesInOurTerritory;
					
					bool bNowIsBestTimeToAttack = IsNowBestTimeToAttack() || IsNowOKTimeToAttack();
					
					bool bEnemyIsWeak = IsEnemyWeak();
					
					// && binds tighter than ||. The expression is therefore true while some reason
					// to keep attacking remains (timed offence, intruders or a weak enemy) and the
					// threshold has not been met, and also whenever home is low and under attack.
					// True keeps spawning on. When it is false, bOnDefense is necessarily false,
					// so the branch below goes to WaitForWarriorsToReturn exactly when the
					// threshold was met and to WaitForWarriorsToHeal otherwise.
					bool bStopAttack = ( m_bAllowOffence && bNowIsBestTimeToAttack || ( bEnemiesInOurTerritory || bEnemyIsWeak)) && !bDamageDone || bOnDefense;
					
					if( !bStopAttack)
					{
						m_battle.SetSpawningWarriors( m_eOurSide, false);
					
						// Deal with the casualties...
						if( bDamageDone && !bOnDefense)
						{
							m_eState = EState.WaitForWarriorsToReturn;
						}
						else
						{
							m_eState = EState.WaitForWarriorsToHeal;
						}
					}
					break;
				}
				case EState.WaitForWarriorsToReturn:
				{
					// Wait until all/most of our warriors are back at home.
					if( !HaveOurWarriorsOnField())
					{
						m_eState = EState.WaitForWarriorsToHeal;
					}
					break;
				}
				case EState.WaitForWarriorsToHeal:
				{
					bool bEnemiesInOurTerritory = m_battle.Game.World.Warriors.HaveEnemyWarriorsInOurTerritory( eEnemySide);
					
					bool bOnDefense = IsHomeLowOnHealth() && bEnemiesInOurTerritory;
					if( bOnDefense)
					{
						// Time to fight them damned enemies!
						SwitchIntoAttackMode( /*bNowIsBestTimeToAttack*/ true);
						// This overrides the threshold SwitchIntoAttackMode just chose, so the
						// damage ratio must reach 1 before it alone can end this attack.
						m_fDamageDoneToRetreat = 1f;
					}
					// Wait until warriors heal back to full.
					else if( !HaveOurWarriorsOnField() && AllWarriorsAtHomeHealthy())
					{
						m_eState = EState.WaitForArmyToAssemble;
					}
					
					break;
				}
			}
		}
	}
	
	protected void SwitchIntoAttackMode( bool bNowIsBestTimeToAttack)
	{
		m_battle.SetSpawningWarriors( m_eOurSide, true);
		m_eState = EState.SpawnWarriorsForAttack;
		// The field HP snapshot becomes the denominator of the retreat ratio, and the damage
		// counter is reset so the ratio starts at zero.
		m_battle.God.HealthStatistics( m_eOurSide).m_fSpawnedHP = GetTotalWarriorsOnFieldHP();
		m_battle.God.HealthStatistics( m_eOurSide).m_fDamageHP = 0;
		
		if( bNowIsBestTimeToAttack)
		{
			int nWarriorsAtHome = GetWarriorsAtHome( /*bWaiting*/ true);
			// Fewer warriors waiting at home means an earlier retreat: 4 or fewer gives 0.4, 5 to
			// 7 gives 0.7, and more draws a threshold between 0.4 and 1. An attack started outside
			// a good time retreats at 0.3.
			if( nWarriorsAtHome <= 4)
				m_fDamageDoneToRetreat = 0.4f;
			else
			if( nWarriorsAtHome <= 7)
				m_fDamageDoneToRetreat = 0.7f;
			else
				m_fDamageDoneToRetreat = Random.Range( 0.4f, 1f);
		}
		else
		{
			m_fDamageDoneToRetreat = 0.3f;
		}
	}
	
	// -------- member variables --------
	
	protected Battle						m_battle;
	protected ESide							m_eOurSide;
	
	/// <summary>
	/// The cycle returns here from WaitForWarriorsToHeal, or from WaitToRetreat when no HP was
	/// spawned.
	/// </summary>
	protected EState						m_eState = EState.WaitForArmyToAssemble;
	protected Phase							m_actionPhase = new Phase();
	protected float							m_fActionDelay = 1f;
	
	// What percentage of damage dealt too armies on field before we send them home.
	protected float							m_fDamageDoneToRetreat = 1f;
	
	protected Phase							m_initialWaitPhase = new Phase();
	
	protected bool							m_bAllowOffence = true;
}
