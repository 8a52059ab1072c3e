/*
 * Represents one tower shot in flight. The constructor picks the projectile kind from the firing
 * tower, spawns its prefab and gives a launch point and a target point to a Balistics path. Each
 * Update advances the path, re-aims while the target is a warrior, and copies the path's position
 * and rotation onto the spawned object. Impact reports the moment the path's phase reaches its
 * maximum, at most once per projectile.
 */
using System;

using UnityEngine;

public class Projectile
{
    protected GameObject m_projectileModel = null;
    protected Balistics m_balistics;
    protected ESide m_eSide;
    protected float m_fPoisonDamage = 0.0f;
    protected float m_fImpactDamage = 0.0f;
    protected Model m_targetModel;
    protected bool m_bExploded = false;
    protected EProjectile m_eType;

    public Projectile(GameObject[] allProjectilePrefabs, Model tower, Model targetModel, float fHorizontalSpeed, float fImpactDamage, float fPoisonDamage)
    {
        m_eSide = tower.Side;
        
        m_eType = GetProjectileType(tower);

        m_fImpactDamage = fImpactDamage;
        m_fPoisonDamage = fPoisonDamage;
        // The prefab array is indexed by the enum value of the type, so its order must match
        // EProjectile.
        m_projectileModel = (GameObject)UnityEngine.Object.Instantiate(allProjectilePrefabs[(int)m_eType]);
        
        m_targetModel = targetModel;
        Vector3 vTargetPos = GetTargetPos(targetModel);
        Vector3 vLauchPos = tower.Position;
        Vector3 vDir = vTargetPos - vLauchPos;
        // The launch point moves from the tower center toward the target by radius ×
        // TowerFireRadiusMult and is raised by height × TowerFireHeightMult.
        vLauchPos += vDir.normalized * tower.Radius * Global.Consts.Battle.Physics.TowerFireRadiusMult + new Vector3(0,0, tower.Height*Global.Consts.Battle.Physics.TowerFireHeightMult);
        
        m_balistics = new Balistics(vLauchPos, vTargetPos, fHorizontalSpeed);
    }

    public GameObject ProjectileModel
    {
        get { return m_projectileModel; }
    }
    
    public Balistics Balistics
    {
        get { return m_balistics; }
    }

    public ESide Side
    {
        get { return m_eSide; }
    }
    
    public float PoisonDamage
    {
        get { return m_fPoisonDamage; }
    }
    
    public float ImpactDamage
    {
        get { return m_fImpactDamage; }
    }

    public Model TargetModel
    {
        get { return m_targetModel; }
        set { m_targetModel = value; }
    }

    public bool Exploded
    {
        get { return m_bExploded; }
    }
    
    
    public EProjectile Type
    {
        get { return m_eType; }
    }

	
    /// <summary>
    /// Aims at the target's mid-height: z is raised by half the model height.
    /// </summary>
    protected Vector3 GetTargetPos(Model targetModel)
    {
        Vector3 pos = targetModel.Position;
        pos.z += targetModel.Height/2;
        return pos;
    }
    
    public static EProjectile GetProjectileType(Model tower)
    {
        LevelObjModel levelObject = tower as LevelObjModel;
        // Castle shares the arrow with GuardTower, and MainCamp shares the spear with ScoutTower;
        // any other level object falls through to Unknown.
        switch (levelObject.LevelObj)
        {
        case ELevelObj.Castle:
        case ELevelObj.GuardTower:
            return EProjectile.GuardTowerArrow;
        case ELevelObj.CannonTower:
            return EProjectile.CannonTowerBall;
        case ELevelObj.MainCamp:
        case ELevelObj.ScoutTower:
            return EProjectile.ScoutTowerSpear;
        case ELevelObj.PoisonTower:
            return EProjectile.PoisonTowerDart;
        }
        
        return EProjectile.Unknown;
    }
    
    public bool Impact()
    {
        // The |= latches the flag, so later calls return false even though the phase stays at its
        // maximum.
        bool bExplode = (!m_bExploded && m_balistics.Phase.IsAtMax());
        m_bExploded |= bExplode;
        return bExplode;
    }
    

    public void Update(float fDeltaTime)
    {
        m_balistics.Update(fDeltaTime);

        if (!m_bExploded)
        {
            // Only warriors are re-aimed. A null target fails the cast, so the path keeps its last
            // target point.
            if ((m_targetModel as WarriorModel) != null)
            {
                m_balistics.SetTargetPos(GetTargetPos(m_targetModel));
            }

            // The game uses z as up while Unity uses y, so y and z are swapped here.
            m_projectileModel.transform.position = new Vector3(m_balistics.Position.x, m_balistics.Position.z, m_balistics.Position.y);
            m_projectileModel.transform.rotation = Quaternion.Euler(m_balistics.Rotation);
        }

    }
}
