/*
 * Handles targeting in a battle in two separate ways. Visual targets pair a target model with a
 * marker model made from the battle's prefab, and Update keeps each marker on its target, pulsing
 * its size and spinning it. Effective targeting keeps one list per side of models whose Targeted
 * flag is set, letting a model in only when CanTargetModel passes. Init must be given the Battle
 * before any method that reads it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetingManager
{
	protected Battle m_battle;
	protected List<VisualTarget> m_visualTargetsList = new List<VisualTarget>();

	/// <summary>
	/// SetEffectiveTargeting keeps these lists in step with each model's Targeted flag.
	/// </summary>
	public List<Model> m_targetedOrderModelsList = new List<Model>();
	public List<Model> m_targetedChaosModelsList = new List<Model>();

	//----------------------------------------------------

	public class VisualTarget
	{
		protected Model m_targetModel;
		protected Model m_markerModel;
		protected Phase m_sizePhase = new Phase();

		//-------------------------------------------------

		public Model TargetModel
		{
			get { return m_targetModel; }
			set { m_targetModel = value; }
		}
		public Model MarkerModel
		{
			get { return m_markerModel; }
			set { m_markerModel = value; }
		}
		public Phase SizePhase
		{
			get { return m_sizePhase; }
			set { m_sizePhase = value; }
		}
	}

	//----------------------------------------------------

	public TargetingManager()
	{
	}

	//----------------------------------------------------

	public void Init(Battle match)
	{
		m_battle = match;
	}

	//----------------------------------------------------

	public int TargetedModelsCount(ESide eSide)
	{
		List<Model> models = (eSide == ESide.Order) ? m_targetedOrderModelsList : m_targetedChaosModelsList;
		
		return models.Count;
	}

	public bool IsAnyModelTargeted(ESide eSide)
	{
		return TargetedModelsCount(eSide) > 0;
	}

	public bool IsVisuallyTargeted(Model targetModel)
	{
		foreach(VisualTarget vt in m_visualTargetsList)
		{
			if(vt.TargetModel == targetModel)
			{
				return true;
			}
		}
		return false;
	}

	//----------------------------------------------------

	public bool CanTargetLevelObj(LevelObjModel targetModel)
	{
		if (targetModel == null)
		{
			return false;
		}
		if (targetModel.Soul == null)
		{
			return false;
		}
		if (targetModel.LevelObj == ELevelObj.Unknown)
		{
			return false;
		}
		// Only level objects in the Building or Normal state can be targeted.
		if (targetModel.Soul.LevelObjState != ELevelObjState.Building && targetModel.Soul.LevelObjState != ELevelObjState.Normal)
		{
			return false;
		}
		if (m_battle.SelectingEnabled == false)
		{
			return false;
		}
		if (targetModel.Destructable == false)
		{
			return false;
		}
		return true;
	}

	public bool CanTargetWarrior(WarriorModel targetModel)
	{
		if (targetModel == null)
		{
			return false;
		}
		if (targetModel.HealthNow <= 0)
		{
			return false;
		}
		if (targetModel.Visible == false)
		{
			return false;
		}
		WarriorSoul soul = targetModel.Soul;
		// Only moving or attacking warriors can be targeted.
		if (soul.State != EWarriorState.Moving && soul.State != EWarriorState.Attacking)
		{
			return false;
		}
		if (m_battle.SelectingEnabled == false)
		{
			return false;
		}
		return true;
	}
	
	public bool CanTargetModel(Model targetModel)
	{
		if (targetModel is LevelObjModel)
		{
			return CanTargetLevelObj(targetModel as LevelObjModel);
		}
		else
		{
			// Any model that is not a LevelObjModel is treated as a warrior; a model of another
			// type casts to null and is rejected.
			return CanTargetWarrior(targetModel as WarriorModel);
		}
	}
	
	//----------------------------------------------------

	public void SetVisualTargeting(Model targetModel, bool bEnabled)
	{
		if(bEnabled)
		{
			// Each enabling call adds a new marker, even for a model already marked.
			VisualTarget vt = new VisualTarget();
			vt.TargetModel = targetModel;
			vt.MarkerModel = m_battle.Game.World.Models.Create(m_battle.m_prfbTargetBuilding);
			vt.MarkerModel.Position = new Vector3(targetModel.Position.x, targetModel.Position.y, Global.Consts.Battle.OtherObjects.TargetingMarker.PosZ);
			vt.MarkerModel.Scale = targetModel.Radius * Global.Consts.Battle.OtherObjects.TargetingMarker.Scale;
			m_visualTargetsList.Add(vt);
			m_battle.Game.SoundSource.PlayOneShot(m_battle.m_sndSelected);
		}
		else
		{
			foreach(VisualTarget vt in m_visualTargetsList)
			{
				// Only the first marker for the model is removed, and the break right after Remove
				// ends the loop before the changed list is enumerated again.
				if(vt.TargetModel == targetModel)
				{
					m_battle.Game.World.Models.Destroy(vt.MarkerModel);
					m_visualTargetsList.Remove(vt);
					break;
				}
			}
		}
	}

	//----------------------------------------------------

	public void SetEffectiveTargeting(Model targetModel, ESide eEffectiveSideOfTargetModel, bool bEnabled)
	{
		List<Model> models = (eEffectiveSideOfTargetModel == ESide.Order) ? m_targetedOrderModelsList : m_targetedChaosModelsList;

		bool bTargetedCurrent = targetModel.Targeted;
		bool bWantsToTarget = CanTargetModel(targetModel);
		// A model is targeted only when requested and allowed, so enabling an untargetable model
		// leaves it off.
		bool bIsTargeted = bEnabled && bWantsToTarget;
		// Acting only when the Targeted flag changes keeps a model in a list at most once, as long
		// as the lists change only here.
		if (bTargetedCurrent && !bIsTargeted)
		{
			models.Remove(targetModel);
			targetModel.Targeted = false;
		}
		else if (!bTargetedCurrent && bIsTargeted)
		{
			models.Add(targetModel);
			targetModel.Targeted = true;
		}
	}

	public void Update(float fDeltaTime)
	{
		foreach(VisualTarget vt in m_visualTargetsList)
		{
			vt.SizePhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.OtherObjects.TargetingMarker.SizeAnimationDuration);
			// Scale pulses around 1 by SizeAnimationScale once per SizeAnimationDuration, peaking
			// at 1 + SizeAnimationScale at phase 0.25.
			float fScale = 1f + Mathf.Sin(vt.SizePhase.Value * ((float)System.Math.PI * 2)) * Global.Consts.Battle.OtherObjects.TargetingMarker.SizeAnimationScale;
			// The marker follows the target's X and Y each frame at the fixed marker Z.
			vt.MarkerModel.Position = new Vector3(vt.TargetModel.Position.x, vt.TargetModel.Position.y, Global.Consts.Battle.OtherObjects.TargetingMarker.PosZ);
			vt.MarkerModel.Scale = vt.TargetModel.Radius * Global.Consts.Battle.OtherObjects.TargetingMarker.Scale * fScale;
			// Rotation grows by RotationSpeed per unit of fDeltaTime without wrapping.
			vt.MarkerModel.Rotation += fDeltaTime * Global.Consts.Battle.OtherObjects.TargetingMarker.RotationSpeed;
		}
	}
}
