/*
 * Models one shot fired from a tower at a target. The constructor picks the projectile kind from
 * the tower's level object, instantiates the matching prefab and starts a Balistics flight from
 * just outside the tower to the target's mid-height. Until the projectile explodes, Update
 * advances the flight, re-aims at warrior targets and copies the simulated position and rotation
 * onto the GameObject. Impact reports the end of the flight once.
 */
using UnityEngine;


public class Projectile
{
    public Projectile(
        GameObject[] allProjectilePrefabs, 
        Model tower, 
        Model targetModel, 
        FixedPoint   fHorizontalSpeed,
        FixedPoint   fImpactDamage,
        FixedPoint   fPoisonDamage
        )
    {
        Side               = tower.Side;
        Type               = GetProjectileType(tower);
        ImpactDamage       = fImpactDamage;
        PoisonDamage       = fPoisonDamage;
     
        // The prefab array is indexed by the EProjectile value, so its order has to follow the
        // enum.
        ProjectileModel    = (GameObject)GameObject.Instantiate(allProjectilePrefabs[(int)Type]);
        TargetModel        = targetModel;
        
        FixedVector3 vTarget = GetTargetPos(targetModel);
        FixedVector3 pos     = tower.Position;
        FixedVector3 vDelta  = vTarget - pos;
        
        // Push the projectile slightly outside of the tower using normalized delta. This should be done in the view.
        // Additionally, so that the projectiles don't clip when they're fired from towers, we need to push them upwards too
        pos += vDelta.normalized * tower.Radius * Global.Consts.Battle.Physics.TowerFireRadiusMult + 
               new FixedVector3(0, 0, tower.Height * Global.Consts.Battle.Physics.TowerFireHeightMult);

        Balistics = new Balistics(pos, vTarget, fHorizontalSpeed);
    }

    public GameObject ProjectileModel
    {
        get;
        private set;
    }

    public Balistics Balistics
    {
        get;
        private set;
    }

    public ESide Side
    {
        get;
        private set;
    }

    public FixedPoint PoisonDamage
    {
        get;
        private set;
    }

    public FixedPoint ImpactDamage
    {
        get;
        private set;
    }

    public Model TargetModel
    {
        get;
        set;
    }

    public bool Exploded
    {
        get;
        protected set;
    }

    public EProjectile Type
    {
        get;
        private set;
    }

    /// <summary>
    /// Aims at the target's vertical middle: its position raised by half its height on z.
    /// </summary>
    protected FixedVector3 GetTargetPos(Model targetModel)
    {
        FixedVector3 vTarget = targetModel.Position;
        vTarget.z += targetModel.Height / 2;

        return vTarget;
    }

    public static EProjectile GetProjectileType(Model tower)
    {
        // An explicit cast, so a model that is not a LevelObjModel throws InvalidCastException.
        LevelObjModel pTower = (LevelObjModel)tower;

        switch(pTower.LevelObj)
        {    
            // Castle shares the guard tower arrow, and MainCamp shares the scout tower spear.
            case ELevelObj.Castle:
            case ELevelObj.GuardTower:  return EProjectile.GuardTowerArrow;
            case ELevelObj.CannonTower: return EProjectile.CannonTowerBall;
            case ELevelObj.MainCamp:
            case ELevelObj.ScoutTower:  return EProjectile.ScoutTowerSpear;
            case ELevelObj.PoisonTower: return EProjectile.PoisonTowerDart;

            default:
                // NOTE: We get here if we select a level object that doesn't have an in-game model
                return EProjectile.Unknown;
        }
    }

    /// <summary>
    /// Returns true only on the first call made while the flight phase is at its maximum. Exploded
    /// then stays set, so later calls return false.
    /// </summary>
    public bool Impact()
    {
        bool isImpacting = !Exploded && Balistics.Phase.IsAtMax();
        Exploded |= isImpacting;

        return isImpacting;
    }

    public void Update(FixedPoint fDeltaTime)
    {
        // The flight keeps advancing after the explosion; only the re-aiming and the GameObject
        // update stop.
        Balistics.Update(fDeltaTime);

        if (!Exploded)
        {
            // Warrior targets are re-aimed every frame at their current mid-height; other targets
            // keep the original aim point.
            if (TargetModel is WarriorModel)
                Balistics.SetTargetPos(GetTargetPos(TargetModel));

            // Swaps y and z, because the simulation uses z as height while Unity uses y.
            ProjectileModel.transform.position = new FixedVector3(Balistics.Position.x, Balistics.Position.z, Balistics.Position.y).ToVector3();
            // The rotation is taken as Euler angles, which Quaternion.Euler reads as degrees.
            ProjectileModel.transform.rotation = Quaternion.Euler(Balistics.Rotation.ToVector3());
        }
    }
}
