/// <summary>
/// Base for souls backed by a model: holds experience and a level that starts at 1, and leaves
/// damage handling to subclasses.
/// </summary>
public abstract class ModelSoul : Soul
{
    public Model Model { get; protected set; }

    // 经验.
    public int ExperienceNow { get; set; }
    public int ExperienceMax { get; set; }

    // 等级
    public int Level { get; set; }

    /// <summary>
    /// 被伤害.
    /// </summary>
    public abstract void TakeDamage(FixedVector3 vAttackerPosition, FixedPoint fDamage);

    protected ModelSoul()
    {
        this.Level = 1;
    }

    public Battle Battle { get; protected set; }
    /// <summary>
    /// Battle and its Game must be set before this is read, or it throws.
    /// </summary>
    protected SharedState SharedState => Battle.Game.SharedState;
}
