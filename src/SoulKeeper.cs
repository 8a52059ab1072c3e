/*
 * Owns the pooled souls of a game. The constructor fills a warrior pool and a level-object pool up
 * front. The Create methods take a soul from a pool and set it up for a new model, and the Destroy
 * methods give it back. Update ticks each soul in AllSoulsList. Pooled souls are reused, so each
 * Create call must reset the state that belongs to one use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


//--------------------------------------------------------
public class SoulKeeper
{
	protected Game m_game;
	protected LinkedList<Soul> m_allSoulsList;
	protected WarriorSoulPool m_warriorSoulsPool;
	protected LevelObjSoulPool m_levelObjSoulsPool;
	protected int m_nSoulsUpdated;


//--------------------------------------------------------
	public LinkedList<Soul> AllSoulsList { get { return m_allSoulsList; } set { m_allSoulsList = value; } }
	public int SoulsUpdated { get { return m_nSoulsUpdated; } set { m_nSoulsUpdated = value; } }


//--------------------------------------------------------
	public SoulKeeper(Game game)
	{
		m_game = game;

		// Each pool holds the per-side maximum doubled, so a per-side limit of 20 gives 40 souls.
		int nWarriorSoulsPoolSize = Global.Consts.Battle.Warriors.MaxCountPerSide * 2;
		int nLevelObjSoulsPoolSize = Global.Consts.Battle.LevelObjs.MaxCountPerSide * 2;

		m_allSoulsList = new LinkedList<Soul>();
		m_warriorSoulsPool = new WarriorSoulPool(this, nWarriorSoulsPoolSize);
		m_warriorSoulsPool.AllocateMax();
		m_levelObjSoulsPool = new LevelObjSoulPool(this, nLevelObjSoulsPoolSize);
		m_levelObjSoulsPool.AllocateMax();
	}


//--------------------------------------------------------
	public WarriorSoul CreateWarriorSoul(Gameplay gameplay, WarriorModel model, God god)
	{
		WarriorSoul soul = m_warriorSoulsPool.Request();

		soul.Game = m_game;
		soul.God = god;
		soul.Model = model;
		soul.Gameplay = gameplay;
		// Reset is called only after the game, god, model and gameplay are assigned.
		soul.Reset();

		return soul;
	}


//--------------------------------------------------------
	public LevelObjSoul CreateLevelObjSoul(Gameplay gameplay, LevelObjModel model)
	{
		LevelObjSoul soul = m_levelObjSoulsPool.Request();

		soul.Game = m_game;
		// Unlike warrior souls, the god comes from the gameplay instead of from a caller argument.
		soul.God = gameplay.God;
		soul.Model = model;
		soul.Gameplay = gameplay;
		soul.RemoveEnchantment();
		soul.LevelObjPhase.Value = 0.0f;
		soul.LevelObjState = ELevelObjState.Unknown;
		soul.AimingPhase.Value = Global.Random.value;
		soul.ReloadPhase.Value = 1.0f;
		soul.BuildTime = gameplay.Game.SharedState.ItemManager.GetConstructionTime(soul.Model.LevelObj);
		soul.DamageStrength = 0.0f;
		soul.ValidAsDropTarget = false;

		return soul;
	}


//--------------------------------------------------------
	public void DestroyWarriorSoul(WarriorSoul oldSoul)
	{
		m_warriorSoulsPool.Release(oldSoul);
	}


//--------------------------------------------------------
	public void DestroyLevelObjSoul(LevelObjSoul oldSoul)
	{
		m_levelObjSoulsPool.Release(oldSoul);
	}


//--------------------------------------------------------
	public void Update(float fDeltaTime, bool bEnum)
	{
		// A soul's Update must not add to or remove from AllSoulsList, since changing a LinkedList
		// during foreach throws InvalidOperationException.
		foreach (Soul soul in m_allSoulsList)
		{
			soul.Update(fDeltaTime);

			// The counter keeps growing across calls unless it is reset through SoulsUpdated, so
			// the logged number is a running total.
			++m_nSoulsUpdated;
			if (bEnum)
			{
				WarriorSoul warriorSoul = soul as WarriorSoul;
				if (warriorSoul != null)
				{
					Debug.Log("WarriorSoul(" + m_nSoulsUpdated + ") at pos:" + warriorSoul.Model.Position);
				}
			}
		}
	}
}
