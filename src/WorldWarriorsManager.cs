/*
 * Creates and destroys warrior models and keeps each one in an all-warriors list, a per-side list
 * and a per-type list, storing the list nodes on the model for direct removal. Warriors not on the
 * local SharedState side also join the world's selectable list, and unlinking clears any
 * targeting. The query methods scan the per-side list, and FindAnyWarriorWithinRange picks evenly
 * among its matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldWarriorsManager
{
	protected World m_world;
	protected Gameplay m_gameplay;
	protected God m_god;
	protected SoulKeeper m_soulKeeper;

	private LinkedList<WarriorModel> m_allWarriorsList = new LinkedList<WarriorModel>();
	/// <summary>
	/// The constructor gives each enum value an empty list, so lookups never miss a key.
	/// </summary>
	protected Dictionary<ESide, LinkedList<WarriorModel>> m_allWarriorsBySide = new Dictionary<ESide, LinkedList<WarriorModel>>();
	protected Dictionary<EWarrior, LinkedList<WarriorModel>> m_allWarriorsByType = new Dictionary<EWarrior, LinkedList<WarriorModel>>();

	public WorldWarriorsManager(Gameplay gameplay)
	{
		m_world = gameplay.Game.World;
		m_gameplay = gameplay;
		m_god = gameplay.God;
		m_soulKeeper = gameplay.SoulKeeper;

		foreach (ESide eSide in System.Enum.GetValues(typeof(ESide)))
			m_allWarriorsBySide[eSide] = new LinkedList<WarriorModel>();

		foreach (EWarrior eWarrior in System.Enum.GetValues(typeof(EWarrior)))
			m_allWarriorsByType[eWarrior] = new LinkedList<WarriorModel>();
	}

	public LinkedList<WarriorModel> ListAll
	{
		get { return m_allWarriorsList; }
	}

	public LinkedList<WarriorModel> List(ESide eSide)
	{
		return m_allWarriorsBySide[eSide];
	}

	public LinkedList<WarriorModel> List(EWarrior eWarrior)
	{
		return m_allWarriorsByType[eWarrior];
	}

	/// <summary>
	/// Warrior types outside the six listed return null.
	/// </summary>
	protected GameObject GetWarriorPrefab(EWarrior eWarrior)
	{
		switch (eWarrior)
		{
			case EWarrior.Mercenary:
				return m_gameplay.m_prfbMercenary;
			case EWarrior.Knight:
				return m_gameplay.m_prfbKnight;
			case EWarrior.Paladin:
				return m_gameplay.m_prfbPaladin;
			case EWarrior.Goblin:
				return m_gameplay.m_prfbGoblin;
			case EWarrior.Orc:
				return m_gameplay.m_prfbOrc;
			case EWarrior.Mutant:
				return m_gameplay.m_prfbMutant;
		}
		return null;
	}

	protected void AddToAllLists(WarriorModel model)
	{
		model.WarriorNodes.m_mainListNode = m_allWarriorsList.AddLast(model);
		model.WarriorNodes.m_bySideListNode = m_allWarriorsBySide[model.Side].AddLast(model);
		model.WarriorNodes.m_byTypeListNode = m_allWarriorsByType[model.Warrior].AddLast(model);

		// Warriors of the local player's own side are never added; only other sides join
		// AllSelectablesList.
		if (model.Side != m_gameplay.Game.SharedState.Side)
			model.SelectableNode = m_world.AllSelectablesList.AddLast(model);
	}

	/// <summary>
	/// Also clears visual and effective targeting for a targeted warrior. The lists are found by
	/// Side and Warrior, so those values must not change while the warrior is linked.
	/// </summary>
	protected void RemoveFromAllLists(WarriorModel model)
	{
		m_allWarriorsList.Remove(model.WarriorNodes.m_mainListNode);
		model.WarriorNodes.m_mainListNode = null;

		m_allWarriorsBySide[model.Side].Remove(model.WarriorNodes.m_bySideListNode);
		model.WarriorNodes.m_bySideListNode = null;

		m_allWarriorsByType[model.Warrior].Remove(model.WarriorNodes.m_byTypeListNode);
		model.WarriorNodes.m_byTypeListNode = null;

		if (model.SelectableNode != null)
		{
			m_world.AllSelectablesList.Remove(model.SelectableNode);
			model.SelectableNode = null;
		}

		if (model.Targeted)
		{
			m_gameplay.TargetingManager.SetVisualTargeting(model, false);
			m_gameplay.TargetingManager.SetEffectiveTargeting(model, model.Side, false);
			model.Targeted = false;
		}
	}

	public WarriorModel Create(EWarrior eWarrior)
	{
		WarriorModel warriorModel = new WarriorModel();

		warriorModel.World = m_world;
		GameObject warriorPrefab = GetWarriorPrefab(eWarrior);
		warriorModel.GameObject = MonoBehaviour.Instantiate(warriorPrefab) as GameObject;
		warriorModel.Warrior = eWarrior;
		warriorModel.Side = ItemDataManager.GetWarriorSide(eWarrior);

		// The circle takes its centre from Position x and y at creation time, with radius 1.
		warriorModel.BoundingShape = new BoundingCircle(new Vector2(warriorModel.Position.x, warriorModel.Position.y), 1.0f);

		warriorModel.Scale = ItemDataManager.GetWarriorScale(eWarrior);
		warriorModel.TintColor = Color.white;

		// The soul is created after type, side, scale and tint are set, and linking comes last, so
		// the model is complete when it appears in the lists.
		warriorModel.Soul = m_soulKeeper.CreateWarriorSoul(m_gameplay, warriorModel, m_god);

		warriorModel.CollisionEnabled = true;

		warriorModel.WarriorsAttackingCount = 0;

		AddToAllLists(warriorModel);
		return warriorModel;
	}

	public void Destroy(WarriorModel model)
	{
		// The soul goes back to the SoulKeeper first; afterwards the GameObject reference is
		// dropped without being destroyed here.
		m_soulKeeper.DestroyWarriorSoul(model.Soul);
		model.Soul = null;
		RemoveFromAllLists(model);
		model.GameObject = null;
	}

	public Model FindNearestWarrior(Vector2 vPosition, ESide eSide)
	{
		return m_world.FindNearestModel<WarriorModel>(vPosition, List(eSide));
	}

	public WarriorModel FindAnyWarriorWithinRange(Vector2 vPosition, float fRange, ESide eSide)
	{
		// Comparing squared distances avoids a square root per warrior; a range of 3 is tested
		// against 9.
		float fSqrRange = fRange * fRange;

		WarriorModel resultModel = null;
		int nFoundCount = 0;

		foreach (WarriorModel eoModel in List(eSide))
		{
			float eFullHealth = eoModel.HealthNow;
			if (eFullHealth <= 0.0f)
				continue;
			if (!eoModel.Visible)
				continue;
			float eSqrhDist = (new Vector2(eoModel.Position.x, eoModel.Position.y) - vPosition).sqrMagnitude;
			if (eSqrhDist <= fSqrRange)
			{
				// Reservoir sampling: with Range drawing from 0 to nFoundCount - 1, the k-th match
				// replaces the result with chance 1/k, leaving every match equally likely; the
				// third match wins with probability 1/3.
				++nFoundCount;
				int nRandom = Global.Random.Range(0, nFoundCount);
				if (nRandom == 0)
					resultModel = eoModel;
			}
		}

		return resultModel;
	}

	public bool HaveEnemyWarriorsInOurTerritory(ESide eEnemySide)
	{
		foreach (WarriorModel eoModel in List(eEnemySide))
		{
			float eFullHealth = eoModel.HealthNow;
			if (eFullHealth <= 0.0f)
				continue;
			if (!eoModel.Visible)
				continue;
			// The map splits at x = 0: Order warriors count as intruding when x > 0, and every
			// other side when x < 0; dead or hidden warriors are skipped.
			bool bEnemyIsInOurTerritory = (eEnemySide == ESide.Order) ? eoModel.Position.x > 0.0f : eoModel.Position.x < 0.0f;
			if (bEnemyIsInOurTerritory)
				return true;
		}

		return false;
	}

	/// <summary>
	/// The three list nodes of one warrior, kept so RemoveFromAllLists can unlink it without
	/// searching.
	/// </summary>
	public class WarriorNodes
	{
		public LinkedListNode<WarriorModel> m_mainListNode;
		public LinkedListNode<WarriorModel> m_bySideListNode;
		public LinkedListNode<WarriorModel> m_byTypeListNode;
	}
}
