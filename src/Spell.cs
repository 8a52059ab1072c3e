/*
 * Tracks the timed spells on one warrior. SpellsManager keeps the active Spell objects and a
 * per-type count, starts each spell's effect on Add, and on each Update advances every spell,
 * drops expired ones and applies ongoing healing. A Spell applies its type's change to the
 * WarriorSoul when it starts and reverts or recomputes it when it ends, adding and removing a glow
 * on the warrior. The count is raised before the initial effect and lowered before the expiry
 * effect, so code run by those effects already sees the new count.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

//---------------------------------------------------------------------------------------

public class SpellsManager
{
	protected WarriorSoul				m_warriorSoul;
	
	protected List<Spell>				m_spellsList = new List<Spell>();			// contains currently active spells only
	protected Dictionary<ESpell, int>	m_spellsCount = new Dictionary<ESpell, int>();	// contains amount of each currently active spells - we can't simply find the spell in the list because Berserk spell can appear twice
	/// <summary>
	/// Time carried between heal ticks; only whole ApplyEffectDelay steps are spent, and the
	/// remainder waits for the next Update.
	/// </summary>
	protected float						m_fTimeSinceLastAppliedEffect;

	//----------------------------------------------------

	public SpellsManager(WarriorSoul warriorSoul)
	{
		m_warriorSoul = warriorSoul;

		InitSpellEffects();
	}

	protected void InitSpellEffects()
	{
		// Seeds a zero for every type strictly between Unknown and MAX, so the indexers find a key
		// for any real spell type.
		for (int i = (int)ESpell.Unknown + 1; i < (int)ESpell.MAX; i++)
		{
			m_spellsCount.Add((ESpell)i, 0);
		}
	}

	//----------------------------------------------------

	public void Add(Spell spell)
	{
		m_spellsList.Add(spell);
		m_spellsCount[spell.Type]++;
		spell.ApplyInitialEffect();
	}

	public float GetSpellsEffect(ESpell eSpell)
	{
		// A type with no seeded key, such as Unknown, throws here because the dictionary lacks it.
		int nCount = m_spellsCount[eSpell];
		if (nCount <= 0)
		{
			return 0;
		}
		else
		{
			// The base effect does not scale with the number of active copies; only when the item
			// data gives 0 does the count become the effect, so two such spells give 2.
			float fBaseEffect = m_warriorSoul.Gameplay.ItemManager.GetSpellBaseEffect(eSpell);
			if (fBaseEffect == 0)
			{
				fBaseEffect = nCount;
			}
			return fBaseEffect;
		}
	}

	//----------------------------------------------------

	public void Update(float fDeltaTime)
	{
		if (m_spellsList.Count == 0)
		{
			return;
		}

		// RemoveAll also advances the spells: each is updated, and an expired one has its count
		// lowered and its expiry effect run before it is removed.
		m_spellsList.RemoveAll(spell =>
		{
			spell.Update(fDeltaTime);
			bool bExpired = spell.Expired();
			if (bExpired == true)
			{
				m_spellsCount[spell.Type]--;
				spell.AfterExpireEffect();
			}
			return bExpired;
		});

		// Heal per tick is the effect times the tick length times HealthMax. Example: effect 0.1,
		// delay 0.5 and HealthMax 200 give 10; with 1.2 time stored, two ticks heal 20, capped at
		// HealthMax, and 0.2 carries over.
		float fHealFraction = GetSpellsEffect(ESpell.Heal) * Global.Consts.Battle.Spells.ApplyEffectDelay * m_warriorSoul.Model.HealthMax;
		// Dead warriors are not healed, and the tick timer advances only while healing is active.
		if (fHealFraction > 0 && m_warriorSoul.Model.HealthNow > 0)
		{
			m_fTimeSinceLastAppliedEffect += fDeltaTime;
			int nMultiplier = Mathf.FloorToInt(m_fTimeSinceLastAppliedEffect / Global.Consts.Battle.Spells.ApplyEffectDelay);
			m_fTimeSinceLastAppliedEffect -= nMultiplier * Global.Consts.Battle.Spells.ApplyEffectDelay;
			m_warriorSoul.Model.HealthNow = Mathf.Min(m_warriorSoul.Model.HealthMax, m_warriorSoul.Model.HealthNow + fHealFraction * nMultiplier);
		}
	}

	//----------------------------------------------------

	public void EndAllSpells()
	{
		List<Spell> spellsList = m_spellsList;
		// The field is swapped before any expiry effect runs, so a spell added by those effects
		// goes into the new list and is not ended.
		m_spellsList = new List<Spell>();
		foreach (Spell spell in spellsList)
		{
			m_spellsCount[spell.Type]--;
			spell.AfterExpireEffect();
		}
	}

	public void EndSpell(ESpell eSpell)
	{
		List<Spell> spellsList = m_spellsList;
		// Rebuilds the list keeping every other type; all active copies of eSpell end, not just
		// one.
		m_spellsList = new List<Spell>();
		foreach (Spell spell in spellsList)
		{
			if (spell.Type == eSpell)
			{
				m_spellsCount[spell.Type]--;
				spell.AfterExpireEffect();
			}
			else
			{
				m_spellsList.Add(spell);
			}
		}
	}
}

//---------------------------------------------------------------------------------------

public class Spell
{
	protected SpellGlowManager	m_spellGlowManager;
	protected WarriorSoul		m_warriorSoul;
	protected float				m_fDuration;
	protected ESpell			m_eSpell;
	
	protected Phase				m_phase = new Phase();

	public Spell(SpellGlowManager spellGlowManager, WarriorSoul warriorSoul, ESpell eSpell)
	{
		m_spellGlowManager = spellGlowManager;
		m_warriorSoul = warriorSoul;
		// Duration is read once at creation; Update grows m_phase toward it and Expired reports
		// when it is reached.
		m_fDuration = warriorSoul.Gameplay.ItemManager.GetSpellDuration(eSpell);
		m_eSpell = eSpell;
	}

	public ESpell Type
	{
		get { return m_eSpell; }
	}

	//---------------------------------------------------------------------------------------

	public void ApplyInitialEffect()
	{
		switch (m_eSpell)
		{
			case ESpell.Sprint:
				m_warriorSoul.UpdateRunSpeed();
				m_warriorSoul.Gameplay.God.ResetWarriorAnimationSpeeds(m_warriorSoul.Model);
				break;
			case ESpell.Heal:
				// Heal also clears poison damage before run speed and animation speeds are
				// recomputed.
				m_warriorSoul.PoisonDamage = 0;
				m_warriorSoul.UpdateRunSpeed();
				m_warriorSoul.Gameplay.God.ResetWarriorAnimationSpeeds(m_warriorSoul.Model);
				break;
			case ESpell.Might:
				m_warriorSoul.UpdateLevelStats();
				break;
			case ESpell.StoneSkin:
				m_warriorSoul.UpdateLevelStats();
				m_warriorSoul.UpdateHighlighting();
				break;
			case ESpell.Berserker:
				m_warriorSoul.UpdateLevelStats();
				m_warriorSoul.ForceAttack = true;
				m_warriorSoul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();
				break;
			case ESpell.Invisibility:
				m_warriorSoul.Model.Visible = false;
				// The warrior is hidden first, then existing targeting of it is cleared.
				m_warriorSoul.Gameplay.MakeSureNoOneTargetsWarrior(m_warriorSoul.Model);
				m_warriorSoul.UpdateHighlighting();
				break;
		}

		// Every spell type gets a glow for its duration, including types with no case above.
		m_spellGlowManager.AddGlow(m_warriorSoul.Model, m_fDuration);
	}

	public void AfterExpireEffect()
	{
		// Heal has no expiry case, so the poison it cleared is not restored.
		switch (m_eSpell)
		{
			case ESpell.Sprint:
				m_warriorSoul.UpdateRunSpeed();
				m_warriorSoul.Gameplay.God.ResetWarriorAnimationSpeeds(m_warriorSoul.Model);
				break;
			case ESpell.Might:
				m_warriorSoul.UpdateLevelStats();
				break;
			case ESpell.StoneSkin:
				m_warriorSoul.UpdateLevelStats();
				m_warriorSoul.UpdateHighlighting();
				break;
			case ESpell.Berserker:
				m_warriorSoul.UpdateLevelStats();
				// Forced attack stays on only for a warrior without a home; one with a home is
				// sent to attack a random enemy building again.
				m_warriorSoul.ForceAttack = (m_warriorSoul.Home == null);
				if (m_warriorSoul.ForceAttack == false)
				{
					m_warriorSoul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();
				}
				break;
			case ESpell.Invisibility:
				m_warriorSoul.Model.Visible = true;
				m_warriorSoul.Gameplay.MakeSureNoOneTargetsWarrior(m_warriorSoul.Model);
				m_warriorSoul.UpdateHighlighting();
				break;
		}
	
		m_spellGlowManager.RemoveGlow(m_warriorSoul.Model);
	}

	//---------------------------------------------------------------------------------------

	public bool Expired()
	{
		return m_phase.IsAtMax();
	}

	public void Update(float fDeltaTime)
	{
		m_phase.Increment(fDeltaTime, m_fDuration);
	}
}
