/*
 * Keeps every level object, buildings and building places alike, in an all-objects list, a
 * per-side list and a per-type list, and adds each one to the world's selectable list. Each model
 * stores its own list nodes, so removal needs no search. Create instantiates a prefab, copies its
 * LevelObjData and activates the result; Destroy tears down the soul and unlinks the model.
 * RecalculateAllAITowerValues scores each object within its side, and FindNiceBuildingPlaceFor
 * draws building places weighted by those scores. ChooseTargetBuilding does a similar weighted
 * draw when a warrior picks an enemy building. The other finders scan one list linearly.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldLevelObjManager
{
	protected World m_world;
	protected Gameplay m_gameplay;
	protected SoulKeeper m_soulKeeper;

	protected LinkedList<LevelObjModel> m_allLevelObjList = new LinkedList<LevelObjModel>();
	/// <summary>
	/// The constructor fills an empty list for every enum value, so lookups by side or type never
	/// miss a key.
	/// </summary>
	protected Dictionary<ESide, LinkedList<LevelObjModel>> m_allLevelObjBySide = new Dictionary<ESide, LinkedList<LevelObjModel>>();
	protected Dictionary<ELevelObj, LinkedList<LevelObjModel>> m_allLevelObjByType = new Dictionary<ELevelObj, LinkedList<LevelObjModel>>();

	public WorldLevelObjManager(Gameplay gameplay)
	{
		m_world = gameplay.Game.World;
		m_gameplay = gameplay;
		m_soulKeeper = gameplay.SoulKeeper;

		foreach (ESide eSide in System.Enum.GetValues(typeof(ESide)))
			m_allLevelObjBySide[eSide] = new LinkedList<LevelObjModel>();

		foreach (ELevelObj eLevelObj in System.Enum.GetValues(typeof(ELevelObj)))
			m_allLevelObjByType[eLevelObj] = new LinkedList<LevelObjModel>();
	}

	/// <summary>
	/// Returns the live list, not a copy; objects linked or unlinked later show up in it.
	/// </summary>
	public LinkedList<LevelObjModel> ListAll
	{
		get { return m_allLevelObjList; }
	}

	public LinkedList<LevelObjModel> List(ESide eSide)
	{
		return m_allLevelObjBySide[eSide];
	}

	public LinkedList<LevelObjModel> List(ELevelObj eLevelObj)
	{
		return m_allLevelObjByType[eLevelObj];
	}

	public LevelObjModel Create(GameObject prfbObj)
	{
		LevelObjModel model = new LevelObjModel();

		model.GameObject = MonoBehaviour.Instantiate(prfbObj) as GameObject;
		model.GameObject.transform.localScale = prfbObj.transform.localScale;

		// The clone stays inactive while its data is set up; Activate at the end of Create turns
		// it on.
		model.GameObject.SetActiveRecursively(false);

		LevelObjData prfbData = prfbObj.GetComponent<LevelObjData>();
		model.LevelObj = prfbData.m_levelObj;
		model.Side = prfbData.m_side;
		model.Radius = prfbData.m_radius;
		model.Destructable = prfbData.m_destructable;
		// Height comes from the item manager by object type, not from the prefab data.
		model.Height = m_gameplay.ItemManager.GetLevelObjHeight(model.LevelObj);

		// Building places get a flat circle; other objects get a sphere whose height is a third of
		// the object height, e.g. 0.333 × 9 = 2.997. Both shapes take Position x and y as the 2D
		// centre.
		if (model.LevelObj == ELevelObj.BuildingPlace)
			model.BoundingShape = new BoundingCircle(new Vector2(model.Position.x, model.Position.y), model.Radius);
		else
		{
			float fSphereHeight = model.Height * 0.333f;
			model.BoundingShape = new BoundingSphere(new Vector2(model.Position.x, model.Position.y), fSphereHeight, model.Radius);
		}

		model.CollisionEnabled = true;

		LevelObjData modelData = model.GameObject.GetComponent<LevelObjData>();
		// Copies the prefab's LevelObjData into the clone's own component after the model fields
		// have been read from the prefab.
		LevelObjData.CopyFromTo(prfbData, modelData);

		// Activate links the model into the lists, so Create returns an object every finder can
		// already see.
		Activate(model);
		return model;
	}

	protected void AddToAllLists(LevelObjModel model)
	{
		// The returned nodes let RemoveFromAllLists unlink in constant time. Side and LevelObj
		// must not change while the model is linked, because removal finds the lists by these
		// values and LinkedList.Remove throws for a node that belongs to another list.
		model.LevelObjNodes.m_mainListNode = m_allLevelObjList.AddLast(model);
		model.LevelObjNodes.m_bySideListNode = m_allLevelObjBySide[model.Side].AddLast(model);
		model.LevelObjNodes.m_byTypeListNode = m_allLevelObjByType[model.LevelObj].AddLast(model);

		model.SelectableNode = m_world.AllSelectablesList.AddLast(model);
	}

	/// <summary>
	/// Must only run on a linked model: the three nodes go to Remove without null checks, unlike
	/// the selectable node, so a second call throws.
	/// </summary>
	protected void RemoveFromAllLists(LevelObjModel model)
	{
		m_allLevelObjList.Remove(model.LevelObjNodes.m_mainListNode);
		model.LevelObjNodes.m_mainListNode = null;

		m_allLevelObjBySide[model.Side].Remove(model.LevelObjNodes.m_bySideListNode);
		model.LevelObjNodes.m_bySideListNode = null;

		m_allLevelObjByType[model.LevelObj].Remove(model.LevelObjNodes.m_byTypeListNode);
		model.LevelObjNodes.m_byTypeListNode = null;

		if (model.SelectableNode != null)
		{
			m_world.AllSelectablesList.Remove(model.SelectableNode);
			model.SelectableNode = null;
		}
	}

	/// <summary>
	/// Resets display and targeting state and creates a fresh soul on each activation, then links
	/// the model; Destroy undoes the soul and the links.
	/// </summary>
	protected void Activate(LevelObjModel model)
	{
		model.GameObject.SetActiveRecursively(true);

		model.Scale = 1.0f;
		model.TintColor = Color.white;

		model.Soul = m_soulKeeper.CreateLevelObjSoul(m_gameplay, model);
		model.Targeted = false;
		model.WarriorsAttackingCount = 0;

		AddToAllLists(model);
	}

	public void Destroy(LevelObjModel model)
	{
		// The GUI is hidden before the soul goes back to the SoulKeeper; the GameObject is only
		// deactivated, not destroyed.
		model.Soul.HideGUI();
		m_soulKeeper.DestroyLevelObjSoul(model.Soul);
		model.Soul = null;
		model.GameObject.SetActiveRecursively(false);
		RemoveFromAllLists(model);
	}

	public LevelObjModel FindFirstLevelObj(ELevelObj eBuilding)
	{
		// Returns the earliest linked object of that type, or null when none is linked; health is
		// not checked.
		LevelObjModel buildingModel = (List(eBuilding).Count > 0 ? List(eBuilding).First.Value : null);
		return buildingModel;
	}

	public LevelObjModel FindRandomLevelObj(ELevelObj eLevelObj)
	{
		LevelObjModel result = null;
		int nRetainCount = List(eLevelObj).Count;
		if (0 < nRetainCount)
		{
			// Draws an index with Range(0, count); the loop returns the item at that index. With 3
			// items and nSkipCount 1, the countdown goes to 0 on the first item and below zero on
			// the second, which is returned.
			int nSkipCount = Global.Random.Range(0, nRetainCount);

			foreach (LevelObjModel loModel in List(eLevelObj))
			{
				result = loModel;
				if (--nSkipCount < 0)
					break;
			}
		}

		return result;
	}

	public LevelObjModel FindRandomLevelObjForUpgrading(ELevelObj eNeededLevelObj, ESide eSide)
	{
		// Castle and MainCamp can rise to the global level cap; other types only up to the side's
		// current tier from Battle, so m_gameplay must be a Battle here or the cast yields null.
		int nMaxLevel =
			eNeededLevelObj == ELevelObj.Castle || eNeededLevelObj == ELevelObj.MainCamp
				? Global.Consts.Battle.LevelObjs.LevelUp.LevelCap
				: (m_gameplay as Battle).GetTier(eSide);

		List<LevelObjModel> requestedList = new List<LevelObjModel>();
		foreach (LevelObjModel loModel in List(eNeededLevelObj))
		{
			// Only living objects of the side that are below the cap qualify; each has an equal
			// chance, and null means none qualified.
			if (0 < loModel.HealthNow && loModel.Side == eSide && loModel.Soul.Level < nMaxLevel)
				requestedList.Add(loModel);
		}

		if (0 < requestedList.Count)
			return requestedList[Global.Random.Range(0, requestedList.Count)];

		return null;
	}

	/// <summary>
	/// Per-object distance sums for one scoring pass; two more instances hold the running minimum
	/// and maximum of each field.
	/// </summary>
	protected class AITowerValueData
	{
		public float m_fDistanceToFriendlyBuildings;
		public float m_fDistanceToEnemyBuildings;
		public float m_fDistanceToMainBuilding;

		public AITowerValueData()
		{
		}

		public AITowerValueData(float fDefaultValues)
		{
			m_fDistanceToFriendlyBuildings = fDefaultValues;
			m_fDistanceToEnemyBuildings = fDefaultValues;
			m_fDistanceToMainBuilding = fDefaultValues;
		}
	}

	protected void RecalculateFactionAITowerValues(
		LevelObjModel mainBuilding, LinkedList<LevelObjModel> friendlyLevelObjList, LinkedList<LevelObjModel> enemyLevelObjList)
	{
		// Scores every object of one side, including building places and the main building itself,
		// in two passes: first the raw squared distances and their ranges, then normalization and
		// weighting.
		Dictionary<LevelObjModel, AITowerValueData> friendlyAITowerValueDataList =
			new Dictionary<LevelObjModel, AITowerValueData>(friendlyLevelObjList.Count);

		// prepare data:
		AITowerValueData maxMinAITowerValueData = new AITowerValueData(float.MaxValue);
		// maxMin starts at float.MaxValue and keeps each field's smallest value; minMax starts at
		// 0 and keeps the largest; together they give the ranges used for normalizing.
		AITowerValueData minMaxAITowerValueData = new AITowerValueData(0.0f);

		foreach (LevelObjModel friLoModel in friendlyLevelObjList)
		{
			AITowerValueData newAITowerValueData = new AITowerValueData();
			friendlyAITowerValueDataList.Add(friLoModel, newAITowerValueData);

			// distance to mainBuilding:
			newAITowerValueData.m_fDistanceToMainBuilding = (mainBuilding.Position - friLoModel.Position).sqrMagnitude;
			maxMinAITowerValueData.m_fDistanceToMainBuilding = Mathf.Min(
				newAITowerValueData.m_fDistanceToMainBuilding, maxMinAITowerValueData.m_fDistanceToMainBuilding);
			minMaxAITowerValueData.m_fDistanceToMainBuilding = Mathf.Max(
				newAITowerValueData.m_fDistanceToMainBuilding, minMaxAITowerValueData.m_fDistanceToMainBuilding);

			// distance to friendly buildings:
			foreach (LevelObjModel item2FriLoModel in friendlyLevelObjList)
			{
				// The sum includes the object itself at distance 0, and squaring makes far objects
				// dominate the total.
				float fSqrDist = (friLoModel.Position - item2FriLoModel.Position).sqrMagnitude;
				newAITowerValueData.m_fDistanceToFriendlyBuildings += fSqrDist;
			}
			maxMinAITowerValueData.m_fDistanceToFriendlyBuildings = Mathf.Min(
				newAITowerValueData.m_fDistanceToFriendlyBuildings, maxMinAITowerValueData.m_fDistanceToFriendlyBuildings);
			minMaxAITowerValueData.m_fDistanceToFriendlyBuildings = Mathf.Max(
				newAITowerValueData.m_fDistanceToFriendlyBuildings, minMaxAITowerValueData.m_fDistanceToFriendlyBuildings);

			// distance to enemy buildings:
			foreach (LevelObjModel itemEmyLoModel in enemyLevelObjList)
			{
				float fSqrDist = (friLoModel.Position - itemEmyLoModel.Position).sqrMagnitude;
				newAITowerValueData.m_fDistanceToEnemyBuildings += fSqrDist;
			}
			maxMinAITowerValueData.m_fDistanceToEnemyBuildings = Mathf.Min(
				newAITowerValueData.m_fDistanceToEnemyBuildings, maxMinAITowerValueData.m_fDistanceToEnemyBuildings);
			minMaxAITowerValueData.m_fDistanceToEnemyBuildings = Mathf.Max(
				newAITowerValueData.m_fDistanceToEnemyBuildings, minMaxAITowerValueData.m_fDistanceToEnemyBuildings);
		}

		// normalize data:
		float fMinAITowerValue = float.MaxValue;
		float fMaxAITowerValue = 0.0f;

		foreach (LevelObjModel friLoModel in friendlyLevelObjList)
		{
			AITowerValueData itemFriAITowerValue = friendlyAITowerValueDataList[friLoModel];
			// InverseLerp maps each raw value into 0..1 across that field's range; when all
			// objects share one value it returns 0 for that field.
			float fNormalDistToMain = Mathf.InverseLerp(
				maxMinAITowerValueData.m_fDistanceToMainBuilding, minMaxAITowerValueData.m_fDistanceToMainBuilding,
				itemFriAITowerValue.m_fDistanceToMainBuilding);
			float fNormalDistToFriendly = Mathf.InverseLerp(
				maxMinAITowerValueData.m_fDistanceToFriendlyBuildings, minMaxAITowerValueData.m_fDistanceToFriendlyBuildings,
				itemFriAITowerValue.m_fDistanceToFriendlyBuildings);
			float fNormalDistToEnemy = Mathf.InverseLerp(
				maxMinAITowerValueData.m_fDistanceToEnemyBuildings, minMaxAITowerValueData.m_fDistanceToEnemyBuildings,
				itemFriAITowerValue.m_fDistanceToEnemyBuildings);

			// Each term scores higher for smaller distances, and the enemy term carries 0.8 of the
			// weight: normalized values of 0.5, 0.5 and 0.25 give 0.05 + 0.05 + 0.6 = 0.7.
			friLoModel.AITowerValue =
				Mathf.Clamp01(
				0.1f * (1.0f - fNormalDistToMain) +
				0.1f * (1.0f - fNormalDistToFriendly) +
				0.8f * (1.0f - fNormalDistToEnemy));
			// Cubing widens the spread toward the top: 0.7 becomes 0.343 and 0.5 becomes 0.125.
			friLoModel.AITowerValue = Mathf.Pow(friLoModel.AITowerValue, 3.0f);

			// Tracks the range of the cubed values for the final rescale to 0..1; a side with a
			// single object ends at 0, because its minimum equals its maximum.
			fMinAITowerValue = Mathf.Min(friLoModel.AITowerValue, fMinAITowerValue);
			fMaxAITowerValue = Mathf.Max(friLoModel.AITowerValue, fMaxAITowerValue);
		}

		foreach (LevelObjModel friLoModel in friendlyLevelObjList)
		{
			// every building on map has its value for AI:
			//	0.0f = bad place in many aspects (for example nearer to the opponent)
			//	1.0f = good place in many aspects (for example nearer to our main castle)
			friLoModel.AITowerValue = Mathf.InverseLerp(fMinAITowerValue, fMaxAITowerValue, friLoModel.AITowerValue);
		}
	}

	public void RecalculateAllAITowerValues()
	{
		// Both main buildings must exist; otherwise nothing is recalculated and the old scores
		// stay. Order is scored around its Castle against Chaos, and Chaos around its MainCamp
		// against Order.
		LevelObjModel casOrder = FindFirstLevelObj(ELevelObj.Castle);
		LevelObjModel casChaos = FindFirstLevelObj(ELevelObj.MainCamp);
		if (casOrder == null || casChaos == null)
			return;

		RecalculateFactionAITowerValues(casOrder, List(ESide.Order), List(ESide.Chaos));
		RecalculateFactionAITowerValues(casChaos, List(ESide.Chaos), List(ESide.Order));
	}

	public LevelObjModel FindNiceBuildingPlaceFor(ELevelObj eBuilding, ESide eSide)
	{
		ELevelObjType eType = ItemDataManager.GetLevelObjType(eBuilding);
		if (eType == ELevelObjType.Unknown)
			return null;

		// Defense buildings weight a place by its AITowerValue; all other types weight it by 1
		// minus that value.
		bool bDefense = (eType == ELevelObjType.Defense);

		// calculate shared good place value:
		float fAllGoodPlaceForBuildingWeights = 0.0f;
		List<LevelObjModel> canBuildOnList = new List<LevelObjModel>();
		foreach (LevelObjModel bpLoModel in List(ELevelObj.BuildingPlace))
		{
			// Only building places of the requested side take part; their weights are summed for
			// the draw below.
			if (bpLoModel.Side == eSide)
			{
				canBuildOnList.Add(bpLoModel);
				fAllGoodPlaceForBuildingWeights += bDefense ? bpLoModel.AITowerValue : 1.0f - bpLoModel.AITowerValue;
				// we should watch for all wanted by AI:
				// for example for defense buildings we should look for place nearer to our castle
			}
		}

		// find random place based on relative weights in shared place value:
		fAllGoodPlaceForBuildingWeights *= Global.Random.value;
		// Roulette draw: the total is scaled by a random value, then weights are subtracted in
		// list order until the rest reaches zero. With defense weights 0.2, 0.5 and 1.0 (total
		// 1.7) and a random 0.4, the target 0.68 drops to 0.48 and then to -0.02, so the second
		// place is picked. A total of zero returns the first place.
		foreach (LevelObjModel itemLoModel in canBuildOnList)
		{
			fAllGoodPlaceForBuildingWeights -= bDefense ? itemLoModel.AITowerValue : 1.0f - itemLoModel.AITowerValue;
			if (fAllGoodPlaceForBuildingWeights <= 0.0f)
				return itemLoModel;
		}

		return null;
	}

	public LevelObjModel FindNearestLevelObjToPos(Vector2 vPosition, ELevelObj eNeededLevelObj, ESide eSide)
	{
		LevelObjModel nearestModel = null;

		foreach (LevelObjModel loModel in List(eNeededLevelObj))
		{
			if (loModel.Side == eSide)
			{
				if (nearestModel == null)
					nearestModel = loModel;
				else
				{
					// The candidate is replaced only when IsPos1CloserToTargetPos returns true for
					// the new object, so the earlier object is kept otherwise.
					if (Global.Math.IsPos1CloserToTargetPos(loModel.Position, nearestModel.Position, vPosition))
						nearestModel = loModel;
				}
			}
		}

		return nearestModel;
	}

	/// <summary>
	/// Same scan as above, but over every object of the side, of any type including building
	/// places.
	/// </summary>
	public LevelObjModel FindAnyNearestLevelObjToPos(Vector2 vPosition, ESide eSide)
	{
		LevelObjModel nearestModel = null;

		foreach (LevelObjModel loModel in List(eSide))
		{
			if (nearestModel == null)
				nearestModel = loModel;
			else
			{
				if (Global.Math.IsPos1CloserToTargetPos(loModel.Position, nearestModel.Position, vPosition))
					nearestModel = loModel;
			}
		}

		return nearestModel;
	}

	public Vector3 FindPosBetweenTargetAndNearestObjs(Vector3 vPosition, ESide eSide)
	{
		// find 2 nearest towers:
		LevelObjModel nearestModel = null;		// nearest
		LevelObjModel nextModel = null;			// next nearest

		// With one object or none, the loop is skipped and the position comes back unchanged.
		if (List(eSide).Count > 1)
		{
			foreach (LevelObjModel loModel in List(eSide))
			{
				// Objects exactly at vPosition are ignored, so the query point itself never
				// becomes one of the pair.
				if (loModel.Position == vPosition)
					continue;

				if (nearestModel == null)
					nearestModel = loModel;
				else if (nextModel == null)
				{
					// The first two accepted objects are ordered against each other. After that, a
					// new object enters only by beating nearestModel, which pushes the old nearest
					// down to nextModel.
					if (Global.Math.IsPos1CloserToTargetPos(nearestModel.Position, loModel.Position, vPosition))
						nextModel = loModel;
					else
					{
						nextModel = nearestModel;
						nearestModel = loModel;
					}
				}
				else if (Global.Math.IsPos1CloserToTargetPos(loModel.Position, nearestModel.Position, vPosition))
				{
					nextModel = nearestModel;
					nearestModel = loModel;
				}
			}

			// return position in between:
			if (nextModel != null)
				return (vPosition + nearestModel.Position + nextModel.Position) / 3.0f;
		}

		// Reached when at most one object differs from vPosition; that object is averaged with
		// vPosition, e.g. (0,0,0) and (4,2,0) give (2,1,0).
		if (nearestModel != null)
		{
			int nUsedCount = 2;
			vPosition += nearestModel.Position;
			if (nextModel != null)
			{
				nUsedCount = 3;
				vPosition += nextModel.Position;
			}

			// return position in between:
			return vPosition / nUsedCount;
		}

		// return original position:
		return vPosition;
	}

	public LevelObjModel FindNearestBuilding(Vector2 vPosition, ESide eGameSide)
	{
		// Delegates to World.FindNearestModel over the side's full list, which includes building
		// places.
		return m_world.FindNearestModel<LevelObjModel>(vPosition, List(eGameSide));
	}

	public bool HasBuildingsLeft(ESide eSide)
	{
		bool bResult = false;

		foreach (LevelObjModel bodyModel in List(eSide))
		{
			ELevelObj eType = bodyModel.LevelObj;
			// Any linked object other than Unknown or BuildingPlace counts, whatever its health.
			if (eType != ELevelObj.Unknown && eType != ELevelObj.BuildingPlace)
			{
				bResult = true;
				break;
			}
		}

		return bResult;
	}

	/// <summary>
	/// Scoring record for one candidate in ChooseTargetBuilding; m_fHealth is a fraction of max
	/// health, and m_fDistance holds a raw distance until CalculateAttackValue overwrites it with
	/// the normalized one.
	/// </summary>
	protected class TargetBuildingData
	{
		public LevelObjModel m_buildingModel;
		public float m_fHealth;
		public float m_fDistance;
		public float m_fAttackValue;
		public bool m_bPriority;

		public TargetBuildingData()
		{
		}

		public float CalculateAttackValue(float fMinDistance, float fMaxDistance)
		{
			// Distance becomes 0..1 across the candidates' range, or 1 when all are equally far.
			// The base value then runs from 5 (near zero health, nearest) down to 1 (full health,
			// farthest); half health at mid range gives 5 - 1.25 - 0.75 = 3.
			m_fDistance = (fMinDistance == fMaxDistance ? 1.0f : (m_fDistance - fMinDistance) / (fMaxDistance - fMinDistance));
			m_fAttackValue = 5.0f - m_fHealth * 2.5f - m_fDistance * 1.5f;

			// Fear scales the value by the enchantment's effect factor and ignores priority.
			// Otherwise a prioritized building is multiplied by 1e8, so the draw almost surely
			// lands on it. In every case the value is then divided by sqrt(attackers + 1), so
			// three attackers turn 3 into 1.5.
			if (m_buildingModel.Soul.Enchantment == EEnchantment.Fear)
			{
				m_fAttackValue *= m_buildingModel.Soul.Game.SharedState.ItemManager.GetEnchantmentEffect(
					EEnchantment.Fear, Global.Consts.Battle.Enchantments.Effect.Fear);
			}
			else if (m_bPriority)
				m_fAttackValue *= 100000000.0f;

			// after defining original attackValue, let's take into account how many warriors are already attacking building:
			m_fAttackValue /= Mathf.Sqrt(m_buildingModel.WarriorsAttackingCount + 1);

			return m_fAttackValue;
		}
	}

	/// <summary>
	/// Filters to living, destructable buildings of eValidSide, scores them, then draws one with a
	/// chance proportional to its score; returns null when none qualify.
	/// </summary>
	public LevelObjModel ChooseTargetBuilding(Vector3 vWarriorPosition, ESide eValidSide, LevelObjModel badBuilding, bool bFocusOnTargeted)
	{
		List<TargetBuildingData> validTargetBuildingList = new List<TargetBuildingData>(List(eValidSide).Count);

		// go through buildings and see which are possible targets for this unit:
		float fMinSquaredDist = float.MaxValue;
		// These hold the smallest and largest plain distance, not a squared one, for the
		// normalization in CalculateAttackValue.
		float fMaxSquaredDist = float.MinValue;

		LevelObjModel selectedBuildingModel = null;
		float fTotalAttackValue = 0;

		foreach (LevelObjModel buildingModel in List(eValidSide))
		{
			ELevelObj eType = buildingModel.LevelObj;
			if (eType == ELevelObj.Unknown || eType == ELevelObj.BuildingPlace)
				continue;
			if (!buildingModel.Destructable)
				continue;

			float fCurHealth = buildingModel.HealthNow;
			if (fCurHealth <= 0.0f)
				continue;

			float fMaxHealth = buildingModel.HealthMax;

			TargetBuildingData targetBuildingData = new TargetBuildingData();
			targetBuildingData.m_buildingModel = buildingModel;
			targetBuildingData.m_fHealth = fCurHealth / fMaxHealth;

			targetBuildingData.m_fDistance = (buildingModel.Position - vWarriorPosition).magnitude;
			targetBuildingData.m_bPriority = buildingModel.Targeted && bFocusOnTargeted;

			validTargetBuildingList.Add(targetBuildingData);

			fMinSquaredDist = Mathf.Min(fMinSquaredDist, targetBuildingData.m_fDistance);
			fMaxSquaredDist = Mathf.Max(fMaxSquaredDist, targetBuildingData.m_fDistance);
		}

		// badBuilding is dropped only when another candidate remains, so a unit with a single
		// choice keeps it; the distance range measured above still includes the dropped building.
		if (validTargetBuildingList.Count >= 2)
		{
			// try to remove target building if it's no longer wanted:
			foreach (TargetBuildingData tbd in validTargetBuildingList)
			{
				if (tbd.m_buildingModel == badBuilding)
				{
					validTargetBuildingList.Remove(tbd);
					break;
				}
			}
		}

		foreach (TargetBuildingData tbd in validTargetBuildingList)
			fTotalAttackValue += tbd.CalculateAttackValue(fMinSquaredDist, fMaxSquaredDist);

		if (validTargetBuildingList.Count > 0)
		{
			// If rounding leaves the remainder above zero after every subtraction, the last
			// candidate is kept, because selectedBuildingModel is set before each test.
			float fRandomAttack = Global.Random.value * fTotalAttackValue;
			foreach (TargetBuildingData tbd in validTargetBuildingList)
			{
				selectedBuildingModel = tbd.m_buildingModel;
				fRandomAttack -= tbd.m_fAttackValue;
				if (fRandomAttack <= 0.0f)
					break;
			}
		}

		return selectedBuildingModel;
	}


	/// <summary>
	/// The nodes of one model in each of the three lists, stored so RemoveFromAllLists can unlink
	/// without searching.
	/// </summary>
	public class LevelObjNodes
	{
		public LinkedListNode<LevelObjModel> m_mainListNode;
		public LinkedListNode<LevelObjModel> m_bySideListNode;
		public LinkedListNode<LevelObjModel> m_byTypeListNode;
	}
}
