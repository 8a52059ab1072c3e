/*
 * Runs one battle warrior each frame as a state machine over its Home, Moving, Attacking and Dying
 * states. The machine walks the model along waypoints, pushes it around warriors and buildings,
 * swings at an attack target and, on death, fades the body and releases a soul. SetWaypoint
 * replaces every pending waypoint, AddWaypoint queues one after the current one, and via waypoints
 * are taken before the main queue. When OnWaypointReached finds both queues empty, it switches to
 * Home, ends all spells and registers the model for disposal. UpdateLevelStats and its helpers
 * rebuild health, damage, attack speed, run speed, scale, mass and texture from level, active
 * spells and the side's combat effectiveness. The Target property keeps the target model's
 * WarriorsAttackingCount in step, so targets are always changed through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Navigation;

public class WarriorSoul : ModelSoul
{
    /// <summary>
    /// Created on the first ShowGUI and dropped by HideGUI. UpdateGUI does nothing while it is
    /// null.
    /// </summary>
    protected WarriorGUI m_warriorGUI = null;
    /// <summary>
    /// Length in seconds of the current swing. PrepareForOneMoreHit sets it, already divided by the
    /// effective attack speed, and the Attacking branch passes it to m_attackPhase.Increment.
    /// </summary>
    protected float m_attackDuration;
    /// <summary>
    /// Share of the swing, compared with m_attackPhase.Value, at which the current swing lands its
    /// hit.
    /// </summary>
    protected float m_actualHitAtPhase;
    /// <summary>
    /// Set once the hit moment of the current swing has been handled, whether the target was in
    /// reach or not, so each swing deals at most one hit. PrepareForOneMoreHit clears it.
    /// </summary>
    protected bool m_bDidHit;
    /// <summary>
    /// While set, IsTimeToRetreat returns false, GainExperience does nothing and a death is not
    /// registered as a kill. FindRandomModelToAttack is also called with false as its last
    /// argument. MakeSureToNotUse sets it when the home building is lost.
    /// </summary>
    protected bool m_bForceAttack;
    /// <summary>
    /// Rolled anew for each swing. It selects the rare duration, hit share and animation, and the
    /// rare damage multiplier when the hit lands.
    /// </summary>
    protected bool m_bRareAttack;
    /// <summary>
    /// Share of HealthMax taken on each poison tick in Update. Each tick lowers it by
    /// PoisonDamageLost. UpdateRunSpeed slows the warrior in proportion to it.
    /// </summary>
    protected float m_fPoisonDamage;
    /// <summary>
    /// Time collected toward the next poison tick. Only one tick's delay is subtracted per tick, so
    /// any leftover carries into the next tick.
    /// </summary>
    protected float m_fPoisonAccumulationTime;
    /// <summary>
    /// Number of consecutive stuck checks in which the warrior moved too little. A positive move in
    /// Update resets it, and so does a guard scan in LookForEnemyWarriorsToAttack.
    /// </summary>
    protected int m_nNoChangeInPositionCount;
    /// <summary>
    /// A building the warrior got stuck on while attacking it. It is passed to
    /// FindRandomModelToAttack as the building to pass over, and it forces a target change at the
    /// end of a swing. Reaching a waypoint clears it.
    /// </summary>
    protected LevelObjModel m_badBuilding;

    // Movement
    private Waypoint m_Waypoint = null;
    /// <summary>
    /// Start point of the current leg. It is either the previous waypoint or a waypoint built from
    /// the warrior's own position.
    /// </summary>
    private Waypoint m_OldWaypoint;
    /// <summary>
    /// Progress from 0 to 1 along the current leg. At 1 or above, the next Moving update calls
    /// OnWaypointReached.
    /// </summary>
    private float m_WaypointProgress;
    /// <summary>
    /// Leg length minus the reach distance of the waypoint. Progress is one minus the remaining
    /// distance divided by this value, so a value of 0 or less means the leg is treated as already
    /// done.
    /// </summary>
    private float m_PathLength;
    /// <summary>
    /// Distance per second. UpdateRunSpeed overwrites it, and Update uses it both for the step size
    /// and to decide whether the warrior is stuck.
    /// </summary>
    private float m_MovementSpeed = 4.0f;
    /// <summary>
    /// Main waypoints waiting after m_Waypoint, in order. SetWaypoint clears the queue; AddWaypoint
    /// adds to it.
    /// </summary>
    private Queue<Waypoint> m_WaypointQueue = new Queue<Waypoint>();
    /// <summary>
    /// Via waypoints. OnWaypointReached takes them before anything in m_WaypointQueue.
    /// </summary>
    private Queue<Waypoint> m_ViaWaypointQueue = new Queue<Waypoint>();
    /// <summary>
    /// Backing field for Target. Write it only through the property, so the attacker counts on
    /// models stay right.
    /// </summary>
    private Model m_Target;
    /// <summary>
    /// True while m_Waypoint came from the via queue. New via waypoints are then only queued
    /// instead of interrupting the leg.
    /// </summary>
    private bool m_ViaWaypoint = false;

    // State
    protected EWarriorState m_eState;
    /// <summary>
    /// Together with a missing Home, lets a dying body sink and finish dying. DescendToGraveNow
    /// sets it; ResetVariables clears it.
    /// </summary>
    protected bool m_bCanDescendToGrave;
    /// <summary>
    /// Backing field for ValidAsDropTarget. The property's setter refreshes materials and colour
    /// when the value changes.
    /// </summary>
    protected bool m_bValidAsDropTarget;
    /// <summary>
    /// Backing field for HighlightAsObstacle. This highlight wins over the drop-target highlight in
    /// UpdateHighlighting.
    /// </summary>
    protected bool m_bHighlightAsObstacle;
    /// <summary>
    /// Building the warrior returns to. A null Home disables ReturnHomeNow and ReturnHomeLater and
    /// makes CanDescendToGrave true.
    /// </summary>
    protected LevelObjModel m_home;

    // Spells
    protected SpellsManager m_spellsManager;

    // Timing Values
    protected Phase m_dyingPhase = new Phase();
    /// <summary>
    /// Throttles LookForEnemyWarriorsToAttack while moving toward an attack waypoint. The cycle
    /// length depends on whether a building or a warrior is the target.
    /// </summary>
    protected Phase m_lookForEnemyWarriorsPhase = new Phase();

    // Animation Values
    protected Vector2 m_vPushForce = Vector2.zero;
    /// <summary>
    /// Progress through the current swing. At its minimum a new swing is rolled; at its maximum the
    /// end-of-swing decisions run.
    /// </summary>
    protected Phase m_attackPhase = new Phase();
    /// <summary>
    /// Attack speed from level and spells, written by UpdateLevelStats. It is one factor of
    /// m_attackSpeedMultEffective.
    /// </summary>
    protected float m_attackSpeedMult = 1.0f;
    /// <summary>
    /// Product of a health factor, a combat-effectiveness factor and m_attackSpeedMult. It is
    /// recomputed at the start of every swing.
    /// </summary>
    protected float m_attackSpeedMultEffective = 1.0f;

    // Poison Values
    protected Phase m_poisonBlinkingPhase = new Phase();

    // Misc
    protected bool m_bReleaseSoul = true;

    // Stuck detection.
    protected Vector3 m_vLastPosition = Vector3.zero;
    /// <summary>
    /// Cycles every StuckCheckDelay seconds while moving. Reaching a waypoint resets it, together
    /// with m_vLastPosition.
    /// </summary>
    protected Phase m_checkLastPositionPhase = new Phase();

    // Warriors involved in movement need to update their stats.
    // We throttle their update so it wouldn't get too heavy performance wise.
    protected Phase m_updateStatsPhase = new Phase();

    // For highlighting as valid drop target or as obstacle, we restore our
    // normal colour afterwards.
    protected Color m_normalColour = Color.white;

    // Public Properties ////////////////////////
    public Phase DyingPhase { get { return m_dyingPhase; } set { m_dyingPhase = value; } }
    public Vector2 PushForce { get { return m_vPushForce; } set { m_vPushForce = value; } }
    public Phase AttackPhase { get { return m_attackPhase; } set { m_attackPhase = value; } }
    public float AttackSpeedMult { get { return m_attackSpeedMult; } set { m_attackSpeedMult = value; } }
    public float AttackSpeedMultEffective { get { return m_attackSpeedMultEffective; } }
    public bool DidHit { get { return m_bDidHit; } set { m_bDidHit = value; } }
    public bool ForceAttack { get { return m_bForceAttack; } set { m_bForceAttack = value; } }
    public float PoisonDamage { get { return m_fPoisonDamage; } set { m_fPoisonDamage = value; } }
    public float PoisonAccumulationTime { get { return m_fPoisonAccumulationTime; } set { m_fPoisonAccumulationTime = value; } }
    public bool ReleaseSoul { get { return m_bReleaseSoul; } set { m_bReleaseSoul = value; } }
    public LevelObjModel BadBuilding { get { return m_badBuilding; } set { m_badBuilding = value; } }

    /// <summary>
    /// The base model cast to WarriorModel, which is null for any other model type. The setter
    /// stores the value uncast.
    /// </summary>
    public WarriorModel Model { get { return m_model as WarriorModel; } set { m_model = value; } }
    public Waypoint Waypoint { get { return m_Waypoint; } }
    public EWarriorState State { get { return m_eState; } set { m_eState = value; } }
    /// <summary>
    /// The setter first lowers the old target's WarriorsAttackingCount and then raises the new
    /// one's. Assigning the same model again therefore leaves the count unchanged, and assigning
    /// null only releases the old target.
    /// </summary>
    public Model Target
    {
        get { return m_Target; }
        set 
        {
            // A negative count after the decrement means the count was lowered more times than it
            // was raised. The error is logged, but the value is still set.
            if (m_Target != null)
            {
                m_Target.WarriorsAttackingCount--;
                if (m_Target.WarriorsAttackingCount < 0)
                    Debug.LogError("Model.WarriorsAttackingCount is negative!");
            }
	    
            m_Target = value;

            if (m_Target != null)
                m_Target.WarriorsAttackingCount++;
        }
    }

    /// <summary>
    /// A warrior without a home may always sink into its grave.
    /// </summary>
    public bool CanDescendToGrave 
    { 
        get { return m_bCanDescendToGrave || Home == null; } 
    }

    /// <summary>
    /// The Dying branch lowers z below zero only while the body descends.
    /// </summary>
    public bool IsDescendingToGrave()
    { 
        return (Model.Position.z < 0f); 
    }

    /// <summary>
    /// Sets the descent flag and moves the dying phase forward to where the descent window starts.
    /// With a DyingDuration of 4 and a DescentToGraveDuration of 1, the phase becomes at least 1 -
    /// 1/4 = 0.75. Max keeps a phase that is already further along.
    /// </summary>
    public void DescendToGraveNow() 
    { 
        m_bCanDescendToGrave = true;
        m_dyingPhase.Value = Mathf.Max(m_dyingPhase.Value, 1 - Global.Consts.Battle.Warriors.DescentToGraveDuration / Global.Consts.Battle.Warriors.DyingDuration); 
    }

    /// <summary>
    /// The setter refreshes the materials only when the value actually changes.
    /// </summary>
    public bool ValidAsDropTarget
    { 
        get { return m_bValidAsDropTarget; } 
        set
        {
            if (m_bValidAsDropTarget != value)
            {
                m_bValidAsDropTarget = value; 
                UpdateHighlighting();
            }
        }
    }

    public bool HighlightAsObstacle
    { 
        get { return m_bHighlightAsObstacle; } 
        set
        {
            if (m_bHighlightAsObstacle != value)
            {
                m_bHighlightAsObstacle = value; 
                UpdateHighlighting();
            }
        }
    }

    /// <summary>
    /// Picks the tint colour, obstacle first, then drop target, then white. It then picks the
    /// material the same way. A highlight switches the shader to a self-lit one. Without a
    /// highlight, the choice runs in order: summoned Order warriors get the duplicate material,
    /// other summoned warriors get the zombie material, then invisible warriors, then Stone Skin,
    /// and otherwise the plain diffuse shader.
    /// </summary>
    public void UpdateHighlighting()
    {
        // Set normal colour according to priority.
        if (m_bHighlightAsObstacle)
        {
            m_normalColour = Global.Consts.Battle.Warriors.HighlightAsObstacleColour;
        }
        else if (m_bValidAsDropTarget)
        {
            m_normalColour = Global.Consts.Battle.Warriors.ValidAsDropTargetColour;
        }
        else
        {
            m_normalColour = Color.white;
        }

        // Update obstacle highlighting.
        SkinnedMeshRenderer skinnedMeshRenderer = Model.GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
        if (m_bHighlightAsObstacle || m_bValidAsDropTarget)
        {
            skinnedMeshRenderer.material.shader = Shader.Find("Self-Illumin/Diffuse");
        }
        else if (Model.Summoned)
        {
            if (Model.Side == ESide.Order)
            {
                // Keeps the warrior's current main texture across the material swap, so its level
                // texture stays on the shared duplicate material.
                Texture texture = skinnedMeshRenderer.material.mainTexture;
                skinnedMeshRenderer.material = (m_gameplay as Battle).m_matDuplicatedWarrior; 
                skinnedMeshRenderer.material.mainTexture = texture;
            }
            else
            {
                skinnedMeshRenderer.material = (m_gameplay as Battle).m_matZombie;
            }
        }
        else if (!Model.Visible)
        {
            // Keeps the main texture for the same reason as the duplicate material.
            Texture texture = skinnedMeshRenderer.material.mainTexture;
            skinnedMeshRenderer.material = (m_gameplay as Battle).m_matInvisibleWarrior; 
            skinnedMeshRenderer.material.mainTexture = texture;
        }
        else if (SpellsManager.GetSpellsEffect(ESpell.StoneSkin) > 0.0f)
        {
            skinnedMeshRenderer.material = (m_gameplay as Battle).m_matStoneSkin;
        }
        else
        {
            skinnedMeshRenderer.material.shader = Shader.Find("Diffuse");
        }

        // Set normal colour.
        m_model.TintColor = m_normalColour;
    }
    
    public float Speed
    {
        get { return m_MovementSpeed; }
        set { m_MovementSpeed = value; }
    }

    public LevelObjModel Home
    {
        get { return m_home; }
        set { m_home = value; }
    }

    public SpellsManager SpellsManager
    {
        get { return m_spellsManager; }
    }

    ////////////////////////////////////////////////

    public WarriorSoul()
    {
        // The spells manager is bound to this soul and lives as long as the soul does.
        m_spellsManager = new SpellsManager(this);
    }

    /// <summary>
    /// Each spell is tied to this soul and to the world's glow manager before it joins the
    /// manager's list.
    /// </summary>
    public void AddSpell(ESpell eSpell)
    {
        Spell spell = new Spell(m_game.World.SpellGlowManager, this, eSpell);
        m_spellsManager.Add(spell);
    }

    /// <summary>
    /// Returns per-life combat, poison, dying and highlight state to its defaults. Spells and level
    /// stats are left alone; Reset handles those.
    /// </summary>
    public void ResetVariables()
    {
        PoisonDamage = 0.0f;
        PoisonAccumulationTime = 0.0f;
        State = EWarriorState.Home;
        // A phase at zero makes the next Attacking update begin with PrepareForOneMoreHit.
        AttackPhase.Value = 0.0f;

        DyingPhase.Value = 0.0f;
        PushForce = Vector2.zero;

        DidHit = false;
        ForceAttack = false;
        ReleaseSoul = true;

        // These setters only refresh the look on a change. The explicit UpdateHighlighting call
        // below refreshes it even when both flags were already false.
        ValidAsDropTarget = false;
        HighlightAsObstacle = false;
        UpdateHighlighting();

        m_bCanDescendToGrave = false;
        
        // Goes back to 1 here. Reset then recomputes it from the level through UpdateLevelStats.
        m_attackSpeedMult = 1.0f;
    }

    /// <summary>
    /// Spells are ended before UpdateLevelStats, so their damage, speed and scale multipliers fall
    /// out of the recomputed stats.
    /// </summary>
    public void Reset()
    {
        ResetVariables();

        m_spellsManager.EndAllSpells();
        UpdateLevelStats();
    }

    #region Waypoints

    /// <summary>
    /// Replaces any pending via waypoints with a single one, and does nothing more while the
    /// warrior has no current waypoint. If the current leg is a main leg, that waypoint goes back
    /// to the front of the main queue and the via waypoint starts at once. For example, current A
    /// with queue [B, C] becomes queue [A, B, C] and a leg to V starting at the warrior's position.
    /// </summary>
    protected void SetViaWaypoint(Waypoint Waypoint)
    {
        m_ViaWaypointQueue.Clear();

        if (m_Waypoint != null)
        {
            if (!m_ViaWaypoint)
            {
                // Queue has no way to add at the front, so the queue is rebuilt through a list
                // with the current waypoint first.
                List<Waypoint> aWaypointList = new List<Waypoint>(m_WaypointQueue.Count + 1);

                aWaypointList.Add(m_Waypoint);
                while (m_WaypointQueue.Count > 0)
                {
                    aWaypointList.Add(m_WaypointQueue.Dequeue());
                }

                m_WaypointQueue.Clear();
                foreach (Waypoint pWaypoint in aWaypointList)
                {
                    m_WaypointQueue.Enqueue(pWaypoint);
                }

                m_ViaWaypointQueue.Enqueue(Waypoint);
                // Clearing m_Waypoint makes OnWaypointReached skip its attack branch and start the
                // via leg from the warrior's own position.
                m_Waypoint = null;

                OnWaypointReached();
            }
            else
            {
                // Already on a via leg, so the new via waypoint waits until that leg ends.
                m_ViaWaypointQueue.Enqueue(Waypoint);
            }
        }
    }

    /// <summary>
    /// Same as SetViaWaypoint, except that pending via waypoints are kept and the new one is added
    /// after them.
    /// </summary>
    protected void AddViaWaypoint(Waypoint Waypoint)
    {
        if (m_Waypoint != null)
        {
            if (!m_ViaWaypoint)
            {
                List<Waypoint> aWaypointList = new List<Waypoint>(m_WaypointQueue.Count + 1);

                aWaypointList.Add(m_Waypoint);
                while (m_WaypointQueue.Count > 0)
                {
                    aWaypointList.Add(m_WaypointQueue.Dequeue());
                }

                m_WaypointQueue.Clear();
                foreach (Waypoint pWaypoint in aWaypointList)
                {
                    m_WaypointQueue.Enqueue(pWaypoint);
                }

                m_ViaWaypointQueue.Enqueue(Waypoint);
                m_Waypoint = null;

                OnWaypointReached();
           }
            else
            {
                m_ViaWaypointQueue.Enqueue(Waypoint);
            }
        }
    }

    /// <summary>
    /// An idle warrior starts the waypoint at once through SetWaypoint. Otherwise it waits behind
    /// the current leg and the other queued main waypoints.
    /// </summary>
    protected void AddWaypoint(Waypoint Waypoint)
    {
        if (m_Waypoint == null)
        {
            SetWaypoint(Waypoint);
        }
        else
        {
            m_WaypointQueue.Enqueue(Waypoint);
        }
    }


    /// <summary>
    /// The reach distance is the target's radius plus the warrior's own radius scaled by
    /// CloseToTargetDistanceMult. A building of radius 2, a warrior of radius 0.5 and a multiplier
    /// of 1.2 give 2.6.
    /// </summary>
    protected void SetAttackBuildingWaypoint(LevelObjModel targetBuilding)
    {
        float fReachDistance = targetBuilding.Radius + this.Model.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult;
        SetWaypoint(new AttackWaypoint(targetBuilding.Soul, targetBuilding.Position, fReachDistance));
    }

    /// <summary>
    /// Same reach rule as for buildings. The waypoint holds the target warrior's position at this
    /// moment; Update later follows the live model position.
    /// </summary>
    protected void SetAttackWarriorWaypoint(WarriorModel targetWarrior)
    {
        float fReachDistance = targetWarrior.Radius + this.Model.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult;
        SetWaypoint(new AttackWaypoint(targetWarrior.Soul, targetWarrior.Position, fReachDistance));
    }

    /// <summary>
    /// Drops every queued waypoint and starts a new leg from the current position. In Home state, a
    /// waypoint at the warrior's own 2D position only sets the waypoint with progress 1 and leaves
    /// the state at Home. Dying, Dead and Prisoner warriors keep their state and leg but still lose
    /// the queues and take the new Target.
    /// </summary>
    protected void SetWaypoint(Waypoint waypoint)
    {
        m_WaypointQueue.Clear();
        m_ViaWaypointQueue.Clear();

        switch (m_eState)
        {
            case EWarriorState.Home:
            {
                if (waypoint.Position != new Vector2(this.Model.Position.x, this.Model.Position.y))
                {
                    m_eState = EWarriorState.Moving;
                    m_WaypointProgress = 0f;

                    m_OldWaypoint = new Waypoint(new Vector2(this.Model.Position.x, this.Model.Position.y), 0f);
                    m_Waypoint = waypoint;

                    Vector2 CDistance = m_OldWaypoint.Position - m_Waypoint.Position;
                    // The leg stops at the reach distance. A target 10 units away with a reach of
                    // 2.6 gives a path of 7.4. A warrior already within reach gets 0, which the
                    // next Moving update treats as reached.
                    m_PathLength = Mathf.Max(0f, CDistance.magnitude - m_Waypoint.ReachDistance);
                }
                else
                {
                    m_WaypointProgress = 1f;
                    m_Waypoint = waypoint;
                }

                break;
            }
			
            // Moving and Attacking both restart as a fresh Moving leg, so a new waypoint
            // interrupts a swing in progress.
            case EWarriorState.Moving:
            case EWarriorState.Attacking:
            {
                m_eState = EWarriorState.Moving;
                m_WaypointProgress = 0f;
			
                m_OldWaypoint = new Waypoint(new Vector2(this.Model.Position.x, this.Model.Position.y), 0f);
                m_Waypoint = waypoint;

                Vector2 CDistance = m_OldWaypoint.Position - m_Waypoint.Position;
                m_PathLength = Mathf.Max(0f, CDistance.magnitude - m_Waypoint.ReachDistance);
			
                break;
            }
        }
        
        // Target follows the waypoint, so only attack waypoints leave a target set.
        if (waypoint != null && waypoint.Type == Waypoint.EType.Attack)
            Target = (waypoint as AttackWaypoint).Target.Model;
        else
            Target = null;

        // The run animation is skipped for a dead model, so its death animation is not
        // interrupted.
        if (m_model.HealthNow > 0.0f)
        {
            m_model.GameObject.animation.CrossFade("Run");
        }
    }
    #endregion

    #region Movement
    /// <summary>
    /// Replaces a push from one obstacle with a slide around it. If the obstacle is not closer to
    /// the target than the pushed position, the pushed position is kept. Otherwise the pushed
    /// position is rotated around the obstacle's centre by an arc equal to the distance the push
    /// took away. The direction of turning comes from the sign of the move against a vector
    /// perpendicular to the obstacle direction.
    /// </summary>
    protected void MoveAroundObstacle(ref Vector2 rvWarriorOriginalPosition, Vector2 vWarriorAfterPushPosition, Vector2 vMove, Vector2 vTarget, float fWarriorRadius, Vector2 vObstaclePosition, float fObstacleRadius)
    {
        if ((vTarget - vObstaclePosition).sqrMagnitude >= (vTarget - vWarriorAfterPushPosition).sqrMagnitude)
        {
            // The obstacle is not in our way.
            rvWarriorOriginalPosition = vWarriorAfterPushPosition;
            return;
        }

        // The small extra margin keeps the slide just outside touching distance.
        float fRadiusSum = fWarriorRadius + fObstacleRadius + 0.01f;
        float fDesiredMoveDistance = vMove.magnitude;
        float fActualMoveDistance = (vWarriorAfterPushPosition - rvWarriorOriginalPosition).magnitude;
        // The part of the intended step that the push cancelled. This is the length of arc
        // travelled around the obstacle.
        float fDistanceLeft = fDesiredMoveDistance - fActualMoveDistance;
        
        // Determine our moving direction around the circle to the closest point.
        Vector2 vNormalFromObstacleToWarrior = vObstaclePosition - rvWarriorOriginalPosition;
        // Swapping the components as (y, -x) turns the vector a quarter turn, which gives the
        // tangent used to pick a side.
        Vector2 vPerpendicularFromObstacleToWarrior = new Vector2(vNormalFromObstacleToWarrior.y, -vNormalFromObstacleToWarrior.x);
        float fPathDirection = Vector2.Dot(vMove, vPerpendicularFromObstacleToWarrior);
        
        // True - Clockwise, False - Counter clockwise.
        bool bClockwise = (fPathDirection >= 0f);
        
        // Half the circumference of the circle at the combined radius. Dividing the arc by it and
        // multiplying by 180 turns the arc into degrees. For example, a radius sum of 1 and 0.5
        // left give 0.5 / π × 180 ≈ 28.6 degrees.
        float fCircleLength = fRadiusSum * (float)Math.PI /* PI radius is semi circle.*/;

        // Rotate around the obstacle.
        float fAngle = fDistanceLeft / fCircleLength * 180f * (bClockwise ? 1 : -1);
        Vector2 vObstacleToWarrior = vWarriorAfterPushPosition - vObstaclePosition;

        // Positions lie in the x-y plane, so the rotation is about the z axis.
        Quaternion rotation = Quaternion.AngleAxis(fAngle, new Vector3(0, 0, 1));
        Vector3 vResultVector = rotation * new Vector3(vObstacleToWarrior.x, vObstacleToWarrior.y, 0);
        Vector2 vNewWarriorPosition = new Vector2(vObstaclePosition.x + vResultVector.x, vObstaclePosition.y + vResultVector.y);

        // Ok.
        rvWarriorOriginalPosition = vNewWarriorPosition;
    }

    /// <summary>
    /// Moves the position out of an obstacle it overlaps, away from the obstacle's centre, and
    /// tells whether it overlapped.
    /// </summary>
    protected bool PushAway(ref Vector2 rvWarriorPosition, Model obstacle)
    {
        // The obstacle's z is ignored, and overlap is tested in 2D only.
        Vector2 vFromObstacle = rvWarriorPosition - new Vector2(obstacle.Position.x, obstacle.Position.y);
        float fMinDistance = this.Model.Radius + obstacle.Radius;
        // Obstacles with collision off never push. Equal distances count as not overlapping.
        if (!obstacle.CollisionEnabled || vFromObstacle.sqrMagnitude >= fMinDistance * fMinDistance)
        {
            return false;
        }
        // Moves the position out by exactly the overlap depth. Radii of 0.5 and 1 at a distance of
        // 1 move it 0.5 further away. At the exact centre, normalized gives a zero vector, so
        // nothing moves, but the overlap is still reported.
        rvWarriorPosition += vFromObstacle.normalized * (fMinDistance - vFromObstacle.magnitude);
        return true;
    }

    /// <summary>
    /// Applies PushAway against each model in the list in turn, so every push starts from the
    /// position left by the previous one. It adds to the shared collision count and records the
    /// last model that pushed.
    /// </summary>
    protected void CollideWithOtherModels<T>(LinkedList<T> obstaclesList, ref Vector2 rvNewWarriorPosition, ref int rnNumberOfCollisions, ref Model lastObstacle) where T : Model
    {
        // Don't collide with any obstacle.
        bool bCollisionEnabled = this.Model.CollisionEnabled;
        // The warrior is in the list it walks, so turning its own collision off makes PushAway
        // skip itself. The flag is restored afterwards.
        this.Model.CollisionEnabled = false;

        // Keep track of collisions with other warriors.
        Model obstacle;
        foreach (T otherModel in obstaclesList)
        {
            obstacle = otherModel;
            if (PushAway(ref rvNewWarriorPosition, obstacle))
            {
                rnNumberOfCollisions++;
                lastObstacle = obstacle;
            }
        }

        this.Model.CollisionEnabled = bCollisionEnabled;
    }

    /// <summary>
    /// Tries the step, pushes it out of overlapping warriors and then buildings, and writes the
    /// result with z unchanged. With exactly one collision, the push is turned into a slide around
    /// that obstacle toward the current waypoint. With two or more collisions, the plain pushed
    /// position is kept.
    /// </summary>
    protected void Move(Vector2 vDistance, bool bCollideWithWarriors, bool bCollideWithBuildings)
    {
        int numberOfCollisions = 0;
        Model lastObstacle = null;
        Vector2 vWarriorOriginalPosition = new Vector2(this.Model.Position.x, this.Model.Position.y);

        // Check collision with other warriors.
        Vector2 vNewWarriorPosition = vWarriorOriginalPosition + vDistance;
        if (bCollideWithWarriors)
        {
            CollideWithOtherModels(m_god.World.Warriors.ListAll, ref vNewWarriorPosition, ref numberOfCollisions, ref lastObstacle);
        }
        if (bCollideWithBuildings)
        {
            CollideWithOtherModels(m_god.World.LevelObjs.ListAll, ref vNewWarriorPosition, ref numberOfCollisions, ref lastObstacle);
        }

        // If we have exactly one collision, we have a good chance to avoid the other warrior.
        if (numberOfCollisions == 1)
        {
            // Keeps the pushed position and starts again from the original position, because
            // MoveAroundObstacle measures from both.
            Vector2 vTempWarriorPosition = vNewWarriorPosition;
            vNewWarriorPosition = vWarriorOriginalPosition;

            // So here we cirumnavigate the obstacle.           
            Vector2 obstaclePosition = new Vector2(lastObstacle.Position.x, lastObstacle.Position.y);
            float obstacleRadius = lastObstacle.Radius;
            MoveAroundObstacle(ref vNewWarriorPosition, vTempWarriorPosition, vDistance, m_Waypoint.Position, this.Model.Radius, obstaclePosition, obstacleRadius);
        }

        // Make the movement.
        this.Model.Position = new Vector3(vNewWarriorPosition.x, vNewWarriorPosition.y, this.Model.Position.z);
    }

    /// <summary>
    /// Turns the model part way toward a heading. Zero vectors are ignored. The difference is
    /// wrapped into -180 to 180 so the turn takes the short way. Going from 170 to -170 degrees
    /// gives -340, which wraps to +20, and a turn speed of 0.4 turns 8 degrees in this call.
    /// </summary>
    protected void LookAtDirection(Vector2 vDirection, float fTurnSpeed)
    {
        if (vDirection.x != 0 || vDirection.y != 0)
        {
            // CalcHeading is in radians. A quarter turn is added before converting to degrees to
            // match the model's rotation.
            float fAngle = (Global.Math.CalcHeading(vDirection) + ((float)Math.PI / 2)) * Mathf.Rad2Deg;
            float fOldAngle = this.Model.Rotation;
            float fAngleDiff = fAngle - fOldAngle;

            if(fAngleDiff < -180)
            {
                fAngleDiff += 360;
            }
            else if(fAngleDiff > 180)
            {
                fAngleDiff -= 360;
            }
            this.Model.Rotation += fAngleDiff * fTurnSpeed;
        }
    }

    /// <summary>
    /// Takes a building out of this warrior's plans. If it is the enemy building being approached,
    /// a new random target is picked. If it is already under attack, only the target is cleared,
    /// and the end-of-swing step picks again. If it is home, the warrior loses its home and
    /// switches to forced attack.
    /// </summary>
    public void MakeSureToNotUse(LevelObjModel building)
    {
        // Targeting this building?
        LevelObjSoul targetBuilding = (Target is LevelObjModel) ? (Target as LevelObjModel).Soul : null;
        if (this.Model.Side != building.Side && targetBuilding != null && targetBuilding == building.Soul)
        {
            // We're not attacking yet?
            if (State != EWarriorState.Attacking)
            {
                TryToAttackRandomEnemyBuildingAndReturnHomeLater();
            }
            else
            {
                Target = null;
            }
        }

        // Using this building as home?
        if (Home == building)
        {
            Home = null;
            ForceAttack = true;
            // The loss of the home counts as a kill only while the soul has not yet been released.
            if (ReleaseSoul) m_god.RegisterWarriorKilled(this.Model.Warrior);

            // Same spot?
            if (m_Waypoint.Position.x == building.Position.x && m_Waypoint.Position.y == building.Position.y)
            {
                // The current waypoint sits on the lost home, so the warrior is sent off to attack
                // instead of walking to a building that is gone.
                TryToAttackRandomEnemyBuildingAndReturnHomeLater();
            }
        }
    }
    #endregion

    public void LookAtPosition(Vector3 vPosition, float fTurnSpeed)
    {
        Vector2 vDirection = new Vector2(vPosition.x - this.Model.Position.x, vPosition.y - this.Model.Position.y);
        LookAtDirection(vDirection, fTurnSpeed);
    }

    /// <summary>
    /// Rolls and starts one swing. Invisibility always gives a rare attack. The attack speed, the
    /// swing duration and the hit share are then set, and the matching attack animation is
    /// restarted from its first frame.
    /// </summary>
    protected void PrepareForOneMoreHit()
    {
        m_bDidHit = false;
        m_bRareAttack = m_spellsManager.GetSpellsEffect(ESpell.Invisibility) > 0.0f || Global.Random.value <= Global.Consts.Battle.Warriors.Weapons.RareHitProbability;

        // Health from 0 to 1 blends between the worst and best attack speed. At half health the
        // result lies exactly halfway.
        float fLifeMult = Mathf.Lerp(Global.Consts.Battle.Warriors.Weapons.AttackSpeedMultHealthWorst, Global.Consts.Battle.Warriors.Weapons.AttackSpeedMultHealthBest, this.Model.HealthNow / this.Model.HealthMax);
        float fCombatEffectiveness = m_gameplay.GetCombatEffectiveness(this.Model.Side);
        float fTimeMult = Mathf.Lerp(Global.Consts.Battle.Warriors.AttackSpeedWorstTimeMult, Global.Consts.Battle.Warriors.AttackSpeedBestTimeMult, fCombatEffectiveness);
        // For example, a health factor of 0.9, a time factor of 1.1 and a level and spell factor
        // of 1.2 give about 1.19.
        m_attackSpeedMultEffective = fLifeMult * fTimeMult * m_attackSpeedMult;

        // Only the duration is divided by the multiplier; the hit moment is a share of the swing.
        // A multiplier of 2 halves a 1.0 second attack to 0.5, and a 0.6 hit point then comes
        // 0.3 seconds in, at the same share of the swing.
        m_attackDuration = (m_bRareAttack ? m_gameplay.ItemManager.GetWarriorRareAttackDuration(this.Model.Warrior) : m_gameplay.ItemManager.GetWarriorNormalAttackDuration(this.Model.Warrior)) / m_attackSpeedMultEffective;
        m_actualHitAtPhase = (m_bRareAttack ? m_gameplay.ItemManager.GetWarriorRareHitAtPhase(this.Model.Warrior) : m_gameplay.ItemManager.GetWarriorNormalHitAtPhase(this.Model.Warrior));

        string attackName = m_bRareAttack ? "AttackRare" : "AttackNormal";
        // Rewinding restarts the clip even when the same attack is played twice in a row.
        m_model.GameObject.animation.Rewind(attackName);
        m_model.GameObject.animation.Play(attackName);

        // Update our animation speeds.
        this.God.ResetWarriorAnimationSpeeds(this.Model);
    }

    /// <summary>
    /// Returns Single.MaxValue without a target, so callers that take a minimum fall back to their
    /// other value.
    /// </summary>
    protected float GetDistanceToTargetCenter()
    {
        float fDistance = Single.MaxValue;
        if (m_Target != null)
        {
            fDistance = (new Vector2(this.Model.Position.x, this.Model.Position.y) - new Vector2(m_Target.Position.x, m_Target.Position.y)).magnitude;
        }
        return fDistance;
    }

    /// <summary>
    /// Surface-to-surface distance with a 0.1 margin. Like the centre distance, it gives
    /// Single.MaxValue when there is no target.
    /// </summary>
    protected float GetDistanceToTargetEdge()
    {
        float fDistance = Single.MaxValue;

        if (m_Target != null)
        {
            fDistance = (new Vector2(this.Model.Position.x, this.Model.Position.y) - new Vector2(m_Target.Position.x, m_Target.Position.y)).magnitude - this.Model.Radius - m_Target.Radius - 0.1f;
        }

        return fDistance;
    }

    /// <summary>
    /// Retreats once health as a share of the maximum falls to the side's retreat level. For
    /// example, 30 of 100 against a level of 0.35 retreats. Forced attackers never retreat.
    /// </summary>
    protected bool IsTimeToRetreat()
    {
        if (m_bForceAttack) return false;
        
        float fCurrentHealth = this.Model.HealthNow / this.Model.HealthMax;
        float fMinHealth = m_gameplay.GetWarriorRetreatHealth(this.Model.Side);

        return (fCurrentHealth <= fMinHealth);
    }

    /// <summary>
    /// Speed is base speed × health factor × poison factor × level factor × time factor × spell
    /// factor, plus the Sprint effect added on top. Stone Skin replaces a Might or Berserker factor
    /// instead of multiplying with it. Level 1 gives a level factor of 1; level 3 squares
    /// RunSpeedMult.
    /// </summary>
    public void UpdateRunSpeed()
    {
        float fLifeMult = Mathf.Lerp(Global.Consts.Battle.Warriors.WoundedRunSpeedSlowest, 1.0f, this.Model.HealthNow / this.Model.HealthMax);
        float fTmpMovementSpeed = SpellsManager.GetSpellsEffect(ESpell.Sprint);

        float fCombatEffectiveness = m_gameplay.GetCombatEffectiveness(this.Model.Side);
        float fTimeMult = Mathf.Lerp(Global.Consts.Battle.Warriors.RunSpeedWorstTimeMult, Global.Consts.Battle.Warriors.RunSpeedBestTimeMult, fCombatEffectiveness);

        float fLevelMult = Mathf.Pow(Global.Consts.Battle.Warriors.LevelUp.RunSpeedMult, Level - 1);

        // Move slower according to poison damage.
        float fPoisonFactor = Mathf.Clamp01(PoisonDamage / Global.Consts.Battle.Warriors.PoisonPerDartDamage);
        // The poison share of one dart, clamped to 0..1, raised to a power and used to blend
        // toward PoisonRunSpeedMult. Half a dart with a power of 2 blends a quarter of the way.
        float fSlowDownMult = Mathf.Pow(fPoisonFactor, Global.Consts.Battle.Warriors.PoisonSlowDownStrengthPow);
        float fPoisonInfluenceMult = Mathf.Lerp(1.0f, Global.Consts.Battle.Warriors.PoisonRunSpeedMult, fSlowDownMult); 

        // Might and Berserker.
        float fMightMult = 1.0f;
        if (SpellsManager.GetSpellsEffect(ESpell.Might) > 0.0f)
        {
            fMightMult = Global.Consts.Battle.Spells.Effect.MightRunSpeedMult;
        }
        else if (SpellsManager.GetSpellsEffect(ESpell.Berserker) > 0.0f)
        {
            fMightMult = Global.Consts.Battle.Spells.Effect.BerserkerRunSpeedMult;
        }
        if (SpellsManager.GetSpellsEffect(ESpell.StoneSkin) > 0.0f)
        {
            fMightMult = Global.Consts.Battle.Spells.Effect.StoneSkinRunSpeedMult;
        }
        
        // Get Actual Movement Speed.
        Speed = m_gameplay.ItemManager.GetWarriorSpeed(this.Model.Warrior) * fLifeMult * fPoisonInfluenceMult * fLevelMult * fTimeMult * fMightMult + fTmpMovementSpeed;
    }

    /// <summary>
    /// Scale comes from the warrior type, effective level, spells and combat effectiveness, and
    /// mass is multiplied by the resulting scale. Here Might wins over Stone Skin. Stone Skin only
    /// applies when Might is not active.
    /// </summary>
    public void UpdateScaleAndMass()
    {
        int nEffectiveLevel = ItemDataManager.GetWarriorEffectiveLevel(Level);

        // Might affects Scale and Mass.
        float fScaleMightMult = 1.0f;
        float fMassMightMult = 1.0f;
        float fCombatEffectiveness = m_gameplay.GetCombatEffectiveness(this.Model.Side);
        float fTimeMult = Mathf.Lerp(Global.Consts.Battle.Warriors.ScaleWorstTimeMult, Global.Consts.Battle.Warriors.ScaleBestTimeMult, fCombatEffectiveness);
        if (SpellsManager.GetSpellsEffect(ESpell.Might) > 0.0f)
        {
            fScaleMightMult = Global.Consts.Battle.Spells.Effect.MightScaleMult;
            fMassMightMult = Global.Consts.Battle.Spells.Effect.MightMassMult;
        }
        else if (SpellsManager.GetSpellsEffect(ESpell.StoneSkin) > 0.0f)
        {
            fScaleMightMult = Global.Consts.Battle.Spells.Effect.StoneSkinScaleMult;
            fMassMightMult = Global.Consts.Battle.Spells.Effect.StoneSkinMassMult;
        }

        // Actual Scale and Mass.
        this.Model.Scale = ItemDataManager.GetWarriorScale(this.Model.Warrior) * Mathf.Pow(Global.Consts.Battle.Warriors.LevelUp.ScaleMult, nEffectiveLevel - 1) * fScaleMightMult * fTimeMult; 
        this.Model.Mass = ItemDataManager.GetWarriorMass(this.Model.Warrior) * this.Model.Scale * fMassMightMult;
    }

    /// <summary>
    /// Recomputes level stats from the effective level. Might or Berserker set the damage and
    /// attack speed factors, and Stone Skin multiplies on top. HealthMax changes but HealthNow is
    /// left alone; LevelUp rescales it. Run speed, scale, mass, animation speeds and texture
    /// follow, so call this after any spell or level change.
    /// </summary>
    public void UpdateLevelStats()
    {
        int nEffectiveLevel = ItemDataManager.GetWarriorEffectiveLevel(Level);

        // Placeholders.
        float fDamageMightMult = 1.0f;
        float fAttackSpeedMightMult = 1.0f;

        // Might or Berserker are active? (Update Damage and Attack Speed.)
        if (SpellsManager.GetSpellsEffect(ESpell.Might) > 0.0f)
        {
            fDamageMightMult = Global.Consts.Battle.Spells.Effect.MightDamageDealtMult;
            fAttackSpeedMightMult = Global.Consts.Battle.Spells.Effect.MightAttackSpeedMult;
        }
        else if (SpellsManager.GetSpellsEffect(ESpell.Berserker) > 0.0f)
        {
            fDamageMightMult = Global.Consts.Battle.Spells.Effect.BerserkerDamageDealtMult;
            fAttackSpeedMightMult = Global.Consts.Battle.Spells.Effect.BerserkerAttackSpeedMult;
        }

        // Stone Skin affects damage and attack speed on top.
        if (SpellsManager.GetSpellsEffect(ESpell.StoneSkin) > 0.0f)
        {
            fDamageMightMult *= Global.Consts.Battle.Spells.Effect.StoneSkinDamageDealtMult;
            fAttackSpeedMightMult *= Global.Consts.Battle.Spells.Effect.StoneSkinAttackSpeedMult;
        }

        // Update fields.
        ExperienceMax = (int)Mathf.RoundToInt(ItemDataManager.GetWarriorLevelUpExperience(this.Model.Warrior) * Mathf.Pow(Global.Consts.Battle.Warriors.LevelUp.ExperienceMaxMult, nEffectiveLevel - 1));
        // Level 1 gives the base health exactly, since the power is 0.
        this.Model.HealthMax = this.Game.SharedState.ItemManager.GetWarriorHealth(this.Model.Warrior) * Mathf.Pow(Global.Consts.Battle.Warriors.LevelUp.HealthMaxMult, nEffectiveLevel - 1);
        this.Model.DamageMult = Mathf.Pow(Global.Consts.Battle.Warriors.LevelUp.DamageMult, nEffectiveLevel - 1) * fDamageMightMult;
        this.AttackSpeedMult = Mathf.Pow(Global.Consts.Battle.Warriors.LevelUp.AttackSpeedMult, nEffectiveLevel - 1) * fAttackSpeedMightMult;

        UpdateRunSpeed();
        UpdateScaleAndMass();

        this.God.ResetWarriorAnimationSpeeds(this.Model);

        // Update warrior texture according to level.
        UpdateWarriorTexture(Model, Level);
    }

    /// <summary>
    /// Maps the warrior type and level to one of four textures per type. The index is nLevel - 1,
    /// so the level has to be 1 to 4. Types outside the list stay Unknown, and their texture is
    /// left as it is.
    /// </summary>
    public void UpdateWarriorTexture(WarriorModel warriorModel, int nLevel)
    {
        EWarriorTexture eTexture = EWarriorTexture.Unknown;
        int nLevelIndex = (nLevel - 1);
        switch (warriorModel.Warrior)
        {
            case EWarrior.Mercenary:
                eTexture = new EWarriorTexture[] {
                    EWarriorTexture.Mercenary_Level0,
                    EWarriorTexture.Mercenary_Level1,
                    EWarriorTexture.Mercenary_Level2,
                    EWarriorTexture.Mercenary_Level3
                }[nLevelIndex];
                break;
            
            case EWarrior.Knight:
                eTexture = new EWarriorTexture[] {
                    EWarriorTexture.Knight_Level0,
                    EWarriorTexture.Knight_Level1,
                    EWarriorTexture.Knight_Level2,
                    EWarriorTexture.Knight_Level3
                }[nLevelIndex];
                break;

            case EWarrior.Paladin:
                eTexture = new EWarriorTexture[] {
                    EWarriorTexture.Paladin_Level0,
                    EWarriorTexture.Paladin_Level1,
                    EWarriorTexture.Paladin_Level2,
                    EWarriorTexture.Paladin_Level3
                }[nLevelIndex];
                break;

            case EWarrior.Goblin:
                eTexture = new EWarriorTexture[] {
                    EWarriorTexture.Goblin_Level0,
                    EWarriorTexture.Goblin_Level1,
                    EWarriorTexture.Goblin_Level2,
                    EWarriorTexture.Goblin_Level3
                }[nLevelIndex];
                break;

            case EWarrior.Orc:
                eTexture = new EWarriorTexture[] {
                    EWarriorTexture.Orc_Level0,
                    EWarriorTexture.Orc_Level1,
                    EWarriorTexture.Orc_Level2,
                    EWarriorTexture.Orc_Level3
                }[nLevelIndex];
                break;

            case EWarrior.Mutant:
                eTexture = new EWarriorTexture[] {
                    EWarriorTexture.Mutant_Level0,
                    EWarriorTexture.Mutant_Level1,
                    EWarriorTexture.Mutant_Level2,
                    EWarriorTexture.Mutant_Level3
                }[nLevelIndex];
                break;
        }

        // Unknown means no texture change. Other values are used directly as indexes into the
        // gameplay texture array.
        if (eTexture != EWarriorTexture.Unknown)
        {
            Texture2D newTexture = m_gameplay.m_texAllWarriorTextures[(int)eTexture];
            warriorModel.SetTexture(newTexture);
        }
    }

    /// <summary>
    /// Raises the level and keeps the health share. 60 of 100 health with a new maximum of 120
    /// becomes 72. The 12 gained points are added to the side's spawned health statistic.
    /// </summary>
    protected void LevelUp()
    {
        Level++;

        float fOldHealthNow = this.Model.HealthNow;
        float fOldHealthPercent = this.Model.HealthNow / this.Model.HealthMax;
        UpdateLevelStats();
        this.Model.HealthNow = this.Model.HealthMax * fOldHealthPercent;
        float fHpDifference = this.Model.HealthNow - fOldHealthNow;
        m_god.HealthStatistics(this.Model.Side).m_fSpawnedHP += fHpDifference;
    }

    /// <summary>
    /// Adds experience and levels up as often as it covers ExperienceMax, carrying the rest over.
    /// For example, 90 + 50 = 140 against 100 leaves 40, which is then checked against the new
    /// maximum. Forced attackers gain nothing, and at the level cap experience stays at 0.
    /// </summary>
    protected void GainExperience(int nExperience)
    {
        if (ForceAttack) return;
        if (Level == Global.Consts.Battle.Warriors.LevelCap) return;
         
        ExperienceNow += nExperience;
		
        while (ExperienceNow >= ExperienceMax && Level < Global.Consts.Battle.Warriors.LevelCap)
        {
            ExperienceNow -= ExperienceMax;

            // LevelUp recomputes ExperienceMax, so the loop compares against the next level's
            // threshold.
            LevelUp();
        }
		
        if (Level == Global.Consts.Battle.Warriors.LevelCap)
            ExperienceNow = 0;
    }

    protected string DebugTargetInfo()
    {
        if (m_Target != null)
        {
            Vector3 vTargetPosition = m_Target.Position;
            return "Target pos:(" + vTargetPosition.x + ", " + vTargetPosition.y + ")";
        }

        return "null";
    }

    /// <summary>
    /// Any landed hit ends the Invisibility spell.
    /// </summary>
    protected void MakeSureWeAreVisible()
    {
        if (SpellsManager.GetSpellsEffect(ESpell.Invisibility) > 0.0f)
            SpellsManager.EndSpell(ESpell.Invisibility);
    }

    /// <summary>
    /// Advances the state machine by one frame, then layers the tint for poison, drop target, body
    /// fade and transparency, and finally updates spells. The early return for a warrior caught in
    /// a cage skips everything after the switch.
    /// </summary>
    public override void Update(float fDeltaTime)
    {
        // Duplicated warriors are losing health over time.
        if (Model.Summoned)
        {
            // A summoned warrior loses a share of its maximum health every second, through
            // TakeDamage so that multipliers, rounding and death handling apply. 0.05 × 200 × 0.02
            // s gives 0.2 per frame, which the random rounding turns into 0 or 1.
            float fDuplicateDamage = Global.Consts.Battle.Spells.Effect.DuplicateHeathLoss * Model.HealthMax * fDeltaTime;
            this.TakeDamage(Model.Position, fDuplicateDamage);
        }

        switch (m_eState)
        {
            // Home warriors stay idle until SetWaypoint starts a leg.
            case EWarriorState.Home:
				break;

            case EWarriorState.Moving:
            {
                // The leg was finished last frame. After moving on, stuck tracking restarts from
                // here and the building that was stuck on is forgotten.
                if (m_WaypointProgress >= 1f)
                {
                    OnWaypointReached();

                    m_checkLastPositionPhase.Value = 0f;
                    m_vLastPosition = Model.Position;
                    m_badBuilding = null;
                }
                else
                {
                    // Any change?
                    if (m_PathLength <= 0)
                    {
                        // No distance left beyond the reach distance, so the leg is flagged done
                        // and the next frame moves on.
                        m_WaypointProgress = 1f;
                        break;
                    }
				
                    // Low health and attacking?
                    if (m_Waypoint.Type == Waypoint.EType.Attack && IsTimeToRetreat())
                    {
                        // Only legs toward an attack turn into a retreat. A walk home continues.
                        ReturnHomeNow();
                        break;
                    }

                    // Update movement stats.
                    if (m_updateStatsPhase.IncrementCycled(fDeltaTime))
                    {
                        // Health, poison and spells change while running, so speed and scale are
                        // refreshed on this throttled cycle.
                        UpdateRunSpeed();
                        UpdateScaleAndMass();

                        m_god.ResetWarriorAnimationSpeeds(Model);
                    }
				
                    // Stuck detection.
                    if (m_checkLastPositionPhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.Warriors.StuckCheckDelay))
                    {
                        // The warrior counts as stuck when it moved less than its speed × the
                        // check delay × NoStuckDistanceMult. A speed of 4, a delay of 1 and a
                        // multiplier of 0.25 require 1 unit.
                        float fDistance = (m_vLastPosition - Model.Position).magnitude;
                        float fMinDistance = Speed * Global.Consts.Battle.Warriors.StuckCheckDelay * Global.Consts.Battle.Warriors.NoStuckDistanceMult;
                        
                        if (fDistance < fMinDistance)
                        {
                            // Count the times we haven't moved.
                            m_nNoChangeInPositionCount++;

                            // A retreating warrior gives up after one failed check, others after
                            // two in a row.
                            int nTimesBeforeQuit = (IsTimeToRetreat()) ? 1 : 2;
                            if (m_nNoChangeInPositionCount >= nTimesBeforeQuit)
                            {
                                // Don't stop attacking the same target. (That's what it is attacking, so change to random building.)
                                AttackWaypoint attackWaypoint = m_Waypoint as AttackWaypoint;
                                if (attackWaypoint != null && attackWaypoint.Target != null)
                                {
                                    LevelObjSoul buildingSoul = attackWaypoint.Target as LevelObjSoul;
                                    // Only a building target is remembered as bad. A warrior
                                    // target leaves m_badBuilding empty.
                                    m_badBuilding = (buildingSoul == null) ? null : buildingSoul.Model;
                                }

                                TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                            }
                        }
                        else
                        {
                            // Record current position.
                            // (If we didn't enter stucking check more than once, nNoChangeInPositionCount is zero, so we'll
                            // reach this statement and not the previous one where we reset nNoChangeInPositionCount.)
                            m_vLastPosition = Model.Position;
                            m_nNoChangeInPositionCount = 0;
                        }
                    }

                    Vector2 TargetPosition = m_Waypoint.Position;
                    AttackWaypoint pAttackWaypoint = m_Waypoint as AttackWaypoint;
                    // Only attack legs scan for enemies and follow a moving target.
                    if (pAttackWaypoint != null) 
                    {
                        // Look for enemy warriors.
                        float fLookForEnemyWarriorsCycle = (pAttackWaypoint.Target is LevelObjSoul) ? Global.Consts.Battle.Warriors.LookForEnemyWarriors.WhenTargetingBuilding : Global.Consts.Battle.Warriors.LookForEnemyWarriors.WhenTargetingWarrior;
                        // Scans more or less often depending on whether a building or a warrior is
                        // being approached.
                        if (m_lookForEnemyWarriorsPhase.IncrementCycled(fDeltaTime, fLookForEnemyWarriorsCycle))
                            LookForEnemyWarriorsToAttack();

                        // Ignore target if it has retreated back home.
                        if (pAttackWaypoint.Target != null)
                        {
                            WarriorSoul targetWarrior = pAttackWaypoint.Target as WarriorSoul;
                            // The target warrior is heading somewhere other than an attack. If its
                            // destination lies closer to where it was targeted than to this
                            // warrior, the chase is dropped for a random building.
                            if (targetWarrior != null && targetWarrior.Waypoint != null && targetWarrior.Waypoint.Type != Waypoint.EType.Attack)
                            {
                                float distantToTargetSqr = (pAttackWaypoint.Position - targetWarrior.Waypoint.Position).sqrMagnitude;
                                float distantFromWarriorToHisTargetSqr = (targetWarrior.Waypoint.Position - new Vector2(this.Model.Position.x, this.Model.Position.y)).sqrMagnitude;
                                if (distantToTargetSqr < distantFromWarriorToHisTargetSqr)
                                {
                                    // Attack another building.
                                    TryToAttackRandomEnemyBuildingAndReturnHomeLater();                                    
                                }
                            }

                            // Update target position.
                            if (pAttackWaypoint.Target.Model != null)
                                TargetPosition = new Vector2(pAttackWaypoint.Target.Model.Position.x, pAttackWaypoint.Target.Model.Position.y);
                        }
                    }

                    Vector2 VDist = TargetPosition - new Vector2(Model.Position.x, Model.Position.y);
                    float fDist = VDist.magnitude;

                    // The step is speed × frame time. It is cut down to the remaining distance, so
                    // a target 0.05 away with a step of 0.08 is reached exactly, not passed.
                    float fMoveDistance = fDeltaTime * m_MovementSpeed;
                    if (fMoveDistance < fDist)
                    {
                        VDist = VDist * (fMoveDistance / fDist);
                    }

                    // Each frame a share of the push force, PushForceEffectMult × frame time and
                    // at most all of it, is applied and taken away. A multiplier of 5 at 0.02 s
                    // applies 10 percent.
                    float fVelocityMult = Mathf.Min(1f, Global.Consts.Battle.Warriors.PushForceEffectMult * fDeltaTime);
                    Vector2 vVelocity = m_vPushForce * fVelocityMult;
                    m_vPushForce -= vVelocity;

                    Vector3 oldPosition = Model.Position;

                    Vector2 vMove = VDist + vVelocity;

                    // Collides with both warriors and buildings, so the actual move can differ
                    // from vMove.
                    Move(vMove, true, true);

                    Vector3 moveVector = Model.Position - oldPosition;
                    
                    Vector2 CDist = TargetPosition - new Vector2(this.Model.Position.x, this.Model.Position.y);
                    // Progress is one minus the remaining distance over the leg length. 3.7 left
                    // of a 7.4 leg gives 0.5, and being within the reach distance gives 1.
                    float fDist2 = Mathf.Max(0f, CDist.magnitude - m_Waypoint.ReachDistance);

                    m_WaypointProgress = 1f - fDist2 / m_PathLength;
				
                    // Make the movement look more realistic by merging it with the target vector and make it smooth.
                    Vector2 vFaceToDirection = (TargetPosition - new Vector2(this.Model.Position.x, this.Model.Position.y));
                    vFaceToDirection.Normalize();

                    Vector2 vActualMovement = new Vector2(moveVector.x, moveVector.y);
                    vActualMovement.Normalize();
                    // The actual movement direction is scaled by actual over intended distance, so
                    // a blocked warrior turns less, then nudged a quarter toward the target.
                    vActualMovement *= moveVector.magnitude / vMove.magnitude;

                    vActualMovement += vFaceToDirection * 0.25f;
                    // The turn fraction is 0.4, reduced when the warrior moved under 0.2 units. A
                    // move of 0.1 gives 0.2.
                    float fTurnT = 0.4f * Mathf.Min(1.0f, (moveVector.magnitude * 5.0f));
                    LookAtDirection(vActualMovement, fTurnT);

                    // Update bounding shape position (position of the warrior changes in every frame).
                    this.Model.BoundingShape.Position = new Vector2(Model.Position.x, Model.Position.y);
                }
                break;
            }

            // Each frame applies the push, starts a swing at phase minimum, advances the swing and
            // resolves its single hit moment. At the end of the swing it decides whether to
            // retreat, retarget, keep swinging or chase.
            case EWarriorState.Attacking:
            {
                // Make a move.
                float fVelocityMult = Mathf.Min(1f, Global.Consts.Battle.Warriors.PushForceEffectMult * fDeltaTime);
                Vector2 vVelocity = m_vPushForce * fVelocityMult;
                m_vPushForce -= vVelocity;
                Move(vVelocity, true, true);

                // At the start of each swing, its kind, length and hit share are rolled afresh.
                if (m_attackPhase.IsAtMin())
                    PrepareForOneMoreHit();

                // Attack.
                m_attackPhase.Increment(fDeltaTime, m_attackDuration);

                // Building and warrior targets are handled in two separate blocks below. At most
                // one matches, depending on the model type.
                LevelObjSoul building = (m_Target is LevelObjModel) ? (m_Target as LevelObjModel).Soul : null;
                if (building != null)
                {
                    LookAtPosition(m_Target.Position, 0.1f);
                    // The hit is resolved once per swing, when the phase passes the hit share.
                    // Reach is measured centre to centre: own radius × MaxHitDistanceMult plus the
                    // target radius. Out of reach, the swing is used up without damage.
                    if(!m_bDidHit && m_attackPhase.Value >= m_actualHitAtPhase)
                    {
                        // Check if we are close enough to the target.
                        float fMaxHitDistance = this.Model.Radius * Global.Consts.Battle.Warriors.MaxHitDistanceMult + m_Target.Radius;
                        bool bWheeHaveHitIt = GetDistanceToTargetCenter() <= fMaxHitDistance;
                        if (bWheeHaveHitIt)
                        {
                            // Damage goes to the waypoint's target, which SetWaypoint and
                            // OnWaypointReached keep in step with Target. For the local player's
                            // side, the damage is also added to that side's damage tally.
                            float fDamage = CalculateDamage();
                            if (m_bRareAttack) fDamage *= Global.Consts.Battle.Warriors.Weapons.RareHitDamageMult;
                            if (this.Model.Side == this.Game.SharedState.Side)
                                this.Game.SharedState.DamageDoneByPlayerWarriors += fDamage;

                            (m_Waypoint as AttackWaypoint).Target.TakeDamage(this.Model.Position, fDamage);

                            // Spikes and armour enchantments apply to buildings too.
                            float fGoldDamage = fDamage;
                            // The experience amount starts at the damage dealt and is adjusted for
                            // building enchantments, or for the enemy's damage multiplier when the
                            // target is not a building.
                            LevelObjSoul enemyBuilding = (m_Waypoint as AttackWaypoint).Target as LevelObjSoul;
                            if (enemyBuilding != null)
                            {
                                // A building with the Armour enchantment is scaled by its effect
                                // for the experience amount, as it was for the damage taken.
                                if (enemyBuilding.Enchantment == EEnchantment.Armour)
                                {
                                    // Armour scales the experience amount by the enchantment
                                    // effect.
                                    fGoldDamage *= this.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Armour, Global.Consts.Battle.Enchantments.Effect.Armour);
                                }

                                if (building.Enchantment == EEnchantment.Spikes)
                                {
                                    // Spikes send back a share of the armour-scaled amount to this
                                    // warrior from the building's position. The experience amount
                                    // is then scaled again.
                                    float fSpikesDamage = fGoldDamage * this.Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Spikes, Global.Consts.Battle.Enchantments.Effect.SpikesDamageToWarriorsMult);
                                    this.TakeDamage(m_Target.Position, fSpikesDamage);
                                    fGoldDamage *= Global.Consts.Battle.Enchantments.Effect.SpikesDamageToBuildingMult;
                                }
                            }
                            else
                            {
                                ESide eEnemySide = ItemDataManager.GetEnemySide(this.Model.Side);
                                float fCombatEffectiveness = m_gameplay.GetCombatEffectiveness(eEnemySide);
                                float fDamageTakenMult = TakeDamageMult(fCombatEffectiveness);
                                // Same multiplier that TakeDamage applies to a warrior of the
                                // enemy side.
                                fGoldDamage *= fDamageTakenMult;
                            }

                            // Experience is the adjusted amount rounded to a whole number.
                            GainExperience(Mathf.RoundToInt(fGoldDamage));

                            // Make sure we are visible.
                            MakeSureWeAreVisible();

                            // Kill target if it is a slave waiting in a cage.
                            if (building.Model.LevelObj == ELevelObj.SlavesCage && building.AllWarriorsWaiting.List.Count == 0 &&
                                building.LevelObjState == ELevelObjState.Normal &&
                                m_Target.HealthNow > 0.0f && this.Model.HealthNow > 0.0f)
                            {
                                // Turn the other warrior into prisoner.
                                building.GUI.SlaveInCage.Show();
                                // Capture happens only at an empty, normal cage while both sides
                                // are alive. The cage's slave display takes this warrior's health
                                // share, and the warrior itself is added to the cage as a
                                // prisoner.
                                float fHealthNow = this.Model.HealthNow / this.Model.HealthMax;
                                building.GUI.SlaveInCage.Health = fHealthNow;

                                // Turn us into prisoner.
                                Target = null;
                                m_god.AddWarriorToSlavesCage(building.Model, this.Model);
                                // The Prisoner state has no branch in Update, so the warrior stops
                                // acting. Its spells end and it is registered for disposal.
                                m_eState = EWarriorState.Prisoner;

                                // Remove all spells.
                                m_spellsManager.EndAllSpells();

                                m_god.RegisterWarriorForDisposal(this.Model);
                                // Skips tinting, poison and the spell update, since the warrior
                                // has left the field.
                                return;
                            }
                        }

                        // Set even after a miss, so a swing never hits twice.
                        m_bDidHit = true;
                    }
                }

                // Warrior targets give plain damage as experience, without enchantment
                // adjustments.
                WarriorSoul targetWarrior = (m_Target is WarriorModel) ? (m_Target as WarriorModel).Soul : null;
                if (targetWarrior != null)
                {
                    LookAtPosition(m_Target.Position, 0.1f);
                    if (!m_bDidHit && m_attackPhase.Value >= m_actualHitAtPhase)
                    {
                        // Check if we are close enough to the target.
                        float fMaxHitDistance = this.Model.Radius * Global.Consts.Battle.Warriors.MaxHitDistanceMult + m_Target.Radius;
                        bool bWheeHaveHitIt = GetDistanceToTargetCenter() <= fMaxHitDistance;
                        if (bWheeHaveHitIt)
                        {
                            float fDamage = CalculateDamage();
                            if (m_bRareAttack) fDamage *= Global.Consts.Battle.Warriors.Weapons.RareHitDamageMult;
                            if (this.Model.Side == this.Game.SharedState.Side)
                                this.Game.SharedState.DamageDoneByPlayerWarriors += fDamage;

                            (m_Waypoint as AttackWaypoint).Target.TakeDamage(this.Model.Position, fDamage);
                            GainExperience(Mathf.RoundToInt(fDamage));

                            // Make sure we are visible.
                            MakeSureWeAreVisible();
                        }

                        m_bDidHit = true;
                    }
                }

                // The end-of-swing decisions run in priority order. Low health retreats. With no
                // target, or when some enemy model is marked targeted and this target is not, a
                // random target is chosen. Otherwise the warrior keeps swinging, chases, or for
                // buildings may switch by chance.
                if (m_attackPhase.IsAtMax())
                {
                    if (IsTimeToRetreat())
                    {
                        ReturnHomeNow();
                    }
                    else if ((m_Target == null || m_gameplay.TargetingManager.IsAnyModelTargeted(ItemDataManager.GetEnemySide(Model.Side))) && (m_Target == null || !m_Target.Targeted))
                    {
                        TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                    }
                    else if (building != null)
                    {
                        // Change target.
                        float fChangeChance = building.Enchantment == EEnchantment.Fear ? 
                                                m_gameplay.ItemManager.GetWarriorFearChangeTargetChance(Model.Warrior) : 
                                                m_gameplay.ItemManager.GetWarriorNormalChangeTargetChance(Model.Warrior);
                        // Fear enchantments use their own chance. A building marked bad is always
                        // abandoned.
                        if (Global.Random.value <= fChangeChance || building.Model == m_badBuilding)
                        {
                            TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                        }
                        else
                        {
                            // Continue attacking the same target. (Stop if we've reached it.)
                            m_attackPhase.Value = 0f;

                            // Make sure that we have returned home before we come back. (Once we arrive at home we'll automatically return)
                            float fMaxHitDistance = this.Model.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult + building.Model.Radius;
                            // Reach for continuing uses CloseToTargetDistanceMult, not the hit
                            // multiplier. Beyond it the warrior walks back to the building and
                            // queues a return home after it.
                            bool bWheeHaveHitIt = GetDistanceToTargetCenter() <= fMaxHitDistance;
                            if (!bWheeHaveHitIt)
                            {
                                RunToAttackBuildingNow(building.Model);
                                ReturnHomeLater();
                            }

                            // Look for additional targets to attack.
                            LookForEnemyWarriorsToAttack();
                        }
                    }
                    else if(targetWarrior != null)
                    {
                        // Continue attacking the same target. (Stop if we've reached it.)
                        m_attackPhase.Value = 0f;

                        // Make sure that we have returned home before we come back. (Once we arrive at home we'll automatically return)
                        float fMaxHitDistance = this.Model.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult + targetWarrior.Model.Radius;
                        // Same continue-or-chase rule for a warrior target.
                        bool bWheeHaveHitIt = GetDistanceToTargetCenter() <= fMaxHitDistance;
                        if (!bWheeHaveHitIt)
                        {
                            SetAttackWarriorWaypoint(targetWarrior.Model);
                            ReturnHomeLater();
                        }

                        // Look for additional targets to attack.
                        LookForEnemyWarriorsToAttack();
                    }
                    else TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                }
                break;
            }

            case EWarriorState.Dying:
            {
                // We moves a bit as we die.
                float fVelocityMult = Mathf.Min(1f, Global.Consts.Battle.Warriors.PushForceEffectMult * fDeltaTime);
                Vector2 vVelocity = m_vPushForce * fVelocityMult;
                m_vPushForce -= vVelocity;
                Move(vVelocity, false, true);

                // The whole dying sequence lasts DyingDuration. When the phase reaches its
                // maximum, the warrior becomes Dead and is handed over for disposal.
                m_dyingPhase.Increment(fDeltaTime, Global.Consts.Battle.Warriors.DyingDuration);
                if (m_dyingPhase.IsAtMax())
                {
                    m_eState = EWarriorState.Dead;
                    m_god.RegisterWarriorForDisposal(this.Model);
                }

                // fTime expresses the phase's InvValue in seconds. The soul is released once, the
                // first frame fTime drops below DyingDuration minus ReleaseSoulDelay, and
                // ReleaseSoul is then cleared.
                float fTime = m_dyingPhase.InvValue * Global.Consts.Battle.Warriors.DyingDuration;
                if(ReleaseSoul && fTime < Global.Consts.Battle.Warriors.DyingDuration - Global.Consts.Battle.Warriors.ReleaseSoulDelay)
                {
                    //Release the soul.                   
                    WarriorInBuilding warriorData = this.Gameplay.ItemManager.GetWarriorData(this.Model);
                    
                    // Find position of the soul.
                    Vector3 soulPosition = this.Model.Position;
                    SkinnedMeshRenderer skinnedMeshRenderer = this.Model.GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
                    if(skinnedMeshRenderer != null)
                    {
                        // The soul starts at the first bone of the skinned mesh, with Y and Z
                        // swapped into the model's axes. Without a renderer it starts at the model
                        // position.
                        soulPosition = Global.Helper.SwapYZ(skinnedMeshRenderer.bones[0].position);
                    }

                    DeadWarriorSoul myDeadWarriorSoul = m_game.World.DeadWarriorSoulsManager.SpawnNewSoul(soulPosition, warriorData, this); 
                    if(myDeadWarriorSoul != null)
                    {
                        // Picks the side's main building, Castle for Order and MainCamp otherwise.
                        // With none, the resurrect time stays 0.
                        ELevelObj eSide = (this.Model.Side == ESide.Order) ? ELevelObj.Castle : ELevelObj.MainCamp;
                        float fResurrectTime = 0.0f;
                        LevelObjModel buildingModel = m_game.World.LevelObjs.FindFirstLevelObj(eSide);
                        if (buildingModel != null)
                        {
                            fResurrectTime = LevelObjSoul.GetResurrectTime(buildingModel, warriorData);
                        }

                        float fSoulTravelTilResurrect = myDeadWarriorSoul.TotalTravelTime + fResurrectTime;
                        // Keeps the body for the soul's travel plus the resurrect time. With 2 s
                        // of travel, 1 s of resurrection and a DyingDuration of 6, the phase is at
                        // least 1 - 3/6 = 0.5.
                        m_dyingPhase.Value = Mathf.Max(m_dyingPhase.Value, 1.0f - (fSoulTravelTilResurrect / Global.Consts.Battle.Warriors.DyingDuration));
                    }

                    ReleaseSoul = false;
                }

                if (this.CanDescendToGrave)
                {
                    if (fTime < Global.Consts.Battle.Warriors.DescentToGraveDuration)
                    {
                        // Depth grows from 0 when fTime equals the descent duration to the full
                        // grave depth at 0. With a depth of 1, a duration of 2 and fTime 0.5, z
                        // becomes -0.75.
                        float GraveZ = -Global.Consts.Battle.Warriors.GraveDepth * (1 - fTime / Global.Consts.Battle.Warriors.DescentToGraveDuration);
                        this.Model.Position = new Vector3(this.Model.Position.x, this.Model.Position.y, GraveZ);
                    }
                }
                else
                {
                    // Without permission to descend, the phase is held below the descent window. A
                    // body whose home still stands therefore stays in Dying and is not disposed
                    // until DescendToGraveNow or the loss of home.
                    m_dyingPhase.Value = Mathf.Min(m_dyingPhase.Value, 1.0f - Global.Consts.Battle.Warriors.DescentToGraveDuration / Global.Consts.Battle.Warriors.DyingDuration);
                }
                
                break;
            }
        }
        
        // Reset tint color.
        m_model.TintColor = m_normalColour;

        // Posion effect.
        if (m_fPoisonDamage > 0)
        {
            // Poison ticks every ApplyPoisonDamageDelay seconds. A share of 0.05 on 200 health
            // hits for 10, and the share then falls by PoisonDamageLost, never below 0. Dying and
            // dead warriors keep blinking but take no ticks.
            if (m_eState != EWarriorState.Dying && m_eState != EWarriorState.Dead) // No need to apply poison damage to dying or dead warriors.
            {
                ESide eEnemySide = ItemDataManager.GetEnemySide(this.Model.Side);
                m_fPoisonAccumulationTime += fDeltaTime;
                if (m_fPoisonAccumulationTime >= Global.Consts.Battle.Warriors.ApplyPoisonDamageDelay)
                {
                    // Attacker and target positions are the same, so the tick neither pushes nor
                    // plays a hurt sound.
                    TakeDamage(m_model.Position, m_fPoisonDamage * this.Model.HealthMax);
                    m_fPoisonAccumulationTime -= Global.Consts.Battle.Warriors.ApplyPoisonDamageDelay;
                    m_fPoisonDamage -= Mathf.Min(Global.Consts.Battle.Warriors.PoisonDamageLost, m_fPoisonDamage);

                    // Once poison is gone, the run speed drops its poison slowdown at once instead
                    // of waiting for the throttled refresh.
                    if (m_fPoisonDamage == 0.0f)
                    {
                        UpdateRunSpeed();
                        m_god.ResetWarriorAnimationSpeeds(Model);
                    }
                }
            }

            // The blink overrides the normal tint set just before. The drop-target, fade and
            // transparency steps below can still override it in turn.
            m_poisonBlinkingPhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.Warriors.PoisonedBlinkingDuration);
            // A sine over half a turn rises from 0 to 1 and back to 0 across each blinking cycle.
            float fBlinkingFactor = Mathf.Sin(m_poisonBlinkingPhase.Value * Mathf.PI);
            m_model.TintColor = Color.Lerp(Global.Consts.Battle.Warriors.PoisonedColourLight, Global.Consts.Battle.Warriors.PoisonedColourDark, fBlinkingFactor);
        }

        // Drop target highlighting.
        if (ValidAsDropTarget)
        {
            // Drop-target highlighting wins over the poison blink.
            m_model.TintColor = m_normalColour;
        }

        // Fade out body
        if(!ReleaseSoul)
        {
            // Once the soul is out, the body blends toward BlackOutBodyColour over
            // BodyBlackOutTime, starting at ReleaseSoulDelay. A delay of 1, a blackout time of 2
            // and fTime 2 give a blend of 0.5.
            float fTime = m_dyingPhase.Value * Global.Consts.Battle.Warriors.DyingDuration;
            float fBlend = Mathf.Clamp01((fTime - Global.Consts.Battle.Warriors.ReleaseSoulDelay) / Global.Consts.Battle.Warriors.BodyBlackOutTime);
            m_model.TintColor = Color.Lerp(m_model.TintColor, Global.Consts.Battle.Warriors.BlackOutBodyColour, fBlend);
        }

        #region Duplicate Warriors Colour
        // Transparency is skipped while highlighted, so highlights stay fully visible.
        if (!this.Model.Soul.ValidAsDropTarget && !this.Model.Soul.HighlightAsObstacle)
        {
            if (this.Model.Summoned && this.Model.Side == ESide.Order)
            {
                // Summoned Order warriors keep blue but damp red and green, and become 35 percent
                // opaque.
                m_model.TintColor = new Color(m_model.TintColor.r * 0.35f, m_model.TintColor.g * 0.35f, m_model.TintColor.b, 0.35f);
            }
            else if (!Model.Visible)
            {
                // Invisible warriors keep their colour at 20 percent opacity.
                m_model.TintColor = new Color(m_model.TintColor.r, m_model.TintColor.g, m_model.TintColor.b, 0.20f);
            }
        }
        #endregion

        // Update spells.
        m_spellsManager.Update(fDeltaTime);
	}

    public void UpdateGUI(float fDeltaTime)
    {
        if (m_warriorGUI != null)
        {
            // Experience bar progress is the current experience as a share of this level's
            // threshold.
            m_warriorGUI.ExperienceBar.Progress = (float)this.ExperienceNow / (float)this.ExperienceMax;
            m_warriorGUI.Update(fDeltaTime);
        }
    }

    /// <summary>
    /// Looks for an enemy warrior worth switching to and, if it finds one, attacks it and queues a
    /// return home. Candidates are alive, visible, under the attacker limit and on a waypoint.
    /// Warriors on an attack leg count when within sight range. Others count when this warrior is
    /// closer to their destination than they are, with the nearest edge distance winning.
    /// </summary>
    public void LookForEnemyWarriorsToAttack()
    {
        Vector2 myPosition = new Vector2(this.Model.Position.x, this.Model.Position.y);
        // The sight range set next is the target distance plus EnemyWarriorSightRangeAdd, capped
        // at the normal range. Without a target the distance is Single.MaxValue, so the normal
        // range applies.
        ESide eOpponentSide = ItemDataManager.GetEnemySide(this.Model.Side);

        // Get special dist.
        float fSightRange = Mathf.Min(GetDistanceToTargetCenter() + Global.Consts.Battle.Warriors.EnemyWarriorSightRangeAdd, Global.Consts.Battle.Warriors.EnemyWarriorSightRangeNormal);

        // Let's warriors who target a building guard their targets with extra attention.
        if (m_Target != null && !this.ForceAttack && m_Target.Targeted)
        {
            // Guarding a marked target, the scan runs only after the stuck checks have failed
            // enough times. It then resets the count.
            int nTimesBeforeQuit = (IsTimeToRetreat()) ? 1 : 2;
            if (m_nNoChangeInPositionCount < nTimesBeforeQuit)
                return;

            m_nNoChangeInPositionCount = 0;
            // The guard range covers the distance to the target plus both radii, measured with z
            // included.
            fSightRange = m_Target.Radius + this.Model.Radius + (m_Target.Position - this.Model.Position).magnitude; 
        }

        // Get Sqr values.
        float fSightRangeSqr = fSightRange * fSightRange;
        // The first candidate bar is the sight range, as it is compared with plain distances.
        float fEnemyWarriorDistance = fSightRange;

        WarriorModel closestEnemyWarrior = null;
        // While attacking a building, the first approaching enemy is taken whatever its distance.
        // The flag is then cleared, so later ones must be closer.
        bool isAttackingBuilding = m_Target is LevelObjModel;

        // Walk all the warriors.
        foreach (WarriorModel pWarrior in m_game.World.Warriors.List(eOpponentSide))
        {
            // Can we attack this warrior?
            if (pWarrior.HealthNow > 0 && pWarrior.Visible && pWarrior.WarriorsAttackingCount < Global.Consts.Battle.Warriors.MaxWarriorsAttackOneWarrior)
            {
                // Is he active?
                Waypoint otherWarriorWaypoint = pWarrior.Soul.Waypoint;
                if (otherWarriorWaypoint != null)
                {
                    // Is he freeing away from attack spot or coming towards us?
                    bool bFreeingOrComingTowardsUs = false;
                    // An enemy on an attack leg counts as a threat when its centre is inside sight
                    // range.
                    if (otherWarriorWaypoint.Type == Waypoint.EType.Attack)
                    {
                        float fDistanceToWarriorSqr = (pWarrior.Position - this.Model.Position).sqrMagnitude;
                        if (fDistanceToWarriorSqr < fSightRangeSqr)
                            bFreeingOrComingTowardsUs = true;
                    }
                    else
                    {
                        float fDistanceFromWarriorToHisTargetSqr = (new Vector2(pWarrior.Position.x, pWarrior.Position.y) - otherWarriorWaypoint.Position).sqrMagnitude;
                        float fDistanceFromMeToHisTarget = (myPosition - otherWarriorWaypoint.Position).sqrMagnitude;

                        // An enemy walking elsewhere counts when this warrior is nearer to that
                        // enemy's destination than the enemy is.
                        bFreeingOrComingTowardsUs = (fDistanceFromWarriorToHisTargetSqr > fDistanceFromMeToHisTarget);
                    }

                    // Check if enemy warriors are close enough to us.
                    if (bFreeingOrComingTowardsUs)
                    {
                        float fDistance = (pWarrior.Position - this.Model.Position).magnitude - pWarrior.Radius - this.Model.Radius;
                        if (fDistance < fEnemyWarriorDistance || isAttackingBuilding)
                        {
                            fEnemyWarriorDistance = fDistance;
                            closestEnemyWarrior = pWarrior;
                            isAttackingBuilding = false;
                        }
                    }
                    else if (isAttackingBuilding && otherWarriorWaypoint.Type == Waypoint.EType.Attack && (pWarrior.Soul.Target is LevelObjModel))
                    {
                        // Building attackers may also pick enemies that are attacking buildings
                        // further away, ranked by those enemies' distance to their own targets.
                        float fDistToWarriorTarget = (otherWarriorWaypoint.Position - new Vector2(pWarrior.Position.x, pWarrior.Position.y)).magnitude;
                        if (fDistToWarriorTarget < fEnemyWarriorDistance)
                        {
                            fEnemyWarriorDistance = fDistToWarriorTarget;
                            closestEnemyWarrior = pWarrior;
                        }
                    }
                }
            }
        }

        // Attack enemy warrior.
        if (closestEnemyWarrior != null)
        {
            // The new attack waypoint replaces the current one. Home is queued after it.
            SetAttackWarriorWaypoint(closestEnemyWarrior);
            ReturnHomeLater();
        }
    }

    /// <summary>
    /// Decides what follows a finished leg. An attack waypoint not yet being fought turns into
    /// Attacking with a fresh swing. Otherwise the next via waypoint, then the next main waypoint,
    /// starts a new leg. With nothing left, the warrior goes Home, ends its spells and is
    /// registered for disposal.
    /// </summary>
    private void OnWaypointReached()
    {
        // Yeah, attack!
        if (m_Waypoint != null && m_Waypoint.Type == Waypoint.EType.Attack && m_eState != EWarriorState.Attacking)
        {
            m_attackPhase.Value = 0.0f;
            m_eState = EWarriorState.Attacking;
        }
        else if (m_ViaWaypointQueue.Count > 0)
        {
            m_ViaWaypoint = true;
            m_eState = EWarriorState.Moving;
            m_WaypointProgress = 0f;

            if (m_Waypoint != null)
                m_OldWaypoint = m_Waypoint;
            else
                m_OldWaypoint = new Waypoint(new Vector2(this.Model.Position.x, this.Model.Position.y), 0f);

            m_Waypoint = m_ViaWaypointQueue.Dequeue();

            Vector2 CDistance = m_OldWaypoint.Position - m_Waypoint.Position;
            // Not clamped at 0 here. A negative length makes the next Moving update treat the leg
            // as already reached.
            m_PathLength = CDistance.magnitude - m_Waypoint.ReachDistance;
        }
        else if (m_WaypointQueue.Count > 0)
        {
            m_ViaWaypoint = false;
            m_eState = EWarriorState.Moving;
            m_WaypointProgress = 0f;

            if (m_Waypoint != null) 
                m_OldWaypoint = m_Waypoint;
            else 
                m_OldWaypoint = new Waypoint(new Vector2(this.Model.Position.x, this.Model.Position.y), 0f);

            m_Waypoint = m_WaypointQueue.Dequeue();

            Vector2 CDistance = m_OldWaypoint.Position - m_Waypoint.Position;
            m_PathLength = CDistance.magnitude - m_Waypoint.ReachDistance;
        }
        else
        {
            m_ViaWaypoint = false;
            // this.Waypoint reads m_Waypoint, so the last leg's target becomes the old waypoint
            // before it is cleared.
            m_OldWaypoint = this.Waypoint;
            m_Waypoint = null;
            m_eState = EWarriorState.Home;

            // Remove all spells.
            m_spellsManager.EndAllSpells();

            m_god.RegisterWarriorForDisposal(this.Model);
        }

        // Only continue if we're alive.
        if (m_model.HealthNow > 0)
        {
            // Living warriors run toward attack targets and otherwise use the flee animation,
            // including when they have just gone Home.
            if (this.Waypoint != null && this.Waypoint.Type == Waypoint.EType.Attack)
            {
                Target = (this.Waypoint as AttackWaypoint).Target.Model;
                m_model.GameObject.animation.CrossFade("Run");
            }
            else
            {
                Target = null;
                m_model.GameObject.animation.CrossFade("Flee");
            }
        }
    }
    
    protected float CalculateDamage()
    {
        float fStrengthInComparisonToOpponent = m_gameplay.GetHitStrength(this.Model.Side);
        float fCurrentMinDamage = this.Game.SharedState.ItemManager.GetWarriorDamageMin(this.Model.Warrior);
        float fCurrentMaxDamage = this.Game.SharedState.ItemManager.GetWarriorDamageMax(this.Model.Warrior);
        // Damage is the minimum plus the side's hit strength share of the range, times DamageMult.
        // A range of 10 to 20 at strength 0.3 gives 13, and a multiplier of 1.21 makes it 15.73.
        float fDamage = (fCurrentMinDamage + (fCurrentMaxDamage - fCurrentMinDamage) * fStrengthInComparisonToOpponent) * this.Model.DamageMult;
        return fDamage;
    }
    
    public void ShowGUI()
    {
        if (m_warriorGUI == null)
        {
            // The GUI is built once and reused until HideGUI drops it.
            m_warriorGUI = new WarriorGUI(m_gameplay, this.Game.World, base.Model);
        }

        m_warriorGUI.HealthBar.Show();
        m_warriorGUI.ExperienceBar.Show();

        // A zero time step refreshes the bars without advancing any animation.
        m_warriorGUI.Update(0);
    }

    public void HideGUI()
    {    
        if(m_warriorGUI != null)
        {
            m_warriorGUI.ExperienceBar.Hide();
            m_warriorGUI.HealthBar.Hide();
            // Dropping the reference makes the next ShowGUI build a new GUI.
            m_warriorGUI = null;
        }
    }

    /// <summary>
    /// Push strength is the base or on-death multiplier times damage over mass. Values above 1 are
    /// square-rooted to soften big hits, so 0.5 × 20 / 2.5 = 4 becomes 2. Zero damage gives no
    /// push.
    /// </summary>
    protected float GetPushImpulseMult(bool bDead, float fDamage)
    {
        float fmult = Global.Consts.Battle.Warriors.NormalPushImpulseMult;
        if (bDead)
        {
            fmult = Global.Consts.Battle.Warriors.OnDeathPushImpulseMult;
        }
        
        fmult *= fDamage / this.Model.Mass;
        if (fmult > 1f)
        {
            fmult = Mathf.Sqrt(fmult);
        }

        return fmult;
    }

    /// <summary>
    /// Combat effectiveness from 0 to 1 blends between the worst and best damage-taken multiplier.
    /// </summary>
    protected float TakeDamageMult(float fCombatEffectiveness)
    {
        float fTimeMult = Mathf.Lerp(Global.Consts.Battle.Warriors.TakeDamageWorstTimeMult, Global.Consts.Battle.Warriors.TakeDamageBestTimeMult, fCombatEffectiveness);
        return fTimeMult;
    }

    /// <summary>
    /// Scales incoming damage by combat effectiveness and spells, rounds it randomly to whole
    /// points and takes at most the remaining health. A blow from another position pushes the
    /// warrior away. Death starts Dying and hands out rewards; otherwise it plays a hurt sound.
    /// Damage to a warrior already at zero health is ignored.
    /// </summary>
    public override void TakeDamage(Vector3 vAttackerPosition, float fDamage)
    {
        Vector2 direction = new Vector2(this.Model.Position.x - vAttackerPosition.x, this.Model.Position.y - vAttackerPosition.y);
        // Poison ticks and the summoned drain pass the warrior's own position. That marks them as
        // coming from the same spot, so they give no push and no hurt sound.
        bool attackedFromTheExactSameSpot = (direction.x == 0 && direction.y == 0);
        float health = this.Model.HealthNow;
        
        // Don't take any damage if we're dead already.
        if (health <= 0.0f)
            return;
            
        float fCombatEffectiveness = m_gameplay.GetCombatEffectiveness(this.Model.Side);

        // Might or Berserker set the damage-taken factor, and Stone Skin multiplies on top.
        float fMmightDamageTakenMult = 1.0f;
        if (SpellsManager.GetSpellsEffect(ESpell.Might) > 0.0f)
        {
            fMmightDamageTakenMult = Global.Consts.Battle.Spells.Effect.MightDamageReceivedMult;
        }
        else if (SpellsManager.GetSpellsEffect(ESpell.Berserker) > 0.0f)
        {
            fMmightDamageTakenMult = Global.Consts.Battle.Spells.Effect.BerserkerDamageReceivedMult;
        }
        if (SpellsManager.GetSpellsEffect(ESpell.StoneSkin) > 0.0f)
        {
            fMmightDamageTakenMult *= Global.Consts.Battle.Spells.Effect.StoneSkinDamageReceivedMult;
        }

        float fDamageMult = TakeDamageMult(fCombatEffectiveness) * fMmightDamageTakenMult;
        fDamage *= fDamageMult;

        // Round damage to an integral value pseudo randomly.
        fDamage = Mathf.Floor(fDamage) + (((fDamage - Mathf.Floor(fDamage)) > Global.Random.value) ? 1 : 0);

        // After the random rounding, 7.3 becomes 8 when the random value is below 0.3 and 7
        // otherwise. Capping at the remaining health keeps the reported damage to what was really
        // lost.
        fDamage = Mathf.Min(fDamage, health);
        health = Mathf.Max(0.0f, health - fDamage);
        this.Model.HealthNow = health;
        //play per-warrior-type damage sound.
        int actualDamage = Mathf.RoundToInt(fDamage);
        // Only whole points actually lost are reported to the damage notification.
        if (actualDamage > 0)
        {
            this.God.NotifyDamageDoneToWarrior(this.Model.Warrior, actualDamage);
        }

        bool isDead = (health <= 0.0f);

        // The push is added to any force still decaying from earlier hits.
        if (!attackedFromTheExactSameSpot)
        {
            direction.Normalize();
            m_vPushForce += direction * GetPushImpulseMult(isDead, fDamage);
        }

        if (isDead)
        {
            // Hide gui.
            HideGUI();

            // Remove all spells.
            m_spellsManager.EndAllSpells();

            // A dying model stops being a marked target, both visually and in effect.
            if (this.Model.Targeted)
            {
                m_gameplay.TargetingManager.SetVisualTargeting(this.Model, false);
                m_gameplay.TargetingManager.SetEffectiveTargeting(this.Model, Model.Side, false);
                Model.Targeted = false;
            }


            HighlightAsObstacle = false;
            ValidAsDropTarget = false;

            // A high turn speed nearly snaps the body to face the attacker as the death animation
            // starts.
            LookAtPosition(vAttackerPosition, 0.93f);
            m_model.GameObject.animation.Play("Death");
            // Collision goes off, so other warriors pass through the body.
            m_model.CollisionEnabled = false;

            m_eState = EWarriorState.Dying;

            Target = null;

            // Summoned warriors give no faith or gold, but food is still granted below. Faith is
            // only given while the Order side can buy enchantments.
            if (!this.Model.Summoned)
            {
                bool bFaithVisible = m_gameplay.CanOrderBuyEnchantments;
                if (bFaithVisible)
                {
                    // Every death reward is its base value times the level's death reward
                    // multiplier, rounded.
                    int nFaithOnKill = Mathf.RoundToInt(m_gameplay.ItemManager.GetWarriorFaithOnKill(this.Model.Warrior) * ItemDataManager.GetWarriorDeathRewardMult(Level));
                    if (nFaithOnKill != 0)
                    {
                        this.God.NotifyFaithChange(nFaithOnKill);

                        if (BattleResources.IsResourceProductionVisible(EBattleResource.Faith, m_game.SharedState.Side))
                        {
                            FlyingResourcesText noManaText = m_game.World.FlyingResourcesTexts.Create();
                            Vector3 pos = this.Model.Position;
                            noManaText.Setup(pos, EBattleResource.Faith, nFaithOnKill, 4);
                        }
                    }
                }

                int nGoldOnKill = Mathf.RoundToInt(m_gameplay.ItemManager.GetWarriorGoldOnKill(this.Model.Warrior, Level) * ItemDataManager.GetWarriorDeathRewardMult(Level));
                if (nGoldOnKill != 0)
                {
                    this.God.NotifyGoldChange(nGoldOnKill);

                    if (BattleResources.IsResourceProductionVisible(EBattleResource.Gold, m_game.SharedState.Side))
                    {
                        FlyingResourcesText noManaText = m_game.World.FlyingResourcesTexts.Create();
                        Vector3 pos = this.Model.Position;
                        noManaText.Setup(pos, EBattleResource.Gold, nGoldOnKill, 4);
                    }
                }
            }

            int nFoodOnKill = Mathf.RoundToInt(m_gameplay.ItemManager.GetWarriorFoodOnKill(this.Model.Warrior) * ItemDataManager.GetWarriorDeathRewardMult(Level));

            if (nFoodOnKill != 0)
            {
                // Food goes into the current battle resources, up to their maximum, rather than
                // through a notification.
                m_gameplay.GameResourcesCurrent.IncrementTowardsMax(EBattleResource.Food, nFoodOnKill);

                if (BattleResources.IsResourceProductionVisible(EBattleResource.Food, m_game.SharedState.Side))
                {
                    FlyingResourcesText foodText = m_game.World.FlyingResourcesTexts.Create();
                    Vector3 pos = this.Model.Position;
                    foodText.Setup(pos, EBattleResource.Food, nFoodOnKill, 4);
                }
            }

            //play random death sound.
            if (this.Model.Side == ESide.Order)
            {
                switch (Global.Random.Range(0, 2))
                {
                    case 0: m_game.SoundSource.PlayOneShot(m_gameplay.m_sndOrderDeath1); break;
                    case 1: m_game.SoundSource.PlayOneShot(m_gameplay.m_sndOrderDeath2); break;
                }
            }
            else
            {
                switch (Global.Random.Range(0, 2))
                {
                    case 0: m_game.SoundSource.PlayOneShot(m_gameplay.m_sndChaosDeath1); break;
                    case 1: m_game.SoundSource.PlayOneShot(m_gameplay.m_sndChaosDeath2); break;
                }
            }

            m_gameplay.NotifyWarriorDied(Model);

            // Forced attackers are not registered as killed here. MakeSureToNotUse already
            // registered them when they lost their home.
            if (!ForceAttack)
            {
                m_god.RegisterWarriorKilled(Model.Warrior);
            }
        }
        else
        {
            // Lost health lowers the run speed at once, and the animation speeds follow.
            UpdateRunSpeed();
            this.God.ResetWarriorAnimationSpeeds(Model);

            //play hurt sound.
            if (!attackedFromTheExactSameSpot)
            {
                // The hurt sound is picked at random from the side's list. Its volume depends on
                // the warrior class and is scaled by the shared sound volume. Types outside these
                // cases play at volume 0.
                AudioClip selectedWarriorSound = null;
                float warriorToNormalWarriorSoundVolume = 0f;
                if (this.Model.Side == ESide.Order)
                {
                    selectedWarriorSound = m_gameplay.m_sndOrderWarriorHitSoundsList[Global.Random.Range(0, m_gameplay.m_sndOrderWarriorHitSoundsList.Length)];
                }
                else
                {
                    selectedWarriorSound = m_gameplay.m_sndChaosWarriorHitSoundsList[Global.Random.Range(0, m_gameplay.m_sndChaosWarriorHitSoundsList.Length)];
                }

                switch (this.Model.Warrior)
                {
                    case EWarrior.Mercenary:
                    case EWarrior.Goblin:     
                        warriorToNormalWarriorSoundVolume = Global.Consts.Audio.Volume.WarriorHitEffectsWeak;
                        break;

                    case EWarrior.Knight:
                    case EWarrior.Orc:
                        warriorToNormalWarriorSoundVolume = Global.Consts.Audio.Volume.WarriorHitEffectsMedium;
                        break;

                    case EWarrior.Paladin:
                    case EWarrior.Mutant:
                        warriorToNormalWarriorSoundVolume = Global.Consts.Audio.Volume.WarriorHitEffectsLaud;
                        break;
                }

                warriorToNormalWarriorSoundVolume *= m_game.SharedState.m_soundVolume;

                m_gameplay.FrequentSoundsManager.Play(selectedWarriorSound, warriorToNormalWarriorSoundVolume);
            }
        }
    }

    /// <summary>
    /// Without a home nothing happens. Otherwise every pending waypoint is replaced by a plain leg
    /// home, which also clears the target.
    /// </summary>
    public void ReturnHomeNow()
    {
        if (Home == null) return;

        float fReachDistance = Home.Radius + this.Model.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult;
        Vector2 Destination = new Vector2(Home.Position.x, Home.Position.y);
        SetWaypoint(new Waypoint(Destination, fReachDistance));
    }

    /// <summary>
    /// Queues home behind the current and pending legs, or starts it at once when idle.
    /// </summary>
    public void ReturnHomeLater()
    {
        if (Home == null) return;

        float fReachDistance = Home.Radius + this.Model.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult;
        Vector2 Destination = new Vector2(Home.Position.x, Home.Position.y);
        AddWaypoint(new Waypoint(Destination, fReachDistance));
    }

    /// <summary>
    /// Anything that is not a building is treated as a warrior. The cast gives null for other model
    /// types.
    /// </summary>
    public void RunToAttackModelNow(Model targetModel)
    {
        if (targetModel is LevelObjModel)
            RunToAttackBuildingNow(targetModel as LevelObjModel);
        else
            RunToAttackWarriorNow(targetModel as WarriorModel);
    }

    public void RunToAttackBuildingNow(LevelObjModel targetBuilding)
    {
        SetAttackBuildingWaypoint(targetBuilding);
    }

    public void RunToAttackWarriorNow(WarriorModel targetWarrior)
    {
        SetAttackWarriorWaypoint(targetWarrior);
    }

    /// <summary>
    /// Picks a random enemy model, passing over m_badBuilding, and attacks it with a return home
    /// queued. It then scans for nearby enemy warriors, which may replace that target at once.
    /// </summary>
    public void TryToAttackRandomEnemyBuildingAndReturnHomeLater()
    {
        // Find target.
        Model targetModel = m_gameplay.FindRandomModelToAttack(this.Model.Position, this.Model.Side, m_badBuilding, !this.ForceAttack);

        // If there is no model to attack, return home and swear to get revenge.
        if (targetModel == null)
        {
            // No target left, so every pending waypoint is dropped for a direct walk home.
            ReturnHomeNow();
            return;
        }

        // Attack.
        RunToAttackModelNow(targetModel);
        ReturnHomeLater();

        LookForEnemyWarriorsToAttack();
    }
}
