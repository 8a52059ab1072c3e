/*
 * Turns AutoSpawnWarriors components on objects tagged "AutoSpawn" into timed warrior spawns. Init
 * copies each component into a SpawnData entry once. Update then advances every entry's timers
 * each frame. When an entry fires, it spawns a warrior at a random point on that entry's spawn
 * line, forces it to attack, and applies the level, scale, health, damage and skin overrides.
 * Spawning for a side pauses while its main building (Castle for Order, MainCamp otherwise) is
 * missing or dead. Init must run before Update or CanSpawn see any entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoSpawn
{
	/// <summary>
	/// Settings copied from one AutoSpawnWarriors component, plus the timers Update counts down in
	/// the scaled day units it uses.
	/// </summary>
	protected class SpawnData
	{
		public EWarrior m_eWarrior = EWarrior.Unknown;
		public float m_fDelayBeforeSpawning = 0.5f;
		public float m_fSpawnFrequency = 1.0f;
		public float m_fSpawnDuration;
		public Vector3 m_vSpawnFrom;
		public Vector3 m_vSpawnTo;
		public int m_nLevel = 1;
		/// <summary>
		/// Cycle accumulator whose IncrementCycled result triggers repeat spawns once the first
		/// delay has run out.
		/// </summary>
		public Phase m_spawnPhase = new Phase();
		public float m_fScaleMult = 1.0f;
		public float m_fHealthMult = 1.0f;
		public float m_fDamageMult = 1.0f;
		public Texture2D m_customSkinTexture = null;
		public Material m_customMaterial = null;
	}

	protected Battle m_battle;
	protected List<SpawnData> m_allSpawnData = new List<SpawnData>();

	public AutoSpawn()
	{
	}

	public void Init(Battle match)
	{
		m_battle = match;

		GameObject[] autoSpawnContainers = GameObject.FindGameObjectsWithTag("AutoSpawn");
		if (autoSpawnContainers.Length == 0)
			return;

		foreach (GameObject containerObj in autoSpawnContainers)
		{
			AutoSpawnWarriors[] autoSpawnWarriorsList = containerObj.GetComponents<AutoSpawnWarriors>();
			foreach (AutoSpawnWarriors autoSpawnWarriors in autoSpawnWarriorsList)
			{
				SpawnData newSpawnData = new SpawnData();
				newSpawnData.m_eWarrior = autoSpawnWarriors.m_Warrior;
				newSpawnData.m_fDelayBeforeSpawning = autoSpawnWarriors.m_DelayBeforeSpawning;
				newSpawnData.m_fSpawnFrequency = autoSpawnWarriors.m_SpawnFrequency;
				// A zero duration means no limit: it becomes int.MaxValue, which the small
				// per-frame decrements will not realistically use up.
				newSpawnData.m_fSpawnDuration = (autoSpawnWarriors.m_SpawnDuration == 0.0f ? int.MaxValue : autoSpawnWarriors.m_SpawnDuration);
				// The spawn line runs through the container's origin along its local z axis; a
				// width of 4 gives endpoints at local z = 2 and z = -2, both turned into world
				// points.
				newSpawnData.m_vSpawnFrom = containerObj.transform.TransformPoint(0, 0, autoSpawnWarriors.m_SpawnWidth / 2);
				newSpawnData.m_vSpawnTo = containerObj.transform.TransformPoint(0, 0, -autoSpawnWarriors.m_SpawnWidth / 2);
				// Level is clamped to 1..4 before rounding, so 0 becomes 1 and 3.6 becomes 4.
				newSpawnData.m_nLevel = Mathf.RoundToInt(Mathf.Clamp(autoSpawnWarriors.m_Level, 1, 4));
				newSpawnData.m_fScaleMult = autoSpawnWarriors.m_ScaleMult;
				newSpawnData.m_fHealthMult = autoSpawnWarriors.m_HealthMult;
				newSpawnData.m_fDamageMult = autoSpawnWarriors.m_DamageMult;
				newSpawnData.m_customMaterial = autoSpawnWarriors.m_customMaterial;
				newSpawnData.m_customSkinTexture = autoSpawnWarriors.m_CustomSkinTexture;

				m_allSpawnData.Add(newSpawnData);
			}
		}
	}

	public bool CanSpawn(EWarrior eWarrior)
	{
		foreach (SpawnData spawnData in m_allSpawnData)
		{
			if (spawnData.m_eWarrior == eWarrior)
				return true;
		}

		return false;
	}

	public void Update(float fDeltaTime)
	{
		// Timers advance in fractions of a full day cycle: if DayTimesPerDay times DayTimeDuration
		// were 100, a 0.5 s frame would take 0.005 off each timer.
		float fDayTimeDelta = fDeltaTime / (Global.Consts.Battle.Time.DayTimesPerDay * Global.Consts.Battle.Time.DayTimeDuration);

		foreach (SpawnData spawnData in m_allSpawnData)
		{
			// Once the duration reaches zero, the entry never spawns again. Subtracting Min(timer,
			// delta) stops each timer exactly at zero, and the first-spawn test depends on that:
			// the frame the delay hits 0 spawns, and later frames move on to IncrementCycled. An
			// entry whose delay starts at 0 skips that first spawn and waits for the cycle.
			bool bSpawn = false;

			// we started with specific life time:
			if (spawnData.m_fSpawnDuration > 0.0f)
			{
				// decrease overall spawn duration:
				spawnData.m_fSpawnDuration -= Mathf.Min(spawnData.m_fSpawnDuration, fDayTimeDelta);

				// we're delayed first spawn:
				if (spawnData.m_fDelayBeforeSpawning > 0.0f)
				{
					// decrease first spawn delay:
					spawnData.m_fDelayBeforeSpawning -= Mathf.Min(spawnData.m_fDelayBeforeSpawning, fDayTimeDelta);

					// that was our first spawn:
					if (spawnData.m_fDelayBeforeSpawning == 0.0f)
						bSpawn = true;
				}
				// let's see if it's time for another spawn:
				else if (spawnData.m_spawnPhase.IncrementCycled(fDayTimeDelta, spawnData.m_fSpawnFrequency)) // spawn only once per frame:
					bSpawn = true;
			}

			if (bSpawn)
			{
				// if our building has been destroyed, stop spawning for this side:
				ESide eSide = ItemDataManager.GetWarriorSide(spawnData.m_eWarrior);
				// Every side other than Order is checked against its MainCamp.
				ELevelObj eBuildingType = (eSide == ESide.Order ? ELevelObj.Castle : ELevelObj.MainCamp);
				LevelObjModel buildingModel = m_battle.Game.World.LevelObjs.FindFirstLevelObj(eBuildingType);
				// The timers above have already advanced, so a spawn skipped here is lost rather
				// than deferred until the building returns.
				if (buildingModel == null || buildingModel.HealthNow <= 0.0f)
					continue;

				
				// define a random position:
				Vector3 vRandomWarriorPos = Vector3.Lerp(spawnData.m_vSpawnFrom, spawnData.m_vSpawnTo, Global.Random.value);

				// spawn a warrior:
				float fTemp = vRandomWarriorPos.z;
				// Swaps y and z so the depth component of the spawn line is passed to
				// SpawnWarriorInFieldNow in y.
				vRandomWarriorPos.z = vRandomWarriorPos.y;
				vRandomWarriorPos.y = fTemp;

				WarriorModel wkModel = m_battle.God.SpawnWarriorInFieldNow(spawnData.m_eWarrior, vRandomWarriorPos);

				// when you have spawned auto warrior don't ever beam it down [until it's destroyed]:
				WarriorSoul soul = wkModel.Soul;
				// With ForceAttack set, the branch below clears Home, and
				// RegisterNewWarriorCreated is not called for these spawns.
				soul.ForceAttack = true;

				// if you don't force it to attack, don't show it as guild spawned - it would make no sense:
				if (soul.ForceAttack)
					soul.Home = null;
				else
					m_battle.God.RegisterNewWarriorCreated(spawnData.m_eWarrior);

				soul.Level = spawnData.m_nLevel;
				// Level is set before UpdateLevelStats so the recomputed stats use it; the
				// multipliers below then scale those level stats.
				soul.UpdateLevelStats();

				// change stats:
				wkModel.Scale *= spawnData.m_fScaleMult;
				wkModel.HealthMax *= spawnData.m_fHealthMult;
				// Refills health to the scaled maximum, so a warrior with 100 health and a 1.5
				// multiplier starts at 150 of 150.
				wkModel.HealthNow = wkModel.HealthMax;
				wkModel.DamageMult *= spawnData.m_fDamageMult;

				// change radius to reflect scale:
				wkModel.Radius *= spawnData.m_fScaleMult;

				m_battle.God.ResetWarriorAnimationSpeeds(wkModel);
				
				// A null override leaves the prefab's material or texture as it was.
				if( spawnData.m_customMaterial != null )
				{
					wkModel.SetMaterial( spawnData.m_customMaterial );
				}
				if( spawnData.m_customSkinTexture != null )
				{
					wkModel.SetTexture( spawnData.m_customSkinTexture );
				}
			}
		}
	}
}
