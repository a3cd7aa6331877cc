/// <summary>
/// Slides a title sprite, centred horizontally, from beyond the y = 0 screen edge to a rest
/// position half its height from that edge. Create must run first, because it creates the phase and
/// the sprite. Each Update advances the phase by the frame time, scaled by the show duration, and
/// eases the position. Reset rewinds the phase to replay the slide.
/// </summary>
public class TitleSprite
{
    protected Sprite2D m_sprite;
    protected Phase m_showPhase;
    protected FixedPoint m_showAnimationDuration;

    public TitleSprite()
    {
    }

    public Sprite2D Sprite
    {
        get { return m_sprite; }
    }

    public void Reset()
    {
        m_showPhase.Value = Phase.MIN;
    }

    public FixedPoint ShowAnimationDuration
    {
        get { return m_showAnimationDuration; }
        set { m_showAnimationDuration = value; }
    }

    public void Create( World world, FastTexture texture )
    {
        m_showPhase = new Phase();

        m_sprite = world.Sprites.Create();
        m_sprite.Texture = texture;
        m_sprite.ResizeToTextureFix();
        m_sprite.Depth = 12;
        m_sprite.CenterPos = new FixedVector2( Stage.ScreenWidth / 2, m_sprite.Height / 2 );

        m_showAnimationDuration = Global.Consts.UI.Title.ShowAnimationDuration.Default;
    }

    public void Update( FixedPoint fDeltaTime )
    {
        // Once the phase reaches its maximum, the sprite stays at its rest position until Reset.
        if( m_showPhase.IsAtMax() )
        {
            return;
        }

        m_showPhase.Increment( fDeltaTime, m_showAnimationDuration );
        // Quadratic ease-out gives t = 1 - (1 - p)². For example, p = 0.5 gives t = 0.75, so the
        // slide slows as it nears the rest position.
        FixedPoint t = 1f - ( 1f - m_showPhase.Value ) * ( 1f - m_showPhase.Value );

        // Puts the sprite fully past the edge, with an extra margin of 100 screen-scaled units.
        FixedPoint hideY = -m_sprite.Height / 2 - 100f * Stage.FixY;
        FixedPoint showY = m_sprite.Height / 2;
        FixedPoint y = MathFixed.Lerp( hideY, showY, t );
        m_sprite.CenterPos = new FixedVector2( Stage.ScreenWidth / 2, y );
    }
}
