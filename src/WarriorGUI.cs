/// <summary>
/// Draws a warrior's health bar and experience bar, fading both each frame with the active camera's
/// GUI alpha and hiding the experience bar while health is full or experience is zero.
/// </summary>
public class WarriorGUI : ModelGUI
{
    /// <summary>
    /// The maximum bar width and the health bar's minimum pixels are multiplied by
    /// Stage.FixNoStretch, as is the experience bar's vertical offset in Update.
    /// </summary>
    public WarriorGUI(Battle battle, World world, Model warriorModel)
        : base(
            battle, world, warriorModel, Global.Consts.UI.HealthBar.WarriorHealthBarWidthMax * Stage.FixNoStretch)
    {
        this.HealthBar = new HealthBar(this)
        {
            MinimumPixels = Global.Consts.UI.HealthBar.MinimumPixelsIfAlive * Stage.FixNoStretch
        };

        this.ExperienceBar = new ProgressBar(this)
        {
            Colour = Global.Consts.UI.ExperienceBar.Colour,
            FrontAlpha = Global.Consts.UI.ExperienceBar.FrontAlpha,
            BackAlpha = Global.Consts.UI.ExperienceBar.BackAlpha,
            Height = Global.Consts.UI.ExperienceBar.Height
        };
    }

    public HealthBar HealthBar { get; private set; }
    public ProgressBar ExperienceBar { get; private set; }

    public override void Update(FixedPoint fDeltaTime)
    {
        base.Update(fDeltaTime);
        FixedPoint fGUIAlphaMult = Battle.Game.World.ActiveCamera.GUIAlphaMult;

        HealthBar.AlphaMult = fGUIAlphaMult;
        this.ExperienceBar.AlphaMult = fGUIAlphaMult;

        this.HealthBar.Update(fDeltaTime);

        // The health bar updates before this shift and the experience bar after it, so only the
        // experience bar update sees the offset position.
        this.ScreenPos += new FixedVector3(FixedPoint.Zero, Global.Consts.UI.ExperienceBar.ScreenOffsetY * Stage.FixNoStretch, FixedPoint.Zero);
        this.ExperienceBar.Update(fDeltaTime);

        // A health Progress at or above one means full health.
        if ((this.HealthBar.Progress >= FixedPoint.One) ||
            (this.ExperienceBar.Progress == FixedPoint.Zero))
        {
            this.ExperienceBar.Alpha = FixedPoint.Zero;
        }
        else
        {
            // Here only the front and back alpha are reset to their configured values.
            this.ExperienceBar.FrontAlpha = Global.Consts.UI.ExperienceBar.FrontAlpha;
            this.ExperienceBar.BackAlpha = Global.Consts.UI.ExperienceBar.BackAlpha;
        }
    }
}
