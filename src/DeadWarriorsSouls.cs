/*
 * Animates the souls of dead warriors: each one rises, flies from where the warrior died to the
 * rim of its home building, and then circles the building. Per-side strength and per-type counts
 * are kept so buildings can reserve a soul and resurrect its warrior. DeadWarriorSoulsManager
 * creates souls through SpawnNewSoul and advances all of them in Update. It then tells each home
 * soul whose travel just finished to check whether it can resurrect, and writes one particle per
 * soul into the "Souls" particle system. A building first calls ReserveSoulForResurrect, which
 * takes an arrived soul out of the live list, and later ResurrectReservedSoul, which restores the
 * warrior and lowers the counters. Soul positions use Z as height and are swapped to Unity's Y-up
 * axis when written to particles.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeadWarriorSoul
{
    protected WarriorInBuilding m_warriorData;
    protected Vector3 m_vInitialPos = Vector3.zero;
    protected Vector3 m_vDestinationPos = Vector3.zero;
    /// <summary>
    /// Unit vector from the start point toward the home centre, set in Init.
    /// </summary>
    protected Vector3 m_vDirection = Vector3.zero;

    protected float m_fRotationAngle = 0f;
    protected float m_fRotationSpeed = 0f;
    protected float m_fTotalTravelTime = 0f;

    protected Phase m_scalePhase1 = new Phase();
    protected Phase m_scalePhase2 = new Phase();

    protected float m_fScaleMin = Global.Consts.Battle.Warriors.Souls.ScalePulsingScaleMin;
    protected float m_fScaleMax = Global.Consts.Battle.Warriors.Souls.ScalePulsingScaleMax;
    
    protected Phase m_flyUpPhase = new Phase();
    protected Phase m_travelPhase = new Phase();

    protected Vector3 m_vRotationAxis1 = Vector3.zero;
    protected Vector3 m_vRotationAxis2 = Vector3.zero;

    protected float m_fSpeed = Global.Consts.Battle.Warriors.Souls.AvgFlyingSpeed;
    protected float m_fFlyUpTime = Global.Consts.Battle.Warriors.Souls.FlyingUpDuration;

    protected WarriorSoul m_deadSoul = null;

    /// <summary>
    /// One random wobble: a random direction, start phase, period and amplitude. Its offset follows
    /// a full sine cycle over each period.
    /// </summary>
    protected class ShakeData
    {
        private Vector3 m_vDirection = Vector3.zero;
        public Phase m_phase = new Phase();
        public float m_fDuration = 1f;
        public float m_fAmpliture = 1f;

        public ShakeData()
        {
            m_vDirection = Random.onUnitSphere;
            m_phase.Value = Random.value;
            
            m_fDuration = Random.Range(Global.Consts.Battle.Warriors.Souls.ShakeDurationMin, Global.Consts.Battle.Warriors.Souls.ShakeDurationMax);
            m_fAmpliture = Random.Range(Global.Consts.Battle.Warriors.Souls.ShakeAmplitudeMin, Global.Consts.Battle.Warriors.Souls.ShakeAmplitudeMax);
        }

        public Vector3 GetEffect()
        {
            return m_vDirection * Mathf.Sin(m_phase.Value * Mathf.PI * 2f) * m_fAmpliture;
        }
        public void Update(float fDeltaTime)
        {
            m_phase.IncrementCycled(fDeltaTime, m_fDuration);
        }
    }
    /// <summary>
    /// Four independent wobbles are added together to give an irregular jitter.
    /// </summary>
    protected ShakeData[] m_shakeData = new ShakeData[4];

    // Properties //////////////////////////////////////////

    public WarriorInBuilding WarriorData { get { return m_warriorData; } }
    public Vector3 Position
    {
        get
        {
            // Height blends a damped cosine bounce into the steady flying height as the fly-up
            // phase goes from 0 to 1. At phase 0 it is cos(-0.8π), about -0.81. At phase 1 it is
            // exactly FlyingHeight.
            float fAddY = Mathf.Lerp(Mathf.Cos(m_flyUpPhase.Value * 7f - 0.8f * Mathf.PI), Global.Consts.Battle.Warriors.Souls.FlyingHeight, m_flyUpPhase.Value);
            // Blends linear progress with squared progress, so the soul starts slowly and speeds
            // up while both ends stay fixed at 0 and 1. For example, with an effect of 0.5 at
            // travel phase 0.5, the point is lerp(0.5, 0.25, 0.5) = 0.375.
            float fPointOnTravel = Mathf.Lerp(m_travelPhase.Value, m_travelPhase.Value * m_travelPhase.Value, Global.Consts.Battle.Warriors.Souls.FlyingAccelerationEffect);

            Vector3 vCurPos = Vector3.Lerp(m_vInitialPos, m_vDestinationPos, fPointOnTravel) + new Vector3(0f, 0f, fAddY);
            
            // Wobble grows with the fly-up phase, so a fresh soul starts steady and shakes fully
            // once it has risen.
            float fShakePower = m_flyUpPhase.Value;
            foreach (ShakeData shake in m_shakeData)
                vCurPos += shake.GetEffect() * fShakePower;

            // Orbit offset around the home centre, in the plane of the two axes. At angle 0 it is
            // zero, so the soul sits on the rim point. At π it is twice the first axis, which puts
            // the soul on the opposite rim point.
            vCurPos += (1f - Mathf.Cos(m_fRotationAngle)) * m_vRotationAxis1 + Mathf.Sin(m_fRotationAngle) * m_vRotationAxis2;
            return vCurPos;
        }
    }
    public float Size
    {
        get
        {
            // The weights 0.5, 0.2 and 0.3 keep the value inside 0..1. When both sines are 0 the
            // size is the midpoint between the bounds; when both are 1 it is ScaleMax. Clamp01
            // guards anything outside that.
            float fScalePhase = Mathf.Clamp01(0.5f + 0.2f * Mathf.Sin(m_scalePhase1.Value * Mathf.PI) + 0.3f * Mathf.Sin(m_scalePhase2.Value * Mathf.PI));
            return Mathf.Lerp(m_fScaleMin, m_fScaleMax, fScalePhase);
        }
    }
    public float TotalTravelTime { get { return m_fTotalTravelTime; } }
    public WarriorSoul DeadSoul { get { return m_deadSoul; } }

    // Code //////////////////////////////////////////

    public void Init(Vector3 vPosition, WarriorInBuilding warriorData, WarriorSoul deadSoul, ItemDataManager itemManager)
    {
        m_vInitialPos = vPosition;
        m_vDestinationPos = warriorData.Home.Position;
        m_vDirection = (m_vDestinationPos - m_vInitialPos).normalized;
        // Pulls the destination back by the building radius along the flight direction, so the
        // soul stops on the rim facing where it came from.
        m_vDestinationPos -= m_vDirection * warriorData.Home.Radius;

        // Flight speed scales with the warrior's speed relative to the maximum: a warrior at half
        // of MAX flies at half the average soul speed.
        m_fSpeed = Global.Consts.Battle.Warriors.Souls.AvgFlyingSpeed * itemManager.GetWarriorSpeed(warriorData.Warrior) / (float)Global.Consts.Battle.Warriors.Speed.MAX;
        m_fTotalTravelTime = (m_vDestinationPos - m_vInitialPos).magnitude / m_fSpeed;

        m_fRotationAngle = 0f;
        // This reduces to speed divided by radius, in radians per second, so the orbit's
        // tangential speed matches the flight speed. A coin flip picks the direction.
        m_fRotationSpeed = m_fSpeed / (2f * Mathf.PI * warriorData.Home.Radius) * 2f * Mathf.PI;
        if (Global.Random.value < 0.5f)
            m_fRotationSpeed *= -1f;
        // Points from the rim stop to the home centre, so its length is the home radius. The
        // second axis is perpendicular to it and to world Z.
        m_vRotationAxis1 = warriorData.Home.Position - m_vDestinationPos;
        m_vRotationAxis2 = Vector3.Cross(m_vRotationAxis1, new Vector3(0f, 0f, 1f));

        for (int nShakeIndex = 0; nShakeIndex < m_shakeData.Length; ++nShakeIndex)
            m_shakeData[nShakeIndex] = new ShakeData();

        m_warriorData = warriorData;
        
        // Shorter warriors get proportionally smaller souls. The bounds are multiplied in place,
        // so Init must run only once per instance.
        float fScale = itemManager.GetWarriorDefaultHeight(warriorData.Warrior) / Global.Consts.Battle.Warriors.Height.Max;
        m_fScaleMin *= fScale;
        m_fScaleMax *= fScale;

        m_deadSoul = deadSoul;
    }

    /// <summary>
    /// Sends the corpse's soul down to the grave and drops the reference, so this happens at most
    /// once.
    /// </summary>
    public void DisposeBody()
    {
        if (m_deadSoul != null)
        {
            m_deadSoul.DescendToGraveNow();
            m_deadSoul = null;
        }
    }
    /// <summary>
    /// Forgets a WarriorSoul that is being removed elsewhere, so DisposeBody never acts on it.
    /// </summary>
    public void MakeSureToNotUse(WarriorSoul warriorSoul)
    {
        if (m_deadSoul == warriorSoul)
            m_deadSoul = null;
    }

    public bool ReadyToResurrect()
    {
        return m_travelPhase.IsAtMax();
    }

    /// <summary>
    /// The home soul is added to the list only on the frame travel completes, so the manager asks
    /// it to check for resurrection once. The orbit angle advances only after arrival.
    /// </summary>
    public void Update(float fDeltaTime, List<LevelObjSoul> levelObjSoulsList)
    {
        m_flyUpPhase.Increment(fDeltaTime, m_fFlyUpTime);
        if (!m_travelPhase.IsAtMax())
        {
            m_travelPhase.Increment(fDeltaTime, m_fTotalTravelTime);
            if (m_travelPhase.IsAtMax())
            {
                levelObjSoulsList.Add(m_warriorData.Home.Soul);
            }
        }

        if (m_travelPhase.IsAtMax())
            m_fRotationAngle = Mathf.Repeat(m_fRotationAngle + m_fRotationSpeed * fDeltaTime, 2f * Mathf.PI);

        foreach (ShakeData shake in m_shakeData)
            shake.Update(fDeltaTime);

        // Two pulses with periods of 0.124 and 0.2 make the size beat irregularly.
        m_scalePhase1.IncrementCycled(fDeltaTime, 0.124f);
        m_scalePhase2.IncrementCycled(fDeltaTime, 0.2f);
    }
}

public class DeadWarriorSoulsManager
{
    protected Gameplay m_gameplay;

    protected List<DeadWarriorSoul> m_allSouls = new List<DeadWarriorSoul>();
    /// <summary>
    /// Strength weights are 1, 2 and 4 for each side's three warrior types, mirrored exactly by
    /// RemoveSoulFromLists.
    /// </summary>
    protected Dictionary<ESide, int> m_soulsStrengthCount = new Dictionary<ESide, int>(2);
    protected Dictionary<EWarrior, int> m_soulsCount = new Dictionary<EWarrior, int>(6);
    /// <summary>
    /// Keyed by building, so each building holds at most one reserved soul.
    /// </summary>
    protected Dictionary<LevelObjModel, DeadWarriorSoul> m_soulsForResurrect = new Dictionary<LevelObjModel, DeadWarriorSoul>(2);

    protected ParticleSystem m_soulsParticleSystem;

    // Code //////////////////////////////////////////
    public DeadWarriorSoulsManager(Gameplay gameplay)
    {
        m_gameplay = gameplay;

        GameObject soulsObj = GameObject.Find("Souls");
        m_soulsParticleSystem = soulsObj.GetComponent<ParticleSystem>();
        soulsObj.transform.position = Vector3.zero;

        m_soulsStrengthCount.Add(ESide.Order, 0);
        m_soulsStrengthCount.Add(ESide.Chaos, 0);

        m_soulsCount.Add(EWarrior.Mercenary, 0);
        m_soulsCount.Add(EWarrior.Knight, 0);
        m_soulsCount.Add(EWarrior.Paladin, 0);
        m_soulsCount.Add(EWarrior.Goblin, 0);
        m_soulsCount.Add(EWarrior.Orc, 0);
        m_soulsCount.Add(EWarrior.Mutant, 0);
    }

    public int GetSoulStrength(ESide eSide) { return m_soulsStrengthCount[eSide]; }

    /// <summary>
    /// Unknown returns 0 because it is never added as a key. Any other value missing from the
    /// dictionary would make the indexer throw.
    /// </summary>
    public int GetSoulsCount(EWarrior eWarrior)
    {
        if (eWarrior == EWarrior.Unknown)
            return 0;
        else
            return m_soulsCount[eWarrior];
    }

    public void MakeSureToNotUse(WarriorSoul warriorSoul)
    {
        foreach (DeadWarriorSoul souls in m_allSouls)
            souls.MakeSureToNotUse(warriorSoul);
    }
    /// <summary>
    /// Drops the building's reservation and every live soul whose home is that building.
    /// </summary>
    public void MakeSureToNotUse(LevelObjModel building)
    {
        if (m_soulsForResurrect.ContainsKey(building))
            m_soulsForResurrect.Remove(building);
        m_allSouls.RemoveAll(soul => (soul.WarriorData.Home == building));
    }

    public WarriorInBuilding GetWarriorAboutToResurrect(LevelObjModel building)
    {
        if (m_soulsForResurrect.ContainsKey(building))
        {
            DeadWarriorSoul soul = m_soulsForResurrect[building];
            return soul.WarriorData;
        }
        return null;
    }

    /// <summary>
    /// If the building already has a reservation, it returns true. Otherwise it takes the first
    /// arrived soul from that building, disposes its corpse and moves the soul into the
    /// reservation. Removing from m_allSouls inside the foreach is allowed only because the method
    /// returns straight after.
    /// </summary>
    public bool ReserveSoulForResurrect(LevelObjModel building)
    {
        if (m_soulsForResurrect.ContainsKey(building))
            return true;

        foreach (DeadWarriorSoul soul in m_allSouls)
        {
            if ((soul.ReadyToResurrect() == true) && (soul.WarriorData.Home == building))
            {
                soul.DisposeBody();

                m_soulsForResurrect.Add(building, soul);
                m_allSouls.Remove(soul);

                return true;
            }
        }

        return false; // Failed
    }

    /// <summary>
    /// Must stay in step with the increments in SpawnNewSoul so the strength totals return to their
    /// earlier values.
    /// </summary>
    protected void RemoveSoulFromLists(DeadWarriorSoul soul)
    {
        switch (soul.WarriorData.Warrior)
        {
            case EWarrior.Mercenary: m_soulsStrengthCount[ESide.Order]--; break;
            case EWarrior.Knight: m_soulsStrengthCount[ESide.Order] -= 2; break;
            case EWarrior.Paladin: m_soulsStrengthCount[ESide.Order] -= 4; break;
            case EWarrior.Goblin: m_soulsStrengthCount[ESide.Chaos] -= 1; break;
            case EWarrior.Orc: m_soulsStrengthCount[ESide.Chaos] -= 2; break;
            case EWarrior.Mutant: m_soulsStrengthCount[ESide.Chaos] -= 4; break;
        }
        m_soulsCount[soul.WarriorData.Warrior]--;
    }

    /// <summary>
    /// The building must have been reserved first, or the indexer throws. The warrior returns at
    /// full health. The creation is registered only if the warrior still has a home after being
    /// added.
    /// </summary>
    public void ResurrectReservedSoul(LevelObjModel building)
    {
        DeadWarriorSoul soul = m_soulsForResurrect[building];
        m_soulsForResurrect.Remove(building);

        ESide eSide = ItemDataManager.GetWarriorSide(soul.WarriorData.Warrior);
        soul.WarriorData.HealthNow = soul.WarriorData.HealthMax;

        bool bForceSpawn = m_gameplay.ShouldSpawnWarriors(eSide);
        m_gameplay.God.AddWarriorToBuilding(soul.WarriorData.Home, soul.WarriorData, bForceSpawn);
        if (soul.WarriorData.Home != null)
        {
            m_gameplay.God.RegisterNewWarriorCreated(soul.WarriorData.Warrior);
        }

        RemoveSoulFromLists(soul);
    }

    /// <summary>
    /// While the particle system is missing, SpawnNewSoul returns null and Update does nothing.
    /// </summary>
    public bool NotReady()
    {
        return (m_soulsParticleSystem == null);
    }

    protected bool CanSpawnNewSoul(WarriorInBuilding warriorData)
    {
        // Souls spawn only for warriors whose home building exists and still has health.
        return (warriorData.Home != null && warriorData.Home.HealthNow > 0f);
    }

    public DeadWarriorSoul SpawnNewSoul(Vector3 vPosition, WarriorInBuilding warriorData, WarriorSoul deadSoul)
    {
        if ((NotReady() == true) || (CanSpawnNewSoul(warriorData) == false))
            return null;

        DeadWarriorSoul soul = new DeadWarriorSoul();
        // Z is height here, so zeroing it starts the soul at ground level.
        Vector3 vAdjustedPos = new Vector3(vPosition.x, vPosition.y, 0f);
        soul.Init(vAdjustedPos, warriorData, deadSoul, m_gameplay.ItemManager);

        switch (warriorData.Warrior)
        {
            case EWarrior.Mercenary: m_soulsStrengthCount[ESide.Order]++; break;
            case EWarrior.Knight: m_soulsStrengthCount[ESide.Order] += 2; break;
            case EWarrior.Paladin: m_soulsStrengthCount[ESide.Order] += 4; break;
            case EWarrior.Goblin: m_soulsStrengthCount[ESide.Chaos]++; break;
            case EWarrior.Orc: m_soulsStrengthCount[ESide.Chaos] += 2; break;
            case EWarrior.Mutant: m_soulsStrengthCount[ESide.Chaos] += 4; break;
        }
        m_soulsCount[warriorData.Warrior]++;

        m_allSouls.Add(soul);

        return soul;
    }

    public void Update(float fDeltaTime)
    {
        if (NotReady())
            return;

        // Arrived home souls are gathered first and checked only after the loop, so m_allSouls is
        // not enumerated while those checks run.
        List<LevelObjSoul> levelObjSoulsList = new List<LevelObjSoul>();

        foreach (DeadWarriorSoul soul in m_allSouls)
            soul.Update(fDeltaTime, levelObjSoulsList);
        foreach (LevelObjSoul levelObjSoul in levelObjSoulsList)
            levelObjSoul.CheckForPossibilityToResurrect(false);

        // The full particle set is rebuilt each frame, one particle per soul. SetParticles
        // replaces all previous particles, and a lifetime of 1 keeps each one alive until the next
        // rebuild.
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[m_allSouls.Count];
        int nCurSoulIndex = 0;
        foreach (DeadWarriorSoul soul in m_allSouls)
        {
            // Y and Z are swapped to turn game coordinates with Z up into Unity's Y-up space.
            particles[nCurSoulIndex].position = new Vector3(soul.Position.x, soul.Position.z, soul.Position.y);
            particles[nCurSoulIndex].lifetime = 1f;
            ESide eSoulSide = ItemDataManager.GetWarriorSide(soul.WarriorData.Warrior);
            particles[nCurSoulIndex].color = (eSoulSide == ESide.Order) ? new Color32(32, 205, 255, 255) : new Color32(205, 33, 23, 255);
            particles[nCurSoulIndex].size = soul.Size;
            nCurSoulIndex++;
        }
        m_soulsParticleSystem.SetParticles(particles, m_allSouls.Count);
    }
}
