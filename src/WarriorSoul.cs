/*
 * Runs one warrior in the battle: its path, made of a main waypoint queue plus a via-waypoint
 * queue for detours, its target and timed attack cycle, its stats derived from level, spells,
 * health and poison, and its dying, soul-release and grave sequence. Update runs the heavier
 * FullUpdate only in steps of a variable delay and interpolates Model.Position and rotation
 * between the results of the last two steps; QuickUpdate does cheap visual work. FullUpdate
 * switches on State: Moving steers toward Waypoint with collisions and stuck checks, Attacking
 * runs the hit cycle through HitTarget, and Dying pushes, sinks and releases the soul. Waypoint
 * changes go through SetWaypoint and OnWaypointReached, which also set Target and with it each
 * model's WarriorsAttackingCount.
 */
using System;
using System.Collections.Generic;

using static Global;
using static Global.Consts.Battle;

public class WarriorSoul : ModelSoul
{
    // waypoint managment:

    private Waypoint m_oldWaypoint;

    /// <summary>
    /// Backing field of Target. Write it through the Target setter so that WarriorsAttackingCount
    /// on the old and new models stays balanced; some code reads it directly for speed.
    /// </summary>
    private Model m_target;

    /// <summary>
    /// Runs from 0 at the start of the current leg to 1 once the warrior is within ReachDistance of
    /// Waypoint. FullUpdate calls OnWaypointReached on the next step after it reaches 1.
    /// </summary>
    private FixedPoint m_waypointProgress = 0.0f;
    /// <summary>
    /// Leg length minus the waypoint's ReachDistance, so progress hits 1 at the reach edge rather
    /// than at the centre. SetWaypoint clamps it at zero, but OnWaypointReached does not, and
    /// FullUpdate treats any value of zero or below as already reached.
    /// </summary>
    private FixedPoint m_pathLength = 0.0f;
    private FixedPoint m_movementSpeed = 4.0f;

    /// <summary>
    /// m_waypointQueue holds the legs still to run after the current Waypoint. m_viaWaypointQueue
    /// holds detour legs, and OnWaypointReached drains it first, so detours run before the main
    /// queue resumes.
    /// </summary>
    private readonly Queue<Waypoint> m_waypointQueue = new Queue<Waypoint>();
    private readonly Queue<Waypoint> m_viaWaypointQueue = new Queue<Waypoint>();

    /// <summary>
    /// True while the current Waypoint came from the via queue. It tells the via methods whether
    /// the current waypoint still has to be saved back into the main queue.
    /// </summary>
    private bool m_viaWaypoint;

    private WarriorGUI m_warriorGUI;

    // look for enemy warriors to attack:

    private readonly Phase m_lookForEnemyWarriorsPhase = new Phase();

    // look at target updating:

    private readonly Phase m_lookAtTargetUpdatePhase = new Phase();

    // attacking:

    private FixedPoint m_attackDuration = 0f;

    /// <summary>
    /// Points in AttackPhase at which the first and second HitTarget calls fire. PrepareForHitting
    /// sets both at the start of each attack, together with m_attackDuration.
    /// </summary>
    private FixedPoint m_actualFirstHitAtPhase;
    private FixedPoint m_actualSecondHitAtPhase;

    public Phase AttackPhase { get; set; }

    public FixedPoint AttackSpeedMult { get; set; }
    public FixedPoint AttackSpeedMultEffective { get; protected set; } // includes AttackSpeedMult everytime the warrior starts an attack.

    // poison and dying:

    private readonly Phase m_poisonBlinkingPhase = new Phase();

    public Phase DyingPhase { get; protected set; }
    public Phase GettingColderPhase { get; protected set; }

    /// <summary>
    /// Knock-back impulse that is still pending. Each movement step applies min(1,
    /// PushForceEffectMult * dt) of it and takes the same amount off, so it decays geometrically.
    /// Other warriors add to it through PushAway, and damage adds to it through TakeDamage.
    /// </summary>
    public FixedVector2 PushForce { get; set; }

    // stuck checking:

    private readonly Phase m_checkLastPositionPhase = new Phase();

    private FixedVector3 m_vLastPosition;
    /// <summary>
    /// Set once the soul has left the body or the kill has been registered because Home was lost.
    /// It keeps CanReleaseSoul and MakeSureToNotUse from acting twice.
    /// </summary>
    private bool m_bSoulReleased;
    /// <summary>
    /// Number of consecutive stuck checks in which the warrior moved too little.
    /// LookForEnemyWarriorsToAttack also reads and resets it.
    /// </summary>
    private int m_nNoChangeInPositionCount;

    // state update:
    private readonly Phase m_updateStatsPhase = new Phase();

    // real updates:

    private bool m_bFirstUpdate = true;

    /// <summary>
    /// m_fRealUpdateDelay is the step size FullUpdate runs with now. The next step adopts
    /// m_fNextRealUpdateDelay, which IncreaseRealUpdateFrequency can lower and Update later resets
    /// to the default.
    /// </summary>
    private FixedPoint m_fRealUpdateDelay = Consts.Battle.Warriors.Souls.UpdateDelay.Default;
    private FixedPoint m_fNextRealUpdateDelay = Consts.Battle.Warriors.Souls.UpdateDelay.Default;

    /// <summary>
    /// Model.Position after the previous and after the latest full step. Update lerps between them
    /// by m_phaseRealUpdate, so the shown position trails the simulated one by up to one step.
    /// </summary>
    private FixedVector3 m_vPositionOld;
    private FixedVector3 m_vPositionNew;

    private FixedPoint m_fAngleOld;
    private FixedPoint m_fAngleNew;

    /// <summary>
    /// Starts at MAX so that the first Update asks for a full step straight away. It is reset to
    /// MIN at every full step and advanced by leftover frame time between steps.
    /// </summary>
    private readonly Phase m_phaseRealUpdate = new Phase(Phase.MAX);
    /// <summary>
    /// Times how long a shortened update delay has lasted. After BackToDefault seconds, Update
    /// restores the default delay.
    /// </summary>
    private readonly Phase m_phaseStopRapidUpdating = new Phase();

    private EAttackType m_eAttackType;
    /// <summary>
    /// Number of hits the current attack is split into. HitEnemyBuilding and HitEnemyWarrior divide
    /// CalculateDamage by it, so all hits of one attack add up to one full damage roll.
    /// </summary>
    private int m_nAttackCount = 1;

    private bool m_bRareAttack;

    /// <summary>
    /// Death animation variant, 1 or 2. It is picked in TakeDamage and reused for the matching
    /// "DeathRelease" clip when the soul is released.
    /// </summary>
    private int m_nDeathType = 1;

    // vengeance mode:
    private WarriorModel m_vengeanceModel;

    /// <summary>
    /// Sets the game references and the multipliers that UpdateLevelStats reads before calling it.
    /// SpellsManager, God, Battle and Model must all exist by then, because UpdateLevelStats
    /// queries spells, the battle's effectiveness and item tables, and resets animation speeds.
    /// </summary>
    public WarriorSoul(Game game, Battle battle, WarriorModel model, God god)
    {
        this.Game = game;
        this.Battle = battle;
        this.Model = model;
        this.God = god;

        // warrior state:
        this.HitOnlyByWeaklings = true;
        this.State = EWarriorState.Home;

        // spell effects:
        this.HealAtHome = Global.Consts.Battle.Warriors.AllWarriorsHealHP;
        this.CustomDamageMult = 1f;
        this.AnimationSpeedMult = 1f;
        this.CustomHealthMult = 1f;
        this.CustomScaleMult = 1f;
        this.AttackSpeedMultEffective = 1f;
        this.AttackSpeedMult = 1f;

        this.AttackPhase = new Phase();
        this.DyingPhase = new Phase();
        this.GettingColderPhase = new Phase();

        // Must come before UpdateLevelStats below, which asks SpellsManager for spell effects.
        this.SpellsManager = new SpellsManager(this);

        // back to normal:
        State = EWarriorState.Home;
        m_bFirstUpdate = true;
        UpdateLevelStats();
    }

    /// <summary>
    /// Base stats multiplied by spells mult:
    /// </summary>

    public FixedPoint CustomScaleMult { get; set; }
    public FixedPoint CustomHealthMult { get; set; }
    public FixedPoint CustomDamageMult { get; set; }
    public FixedPoint AnimationSpeedMult { get; set; }
    public FixedPoint HealAtHome { get; set; }
    public int HitCount { get; set; } // 0: not hit yet, 1: hit at some phase but ended attack early, 2: deliver full hit.

    public bool CanDescendToGrave { get; private set; } // MUST rely on this flag, not on vertical position, since soul must go into the grave after at least 1 frame!
    public bool ForceAttack { get; set; }
    public FixedPoint PoisonDamage { get; set; } // the amount of poison, capped at 1.
    public FixedPoint PoisonAccumulationTime { get; set; } // time passed since the last poison as still effective HP.

    public int KillCount { get; set; } // kill count of the current warrior.

    public LevelObjModel BadBuilding { get; set; } // if it can't path there, don't send warriors here.

    /// <summary>
    /// Setting a non-null model while the warrior is Moving toward something else redirects it at
    /// once through SetAttackWarriorWaypoint. When the warrior is Attacking, the value is kept and
    /// acted on when the current attack ends in FullUpdate.
    /// </summary>
    public WarriorModel VengeanceModel
    {
        get
        {
            return (m_vengeanceModel);
        }
        set
        {
            m_vengeanceModel = value;
            if ((m_vengeanceModel != null) && (this.State == EWarriorState.Moving) && (m_target != m_vengeanceModel))
            {
                this.SetAttackWarriorWaypoint(m_vengeanceModel);
            }
        }
    }

    public new WarriorModel Model
    {
        get
        {
            return (base.Model as WarriorModel);
        }

        set
        {
            base.Model = value;
        }
    }

    public bool HitOnlyByWeaklings { get; set; }

    public Waypoint Waypoint { get; private set; }
    public EWarriorState State { get; set; }

    /// <summary>
    /// Writing the target keeps WarriorsAttackingCount on the models balanced: the old target loses
    /// one and the new target gains one. Setting the same model again leaves its count unchanged.
    /// LookForEnemyWarriorsToAttack compares this count with MaxWarriorsAttackOneWarrior, and
    /// TakeDamage uses it to decide whether a trap may lure again.
    /// </summary>
    public Model Target
    {
        get
        {
            return (m_target);
        }
        set
        {
            if (m_target != null)
            { // not some kind of setting the initial target to null:
                m_target.WarriorsAttackingCount -= 1;
                if (m_target.WarriorsAttackingCount < 0)
                {
                    // this should not happen, see usage above.
                }
            }
            m_target = value;
            // A building that has just been chosen as target is no longer excluded from random
            // target picks.
            if (this.BadBuilding == value)
            {
                this.BadBuilding = null;
            }

            if (m_target != null)
            {
                m_target.WarriorsAttackingCount += 1;
            }
        }
    }

    public FixedPoint Speed
    {
        get
        {
            return (m_movementSpeed);
        }

        set
        {
            m_movementSpeed = value;
        }
    }

    public LevelObjModel Home { get; set; }
    public SpellsManager SpellsManager { get; private set; }

    /// <summary>
    /// Lowers the delay used from the next full step on; taking the minimum means a finer request
    /// is never undone by a coarser one. Resetting the phase restarts the interpolation from the
    /// old position.
    /// </summary>
    protected void IncreaseRealUpdateFrequency(FixedPoint fNewNextRealUpdateDelay)
    {
        m_fNextRealUpdateDelay = MathFixed.Min(m_fNextRealUpdateDelay, fNewNextRealUpdateDelay);

        // don't smoothen changin speed of updates, no need.
        m_phaseRealUpdate.Value = Phase.MIN;
    }

    /// <summary>
    /// Snaps both the interpolation target and the rotation to the current model state, and puts
    /// the phase at MAX so Update starts a full step without waiting. Used after sudden changes
    /// such as a retreat or a hit.
    /// </summary>
    protected void ForceFullNextUpdateNow()
    {
        m_vPositionNew = this.Model.Position;
        m_fAngleNew = this.Model.Rotation;
        m_phaseRealUpdate.Value = Phase.MAX;
    }

    /// <summary>
    /// Restarts the stuck check from the current position with a clean count, so a fresh path is
    /// not judged on movement made before it.
    /// </summary>
    protected void ResetWarriorStuckChecking()
    {
        m_checkLastPositionPhase.Value = Phase.MIN;
        m_vLastPosition = this.Model.Position;
        m_nNoChangeInPositionCount = 0;
    }

    /// <summary>
    /// The soul can leave only once, never from a ghost, and only while there is a living Home to
    /// return to.
    /// </summary>
    public bool CanReleaseSoul()
    {
        return ((!m_bSoulReleased) && (!this.Model.Ghost) && (Home != null) && (Home.IsAlive));
    }

    /// <summary>
    /// CanDescendToGrave turns true one frame before z goes negative, so both tests are needed.
    /// </summary>
    public bool IsDescendingToGrave()
    {
        return ((this.Model.Position.z < 0.0f) || (this.CanDescendToGrave));
    }

    /// <summary>
    /// Lets the body sink now: the dying phase jumps forward so that at most DescentToGraveDuration
    /// is left. Max keeps a phase that is already further on. The marketplace is told because grave
    /// state changes which warrior spells can be used.
    /// </summary>
    public void DescendToGraveNow()
    {
        this.CanDescendToGrave = true;
        // For example, with DyingDuration 10 and DescentToGraveDuration 2 the phase becomes at
        // least 0.8, which leaves 2 seconds of descent.
        this.DyingPhase.Value = MathFixed.Max(this.DyingPhase.Value, 1.0f - Consts.Battle.Warriors.DescentToGraveDuration / Consts.Battle.Warriors.DyingDuration);

        this.Battle.GUI.Marketplace.UpdateCanUseWarriorsSpellInMap();
    }

    /// <summary>
    /// Creates the spell bound to this soul and the world's glow manager; from then on
    /// SpellsManager owns its lifetime and effects.
    /// </summary>
    public void AddSpell(ESpell eSpell)
    {
        Spell spell = new Spell(this.Game.World.SpellGlowManager, this, eSpell);
        this.SpellsManager.Add(spell);
    }

    /// <summary>
    /// Replaces any pending detours with this one. On the first detour the current Waypoint is put
    /// back at the front of the main queue, so the original leg is resumed after the detour.
    /// Without an active Waypoint nothing is queued, although the via queue is still emptied.
    /// </summary>
    protected void SetViaWaypoint(Waypoint waypoint)
    {
        m_viaWaypointQueue.Clear();
        if (Waypoint != null)
        {
            if (!m_viaWaypoint)
            {
                // first viaWaypoint:
                var waypoints = new List<Waypoint>(m_waypointQueue.Count + 1);
                waypoints.Add(Waypoint);
                while (m_waypointQueue.Count > 0)
                {
                    waypoints.Add(m_waypointQueue.Dequeue());
                }

                m_waypointQueue.Clear();

                foreach (var newWaypoint in waypoints)
                {
                    m_waypointQueue.Enqueue(newWaypoint);
                }

                m_viaWaypointQueue.Enqueue(waypoint);

                // With Waypoint null, OnWaypointReached skips its attack branch and takes the via
                // waypoint just queued, since the via queue is checked before the main queue.
                Waypoint = null;
                OnWaypointReached();
            }
            else
            {
                m_viaWaypointQueue.Enqueue(waypoint);
            }
        }
    }

    /// <summary>
    /// Same insertion as SetViaWaypoint, but on a later detour it appends to the pending via
    /// waypoints instead of replacing them. Nothing happens while no Waypoint is active.
    /// </summary>
    protected void AddViaWaypoint(Waypoint waypoint)
    {
        if ((Waypoint != null) && (!m_viaWaypoint))
        { // first viaWaypoint:
            var waypoints = new List<Waypoint>(m_waypointQueue.Count + 1);
            waypoints.Add(Waypoint);
            while (m_waypointQueue.Count > 0)
            {
                waypoints.Add(m_waypointQueue.Dequeue());
            }
            m_waypointQueue.Clear();

            foreach (var newWaypoint in waypoints)
            {
                m_waypointQueue.Enqueue(newWaypoint);
            }

            m_viaWaypointQueue.Enqueue(waypoint);

            Waypoint = null;
            OnWaypointReached();
        }
        else if (Waypoint != null)
        {
            m_viaWaypointQueue.Enqueue(waypoint);
        }
    }

    /// <summary>
    /// Starts the waypoint at once when idle; otherwise it is appended and run after the current
    /// leg and any detours.
    /// </summary>
    public void AddWaypoint(Waypoint waypoint)
    {
        if (Waypoint == null)
        {
            SetWaypoint(waypoint);
        }
        else
        {
            m_waypointQueue.Enqueue(waypoint);
        }
    }

    /// <summary>
    /// The warrior stops once its centre is within the building's radius plus a multiple of its own
    /// radius. UpdateScaleAndMass recomputes this value when the warrior's size changes.
    /// </summary>
    protected void SetAttackBuildingWaypoint(LevelObjModel targetBuilding)
    {
        FixedPoint reachDistance = targetBuilding.Radius + this.Model.Radius * Consts.Battle.Warriors.CloseToTargetDistanceMult;
        this.SetWaypoint(new AttackWaypoint(targetBuilding.Soul, (FixedVector2)targetBuilding.Position, reachDistance));
    }

    protected void SetAttackWarriorWaypoint(WarriorModel targetWarrior)
    {
        FixedPoint reachDistance = targetWarrior.Radius + this.Model.Radius * Consts.Battle.Warriors.CloseToTargetDistanceMult;
        this.SetWaypoint(new AttackWaypoint(targetWarrior.Soul, (FixedVector2)targetWarrior.Position, reachDistance));
    }

    /// <summary>
    /// Drops every queued leg and starts a new path from the current position. Home starts moving
    /// only when the waypoint is somewhere else; Moving and Attacking always restart movement,
    /// which ends an attack in progress. In other states such as Dying the waypoint fields are left
    /// alone, but the queues are still cleared and Target still follows the new waypoint.
    /// </summary>
    public void SetWaypoint(Waypoint waypoint)
    {
        m_waypointQueue.Clear();
        m_viaWaypointQueue.Clear();

        switch (State)
        {
            case EWarriorState.Home:
                // Positions are compared on x and y only, because FixedVector3 is cast down to 2D.
                if (waypoint.Position != (FixedVector2)this.Model.Position)
                {
                    State = EWarriorState.Moving;
                    m_waypointProgress = 0f;
                    m_oldWaypoint = new Waypoint((FixedVector2)this.Model.Position, 0.0f);
                    Waypoint = waypoint;

                    FixedVector2 distance = m_oldWaypoint.Position - Waypoint.Position;
                    // For example, a waypoint 10 units away with ReachDistance 2 gives a path
                    // length of 8; starting inside the reach radius gives 0, which FullUpdate
                    // treats as already reached.
                    m_pathLength = MathFixed.Max(0f, distance.Magnitude() - Waypoint.ReachDistance);
                }
                else
                {
                    // The warrior is already there: progress is complete and the state stays Home.
                    m_waypointProgress = 1f;
                    Waypoint = waypoint;
                }

                break;
            case EWarriorState.Moving:
            case EWarriorState.Attacking:
                State = EWarriorState.Moving;
                m_waypointProgress = 0f;
                m_oldWaypoint = new Waypoint((FixedVector2)this.Model.Position, 0.0f);
                Waypoint = waypoint;

                FixedVector2 distance2 = m_oldWaypoint.Position - Waypoint.Position;
                m_pathLength = MathFixed.Max(0f, distance2.Magnitude() - Waypoint.ReachDistance);
                break;
        }

        // Runs for every state, so that Target, and with it the attacker counts, always matches
        // the newest waypoint.
        SetTargetFromWaypoint(waypoint);

        if (base.Model.IsAlive)
        {
            base.Model.GameObject.animation.CrossFade("Run");
        }
    }

    /// <summary>
    /// Any waypoint that is not an AttackWaypoint clears the target and so releases this warrior's
    /// count on the old target.
    /// </summary>
    private void SetTargetFromWaypoint(Waypoint waypoint)
    {
        var attackWaypoint = waypoint as AttackWaypoint;
        Target = (attackWaypoint == null) ? null : attackWaypoint.Target.Model;
    }

    /// <summary>
    /// Resolves overlap between the proposed position and one obstacle, and returns true when the
    /// two overlapped. Buildings and other solid obstacles move the warrior fully out to the
    /// touching distance. Against another warrior it moves only part way, by mass share, and pushes
    /// the other warrior back through its PushForce.
    /// </summary>
    protected bool PushAway(ref FixedVector2 rvWarriorPosition, Model obstacle)
    {
        FixedPoint fSummedRadius = this.Model.Radius + obstacle.Radius;
        // Square bounding test first, so most far-away models are rejected without a square root.
        FixedPoint fDiffX = MathFixed.Abs(rvWarriorPosition.x - obstacle.Position.x);
        if (fDiffX > fSummedRadius)
        {
            return (false);
        }
        FixedPoint fDiffY = MathFixed.Abs(rvWarriorPosition.y - obstacle.Position.y);
        if (fDiffY > fSummedRadius)
        {
            return (false);
        }

        FixedVector2 vObstaclePosition = new FixedVector2(obstacle.Position.x, obstacle.Position.y);

        // The caller turns off this warrior's own collision flag, so this check also skips the
        // warrior itself when the grid query returns it.
        if (!obstacle.CollisionEnabled)
        {
            return (false);
        }

        FixedVector2 vDistance = rvWarriorPosition - vObstaclePosition;
        FixedPoint fSquareDistance = vDistance.SqrMagnitude();
        // Exact overlap gives no direction, so the warrior is placed the summed radius along +y.
        if (fSquareDistance == 0.0f)
        {
            rvWarriorPosition = new FixedVector2(vObstaclePosition.x, vObstaclePosition.y + fSummedRadius);
            return (true);
        }
        if (fSquareDistance < Global.Math.Square(fSummedRadius))
        {
            FixedPoint fPushDistance = MathFixed.Sqrt(fSquareDistance);
            // Scales the separation vector so that it has length fSummedRadius, which is the
            // closest non-overlapping position along the same line.
            FixedVector2 vNewWarriorPosition = vObstaclePosition + vDistance * (fSummedRadius / fPushDistance);
            if (obstacle is WarriorModel)
            {
                WarriorModel obstacleWarrior = obstacle as WarriorModel;
                WarriorSoul obstacleWarriorSoul = obstacleWarrior.Soul;

                FixedPoint fObstacleWarriorMass = obstacleWarrior.Mass;
                FixedPoint fThisWarriorMass = this.Model.Mass;
                // Share of the combined mass that belongs to the obstacle. With equal masses it is
                // 0.5, the lerp factor is 0.05 + 0.45 * 0.5 = 0.275, and the warrior moves 27.5%
                // of the way out of overlap this step.
                FixedPoint fObstacleMassMult = fObstacleWarriorMass / (fThisWarriorMass + fObstacleWarriorMass);

                FixedPoint fWarriorPushLerp = MathFixed.Lerp(0.05f, 0.5f, fObstacleMassMult);
                rvWarriorPosition = FixedVector2.Lerp(rvWarriorPosition, vNewWarriorPosition, fWarriorPushLerp);

                // (fPushDistance - fSummedRadius) is negative here, so the impulse points from
                // this warrior toward the obstacle and pushes the obstacle away. Warriors at home,
                // prisoners and dead warriors are not pushed.
                if ((obstacleWarriorSoul.State == EWarriorState.Attacking) || (obstacleWarriorSoul.State == EWarriorState.Moving) || (obstacleWarriorSoul.State == EWarriorState.Dying))
                {
                    obstacleWarriorSoul.PushForce += vDistance * (fObstacleMassMult * (fPushDistance - fSummedRadius) / fPushDistance) * 0.15f;
                }
            }
            else
            {
                rvWarriorPosition = vNewWarriorPosition;
            }

            return (true);
        }

        return (false);
    }

    /// <summary>
    /// Slides the warrior around a single obstacle instead of letting the push eat its movement.
    /// The pushed position is rotated about the obstacle centre by an arc whose length equals the
    /// distance lost to the push, on the side the move was already turning toward.
    /// </summary>
    protected void MoveAroundObstacle(ref FixedVector2 rvWarriorOriginalPosition, FixedVector2 vWarriorAfterPushPosition, FixedVector2 vMove, FixedVector2 vTarget, FixedPoint fWarriorRadius, FixedVector2 vObstaclePosition, FixedPoint fObstacleRadius)
    {
        FixedVector2 vDistanceToPushedPosition = vTarget - vObstaclePosition;
        FixedPoint fDistanceToPushedPositionSq = vDistanceToPushedPosition.SqrMagnitude();
        // If the pushed position is no farther from the target than the obstacle is, the obstacle
        // is not in the way and the push result is kept.
        if (fDistanceToPushedPositionSq >= (vTarget - vWarriorAfterPushPosition).SqrMagnitude())
        {
            rvWarriorOriginalPosition = vWarriorAfterPushPosition;
            return;
        }

        FixedPoint fCollisionRadius = fWarriorRadius + fObstacleRadius + 0.01f;
        FixedPoint fMoveDistance = vMove.Magnitude();

        FixedPoint fTravelledDistance = (vWarriorAfterPushPosition - rvWarriorOriginalPosition).Magnitude();
        // Movement lost to the collision: how far the warrior was asked to go minus how far it
        // actually got.
        FixedPoint fDeltaMoveDistance = fMoveDistance - fTravelledDistance;

        FixedVector2 vToObstacle = vObstaclePosition - rvWarriorOriginalPosition;
        FixedVector2 vToObstaclePerp = new FixedVector2(vToObstacle.y, -vToObstacle.x);
        FixedPoint fDot = FixedVector2.Dot(vMove, vToObstaclePerp);
        // The sign of the move against a perpendicular of the to-obstacle vector picks the way
        // round the obstacle.
        bool bCounterClockWise = fDot >= 0.0f;

        FixedPoint fCircumference = fCollisionRadius * UnityEngine.Mathf.PI;
        // fCircumference is pi times the radius, so this angle is lost / r radians in degrees. For
        // example, a collision radius of 1 and 0.5 lost gives 0.5 / pi * 180, about 28.6 degrees.
        FixedPoint fDifferenceAngleDegrees = fDeltaMoveDistance / fCircumference * 180 * (!bCounterClockWise ? -1.0f : 1.0f);

        FixedVector2 vRelativeMyPos = vWarriorAfterPushPosition - vObstaclePosition;
        UnityEngine.Quaternion quaternion = UnityEngine.Quaternion.AngleAxis(fDifferenceAngleDegrees.ToFloat(), new UnityEngine.Vector3(0, 0, 1));
        FixedVector3 rotated = (FixedVector3)(quaternion * new UnityEngine.Vector3(vRelativeMyPos.x.ToFloat(), vRelativeMyPos.y.ToFloat(), 0.0f));
        FixedVector2 vProposedMyPos = vObstaclePosition + (FixedVector2)rotated;

        rvWarriorOriginalPosition = vProposedMyPos;
    }

    /// <summary>
    /// Pushes the proposed position out of every nearby model in the grid, one after another,
    /// counting collisions and remembering the last obstacle for Move. The grid is queried around
    /// the current position, not the proposed one.
    /// </summary>
    protected void CollideWithOtherModels<T>(SpaceGrid<T> grid, ref FixedVector2 rvNewWarriorPosition, ref int rnNumberOfCollisions, ref Model lastObstacle) where T : Model
    {
        bool bCollisionEnabled = this.Model.CollisionEnabled;
        // Turns off this warrior's collision so that PushAway ignores it when the grid returns it
        // among its neighbours; the saved value is restored afterwards.
        this.Model.CollisionEnabled = false;
        foreach (T otherModel in grid.FindAllModelsCloseToPos(this.Model.Position))
        {
            if (PushAway(ref rvNewWarriorPosition, otherModel))
            {
                rnNumberOfCollisions++;
                lastObstacle = otherModel;
            }
        }

        this.Model.CollisionEnabled = bCollisionEnabled;
    }

    /// <summary>
    /// Moves by vDistance on the ground plane with optional warrior and building collisions. Two or
    /// more collisions keep the combined push result. Exactly one collision slides around that
    /// obstacle using the current Waypoint as goal, so a waypoint must be set whenever a single
    /// collision can occur.
    /// </summary>
    protected void Move(FixedVector2 vDistance, bool bCollideWithWarriors, bool bCollideWithBuildings)
    {
        int nNumberOfCollisions = 0;
        Model lastObstacle = null;

        FixedVector2 vOldPos = (FixedVector2)this.Model.Position;

        FixedVector2 vNewPos = vOldPos + vDistance;

        if (bCollideWithWarriors)
        {
            CollideWithOtherModels(this.God.World.Warriors.Grid, ref vNewPos, ref nNumberOfCollisions, ref lastObstacle);
        }

        if (bCollideWithBuildings)
        {
            CollideWithOtherModels(this.God.World.LevelObjs.Grid, ref vNewPos, ref nNumberOfCollisions, ref lastObstacle);
        }

        // The slide starts again from the old position, and MoveAroundObstacle writes the result
        // into vNewPos.
        if (nNumberOfCollisions == 1)
        {
            FixedVector2 vWarriorAfterPushPosition = vNewPos;

            vNewPos = vOldPos;
            FixedVector2 vObstaclePosition = (FixedVector2)lastObstacle.Position;
            FixedPoint fObstacleRadius = lastObstacle.Radius;

            MoveAroundObstacle(ref vNewPos, vWarriorAfterPushPosition, vDistance, this.Waypoint.Position, this.Model.Radius, vObstaclePosition, fObstacleRadius);
        }

        // Height is kept, so grave descent set by the Dying state is not undone by movement.
        this.Model.Position = new FixedVector3(vNewPos.x, vNewPos.y, this.Model.Position.z);
    }

    /// <summary>
    /// Turns a fraction fTurnSpeed of the remaining angle toward the direction each call, giving an
    /// ease-out turn. A zero vector has no heading and leaves rotation unchanged.
    /// </summary>
    protected void LookAtDirection(FixedVector2 vDirection, FixedPoint fTurnSpeed)
    {
        if (vDirection.x != 0.0f || vDirection.y != 0.0f)
        {
            FixedPoint fLookAtDirection = (Global.Math.CalcHeading(vDirection) + 1.5707964f /* +pi/2 = 90 degrees offset */ ) * MathFixed.Rad2Deg;
            FixedPoint fDeltaLook = fLookAtDirection - this.Model.Rotation;
            // Takes the short way round. For example, rotation 350 and target 10 give delta -340,
            // wrapped to +20; with fTurnSpeed 0.4 the rotation grows by 8. A single wrap assumes
            // both angles are within one turn of each other.
            if (fDeltaLook < -180.0f)
            {
                fDeltaLook += 360.0f;
            }
            else if (fDeltaLook > 180.0f)
            {
                fDeltaLook -= 360.0f;
            }

            this.Model.Rotation += fDeltaLook * fTurnSpeed;
        }
    }

    /// <summary>
    /// Called when a building can no longer serve as target or home. As target, an attack in
    /// progress only drops the target so that it finishes on its own; otherwise a new target is
    /// chosen now.
    /// </summary>
    public void MakeSureToNotUse(LevelObjModel building)
    {
        if (this.Target == building)
        {
            // The end-of-attack logic in FullUpdate sees the null target and chooses a new one.
            if (this.State == EWarriorState.Attacking)
            {
                // the attack's switching off, don't shock the warrior with false information...
                Target = null;
            }
            else
            {
                TryToAttackRandomEnemyBuildingAndReturnHomeLater();
            }
        }

        // Losing Home makes the warrior fight to the end: ForceAttack stops retreats and, without
        // Berserker, experience. The null Home also stops soul release and burial waiting.
        if (this.Home == building)
        {
            this.Home = null;
            this.ForceAttack = true;
            // The kill is counted here, once; TakeDamage skips its own count while ForceAttack is
            // set.
            if (!m_bSoulReleased)
            {
                this.God.RegisterWarriorKilled(Model.Warrior);
                m_bSoulReleased = true;
            }

            // Reads Waypoint.Position, so a waypoint must be set here. A warrior heading to the
            // lost home gets a new target instead.
            if ((this.Waypoint.Position.x == building.Position.x) && (this.Waypoint.Position.y == building.Position.y))
            {
                TryToAttackRandomEnemyBuildingAndReturnHomeLater();
            }
        }
    }

    /// <summary>
    /// Drops a warrior that must no longer be targeted, both as vengeance target and as current
    /// target, with the same attacking versus retarget choice as MakeSureToNotUse.
    /// </summary>
    public void MakeSureToNotTarget(WarriorModel noTargetModel)
    {
        // copied from "MakeSureToNotUse":
        WarriorSoul targetWarriorSoul = (Target is WarriorModel) ? (Target as WarriorModel).Soul : null;
        if (VengeanceModel == noTargetModel)
        {
            VengeanceModel = null;
        }
        if (targetWarriorSoul == null)
        {
            return;
        }

        if (targetWarriorSoul == noTargetModel.Soul)
        {
            if (State == EWarriorState.Attacking)
            {
                Target = null;
            }
            else
            {
                TryToAttackRandomEnemyBuildingAndReturnHomeLater();
            }
        }
    }

    /// <summary>
    /// Ignores height, so a target above or below turns the warrior only on the ground plane.
    /// </summary>
    public void LookAtPosition(FixedVector3 vPosition, FixedPoint fTurnSpeed)
    {
        FixedVector2 vLook2d = new FixedVector2(vPosition.x - this.Model.Position.x, vPosition.y - this.Model.Position.y);

        LookAtDirection(vLook2d, fTurnSpeed);
    }

    /// <summary>
    /// Sets up one attack: picks rare or normal type, computes the effective attack speed, scales
    /// duration and hit points by it, and starts the matching animation. HitCount is reset so
    /// FullUpdate fires both hits again.
    /// </summary>
    protected void PrepareForHitting()
    {
        this.HitCount = 0;

        // Invisibility always gives the rare attack; otherwise one NetRandom draw decides rare,
        // and a second draw chooses between the two normal types.
        if (this.SpellsManager.GetSpellsEffect(ESpell.Invisibility) > 0.0f || Global.NetRandom.GetValue("WarriorSoul(762).PrepareForHitting()") <= Global.Consts.Battle.Warriors.Weapons.RareHitProbability)
        {
            m_bRareAttack = true;
            m_eAttackType = EAttackType.Rare;
        }
        else
        {
            m_bRareAttack = false;
            m_eAttackType = Global.NetRandom.GetValue("WarriorSoul(770).PrepareForHitting()") <= Global.Consts.Battle.Warriors.AttackType2Chance ? EAttackType.Normal1 : EAttackType.Normal2;
        }

        // Lower health means a lower multiplier and so a slower attack. Damaged warriors lose
        // attack speed; the existing penalty comment refers to this.
        FixedPoint fHealthForAttackSpeedMult = MathFixed.Lerp(Global.Consts.Battle.Warriors.Weapons.AttackSpeedMultHealthWorst, Global.Consts.Battle.Warriors.Weapons.AttackSpeedMultHealthBest, this.Model.HealthNow / this.Model.HealthMax);

        // Effective level over effective level at the cap, a 0 to 1 scale passed to
        // GetCombatEffectiveness. The same ratio is built in UpdateRunSpeed, UpdateScaleAndMass,
        // CalculateDamage and TakeDamageMult.
        FixedPoint fLevel = new FixedPoint(ItemDataManager.GetWarriorEffectiveLevel(Level)) / new FixedPoint(ItemDataManager.GetWarriorEffectiveLevel(Consts.Battle.Warriors.LevelCap));
        FixedPoint fEffectiveness = this.Battle.GetCombatEffectiveness(this.Model.Side, fLevel, this.Model.Summoned);
        FixedPoint fEffectivenessAttackSpeedMult = MathFixed.Lerp(Global.Consts.Battle.Warriors.AttackSpeedWorstTimeMult, Global.Consts.Battle.Warriors.AttackSpeedBestTimeMult, fEffectiveness);

        // give penalty for attacking much faster with poor health:
        this.AttackSpeedMultEffective = fHealthForAttackSpeedMult * fEffectivenessAttackSpeedMult * AttackSpeedMult;

        m_nAttackCount = this.Battle.ItemManager.GetWarriorAttackCount(this.Model.Warrior, m_eAttackType);
        // Dividing by the multiplier shortens these times when the warrior attacks faster. The
        // first-hit phase set below is used as returned, while the second-hit phase is divided
        // here.
        m_actualSecondHitAtPhase = this.Battle.ItemManager.GetWarriorSecondHitAtPhase(this.Model.Warrior, m_eAttackType) / AttackSpeedMultEffective;

        string strAnimationState;
        if (m_bRareAttack)
        {
            m_attackDuration = this.Battle.ItemManager.GetWarriorRareAttackDuration(this.Model.Warrior) / AttackSpeedMultEffective;
            m_actualFirstHitAtPhase = this.Battle.ItemManager.GetWarriorRareHitAtPhase(this.Model.Warrior);
            strAnimationState = "AttackRare";
        }
        else
        {
            m_attackDuration = this.Battle.ItemManager.GetWarriorNormalAttackDuration(this.Model.Warrior, m_eAttackType) / AttackSpeedMultEffective;
            m_actualFirstHitAtPhase = this.Battle.ItemManager.GetWarriorNormalHitAtPhase(this.Model.Warrior, m_eAttackType);
            strAnimationState = m_eAttackType == EAttackType.Normal1 ? "AttackNormal1" : "AttackNormal2";
        }

        // Rewind before Play restarts the clip even when the same attack type repeats.
        base.Model.GameObject.animation.Rewind();
        base.Model.GameObject.animation.Play(strAnimationState);
        this.God.ResetWarriorAnimationSpeeds(this.Model);
    }

    /// <summary>
    /// Centre-to-centre distance on the ground plane. For a null target it returns MaxValue / 10,
    /// which stays large but leaves room for the addition made in LookForEnemyWarriorsToAttack.
    /// </summary>
    protected FixedPoint GetDistanceToTargetCenter(Model target)
    {
        FixedPoint fDistance = FixedPoint.MaxValue / 10;

        if (target != null)
        {
            FixedVector2 vDiff = (FixedVector2)target.Position - (FixedVector2)this.Model.Position;
            fDistance = vDiff.Magnitude();
        }

        return (fDistance);
    }

    /// <summary>
    /// Gap between the two circles less a 0.1 margin; same large fallback without a target.
    /// </summary>
    protected FixedPoint GetDistanceToTargetEdge()
    {
        FixedPoint fDistance = FixedPoint.MaxValue / 10;

        if (m_target != null)
        {
            FixedVector2 vDiff = (FixedVector2)m_target.Position - (FixedVector2)this.Model.Position;
            fDistance = vDiff.Magnitude() - this.Model.Radius - m_target.Radius - 0.1f;
        }

        return (fDistance);
    }

    /// <summary>
    /// ForceAttack disables retreat. Otherwise the warrior retreats once health falls to its side's
    /// retreat ratio, for example at 30 of 100 HP when that ratio is 0.3.
    /// </summary>
    protected bool IsTimeToRetreat()
    {
        if (ForceAttack)
        { // if the building used to be our's.
            return (false);
        }

        FixedPoint fHealthRatio = this.Model.HealthNow / this.Model.HealthMax;
        FixedPoint fWarriorRetreatHealth = this.Battle.GetWarriorRetreatHealth(this.Model.Side);
        bool bRetreat = fHealthRatio <= fWarriorRetreatHealth;
        return (bRetreat);
    }

    /// <summary>
    /// Recomputes Speed as a product of base speed and the health, poison, level, effectiveness and
    /// spell multipliers, plus a flat Sprint bonus. FullUpdate and TakeDamage call it whenever
    /// health or poison changes.
    /// </summary>
    public void UpdateRunSpeed()
    {
        FixedPoint fHealth = this.Model.HealthNow / this.Model.HealthMax;
        FixedPoint fHealthSpeedMultSq = MathFixed.Lerp(Consts.Battle.Warriors.WoundedRunSpeedSlowest, 1.0f, fHealth);

        FixedPoint fSprintSpeedAddition = this.SpellsManager.GetSpellsEffect(ESpell.Sprint);

        FixedPoint fLevel = new FixedPoint(ItemDataManager.GetWarriorEffectiveLevel(Level)) / new FixedPoint(ItemDataManager.GetWarriorEffectiveLevel(Consts.Battle.Warriors.LevelCap));
        FixedPoint fEffectiveness = this.Battle.GetCombatEffectiveness(this.Model.Side, fLevel, this.Model.Summoned);
        FixedPoint fEffectivenessSpeedMult = MathFixed.Lerp(Global.Consts.Battle.Warriors.RunSpeedWorstTimeMult, Global.Consts.Battle.Warriors.RunSpeedBestTimeMult, fEffectiveness);

        FixedPoint fLevelUpSpeedMult = MathFixed.Pow(Consts.Battle.Warriors.LevelUp.RunSpeedMult, (Level - 1) /*level1 -> *0, level2 -> *1, level3 -> *2, level4 -> *3*/);

        // Poison is measured against one dart's damage and clamped to 0 to 1, then shaped by a
        // power before it blends the speed from 1 toward the poison multiplier.
        FixedPoint fPoisonPow = MathFixed.Clamp01(PoisonDamage / Consts.Battle.Warriors.PoisonPerDartDamage);
        FixedPoint fPoisonSlowDownMult = MathFixed.Pow(fPoisonPow, Consts.Battle.Warriors.PoisonSlowDownStrengthPow);
        FixedPoint fPoisonRunSpeedMult = MathFixed.Lerp(1.0f, Consts.Battle.Warriors.PoisonRunSpeedMult, fPoisonSlowDownMult);

        FixedPoint fSpellsSpeedMult = 1.0f;
        if (this.SpellsManager.GetSpellsEffect(ESpell.Might) > 0)
        {
            fSpellsSpeedMult = Consts.Battle.Spells.Effect.MightRunSpeedMult;
        }
        else if (this.SpellsManager.GetSpellsEffect(ESpell.Berserker) > 0)
        {
            fSpellsSpeedMult = Consts.Battle.Spells.Effect.BerserkerRunSpeedMult;
        }

        // StoneSkin replaces the Might or Berserker value instead of multiplying with it.
        if (this.SpellsManager.GetSpellsEffect(ESpell.StoneSkin) > 0)
        {
            fSpellsSpeedMult = Consts.Battle.Spells.Effect.StoneSkinRunSpeedMult;
        }

        // Sprint is added after every multiplier, so its bonus is not reduced by wounds or poison.
        this.Speed = this.Battle.ItemManager.GetWarriorSpeed(this.Model.Warrior) * fHealthSpeedMultSq * fPoisonRunSpeedMult * fLevelUpSpeedMult * fEffectivenessSpeedMult * fSpellsSpeedMult + fSprintSpeedAddition;
    }

    /// <summary>
    /// Derives Scale from base scale, level, spells and effectiveness; mass and radius both grow
    /// linearly with Scale. It then refreshes the current waypoint's ReachDistance so that a
    /// warrior whose size changed still stops at the edge of its target.
    /// </summary>
    public void UpdateScaleAndMass()
    {
        int nLevel = ItemDataManager.GetWarriorEffectiveLevel(Level); // use outside variable instead of Level
        FixedPoint fSpellsScaleMult = 1f;
        FixedPoint fSpellsMassMult = 1f;

        FixedPoint fLevel = new FixedPoint(nLevel) / new FixedPoint(ItemDataManager.GetWarriorEffectiveLevel(Consts.Battle.Warriors.LevelCap));
        FixedPoint fEffectiveness = this.Battle.GetCombatEffectiveness(this.Model.Side, fLevel, this.Model.Summoned);
        FixedPoint fEffectivenessScaleMult = MathFixed.Lerp(Global.Consts.Battle.Warriors.ScaleWorstTimeMult, Global.Consts.Battle.Warriors.ScaleBestTimeMult, MathFixed.Pow(fEffectiveness, Global.Consts.Battle.Warriors.ScaleLeftPow)) * this.CustomScaleMult;

        // Might and StoneSkin are exclusive here; with both active, only Might's scale and mass
        // apply.
        if (this.SpellsManager.GetSpellsEffect(ESpell.Might) > 0)
        {
            fSpellsScaleMult = Consts.Battle.Spells.Effect.MightScaleMult;
            fSpellsMassMult = Consts.Battle.Spells.Effect.MightMassMult;
        }
        else if (this.SpellsManager.GetSpellsEffect(ESpell.StoneSkin) > 0)
        {
            fSpellsScaleMult = Consts.Battle.Spells.Effect.StoneSkinScaleMult;
            fSpellsMassMult = Consts.Battle.Spells.Effect.StoneSkinMassMult;
        }

        this.Model.Scale = ItemDataManager.GetWarriorScale(this.Model.Warrior) * MathFixed.Pow(Consts.Battle.Warriors.LevelUp.ScaleMult, (nLevel - 1) /*level1 -> *0, level2 -> *1, level3 -> *2, level4 -> *3*/) * fSpellsScaleMult * fEffectivenessScaleMult;
        // Mass follows Scale, which feeds the mass shares used by PushAway and the knock-back in
        // GetPushImpulseMult.
        this.Model.Mass = ItemDataManager.GetWarriorMass(this.Model.Warrior) * this.Model.Scale * fSpellsMassMult;
        this.Model.Radius = ItemDataManager.GetWarriorDefaultRadius(this.Model.Warrior) * this.Model.Scale;

        // update reach distance:
        if (this.Waypoint != null)
        {
            // A target takes precedence; a waypoint exactly on Home's position is treated as the
            // way home.
            if (Target != null)
            {
                this.Waypoint.ReachDistance = Target.Radius + this.Model.Radius * Consts.Battle.Warriors.CloseToTargetDistanceMult;
            }
            else if (this.Home != null && this.Waypoint.Position.x == Home.Position.x && this.Waypoint.Position.y == Home.Position.y)
            {
                this.Waypoint.ReachDistance = Home.Radius + this.Model.Radius * Consts.Battle.Warriors.CloseToTargetDistanceMult;
            }
        }
    }

    /// <summary>
    /// Recomputes everything that depends on level and spells: experience needed, maximum health,
    /// damage and attack speed multipliers, run speed, size and texture. HealthNow is not changed
    /// here; LevelUp adds the health gain itself.
    /// </summary>
    public void UpdateLevelStats()
    {
        int nLevel = ItemDataManager.GetWarriorEffectiveLevel(Level); // use outside variable instead of level

        FixedPoint fSpellsSpeedMult = 1.0f;
        FixedPoint fSpellsDamageMult = 1.0f;

        if (this.SpellsManager.GetSpellsEffect(ESpell.Might) > 0)
        {
            fSpellsDamageMult = Consts.Battle.Spells.Effect.MightDamageDealtMult;
            fSpellsSpeedMult = Consts.Battle.Spells.Effect.MightAttackSpeedMult;
        }
        else if (this.SpellsManager.GetSpellsEffect(ESpell.Berserker) > 0)
        {
            fSpellsDamageMult = Consts.Battle.Spells.Effect.BerserkerDamageDealtMult;
            fSpellsSpeedMult = Consts.Battle.Spells.Effect.BerserkerAttackSpeedMult;
        }

        // Unlike Might and Berserker, StoneSkin stacks with them multiplicatively for damage dealt
        // and attack speed.
        if (this.SpellsManager.GetSpellsEffect(ESpell.StoneSkin) > 0)
        {
            fSpellsDamageMult *= Consts.Battle.Spells.Effect.StoneSkinDamageDealtMult;
            fSpellsSpeedMult *= Consts.Battle.Spells.Effect.StoneSkinAttackSpeedMult;
        }

        ExperienceMax = ItemDataManager.GetWarriorLevelUpExperience(this.Model.Warrior, nLevel - 1);

        // Level tables are indexed from 0, so level 1 reads entry 0.
        this.Model.HealthMax = Game.SharedState.ItemManager.GetWarriorHealth(this.Model.Warrior, nLevel - 1) * this.CustomHealthMult;

        this.Model.DamageMult = MathFixed.Pow(Consts.Battle.Warriors.LevelUp.DamageMult, (nLevel - 1) /*level1 -> *0, level2 -> *1, level3 -> *2, level4 -> *3*/) * fSpellsDamageMult * this.CustomDamageMult;
        AttackSpeedMult = MathFixed.Pow(Consts.Battle.Warriors.LevelUp.AttackSpeedMult, (nLevel - 1) /*level1 -> *0, level2 -> *1, level3 -> *2, level4 -> *3*/) * fSpellsSpeedMult;

        UpdateRunSpeed();
        UpdateScaleAndMass();
        this.God.ResetWarriorAnimationSpeeds(this.Model);

        // locate and apply warrior texture:
        UpdateWarriorTexture(Model, Level);
    }

    /// <summary>
    /// Picks the texture for the warrior type and level and applies it. nLevel must be 1 to 4 for
    /// the listed types, since it indexes a four-entry array. Other warrior types keep their
    /// current texture.
    /// </summary>
    public void UpdateWarriorTexture(WarriorModel warriorModel, int nLevel)
    {
        EWarriorTexture eWarriorTexture = EWarriorTexture.Unknown;
        int nLevelIndex = nLevel - 1;
        switch (warriorModel.Warrior)
        {
            case EWarrior.Mercenary:
                eWarriorTexture = (new[]{EWarriorTexture.Mercenary_Level0,
                    EWarriorTexture.Mercenary_Level1,
                    EWarriorTexture.Mercenary_Level2,
                    EWarriorTexture.Mercenary_Level3})[nLevelIndex];
                break;
            case EWarrior.Knight:
                eWarriorTexture = (new[]{EWarriorTexture.Knight_Level0,
                    EWarriorTexture.Knight_Level1,
                    EWarriorTexture.Knight_Level2,
                    EWarriorTexture.Knight_Level3})[nLevelIndex];
                break;
            case EWarrior.Paladin:
                eWarriorTexture = (new[]{EWarriorTexture.Paladin_Level0,
                    EWarriorTexture.Paladin_Level1,
                    EWarriorTexture.Paladin_Level2,
                    EWarriorTexture.Paladin_Level3})[nLevelIndex];
                break;

            case EWarrior.Goblin:
                eWarriorTexture = (new[]{EWarriorTexture.Goblin_Level0,
                    EWarriorTexture.Goblin_Level1,
                    EWarriorTexture.Goblin_Level2,
                    EWarriorTexture.Goblin_Level3})[nLevelIndex];
                break;
            case EWarrior.Orc:
                eWarriorTexture = (new[]{EWarriorTexture.Orc_Level0,
                    EWarriorTexture.Orc_Level1,
                    EWarriorTexture.Orc_Level2,
                    EWarriorTexture.Orc_Level3})[nLevelIndex];
                break;
            case EWarrior.Mutant:
                eWarriorTexture = (new[]{EWarriorTexture.Mutant_Level0,
                    EWarriorTexture.Mutant_Level1,
                    EWarriorTexture.Mutant_Level2,
                    EWarriorTexture.Mutant_Level3})[nLevelIndex];
                break;

        }

        // Unknown means the type has no entry in the switch above, so the model is left as it is.
        if (eWarriorTexture != EWarriorTexture.Unknown)
        {
            UnityEngine.Texture2D texture2D = Battle.m_texAllWarriorTextures[(int)eWarriorTexture];
            warriorModel.SetTexture(texture2D);
        }
    }

    /// <summary>
    /// Raises the level, recomputes stats, and gives the health gained between the old and new
    /// level tables to current health, so a wounded warrior keeps its missing HP rather than being
    /// fully healed. The resulting HP change is added to the side's spawned-HP statistics.
    /// </summary>
    protected void LevelUp()
    {
        Level++;
        FixedPoint previousHealth = this.Model.HealthNow;
        UpdateLevelStats();
        // For example, table values 100 at the old level and 130 at the new level raise HealthNow
        // by 30.
        FixedPoint deltaHealth = this.Game.SharedState.ItemManager.GetWarriorHealth(this.Model.Warrior, Level - 1) - this.Game.SharedState.ItemManager.GetWarriorHealth(this.Model.Warrior, Level - 2); // Level - 1 = new level walue
        this.Model.HealthNow += deltaHealth;
        var spawnedHealth = this.Model.HealthNow - previousHealth;
        this.God.HealthStatistics(this.Model.Side).m_fSpawnedHP += spawnedHealth;

        // Achievements, statistics and the level-up text only apply to the local player's
        // warriors.
        if (this.Model.Side == Game.SharedState.Side)
        {
            this.SharedState.Achievements.Find(EOrderAchievementType.Tutor).Progress++;
            this.SharedState.Achievements.Find(EChaosAchievementType.Overseer).Progress++;

            if (Level == Consts.Battle.Warriors.LevelCap)
            {
                Battle.BattleStatistics.MaxLvlWarriors++;

                if (Battle.IsTutorialEnabled())
                {
                    Battle.LeveledWarriorsForTutorial++;
                    if (Battle.LeveledWarriorsForTutorial >= 3)
                    {
                        Battle.LeveledWarriorSoul = this;
                    }
                }
            }

            string strLevelUpText;
            // Reads the already raised level: 2 and 3 have their own texts, and any other value
            // shows the top-level text.
            switch (this.Model.Soul.Level)
            {
                case 2:
                    strLevelUpText = this.SharedState.Texts.GetText("WarriorLevel2");
                    break;
                case 3:
                    strLevelUpText = this.SharedState.Texts.GetText("WarriorLevel3");
                    break;
                default:
                    strLevelUpText = this.SharedState.Texts.GetText("WarriorTopLevel");

                    if (this.Model.Warrior == EWarrior.Orc)
                        this.SharedState.Achievements.Find(EChaosAchievementType.Savage).Progress++;
                    break;
            }

            ShowPositiveTextAbove(strLevelUpText);
        }
    }

    protected void ShowPositiveTextAbove(string strPositiveText)
    {
        FlyingResourcesText flyingResourcesText = this.Game.World.FlyingResourcesTexts.Create();

        FixedVector3 position = this.Model.Position + new FixedVector3(0.0f, this.Model.Height, 0.0f);
        flyingResourcesText.SetupPositveTextFlyUp(position, strPositiveText);
    }

    /// <summary>
    /// Adds experience and levels up as many times as it covers. ExperienceMax is refreshed inside
    /// each LevelUp. No experience is gained at the cap, or under ForceAttack unless Berserker is
    /// active.
    /// </summary>
    protected void GainExperience(int nExperience)
    {
        if ((ForceAttack && this.SpellsManager.GetSpellsEffect(ESpell.Berserker) == 0) || (Level == Consts.Battle.Warriors.LevelCap))
        {
            return;
        }

        ExperienceNow += nExperience;
        // For example, Now 90 and Max 100 with a gain of 150 give 240; the loop leaves 140 and
        // levels up, then stops if the new Max is 200.
        while (ExperienceNow >= ExperienceMax && Level < Consts.Battle.Warriors.LevelCap)
        {
            ExperienceNow -= ExperienceMax;
            LevelUp();
        }

        // At the cap no more experience is used, so the remainder is dropped.
        if (Level == Consts.Battle.Warriors.LevelCap)
        {
            ExperienceNow = 0;
        }
    }

    /// <summary>
    /// Text for logs: the target's ground position, or "null" without a target.
    /// </summary>
    protected string DebugTargetInfo()
    {
        if (m_target != null)
        {
            FixedVector3 targetPos = m_target.Position;
            return "Target pos:(" + targetPos.x + ", " + targetPos.y + ")";
        }

        return "null";
    }

    /// <summary>
    /// Attacking ends Invisibility; both hit methods call this after dealing damage.
    /// </summary>
    protected void MakeSureWeAreVisible()
    {
        if (this.SpellsManager.GetSpellsEffect(ESpell.Invisibility) > 0f)
        {
            this.SpellsManager.EndSpell(ESpell.Invisibility);
        }
    }

    /// <summary>
    /// Rare-attack splash from Mutants: deals fDamage to every living Order warrior within the
    /// splash radius of this warrior, except ignoreWarrior. Hit warriors start vengeance against
    /// this one and lose their weakling-only flag. It returns the sum of the nominal damage for
    /// statistics and experience, before the victims' own damage multipliers.
    /// </summary>
    protected FixedPoint MutantSplashDamageToOrder(WarriorSoul ignoreWarrior, FixedPoint fDamage)
    {
        FixedPoint fDamageInflictedOnOrder = 0.0f;

        FixedPoint fSplashDistance = this.Model.Radius * Global.Consts.Battle.Warriors.MaxSplashDamageDistanceMult;

        foreach (var warrior in Game.World.Warriors.List(ESide.Order))
        {
            if ((warrior.IsAlive) && (warrior.Soul != ignoreWarrior))
            {
                // Compares squared 3D distances against the splash radius plus the victim's
                // radius, so larger warriors are caught from farther away.
                if ((warrior.Position - this.Model.Position).SqrMagnitude() < (fSplashDistance + warrior.Radius) * (fSplashDistance + warrior.Radius))
                {
                    warrior.Soul.TakeDamage(this.Model.Position, fDamage);
                    warrior.Soul.VengeanceModel = this.Model;
                    warrior.Soul.HitOnlyByWeaklings = false;

                    if (warrior.IsDead)
                    {
                        KillCount += 1;
                    }

                    fDamageInflictedOnOrder += fDamage;
                }
            }
        }

        return (fDamageInflictedOnOrder);
    }

    /// <summary>
    /// Teleports the warrior: both interpolation ends are set as well, so the next Update does not
    /// slide it back from the old place.
    /// </summary>
    public void SetAllPositions(UnityEngine.Vector3 vPos)
    {
        this.Model.Position = (FixedVector3)vPos;
        m_vPositionOld = (FixedVector3)vPos;
        m_vPositionNew = (FixedVector3)vPos;
    }

    /// <summary>
    /// Advances simulation time. Each time the accumulated time reaches the threshold, a FullUpdate
    /// step of m_fRealUpdateDelay runs, and the loop handles several steps in one long frame.
    /// Between steps the shown position and rotation are lerped from the previous to the latest
    /// step result by the phase value.
    /// </summary>
    public override void Update(FixedPoint fDeltaTime)
    {
        // On the first call both interpolation ends are taken from the current pose and the phase
        // is put at MAX, so a full step can run at once.
        if (m_bFirstUpdate)
        {
            m_vPositionOld = this.Model.Position;
            m_vPositionNew = this.Model.Position;

            m_fAngleOld = MathFixed.Repeat(this.Model.Rotation, 360.0f);
            m_fAngleNew = m_fAngleOld;

            m_phaseRealUpdate.Value = Phase.MAX;
            m_bFirstUpdate = false;
        }

        // Time still missing before the next full step, using InvValue of the phase times the
        // current delay.
        FixedPoint fEventThreshold = m_phaseRealUpdate.InvValue * m_fRealUpdateDelay;
        bool bDoFullUpdate = true;
        FixedPoint fLeftOverTime = fDeltaTime;
        while (fEventThreshold <= fLeftOverTime)
        {
            m_phaseRealUpdate.Value = Phase.MIN;

            m_vPositionOld = m_vPositionNew;
            m_fAngleOld = m_fAngleNew;

            m_fRealUpdateDelay = m_fNextRealUpdateDelay;
            // The simulation advances by the fixed step size, not by the frame time; the frame
            // time only decides how many steps run.
            FullUpdate(m_fRealUpdateDelay);

            m_vPositionNew = this.Model.Position;

            fLeftOverTime -= fEventThreshold;

            m_fAngleNew = MathFixed.Repeat(this.Model.Rotation, 360.0f);

            fEventThreshold = m_phaseRealUpdate.InvValue * m_fRealUpdateDelay;

            // Leaves the model halfway between the last two step results and updates the spatial
            // grid, so later souls in the same frame collide against a settled position.
            this.Model.Position = (m_vPositionNew + m_vPositionOld) * 0.5f;
            this.Game.World.Warriors.Grid.UpdateModelPosition(Model);

            // FullUpdate already ends with QuickUpdate, so a frame with a full step skips the
            // extra one below.
            bDoFullUpdate = false;
        }

        // Carries the time left after the last step into the phase, so no frame time is lost.
        m_phaseRealUpdate.Increment(fLeftOverTime, m_fRealUpdateDelay);

        // Shortened delays expire on their own: after BackToDefault seconds of rapid updating, the
        // next step goes back to the default delay.
        if (m_fNextRealUpdateDelay < Global.Consts.Battle.Warriors.Souls.UpdateDelay.Default && m_phaseStopRapidUpdating.IncrementCycled(fDeltaTime, Global.Consts.Battle.Warriors.Souls.UpdateDelay.BackToDefault))
        {
            m_fNextRealUpdateDelay = Consts.Battle.Warriors.Souls.UpdateDelay.Default;
            m_phaseStopRapidUpdating.Value = Phase.MIN;
        }

        this.Model.Position = FixedVector3.Lerp(m_vPositionOld, m_vPositionNew, m_phaseRealUpdate.Value);
        // While attacking, UpdateLookAtTarget turns the model directly, and the interpolated angle
        // would overwrite that.
        if (this.State != EWarriorState.Attacking)
        {
            this.Model.Rotation = MathFixed.LerpAngle(m_fAngleOld, m_fAngleNew, m_phaseRealUpdate.Value);
        }

        if ( bDoFullUpdate)
        {
            QuickUpdate(fDeltaTime);
        }
    }

    /// <summary>
    /// Refreshes run speed, size and animation speed once per cycle of m_updateStatsPhase, so
    /// spells that expire take effect without an explicit call.
    /// </summary>
    protected void UpdateStats(FixedPoint fDeltaTime)
    {
        if (m_updateStatsPhase.IncrementCycled(fDeltaTime))
        {
            UpdateRunSpeed();
            UpdateScaleAndMass();
            this.God.ResetWarriorAnimationSpeeds(this.Model);
        }
    }

    /// <summary>
    /// Lands one hit of the current attack. In reach of Target, the hit goes to the building or
    /// warrior it is; out of reach, it goes to the nearest enemy warrior if that one is in reach.
    /// HitCount is raised whether or not anything was hit, so each attack has at most two hit
    /// attempts.
    /// </summary>
    protected void HitTarget()
    {
        if (IsCloseEnoughToHitTarget(m_target))
        {
            // regular attack:

            LevelObjModel targetBuilding = m_target as LevelObjModel;
            if (targetBuilding != null)
            {
                LevelObjSoul targetBuildingSoul = targetBuilding.Soul;
                if (targetBuildingSoul != null)
                {
                    HitEnemyBuilding(targetBuildingSoul);
                }
            }

            // maybe it was melee held up by another melee, but could attack a target standing behind.

            WarriorModel warrior = m_target as WarriorModel;
            if (warrior != null)
            {
                WarriorSoul targetWarriorSoul = warrior.Soul;
                if (targetWarriorSoul != null)
                {
                    HitEnemyWarrior(targetWarriorSoul);
                }
            }
        }
        else
        {
            // rare attack:

            ESide eEnemySide = ItemDataManager.GetEnemySide(this.Model.Side);
            // Only the nearest enemy warrior is considered; if it is out of reach, the hit goes
            // nowhere.
            WarriorModel nearestWarriorModel = Game.World.Warriors.FindNearestWarrior((FixedVector2)this.Model.Position, eEnemySide);

            if ((nearestWarriorModel != null) && (IsCloseEnoughToHitTarget(nearestWarriorModel)))
            { // found a very near enemy warrior who interrupted the attack:
                HitEnemyWarrior(nearestWarriorModel.Soul);
            }
        }

        HitCount++;
    }

    /// <summary>
    /// One simulation step of length fDeltaTime: summoned decay, poison ticks, the state machine,
    /// then QuickUpdate and spell updates. Update calls it with the current real-update delay, so
    /// all timers here advance in those steps.
    /// </summary>
    protected void FullUpdate(FixedPoint fDeltaTime)
    {
        // Summoned copies lose a fixed share of maximum health per second. The damage comes from
        // their own position, so it causes no push and does not trigger the Knight shield in
        // TakeDamage.
        if (this.Model.Summoned)
        {
            var hpLossPerSec = Consts.Battle.Spells.Effect.DuplicateHeathLoss * this.Model.HealthMax;

            var hpLossThisFrame = hpLossPerSec * fDeltaTime;

            HitOnlyByWeaklings = false;
            TakeDamage(Model.Position, hpLossThisFrame);
        }

        // Poison only ticks while the warrior is Moving or Attacking. Each tick costs PoisonDamage
        // times maximum health, and the poison then weakens by PoisonDamageLost, never below zero.
        if ((PoisonDamage > 0) && (this.Model.IsAlive))
        {
            if ((State == EWarriorState.Moving) || (State == EWarriorState.Attacking))
            {
                PoisonAccumulationTime += fDeltaTime;
                if (PoisonAccumulationTime >= Consts.Battle.Warriors.ApplyPoisonDamageDelay)
                {
                    // For example, PoisonDamage 0.1 on a warrior with 200 maximum HP deals 20 per
                    // tick.
                    FixedPoint fFullPoisonDamage = PoisonDamage * this.Model.HealthMax;
                    if (this.Model.Side != this.SharedState.Side)
                    {
                        this.SharedState.DamageDoneByPlayerBuildings += fFullPoisonDamage.ToFloat();
                    }
                    TakeDamage(base.Model.Position, fFullPoisonDamage);
                    HitOnlyByWeaklings = false;

                    PoisonAccumulationTime -= Consts.Battle.Warriors.ApplyPoisonDamageDelay;
                    // Once it reaches exactly 0, the slowdown from poison is lifted by recomputing
                    // speed and animation speeds.
                    PoisonDamage -= MathFixed.Min(Consts.Battle.Warriors.PoisonDamageLost, PoisonDamage);
                    if (PoisonDamage == 0.0f)
                    {
                        UpdateRunSpeed();
                        this.God.ResetWarriorAnimationSpeeds(this.Model);
                    }
                }
            }
        }

        switch (State)
        {
            case EWarriorState.Home:
                // for now: do nothing...
                break;

            case EWarriorState.Moving:
                // Reaching the waypoint also restarts the stuck check from here and clears
                // BadBuilding, since the path to it worked.
                if (m_waypointProgress >= 1.0f)
                {
                    OnWaypointReached();

                    m_checkLastPositionPhase.Value = Phase.MIN;
                    m_vLastPosition = this.Model.Position;

                    BadBuilding = null;
                }
                else
                {
                    // Covers waypoints within reach from the start: progress is set so the next
                    // step handles arrival.
                    if (m_pathLength <= 0.0f)
                    {
                        m_waypointProgress = 1.0f;
                        break;
                    }

                    // A warrior on its way to attack gives up and goes home as soon as health
                    // falls to the retreat ratio.
                    if (Waypoint.Type == Waypoint.EType.Attack && IsTimeToRetreat())
                    {
                        ReturnHomeNow();
                        ForceFullNextUpdateNow();

                        ResetWarriorStuckChecking();
                    }
                    else
                    {
                        // checking for stuck:

                        if (m_checkLastPositionPhase.IncrementCycled(fDeltaTime, Consts.Battle.Warriors.StuckCheckDelay))
                        {
                            FixedPoint fDistanceTraveled = (m_vLastPosition - this.Model.Position).Magnitude();
                            // Moving less than a share of what its speed allows over the check
                            // period counts as stuck.
                            FixedPoint fOwnMaxDistance = this.Speed * Consts.Battle.Warriors.StuckCheckDelay * Consts.Battle.Warriors.NoStuckDistanceMult;
                            if (fDistanceTraveled < fOwnMaxDistance)
                            {
                                m_nNoChangeInPositionCount++;

                                // A retreating warrior gives up after one failed check, others
                                // after two. A building it could not reach becomes BadBuilding,
                                // which the target search leaves out.
                                if (m_nNoChangeInPositionCount >= (IsTimeToRetreat() ? 1 : 2))
                                {
                                    var stuckAttackWaypoint = Waypoint as AttackWaypoint;
                                    if (stuckAttackWaypoint != null && stuckAttackWaypoint.Target != null)
                                    {
                                        var levelObjSoul = stuckAttackWaypoint.Target as LevelObjSoul;
                                        BadBuilding = (levelObjSoul != null) ? levelObjSoul.Model : null;
                                    }

                                    TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                                }
                            }
                            else
                            {
                                m_vLastPosition = this.Model.Position;
                                m_nNoChangeInPositionCount = 0;
                            }
                        }

                        FixedVector2 vTargetPosition = Waypoint.Position;

                        // look for enemy warriors:
                        AttackWaypoint attackWaypoint = Waypoint as AttackWaypoint;

                        if (attackWaypoint != null)
                        {
                            // Building targets and warrior targets use different scan periods for
                            // enemy warriors nearby.
                            FixedPoint fForceLookForEnemyWarriorsDelay = (attackWaypoint.Target is LevelObjSoul) ? Consts.Battle.Warriors.LookForEnemyWarriors.WhenTargetingBuilding : Consts.Battle.Warriors.LookForEnemyWarriors.WhenTargetingWarrior;

                            if (m_lookForEnemyWarriorsPhase.IncrementCycled(fDeltaTime, fForceLookForEnemyWarriorsDelay))
                            {
                                LookForEnemyWarriorsToAttack();
                            }


                            if (attackWaypoint.Target != null)
                            {
                                WarriorSoul target = attackWaypoint.Target as WarriorSoul;
                                // A chased warrior heading to a non-attack waypoint is dropped
                                // when that waypoint lies closer to this warrior's attack point
                                // than to this warrior. The chase then gives way to a fresh random
                                // target.
                                if ((target != null) && target.Waypoint != null && target.Waypoint.Type != Waypoint.EType.Attack)
                                {
                                    FixedVector2 waypointDistance = attackWaypoint.Position - target.Waypoint.Position;
                                    FixedPoint fWaypointSqDistance = waypointDistance.SqrMagnitude();
                                    FixedPoint fTargetSqDistance = (target.Waypoint.Position - (FixedVector2)Model.Position).SqrMagnitude();
                                    if (fWaypointSqDistance < fTargetSqDistance)
                                    {
                                        TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                                    }
                                }

                                // Attack targets move, so the warrior steers at the target's live
                                // position rather than at the stored waypoint position.
                                if (attackWaypoint.Target.Model != null)
                                {
                                    vTargetPosition = (FixedVector2)attackWaypoint.Target.Model.Position;
                                }
                            }
                        }

                        // get distance we need to move:
                        FixedVector2 toTargetPosition = vTargetPosition - (FixedVector2)this.Model.Position;
                        FixedPoint fPathLeft = toTargetPosition.Magnitude();

                        // Implementation with Ork dash:
                        FixedPoint fSpeedMult = 1.0f;
                        // Orcs speed up as they close in. With d the distance left to the reach
                        // edge and D the dash range, the multiplier is lerp(1, OrcDashSpeedMult, 1
                        // - d²/D²). For example, d = D/2 gives 75% of the extra speed, and d = 0
                        // gives all of it.
                        if (this.Model.Warrior == EWarrior.Orc && attackWaypoint != null)
                        {
                            FixedPoint dashDistanceLeft = MathFixed.Max(0.0f, fPathLeft - attackWaypoint.ReachDistance);
                            FixedPoint dashMaxDistance = Consts.Battle.Warriors.Specials.OrcDashTime * Speed;
                            if (dashDistanceLeft < dashMaxDistance)
                            {
                                fSpeedMult = (MathFixed.Lerp(1, Consts.Battle.Warriors.Specials.OrcDashSpeedMult, 1 - dashDistanceLeft * dashDistanceLeft / dashMaxDistance / dashMaxDistance));
                            }
                        }
                        FixedPoint fMoveDistance = fDeltaTime * m_movementSpeed * fSpeedMult;

                        // The step is scaled down to the remaining distance so the warrior does
                        // not overshoot the target centre.
                        if (fMoveDistance < fPathLeft)
                        {
                            toTargetPosition *= fMoveDistance / fPathLeft;
                        }

                        // push away:
                        FixedPoint fPushMult = MathFixed.Min(1.0f, Consts.Battle.Warriors.PushForceEffectMult * fDeltaTime);
                        // Applies and removes the same share of the pending knock-back, which is
                        // added to this step's movement.
                        FixedVector2 vRealPushForceThisFrame = PushForce * fPushMult;
                        PushForce -= vRealPushForceThisFrame;

                        FixedVector3 oldPos = Model.Position;

                        FixedVector2 direction = toTargetPosition + vRealPushForceThisFrame;

                        Move(direction, true, true);

                        FixedVector3 finalMovement = Model.Position - oldPos;
                        FixedVector2 lookDirection = vTargetPosition - (FixedVector2)Model.Position;


                        var deltaDistance = MathFixed.Max(0.0f, lookDirection.Magnitude() - Waypoint.ReachDistance);
                        // Progress follows the remaining distance beyond reach against the leg
                        // length, so a target that moves can lower progress again.
                        m_waypointProgress = m_pathLength > 0 ? (1.0f - deltaDistance / m_pathLength) : 1.0f;

                        // Close to the target the real updates speed up, so arrival and the first
                        // attack are simulated more finely.
                        if (deltaDistance <= Consts.Battle.Warriors.Souls.CloseToTargetDist)
                        {
                            IncreaseRealUpdateFrequency(Consts.Battle.Warriors.Souls.UpdateDelay.Attack);
                        }

                        FixedVector2 desiredLookDirection = vTargetPosition - (FixedVector2)Model.Position;
                        desiredLookDirection.Normalize();

                        // Facing mixes the real movement, scaled by how much of the requested step
                        // happened, with a quarter of the direction to the target. Blocked
                        // warriors therefore still turn toward the target.
                        FixedVector2 realLookDirection = (FixedVector2)finalMovement;
                        FixedPoint movementDistance = finalMovement.Magnitude();
                        realLookDirection.Normalize();
                        realLookDirection *= movementDistance / direction.Magnitude();
                        realLookDirection += desiredLookDirection * 0.25f;

                        // Turn rate is 0.4 when the warrior moved 0.2 or more, and less for
                        // smaller steps, so a standing warrior barely turns.
                        FixedPoint lerpStrength = 0.4f * MathFixed.Min(1.0f, movementDistance * 5);
                        LookAtDirection(realLookDirection, lerpStrength);
                    }
                }
                break;

            // Attack cycle: PrepareForHitting at phase MIN, hits at the two phase points, then at
            // MAX the decision of what comes next. Knock-back still moves the warrior while
            // attacking.
            case EWarriorState.Attacking:
                {
                    ApplyPushForce(fDeltaTime);
                }

                // MIN is set on entering Attacking and again when an attack repeats, so each
                // attack prepares a new type and duration.
                if (AttackPhase.IsAtMin())
                {
                    PrepareForHitting();
                }

                AttackPhase.Increment(fDeltaTime, m_attackDuration);

                // HitCount goes 0 to 1 to 2, so each point fires once even when a long step jumps
                // past both in one update.
                if ((HitCount == 0) && (AttackPhase.Value >= m_actualFirstHitAtPhase))
                {
                    HitTarget();
                }

                if ((HitCount == 1) && (AttackPhase.Value >= m_actualSecondHitAtPhase))
                {
                    HitTarget();
                }

                // First matching rule wins: retreat, then vengeance, then retarget when there is
                // no target or when other models are marked as targets and this one is not
                // (ignored under Berserker). After that a building attack repeats unless under
                // Fear or known as bad, and a warrior attack repeats; each re-approaches if out of
                // reach.
                if (AttackPhase.IsAtMax())
                {
                    LevelObjSoul targetLevelObj = (m_target is LevelObjModel) ? (m_target as LevelObjModel).Soul : null;
                    WarriorSoul targetWarriorSoul = (m_target is WarriorModel) ? (m_target as WarriorModel).Soul : null;

                    if (IsTimeToRetreat())
                    {
                        ReturnHomeNow();
                        ForceFullNextUpdateNow();

                        ResetWarriorStuckChecking();
                    }
                    else if (VengeanceModel != null)
                    {
                        SetAttackWarriorWaypoint(VengeanceModel);
                    }
                    else if ((m_target == null)
                             || (this.SpellsManager.GetSpellsEffect(ESpell.Berserker) == 0 && this.Battle.TargetingManager.IsAnyModelTargeted(ItemDataManager.GetEnemySide(this.Model.Side)) && !m_target.EffectiveTargeted))
                    {
                        // Also the path taken after MakeSureToNotUse or MakeSureToNotTarget
                        // dropped the target during an attack.
                        TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                    }
                    else if (targetLevelObj != null)
                    {
                        if (targetLevelObj.Enchantment == EEnchantment.Fear || targetLevelObj.Model == BadBuilding)
                        {
                            TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                        }
                        else
                        {
                            // Resetting AttackPhase to MIN makes the next step prepare another
                            // attack on the same target.
                            AttackPhase.Value = Phase.MIN;

                            FixedPoint fReachDistance = this.Model.Radius * Consts.Battle.Warriors.CloseToTargetDistanceMult + targetLevelObj.Model.Radius;
                            bool bCloseEnough = GetDistanceToTargetCenter(m_target) <= fReachDistance;
                            if (!bCloseEnough)
                            {
                                // moving to target again and reseting attack phase:
                                RunToAttackBuildingNow(targetLevelObj.Model);
                                ReturnHomeLater();
                            }

                            LookForEnemyWarriorsToAttack();
                        }
                    }
                    else if (targetWarriorSoul != null)
                    {
                        // Same repeat-or-chase logic as for buildings, but with a warrior target.
                        AttackPhase.Value = Phase.MIN;

                        FixedPoint fReachDistance = this.Model.Radius * Consts.Battle.Warriors.CloseToTargetDistanceMult + targetWarriorSoul.Model.Radius;
                        bool bCloseEnough = GetDistanceToTargetCenter(m_target) <= fReachDistance;
                        if (!bCloseEnough)
                        {
                            // moving to target again and reseting attack phase:
                            SetAttackWarriorWaypoint(targetWarriorSoul.Model);
                            ReturnHomeLater();
                        }

                        LookForEnemyWarriorsToAttack();
                    }
                    else
                    {
                        TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                    }

                    // Keeps steps short around the decision point, whichever branch was taken.
                    IncreaseRealUpdateFrequency(Consts.Battle.Warriors.Souls.UpdateDelay.Attack);
                }

                break;

            // Dying bodies only collide with buildings, so other warriors walk through them while
            // the knock-back from the killing blow plays out.
            case EWarriorState.Dying:
                {
                    FixedPoint fPushMult = MathFixed.Min(1.0f, Consts.Battle.Warriors.PushForceEffectMult * fDeltaTime);
                    FixedVector2 vRealPushForceThisFrame = PushForce * fPushMult;
                    PushForce -= vRealPushForceThisFrame;
                    Move(vRealPushForceThisFrame, false, true);
                }

                GettingColderPhase.Increment(fDeltaTime, Consts.Battle.Warriors.GettingColderAfterDeathDuration);

                DyingPhase.Increment(fDeltaTime, Consts.Battle.Warriors.DyingDuration);

                // Dead warriors keep getting colder and are disposed of by God.
                if (DyingPhase.IsAtMax())
                {
                    State = EWarriorState.Dead;
                    God.RegisterWarriorForDisposal(Model);
                }

                // Let the soul free when in hell, but keep bodies in the grave:
                FixedPoint fDeathAnimationTime = DyingPhase.InvValue * Consts.Battle.Warriors.DyingDuration;
                // fDeathAnimationTime is read as the time left in the dying phase. The soul is
                // released once ReleaseSoulDelay has passed since death, and only if
                // CanReleaseSoul allows it.
                if (CanReleaseSoul() && fDeathAnimationTime < Consts.Battle.Warriors.DyingDuration - Consts.Battle.Warriors.ReleaseSoulDelay)
                { // released:
                    WarriorInBuilding warriorData = Battle.ItemManager.GetWarriorData(this.Model);
                    warriorData.PoisonDamage = 0;

                    FixedVector3 startPosition = this.Model.Position;
                    FixedVector3 endPosition = this.Model.Position;

                    // Soul is released at the beginning of the animation:
                    base.Model.GameObject.animation.Play("DeathRelease" + m_nDeathType, UnityEngine.PlayMode.StopAll);
                    base.Model.GameObject.animation.Rewind();
                    base.Model.GameObject.animation.Sample();

                    UnityEngine.Transform[] transforms = base.Model.GameObject.GetComponentsInChildren<UnityEngine.Transform>();
                    if (transforms != null)
                    {
                        // The soul starts at the third transform of the hierarchy, sampled at the
                        // first frame of the release clip. Its y and z are swapped into the
                        // simulation's axes.
                        startPosition = (FixedVector3)transforms[2].position;
                        Global.Helper.SwapYZ(ref startPosition);
                    }

                    DeadWarriorSoul deadWarriorSoul = Game.World.DeadWarriorSoulsManager.SpawnNewSoul(startPosition, endPosition, warriorData, this);

                    if (deadWarriorSoul != null)
                    {
                        ELevelObj levelObject = (this.Model.Side == ESide.Order) ? ELevelObj.Castle : ELevelObj.MainCamp;
                        FixedPoint fReanimationDuration = 0.0f;
                        LevelObjModel buildingLevelObj = Game.World.LevelObjs.FindFirstLevelObj(levelObject);
                        if (buildingLevelObj != null)
                        {
                            fReanimationDuration = LevelObjSoul.GetResurrectTime(buildingLevelObj, warriorData);
                        }
                        FixedPoint fTotalSoulDuration = deadWarriorSoul.TotalTravelTime + fReanimationDuration;
                        // Caps the time left in the dying phase at the soul's travel time plus the
                        // resurrection time; a phase that is already further on is kept.
                        DyingPhase.Value = MathFixed.Max(DyingPhase.Value, 1.0f - fTotalSoulDuration / Consts.Battle.Warriors.DyingDuration); // this must stay fixed as above
                    }

                    m_bSoulReleased = true;
                }

                // If it haven't been buried already but you can't rebury it, unbury it:
                if ((CanDescendToGrave) || (Home == null))
                {
                    // With a grave allowed, the body sinks linearly during the last
                    // DescentToGraveDuration. The first frame of this sets the flag and tells the
                    // marketplace.
                    if (fDeathAnimationTime < Consts.Battle.Warriors.DescentToGraveDuration)
                    {
                        if (CanDescendToGrave == false)
                        {
                            this.CanDescendToGrave = true;
                            this.Battle.GUI.Marketplace.UpdateCanUseWarriorsSpellInMap();
                        }
                        // For example, with half the descent time left the body is at -GraveDepth
                        // / 2, and it reaches full depth as time runs out.
                        FixedPoint fGraveLayerZ = -Consts.Battle.Warriors.GraveDepth * (1.0f - fDeathAnimationTime / Consts.Battle.Warriors.DescentToGraveDuration);
                        this.Model.Position = new FixedVector3(this.Model.Position.x, this.Model.Position.y, fGraveLayerZ);
                    }
                }
                else
                { // don't descend, if we can rebury it:
                    // While a living Home may still bring the body back, the phase is held before
                    // the descent window, so the body waits above ground until DescendToGraveNow
                    // or the loss of Home.
                    DyingPhase.Value = MathFixed.Min(DyingPhase.Value, 1.0f - Consts.Battle.Warriors.DescentToGraveDuration / Consts.Battle.Warriors.DyingDuration);
                }

                break;

            case EWarriorState.Dead:
                GettingColderPhase.Increment(fDeltaTime, Consts.Battle.Warriors.GettingColderAfterDeathDuration);
                break;
        }

        // QuickUpdate runs after the state logic, so poison and death shading match this step's
        // results.
        QuickUpdate(fDeltaTime);

        this.SpellsManager.Update(fDeltaTime);
    }

    /// <summary>
    /// Same decaying knock-back as in Moving, with collisions against both warriors and buildings.
    /// </summary>
    private void ApplyPushForce(FixedPoint fDeltaTime)
    {
        FixedPoint fPushMult = MathFixed.Min(1.0f, Consts.Battle.Warriors.PushForceEffectMult * fDeltaTime);
        FixedVector2 vRealPushForceThisFrame = PushForce * fPushMult;
        PushForce -= vRealPushForceThisFrame;
        Move(vRealPushForceThisFrame, true, true);
    }

    /// <summary>
    /// Deals one hit to the building and handles its enchantment, Mutant splash, experience and
    /// capture. The damage goes through the current AttackWaypoint's Target, so the waypoint must
    /// still be that attack waypoint. fTotalDamage is only for statistics and experience, adjusted
    /// for Armour or Spikes.
    /// </summary>
    protected void HitEnemyBuilding(LevelObjSoul buildingSoul)
    {
        // Each hit carries its share of the attack. Rare, Paladin and super-warrior multipliers
        // then stack, the last one only against the main buildings.
        FixedPoint damage = CalculateDamage() / m_nAttackCount;
        if (m_bRareAttack)
        {
            damage *= Global.Consts.Battle.Warriors.Weapons.RareHitDamageMult;
        }
        if (Model.Warrior == EWarrior.Paladin || Model.Warrior == EWarrior.ChiefPaladin)
        {
            damage *= Global.Consts.Battle.Warriors.Specials.PaladinsExtraDamageToBuildingsMult;
        }
        if (Model.Warrior == EWarrior.SuperMutant || Model.Warrior == EWarrior.ChiefPaladin)
        {
            if (buildingSoul.Model.LevelObj == ELevelObj.Castle || buildingSoul.Model.LevelObj == ELevelObj.MainCamp)
                damage *= Global.Consts.Battle.Warriors.Specials.SuperWarriorsAttackMainBuildingDamageMult;
        }

        (Waypoint as AttackWaypoint).Target.TakeDamage(this.Model.Position, damage);

        // Copy used for statistics and experience; the damage dealt above is not changed by the
        // switch below.
        FixedPoint fTotalDamage = damage;

        switch (buildingSoul.Enchantment)
        {
            case EEnchantment.Armour:
                fTotalDamage *= Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Armour, Consts.Battle.Enchantments.Effect.Armour);
                break;
            case EEnchantment.Spikes:
                // Spikes send part of the damage back to this warrior, with the push coming from
                // the target's position; dying this way counts toward an achievement.
                FixedPoint fSpikesReducedDamageToTaker = damage * Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Spikes, Consts.Battle.Enchantments.Effect.SpikesDamageToWarriorsMult);

                {
                    HitOnlyByWeaklings = false;
                    TakeDamage(m_target.Position, fSpikesReducedDamageToTaker);
                    if (Model.IsDead)
                    {
                        this.SharedState.Achievements.Find(EChaosAchievementType.Hedgehog).Progress++;
                    }
                }
                fTotalDamage *= Global.Consts.Battle.Enchantments.Effect.SpikesDamageToBuildingMult;
                break;
        }

        // Mutants and SuperMutants can damage both buildings and warriors simultaneously at their Rare Attack
        FixedPoint fSplashDamage = 0.0f;
        if ((Model.Warrior == EWarrior.Mutant || Model.Warrior == EWarrior.SuperMutant) && m_bRareAttack)
        {
            var effectDamage = damage * Global.Consts.Battle.Warriors.Specials.MutantsSplashDamageMult;
            fSplashDamage = MutantSplashDamageToOrder(null, effectDamage);
        }

        if (Model.Side == Game.SharedState.Side)
            Game.SharedState.DamageDoneByPlayerWarriors += (fTotalDamage + fSplashDamage).ToFloat();

        // Dividing by CustomDamageMult removes spell boosts, so experience follows unboosted
        // damage.
        GainExperience(MathFixed.RoundToInt((fTotalDamage + fSplashDamage) / CustomDamageMult));
        MakeSureWeAreVisible();

        // can we can capture the enemy building?
        if (buildingSoul.Model.CanCapturePrisoner && !buildingSoul.Model.HasAPrisoner && buildingSoul.LevelObjState == ELevelObjState.Normal && Model.IsAlive && m_target.IsAlive)
        {
            // A building that can hold a prisoner captures a living warrior: the cage shows its
            // health share, the target count is released, the warrior becomes a Prisoner and is
            // handed to God for disposal.
            buildingSoul.GUI.SlaveInCage.Show();
            buildingSoul.GUI.SlaveInCage.Health = Model.HealthNow / Model.HealthMax;
            Target = null;

            // traps:
            God.AddWarriorToTrap(buildingSoul.Model, Model);


            if (this.Game.SharedState.Side == ESide.Chaos)
            {
                Battle.BattleStatistics.CapturedSlaves++;

                if (Battle.BattleStatistics.CapturedSlaves >= 10)
                {
                    this.SharedState.Achievements.Find(EChaosAchievementType.CatchEmAll).Progress++;
                }
            }

            this.State = EWarriorState.Prisoner;
            this.SpellsManager.EndAllSpells();
            this.God.RegisterWarriorForDisposal(this.Model);
        }
    }

    /// <summary>
    /// Hit reach is a multiple of this warrior's radius plus the target's radius, measured centre
    /// to centre. A null target is never in reach.
    /// </summary>
    protected bool IsCloseEnoughToHitTarget(Model target)
    {
        if (target == null)
        {
            return false;
        }

        FixedPoint fHitDistance = this.Model.Radius * Global.Consts.Battle.Warriors.MaxHitDistanceMult + target.Radius;
        bool bCloseForHitting = (GetDistanceToTargetCenter(target) <= fHitDistance);

        return (bCloseForHitting);
    }

    /// <summary>
    /// Deals one hit to a warrior and makes it seek vengeance on this one. Only hits from warriors
    /// other than Mercenary and Goblin clear the victim's weakling-only flag, which feeds the death
    /// achievements in TakeDamage. Mutant rare splash adds to the damage used for experience.
    /// </summary>
    protected void HitEnemyWarrior(WarriorSoul warriorSoul)
    {
        FixedPoint damage = CalculateDamage() / m_nAttackCount;
        if (m_bRareAttack)
        {
            damage *= Global.Consts.Battle.Warriors.Weapons.RareHitDamageMult;
        }

        if (this.Model.Side == Game.SharedState.Side)
            Game.SharedState.DamageDoneByPlayerWarriors += damage.ToFloat();

        if (Model.Warrior != EWarrior.Mercenary && Model.Warrior != EWarrior.Goblin)
        {
            warriorSoul.HitOnlyByWeaklings = false;
        }

        warriorSoul.TakeDamage(this.Model.Position, damage);
        warriorSoul.VengeanceModel = this.Model;

        if (warriorSoul.Model.IsDead)
        {
            KillCount += 1;
        }

        // Mutants and SuperMutants can damage both enemy buildings and warriors at once with their Rare Attacks
        if ((Model.Warrior == EWarrior.Mutant || Model.Warrior == EWarrior.SuperMutant) && m_bRareAttack)
        {
            var effectDamage = damage * Global.Consts.Battle.Warriors.Specials.MutantsSplashDamageMult;
            // The directly hit warrior is excluded from the splash so it is not damaged twice.
            damage += MutantSplashDamageToOrder(warriorSoul, effectDamage);
        }

        GainExperience(MathFixed.RoundToInt(damage / CustomDamageMult));
        MakeSureWeAreVisible();
    }

    /// <summary>
    /// Per-frame visual work: poison tint and blinking, turning toward the target while attacking,
    /// death shading, and the periodic stat refresh.
    /// </summary>
    protected void QuickUpdate(FixedPoint fDeltaTime)
    {
        this.Model.PoisonShadingStrength = MathFixed.Clamp01(PoisonDamage);
        if (this.Model.PoisonShadingStrength > 0.0f)
        {
            m_poisonBlinkingPhase.IncrementCycled(fDeltaTime, Consts.Battle.Warriors.PoisonedBlinkingDuration);
            // The blinking phase runs 0 to 1, so sin(phase * pi) rises from 0 to 1 and back each
            // cycle.
            this.Model.PoisonBlinking = MathFixed.Sin(m_poisonBlinkingPhase.Value * MathFixed.PI);
        }

        switch (State)
        {
            case EWarriorState.Attacking:
                UpdateLookAtTarget(fDeltaTime);
                break;

            case EWarriorState.Dying:
            case EWarriorState.Dead:
                if (this.Model.IsDead)
                {
                    this.Model.DeathShadingStrength = GettingColderPhase.Value;
                }
                break;
        }

        UpdateStats(fDeltaTime);
    }

    /// <summary>
    /// Turns in fixed-rate steps, 10% of the remaining angle each, and counts how many steps fit
    /// into fDeltaTime. The turn speed therefore does not depend on frame length.
    /// </summary>
    protected void UpdateLookAtTarget(FixedPoint fDeltaTime)
    {
        if (m_target == null)
        {
            return;
        }

        int nLookAtTargetUpdates = m_lookAtTargetUpdatePhase.GetIncrementCyclesCount(fDeltaTime, Consts.Battle.Physics.WarriorLookAtTargetUpdateDelay);
        while (nLookAtTargetUpdates-- > 0)
        {
            LookAtPosition(m_target.Position, 0.1f);
        }
    }

    /// <summary>
    /// Only updates while ShowGUI has created the GUI.
    /// </summary>
    public void UpdateGUI(FixedPoint fDeltaTime)
    {
        if (m_warriorGUI != null)
        {
            m_warriorGUI.ExperienceBar.Progress = ((FixedPoint)ExperienceNow) / ((FixedPoint)ExperienceMax);
            m_warriorGUI.Update(fDeltaTime);
        }
    }

    /// <summary>
    /// Scans enemy warriors and switches to the closest suitable one, queuing home after it. A
    /// targeted or vengeance target is kept unless the warrior counts as stuck, in which case the
    /// search range widens to reach past it.
    /// </summary>
    public void LookForEnemyWarriorsToAttack()
    {
        FixedVector2 vPosition = new FixedVector2(Model.Position.x, Model.Position.y);

        ESide eEnemySide = ItemDataManager.GetEnemySide(this.Model.Side);

        // The range is the distance to the current target plus a margin, capped at the normal
        // sight range. With no target the large fallback distance means the cap applies.
        FixedPoint fEnemyWarriorSightRange = MathFixed.Min(
            GetDistanceToTargetCenter(m_target) + Consts.Battle.Warriors.EnemyWarriorSightRangeAdd,
            Consts.Battle.Warriors.EnemyWarriorSightRangeNormal
            );

        bool bBerserkerActive = this.SpellsManager.GetSpellsEffect(ESpell.Berserker) > 0.0f;


        if (m_target != null)
        {
            // C# precedence makes this (not Berserker and target effectively targeted) or target
            // is the vengeance model.
            if ((!bBerserkerActive) && (m_target.EffectiveTargeted) || (m_target == VengeanceModel))
            {
                int nNoChangeInPositionCountMax = IsTimeToRetreat() ? 1 : 2;

                if (m_nNoChangeInPositionCount < nNoChangeInPositionCountMax)
                {
                    // the warrior may be stuck and consider retreating, but don't retreat yet.
                    return;
                }

                // Clearing the count here means the next stuck check starts over.
                m_nNoChangeInPositionCount = 0;

                // the warrior is stuck and wants to retreat, increase search sphere and continue...
                fEnemyWarriorSightRange = m_target.Radius + Model.Radius + (m_target.Position - Model.Position).Magnitude();
            }
        }

        FixedPoint fMaxSightRange = fEnemyWarriorSightRange;
        FixedPoint fMinDistance = fMaxSightRange * fMaxSightRange;
        FixedPoint fClosestEnemyWarriorDistanceToAttack = fMaxSightRange;

        WarriorModel closestWarriorModel = null;

        // Candidates must be alive, visible, below the attacker cap and have a waypoint.
        foreach (var warriorModel in Game.World.Warriors.List(eEnemySide))
        {
            if (warriorModel.IsAlive == false)
            {
                continue;
            }

            if (warriorModel.Visible == false)
            {
                continue;
            }

            WarriorSoul warriorSoul = warriorModel.Soul;

            if (warriorModel.WarriorsAttackingCount >= Consts.Battle.Warriors.MaxWarriorsAttackOneWarrior)
            {
                continue;
            }

            if (warriorSoul.Waypoint == null)
                continue;

            Waypoint warriorNextWaypoint = warriorSoul.Waypoint;

            if (warriorNextWaypoint != null)
            {
                bool bAttackCurrentlyAttackedWarrior = false;

                switch (warriorNextWaypoint.Type)
                {
                    // An enemy that is itself attacking is a candidate when its centre lies within
                    // range, using squared 3D distance against range squared.
                    case Waypoint.EType.Attack:
                        FixedVector3 diff = warriorModel.Position - this.Model.Position;
                        FixedPoint fDistance = diff.SqrMagnitude();
                        if (fDistance < fMinDistance)
                            bAttackCurrentlyAttackedWarrior = true;
                        break;
                    // Any other enemy is a candidate only when this warrior is closer to that
                    // enemy's destination than the enemy is, so it can cut the enemy off.
                    default:
                        {
                            FixedVector2 distance1 = (FixedVector2)warriorModel.Position - warriorNextWaypoint.Position;
                            FixedPoint fDistance0 =  distance1.SqrMagnitude();

                            FixedVector2 distance2 = vPosition - warriorNextWaypoint.Position;
                            FixedPoint fDistance1 = distance2.SqrMagnitude();

                            if (fDistance0 > fDistance1)
                            {
                                bAttackCurrentlyAttackedWarrior = true;
                            }
                        }
                        break;
                }

                if (bAttackCurrentlyAttackedWarrior)
                {
                    // Edge-to-edge distance decides the closest candidate, and it must be below
                    // the sight range to count.
                    FixedPoint fDistanceToWarrior = ((warriorModel.Position - this.Model.Position).Magnitude() - warriorModel.Radius - Model.Radius);
                    if (fDistanceToWarrior < fClosestEnemyWarriorDistanceToAttack)
                    {
                        fClosestEnemyWarriorDistanceToAttack = fDistanceToWarrior;
                        closestWarriorModel = warriorModel;
                    }
                }
            }
        }

        if (closestWarriorModel != null)
        {
            SetAttackWarriorWaypoint(closestWarriorModel);
            ReturnHomeLater();
        }
    }

    /// <summary>
    /// Picks what follows a finished leg. A reached attack waypoint starts Attacking. Otherwise the
    /// next via leg, then the next main leg, is started. With nothing queued, the warrior either
    /// enters Home and is disposed of, or looks for a new target. Afterwards the target follows the
    /// new waypoint, and the animation is Flee without a waypoint and Run with one.
    /// </summary>
    private void OnWaypointReached()
    {
        // Skipped while already Attacking, so the end of a leg during an attack moves on to the
        // queues instead of restarting it.
        if ((Waypoint != null) && (Waypoint.Type == Waypoint.EType.Attack) && (State != EWarriorState.Attacking))
        {
            AttackPhase.Value = Phase.MIN;
            State = EWarriorState.Attacking;
            IncreaseRealUpdateFrequency(Consts.Battle.Warriors.Souls.UpdateDelay.Attack);
        }
        else if (m_viaWaypointQueue.Count > 0)
        {
            // The leg starts where the old waypoint was, or at the current position when none was
            // set, as after SetViaWaypoint.
            m_viaWaypoint = true;

            State = EWarriorState.Moving;
            m_waypointProgress = 0.0f;
            m_oldWaypoint = Waypoint ?? new Waypoint((FixedVector2)this.Model.Position, 0.0f);
            Waypoint = m_viaWaypointQueue.Dequeue();

            FixedVector2 distance = m_oldWaypoint.Position - Waypoint.Position;
            // Not clamped at zero, unlike SetWaypoint; FullUpdate treats zero or less as already
            // reached.
            m_pathLength = distance.Magnitude() - Waypoint.ReachDistance;
        }
        else if (m_waypointQueue.Count > 0)
        {
            m_viaWaypoint = false;

            State = EWarriorState.Moving;
            m_waypointProgress = 0.0f;
            m_oldWaypoint = Waypoint ?? new Waypoint((FixedVector2)this.Model.Position, 0.0f);
            Waypoint = m_waypointQueue.Dequeue();

            FixedVector2 distance = m_oldWaypoint.Position - Waypoint.Position;
            m_pathLength = distance.Magnitude() - Waypoint.ReachDistance;
        }
        else
        {
            m_viaWaypoint = false;

            m_oldWaypoint = Waypoint;
            Waypoint = null;

            // Home counts as reached within its radius plus a multiple of the warrior's radius,
            // measured in 3D. Entering Home ends all spells and removes the warrior from the
            // field.
            if ((Home != null) && ((Home.Position - Model.Position).Magnitude() < Home.Radius + Model.Radius * Consts.Battle.Warriors.CloseToTargetDistanceMult))
            {
                State = EWarriorState.Home;
                this.SpellsManager.EndAllSpells();
                this.God.RegisterWarriorForDisposal(this.Model);
            }
            else
            {
                TryToAttackRandomEnemyBuildingAndReturnHomeLater();
            }
        }

        if (base.Model.IsAlive)
        {
            SetTargetFromWaypoint(Waypoint);
            base.Model.GameObject.animation.CrossFade((Waypoint == null) ? "Flee" : "Run");
        }
    }

    /// <summary>
    /// Damage rolls no dice: it lerps from base minimum to base maximum by the average of the
    /// battle's hit-strength value and the combat effectiveness, then applies DamageMult. For
    /// example, 0.4 and 0.8 give t = 0.6, so 60% of the way from minimum to maximum.
    /// </summary>
    protected FixedPoint CalculateDamage()
    {
        FixedPoint fBattleMult = this.Battle.GetHitStrengthMult(this.Model.Side);
        FixedPoint fLevel = new FixedPoint(ItemDataManager.GetWarriorEffectiveLevel(Level)) / new FixedPoint(ItemDataManager.GetWarriorEffectiveLevel(Consts.Battle.Warriors.LevelCap));
        FixedPoint fEffectiveness = this.Battle.GetCombatEffectiveness(this.Model.Side, fLevel, this.Model.Summoned);

        FixedPoint fBaseMin = Game.SharedState.ItemManager.GetWarriorDamageMin(Model.Warrior);
        FixedPoint fBaseMax = Game.SharedState.ItemManager.GetWarriorDamageMax(Model.Warrior);

        FixedPoint fBaseNow = MathFixed.Lerp(fBaseMin, fBaseMax, (fBattleMult + fEffectiveness) / 2) * this.Model.DamageMult;

        return (fBaseNow);
    }

    /// <summary>
    /// Creates the GUI on first use and refreshes it at once with zero time, so bars show current
    /// values right away.
    /// </summary>
    public void ShowGUI()
    {
        if (m_warriorGUI == null)
        {
            m_warriorGUI = new WarriorGUI(Battle, Game.World, base.Model);
        }

        m_warriorGUI.HealthBar.Show();
        m_warriorGUI.ExperienceBar.Show();

        m_warriorGUI.Update(0.0f);
    }

    /// <summary>
    /// Drops the GUI object after hiding it; ShowGUI builds a new one.
    /// </summary>
    public void HideGUI()
    {
        if (m_warriorGUI != null)
        {
            m_warriorGUI.ExperienceBar.Hide();
            m_warriorGUI.HealthBar.Hide();

            m_warriorGUI = null;
        }
    }

    /// <summary>
    /// Knock-back grows with damage over mass, with a larger base on the killing blow. Values above
    /// 1 are square-rooted, so 4 becomes 2 and 9 becomes 3, which keeps big hits from flinging
    /// warriors far.
    /// </summary>
    protected FixedPoint GetPushImpulseMult(bool bDead, FixedPoint fDamage)
    {
        FixedPoint fPushImpulseMult = bDead ? Consts.Battle.Warriors.OnDeathPushImpulseMult : Consts.Battle.Warriors.NormalPushImpulseMult;

        fPushImpulseMult *= fDamage / Model.Mass;
        if (fPushImpulseMult > 1.0f)
        {
            fPushImpulseMult = MathFixed.Sqrt(fPushImpulseMult);
        }

        return (fPushImpulseMult);
    }

    /// <summary>
    /// Incoming damage multiplier: combat effectiveness blends between worst and best, then Might
    /// or Berserker, with StoneSkin stacking on top.
    /// </summary>
    protected FixedPoint TakeDamageMult()
    {
        FixedPoint fLevel = new FixedPoint(ItemDataManager.GetWarriorEffectiveLevel(Level)) / new FixedPoint(ItemDataManager.GetWarriorEffectiveLevel(Consts.Battle.Warriors.LevelCap));
        FixedPoint fEffectiveness = this.Battle.GetCombatEffectiveness(this.Model.Side, fLevel, this.Model.Summoned);

        FixedPoint fSpellsDamageReceivedMult = 1.0f;

        if (this.SpellsManager.GetSpellsEffect(ESpell.Might) > 0.0f)
        {
            fSpellsDamageReceivedMult = Consts.Battle.Spells.Effect.MightDamageReceivedMult;
        }
        else if (this.SpellsManager.GetSpellsEffect(ESpell.Berserker) > 0.0f)
        {
            fSpellsDamageReceivedMult = Consts.Battle.Spells.Effect.BerserkerDamageReceivedMult;
        }

        if (this.SpellsManager.GetSpellsEffect(ESpell.StoneSkin) > 0.0f)
        {
            fSpellsDamageReceivedMult *= Consts.Battle.Spells.Effect.StoneSkinDamageReceivedMult;
        }

        FixedPoint fTakeDamageMult = MathFixed.Lerp(Consts.Battle.Warriors.TakeDamageWorstTimeMult, Consts.Battle.Warriors.TakeDamageBestTimeMult, fEffectiveness) * fSpellsDamageReceivedMult;

        return (fTakeDamageMult);
    }

    /// <summary>
    /// Only a real, non-summoned body that has not started for the grave and was not taken prisoner
    /// can come back.
    /// </summary>
    public bool CanBeReanimated()
    {
        return ((Model.IsDead) && (!Model.Summoned) && (!CanDescendToGrave) && (State != EWarriorState.Prisoner));
    }

    /// <summary>
    /// Applies damage from a position. An attacker position equal to the warrior's own position
    /// marks self-inflicted damage (summon decay, poison), which skips the shield, the push and the
    /// hit sound. Damage is scaled, rounded at random, capped at current health and applied. A
    /// killing blow then runs the whole death sequence and the rewards.
    /// </summary>
    public override void TakeDamage(FixedVector3 vAttackerPosition, FixedPoint fDamage)
    {
        // Knight Shield:
        if (this.Model.Warrior == EWarrior.Knight && this.Model.ShieldReady && this.Model.HealthNow > this.Model.HealthMax - 1 && vAttackerPosition != this.Model.Position)
        {
            // The Knight shield absorbs one hit at full health: health drops to exactly max - 1,
            // damage becomes 1 before multipliers, and the shield is used up.
            this.Model.HealthNow = this.Model.HealthMax - 1;
            fDamage = 1;

            ShowPositiveTextAbove(this.SharedState.Texts.GetText("KnightShielded"));
            this.Battle.BattleStatistics.HitsShielded ++;
            if (this.Battle.BattleStatistics.HitsShielded >= 50)
            {
                this.SharedState.Achievements.Find(EOrderAchievementType.Protector).Progress++;
            }

            this.Model.ShieldReady = false;
        }
            // Retreat dmg Mult
        else if (IsTimeToRetreat() && State == EWarriorState.Moving)
        {
            // Warriors running home while at retreat health take extra damage; this does not apply
            // to a shielded hit.
            fDamage *= Consts.Battle.Warriors.RetreatDamageMult;
        }

        FixedVector2 directionToAttacker = (FixedVector2)Model.Position - (FixedVector2)vAttackerPosition;
        // Measured before the early return below, because the knock-back and sound checks later
        // use it.
        bool attackerIsInPlace = directionToAttacker.x == 0 && directionToAttacker.y == 0;

        // A dead body ignores further damage, although the shield branch above may already have
        // run.
        if (this.Model.IsDead)
        {
            return;
        }

        FixedPoint fCurHealth = this.Model.HealthNow;

        FixedPoint fTakeDamageMult = TakeDamageMult();

        fDamage *= fTakeDamageMult;

        // Rounds at random: the whole part is kept, and one more point is added when the fraction
        // exceeds a NetRandom draw. For example, 3.3 becomes 3 or 4, with 4 only when the draw is
        // below 0.3.
        fDamage = MathFixed.FloorToInt(fDamage) + ((fDamage - MathFixed.FloorToInt(fDamage) > Global.NetRandom.GetValue("WarriorSoul(1983).TakeDamage()")) ? 1.0f : 0.0f);
        // Damage beyond remaining health is dropped, so statistics and knock-back use only the
        // damage that counted.
        fDamage = MathFixed.Min(fDamage, fCurHealth);

        fCurHealth = MathFixed.Max(0.0f, fCurHealth - fDamage);
        this.Model.HealthNow = fCurHealth;

        int intDamage = MathFixed.RoundToInt(fDamage);
        if (intDamage > 0)
        {
            God.NotifyDamageDoneToWarrior(this.Model.Warrior, intDamage);
        }

        // Real hits push the warrior away from the attacker, except ghosts, and request fine full
        // steps at once so the reaction shows without delay.
        if (!attackerIsInPlace)
        {
            if (!Model.Ghost)
            {
                directionToAttacker.Normalize();
                PushForce += directionToAttacker * GetPushImpulseMult(this.Model.IsDead, fDamage);
            }

            IncreaseRealUpdateFrequency(Consts.Battle.Warriors.Souls.UpdateDelay.Combat);
            ForceFullNextUpdateNow();
        }

        // Death sequence: achievements for the weakling-only and poison cases, GUI, spells,
        // targeting and highlight cleared, then a death animation or a paused ghost, and finally
        // the state change to Dying.
        if (this.Model.IsDead)
        {
            // Still true only if no warrior other than Mercenary or Goblin ever hit this one, and
            // no poison or spikes damage was taken.
            if (HitOnlyByWeaklings)
            {
                switch (Model.Warrior)
                {
                    case EWarrior.Paladin:
                        this.SharedState.Achievements.Find(EChaosAchievementType.Piranhas).Progress++;
                        break;

                    case EWarrior.Mutant:
                        this.SharedState.Achievements.Find(EOrderAchievementType.SquadTactics).Progress++;
                        break;
                }
            }

            if (PoisonDamage > 0)
            {
                Battle.BattleStatistics.PoisonedEnemiesOnThisAttack++;

                if (Battle.BattleStatistics.PoisonedEnemiesOnThisAttack >= 5)
                {
                    this.SharedState.Achievements.Find(EChaosAchievementType.DeadlyPoison).Progress++;
                }
            }
            HideGUI();

            this.SpellsManager.EndAllSpells();
            this.Battle.TargetingManager.SetVisualTargeting(Model, false);
            this.Battle.TargetingManager.SetEffectiveTargeting(Model, false);
            this.Model.Highlighting = WarriorModel.EHighlighting.None;

            if (Model.Ghost == true)
            {
                AnimationSpeedMult = 0f;
                Battle.God.PauseWarriorAnimations(Model);
            }
            else
            {
                LookAtPosition(vAttackerPosition, 0.93f);
                m_nDeathType = Global.NetRandom.GetValue("WarriorSoul(2064).TakeDamage()") <= Global.Consts.Battle.Warriors.DeathType2Chance ? 1 : 2;
                base.Model.GameObject.animation.Play("Death" + m_nDeathType);
            }



            // With collision off, others stop pushing against the body; Dying movement only
            // collides with buildings.
            base.Model.CollisionEnabled = false;
            State = EWarriorState.Dying;

            // The trap check must read the count before Target is cleared: a count of 1 means this
            // warrior was the only one headed for the cage.
            bool bReleaseEnemyWarriorFromTrap = false;
            LevelObjModel trapWarriorIsHeadedFor = null;
            if (Target != null && Target is LevelObjModel)
            {
                LevelObjModel buildingHeadingFor = Target as LevelObjModel;

                if (buildingHeadingFor.LevelObj == ELevelObj.SlavesCage) // is a trap
                {
                    trapWarriorIsHeadedFor = buildingHeadingFor;
                    bReleaseEnemyWarriorFromTrap = trapWarriorIsHeadedFor.WarriorsAttackingCount == 1;
                    // set to 1 because target is NULLED before next check
                }
            }

            // Releases this warrior's share in its target's attacker count.
            Target = null;

            if (bReleaseEnemyWarriorFromTrap == true) // target dies, he don't need no lower-lever enemies any more and warrior idles
            {
                Battle.NotifyTrapMayLureAnotherEnemyWarrior(trapWarriorIsHeadedFor);
            }

            // Summoned copies give no faith and no food. Each reward is rounded after applying the
            // level death-reward multiplier, and is only shown when that resource is visible to
            // the local side.
            if (!Model.Summoned)
            {
                bool bCanOrderUseFaith = Battle.CanOrderUseFaith;
                if (bCanOrderUseFaith)
                {
                    int faithReward = MathFixed.RoundToInt(Battle.ItemManager.GetWarriorFaithOnKill(Model.Warrior)
                                                 * ItemDataManager.GetWarriorDeathRewardMult(Level));

                    if(faithReward != 0)
                    { 
                        God.NotifyFaithChange(faithReward);

                        if (BattleResources.IsResourceProductionVisible(EBattleResource.Faith, Game.SharedState.Side))
                        {
                            var flyingText = Game.World.FlyingResourcesTexts.Create();
                            flyingText.Setup(Model.Position, EBattleResource.Faith, faithReward);
                        }
                    }
                }

                int orderFoodReward = MathFixed.RoundToInt(Battle.ItemManager.GetWarriorOrderFoodOnKill(Model.Warrior, Level)
                                                 * ItemDataManager.GetWarriorDeathRewardMult(Level));
                if(orderFoodReward != 0)
                {
                    God.NotifyOrderFoodChange(orderFoodReward);

                    if (BattleResources.IsResourceProductionVisible(EBattleResource.OrderFood, Game.SharedState.Side))
                    {
                        var flyingText = Game.World.FlyingResourcesTexts.Create();
                        flyingText.Setup(Model.Position, EBattleResource.OrderFood, orderFoodReward);
                    }
                }
            }

            if (!Model.Summoned)
            {
                int foodReward = MathFixed.RoundToInt(Battle.ItemManager.GetWarriorChaosFoodOnKill(Model.Warrior)
                                             * ItemDataManager.GetWarriorDeathRewardMult(Level));
                if (foodReward != 0)
                {
                    Battle.GameResourcesCurrent.IncrementTowardsMax(EBattleResource.ChaosFood, foodReward);

                    if (BattleResources.IsResourceProductionVisible(EBattleResource.ChaosFood, Game.SharedState.Side))
                    {
                        var flyingText = Game.World.FlyingResourcesTexts.Create();
                        flyingText.Setup(Model.Position, EBattleResource.ChaosFood, foodReward);
                    }
                }
            }
            if (!Model.Ghost)
            {
                PlayDeathSound();
            }
            Battle.NotifyWarriorDied(Model);

            // MakeSureToNotUse counts the kill itself when it sets ForceAttack, so this skip
            // avoids counting that path twice.
            if (!ForceAttack)
            {
                God.RegisterWarriorKilled(Model.Warrior);
            }

            this.Battle.GUI.Marketplace.UpdateCanUseWarriorsSpellInMap();
        }
        else
        {
            // A surviving warrior slows down with lost health, so speed and animation speeds are
            // refreshed after every hit.
            UpdateRunSpeed();
            this.God.ResetWarriorAnimationSpeeds(this.Model);

            if (!attackerIsInPlace && !Model.Ghost)
            {
                PlayWarriorHitSound();
            }
        }


    }

    /// <summary>
    /// Chooses one of two death clips for the warrior's side through NetRandom.
    /// </summary>
    private void PlayDeathSound()
    {
        if (this.Model.Side == ESide.Order)
        {
            switch (Global.NetRandom.Range(0, 2, "WarriorSoul(2139).TakeDamage()"))
            {
                case 0:
                    Game.SoundPlayer.PlayOneShot(Battle.m_sndOrderDeath1);
                    break;
                case 1:
                    Game.SoundPlayer.PlayOneShot(Battle.m_sndOrderDeath2);
                    break;
            }
        }
        else
        {
            switch (Global.NetRandom.Range(0, 2, "WarriorSoul(2151).TakeDamage()"))
            {
                case 0:
                    Game.SoundPlayer.PlayOneShot(Battle.m_sndChaosDeath1);
                    break;
                case 1:
                    Game.SoundPlayer.PlayOneShot(Battle.m_sndChaosDeath2);
                    break;
            }
        }
    }

    private void PlayWarriorHitSound()
    {
        var sound = GetWarriorHitSound();

        var volume = GetWarriorHitSoundVolume();
        volume *= SharedState.MasterSoundVolume;

        Battle.FrequentSoundsManager.Play(sound, volume);
    }

    /// <summary>
    /// Uses UnityEngine.Random, not the NetRandom stream used for gameplay draws.
    /// </summary>
    private UnityEngine.AudioClip GetWarriorHitSound()
    {
        if(Model.Side == ESide.Order)
            return Battle.m_sndOrderWarriorHitSoundsList[UnityEngine.Random.Range(0, Battle.m_sndOrderWarriorHitSoundsList.Length)];
        else
            return Battle.m_sndChaosWarriorHitSoundsList[UnityEngine.Random.Range(0, Battle.m_sndChaosWarriorHitSoundsList.Length)];
    }

    private FixedPoint GetWarriorHitSoundVolume()
    {
        switch (Model.Warrior)
        {
            case EWarrior.Mercenary:
            case EWarrior.Goblin:
                return Consts.Audio.Volume.WarriorHitEffectsWeak;
            case EWarrior.Knight:
            case EWarrior.Orc:
                return Consts.Audio.Volume.WarriorHitEffectsMedium;
            case EWarrior.Paladin:
            case EWarrior.Mutant:
                return Consts.Audio.Volume.WarriorHitEffectsLaud;
        }
        // Warrior types not listed get volume 0, so their hits are silent.
        return 0;
    }

    /// <summary>
    /// Replaces the whole path with the way home; the warrior stops within Home's radius plus a
    /// multiple of its own radius. Without a Home nothing changes.
    /// </summary>
    public void ReturnHomeNow()
    {
        if (Home == null)
        {
            return;
        }


        FixedPoint fReachDistance = Home.Radius + this.Model.Radius * Consts.Battle.Warriors.CloseToTargetDistanceMult;

        SetWaypoint(new Waypoint(new FixedVector2(Home.Position.x, Home.Position.y), fReachDistance));
    }

    /// <summary>
    /// Appends the way home after the current path, or starts it now when idle; without a Home
    /// nothing happens.
    /// </summary>
    public void ReturnHomeLater()
    {
        if (Home == null)
        {
            return;
        }

        FixedPoint fReachDistance = Home.Radius + this.Model.Radius * Consts.Battle.Warriors.CloseToTargetDistanceMult;

        AddWaypoint(new Waypoint(new FixedVector2(Home.Position.x, Home.Position.y), fReachDistance));
    }

    /// <summary>
    /// Any model that is not a building is treated as a warrior.
    /// </summary>
    public void RunToAttackModelNow(Model targetModel)
    {
        if (targetModel is LevelObjModel)
        {
            RunToAttackBuildingNow(targetModel as LevelObjModel);
        }
        else
        {
            RunToAttackWarriorNow(targetModel as WarriorModel);
        }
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
    /// Picks a new random target, avoiding ones already marked as targets unless Berserker is
    /// active, and never BadBuilding. Then it queues the way home and checks for closer enemy
    /// warriors. With no target found, the warrior goes home now.
    /// </summary>
    public void TryToAttackRandomEnemyBuildingAndReturnHomeLater()
    {
        bool bAvoidBeingTargeted = this.SpellsManager.GetSpellsEffect(ESpell.Berserker) == 0;

        // BadBuilding is passed so a building that proved unreachable is not chosen again.
        Model targetModel = this.Battle.TargetingManager.FindRandomModelToAttack(this.Model.Position, this.Model.Side, BadBuilding, bAvoidBeingTargeted);

        // With no target left, the warrior goes home, or keeps its state when it has no Home.
        if (targetModel == null)
        {
            ReturnHomeNow();
            return;
        }

        RunToAttackModelNow(targetModel);
        ReturnHomeLater();
        LookForEnemyWarriorsToAttack();
    }
}
