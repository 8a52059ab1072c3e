/*
 * Owns all tower projectiles in flight, kept in one list per projectile kind, and resolves their
 * hits. FireProjectile creates a projectile and files it by kind. Update advances each projectile,
 * destroys its object and applies damage on impact, and drops it once its ballistic path is over.
 * Each impact damages at most one enemy model: the intended target if it qualifies, otherwise the
 * nearest enemy warrior within reach, otherwise the first enemy level object whose radius contains
 * the landing point. MakeSureToNotTarget clears a model as the target of every projectile, which
 * sends those projectiles to that fallback search.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class ProjectilesManager
{
    protected Battle m_battle;

    protected Dictionary<EProjectile, List<Projectile>> m_projectilesDict = new Dictionary<EProjectile, List<Projectile>>();
    
    protected Dictionary<string, HitMissData> m_projectileHitMissData = new Dictionary<string, HitMissData>();

    public ProjectilesManager(Battle match)
    {
		m_battle = match;
		
        // Every enum value gets an empty list up front, so indexing by projectile.Type in
        // FireProjectile always finds a key.
        foreach (EProjectile eType in Enum.GetValues(typeof(EProjectile)))
        {
            m_projectilesDict.Add(eType, new List<Projectile>());
        }
    }
    
    public Dictionary<EProjectile, List<Projectile>> ProjectilesDict
    {
        get { return m_projectilesDict; }   
    }
    
    
    protected bool UpdateParticleAndRemoveOnImpact(Projectile projectile, float fDeltaTime)
    {
        projectile.Update(fDeltaTime);

		if (projectile.Impact())
        {
            UnityEngine.Object.Destroy(projectile.ProjectileModel);

			ExplodeProjectile(projectile);
		}
		
        // Removal depends on IsOver, not on impact, so an exploded projectile whose object is
        // already destroyed stays listed until its path ends.
        return projectile.Balistics.IsOver();
	}
    
    public void FireProjectile(LevelObjModel tower, Model targetModel, float fDamage, float fPoisonDamage)
    {
        float fSpeed = ItemDataManager.GetProjectileSpeed(tower.LevelObj);
        Projectile projectile = new Projectile(m_battle.m_prfbTowerProjectiles, tower, targetModel, fSpeed, fDamage, fPoisonDamage);
        m_projectilesDict[projectile.Type].Add(projectile);
    }

	protected void ApplyProjectileDamageToWarrior(WarriorModel warrior, Projectile projectile)
	{
		WarriorSoul warriorSoul = warrior.Soul;
        
        float fDamageMult = 1.0f;
        // An active Sprint effect scales the impact damage by SprintTowerDamageMult; poison damage
        // is not scaled.
        if (warriorSoul.SpellsManager.GetSpellsEffect(ESpell.Sprint) > 0.0f)
        {
            fDamageMult = Global.Consts.Battle.Spells.Effect.SprintTowerDamageMult;
        }

        warriorSoul.TakeDamage(projectile.Balistics.LaunchPos, projectile.ImpactDamage * fDamageMult);

        // Poison is added only when the Heal effect is exactly zero.
        if (projectile.PoisonDamage > 0.0f && warriorSoul.SpellsManager.GetSpellsEffect(ESpell.Heal) == 0.0f)
        {
            warriorSoul.PoisonDamage += projectile.PoisonDamage;
            // Equality means the warrior had no poison before this hit. Prior 0 plus a 5-point
            // dart gives 5 and refreshes the speeds; prior 5 gives 10 and skips the refresh.
            if (warriorSoul.PoisonDamage == projectile.PoisonDamage)
            {
                warriorSoul.UpdateRunSpeed();
                m_battle.God.ResetWarriorAnimationSpeeds(warrior);
            }
        }
    }

    protected void ApplyProjectileDamageToLevelObj(LevelObjModel levelObj, Projectile projectile)
    {
        levelObj.Soul.TakeDamage(projectile.Balistics.LaunchPos, projectile.ImpactDamage);
    }
    
    protected bool IsDistanceSqrCloseEnoughToWarrior(WarriorModel warrior, float fDistanceSqr, float fRadiusAdd)
    {
        // Compares squared values to avoid a square root. For example, radius 1 plus 0.5 gives
        // 2.25, and a distance of 1.4 (1.96 squared) hits; a distance exactly on the edge misses
        // because the test is strict.
        float fSettleDistanceSqr = Mathf.Pow(warrior.Radius + fRadiusAdd, 2.0f);
        bool bClose = (fDistanceSqr < fSettleDistanceSqr);
        return bClose;
    }
    
    protected bool IsDistanceSqrCloseEnoughtToLevelObj(LevelObjModel levelObj, float fDistanceSqr)
    {
        float fSettleDistanceSqr = levelObj.Radius * levelObj.Radius;
        bool bClose = (fDistanceSqr < fSettleDistanceSqr);
        return bClose;
    }


    public void MakeSureToNotTarget(Model model)
    {
        foreach (List<Projectile> projectileList in m_projectilesDict.Values)
        {
            foreach (Projectile projectile in projectileList)
            {
                if (projectile.TargetModel == model)
                {
                    projectile.TargetModel = null;
                }
            }
        }
    }

	protected void ExplodeProjectile(Projectile projectile)
	{
        // The target point is flattened to z = 0 before distances to model positions are measured.
        Vector3 vTargetPos = new Vector3(projectile.Balistics.TargetPos.x, projectile.Balistics.TargetPos.y, 0.0f);

        // A targeted warrior that is too far falls through to the nearest-warrior search, which
        // uses the Normal radius addition. A targeted non-warrior is damaged whatever the
        // distance.
        if (projectile.TargetModel != null)
        {
            float fDistanceSqr = (projectile.TargetModel.Position - vTargetPos).sqrMagnitude;
            
            WarriorModel warrior = projectile.TargetModel as WarriorModel;
            if (warrior != null)
            {
                if (IsDistanceSqrCloseEnoughToWarrior(warrior, fDistanceSqr, Global.Consts.Battle.Physics.WarriorHitRadiusAdd.Targeted))
                {
                    ApplyProjectileDamageToWarrior(warrior, projectile);
                    return;
                }
            }
            else
            {
                LevelObjModel levelObj = projectile.TargetModel as LevelObjModel;
                ApplyProjectileDamageToLevelObj(levelObj, projectile);
                return;
            }
        }
        
        ESide eEnemySide = ItemDataManager.GetEnemySide(projectile.Side);
        WarriorModel closestWarriorToTargetPos = null;
        float fMinWarriorDistanceFromProjectileTargetPosSqr = float.MaxValue;
        foreach (WarriorModel currWarrior in m_battle.Game.World.Warriors.List(eEnemySide))
        {
            float fDistanceSqr = (currWarrior.Position - vTargetPos).sqrMagnitude;
            if (fDistanceSqr < fMinWarriorDistanceFromProjectileTargetPosSqr)
            {
                fMinWarriorDistanceFromProjectileTargetPosSqr = fDistanceSqr;
                closestWarriorToTargetPos = currWarrior;
            }
        }
        if (closestWarriorToTargetPos != null)
        {

            if (IsDistanceSqrCloseEnoughToWarrior(closestWarriorToTargetPos, fMinWarriorDistanceFromProjectileTargetPosSqr, Global.Consts.Battle.Physics.WarriorHitRadiusAdd.Normal))
            {
                ApplyProjectileDamageToWarrior(closestWarriorToTargetPos, projectile);
                return;
            }
        }

        // The first level object in list order whose radius contains the point wins, not the
        // nearest one.
        foreach (LevelObjModel currLevelObj in m_battle.Game.World.LevelObjs.List(eEnemySide))
        {
            float fDistanceSqr = (currLevelObj.Position - vTargetPos).sqrMagnitude;
            if (IsDistanceSqrCloseEnoughtToLevelObj(currLevelObj, fDistanceSqr))
            {
                ApplyProjectileDamageToLevelObj(currLevelObj, projectile);
                return;
            }
        }
    }


	public void Update(float fDeltaTime)
	{
		foreach (List<Projectile> innerParticles in m_projectilesDict.Values)
		{
			// The predicate both advances each projectile and decides its removal, so each
			// projectile is updated exactly once per call.
			innerParticles.RemoveAll(
				delegate(Projectile projectile)
				{
					return UpdateParticleAndRemoveOnImpact(projectile, fDeltaTime);	
				}
			);
		}
	}
    
    protected class HitMissData
    {
        public int m_nHits = 0;

        public int m_nMiss = 0;
    }
}
