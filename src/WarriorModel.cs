/*
 * Holds a warrior model's visual state flags and turns them into the look of its skinned mesh.
 * Each state setter stores a changed value and calls UpdateRendering. That method picks a shader,
 * tint and texture in a fixed priority: ghost first, then death shading, then invisibility, then
 * normal drawing with a stone skin or zombie texture and highlighting. SwitchShader and the
 * texture check touch the renderer's material only when the wanted shader or texture differs from
 * the last one applied, which is tracked in m_eShader and m_texLast.
 */
using UnityEngine;

public class WarriorModel : Model
{
	protected EWarrior m_eWarrior = EWarrior.Unknown;
	protected WorldWarriorsManager.WarriorNodes m_warriorNodes = new WorldWarriorsManager.WarriorNodes();
	protected bool m_bVisible = true;

	// Gfx data
	public enum EHighlighting {
		None,
		ForceNoEffect,
		PotentialDropTarget,
		ActualDropTarget
	}
	protected enum EShader {
		Diffuse,
		SelfIlluminated,
		Additive,
		TransparentDiffuse
	}
	/// <summary>
	/// Holds the texture last put on the material. UpdateRendering compares against it to skip
	/// redundant assignments, and the death branch reuses it to keep whatever texture was showing.
	/// </summary>
	protected Texture2D m_texLast;
	protected Texture2D m_texNormal;
	private EHighlighting m_eHighlighting = EHighlighting.None;
	/// <summary>
	/// Holds the shader last applied by SwitchShader. It starts as Diffuse, so a first request for
	/// Diffuse never calls Shader.Find.
	/// </summary>
	protected EShader m_eShader = EShader.Diffuse;
	private bool m_bStoneSkin = false;
	private bool m_bZombie = false;
	private FixedPoint m_fDeathShadingStrength = 0;
	private FixedPoint m_fPoisonBlinking = 0;
	private FixedPoint m_fPoisonShadingStrength = 0;
	private bool m_bGhost = false;
	private bool m_bBerserker = false;
	private bool m_bSprinting;

	public EWarrior Warrior { get { return m_eWarrior; } set { m_eWarrior = value; } }
	public WarriorSoul Soul { get; set; }

	public WorldWarriorsManager.WarriorNodes WarriorNodes { 
		get { return m_warriorNodes; } 
		set { m_warriorNodes = value; } 
	}

	public void SetMaterial( Material material )
	{
		SkinnedMeshRenderer renderer = GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		renderer.material = material;
		SetupMaterial();
	}

	/// <summary>
	/// Changes only the normal texture. It reaches the renderer through UpdateRendering unless
	/// death shading, stone skin or zombie selects a different texture.
	/// </summary>
	public void SetTexture( Texture2D texture )
	{
		m_texNormal = texture;
		UpdateRendering();
	}

	public Texture2D TexStoneSkin { get; set; }
	public Texture2D TexZombie { get; set; }

	public Texture GetTexture()
	{
		SkinnedMeshRenderer renderer = GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		return renderer.material.mainTexture;
	}

	public FixedPoint Mass { get; set; }
	public bool Summoned { get; set; }

	public bool Visible { 
		get { 
			return m_bVisible; 
		}
		set {
			// The equality guard stops repeated assignments from rerunning UpdateRendering; the
			// state setters below follow the same pattern.
			if (m_bVisible != value) {
				m_bVisible = value;
				UpdateRendering();
			}
		}
	}

	public EHighlighting Highlighting {
		get {
			return m_eHighlighting;
		}
		set {
			if (m_eHighlighting != value) {
				m_eHighlighting = value;
				UpdateRendering();
			}
		}
	}

	public bool StoneSkin {
		get {
			return m_bStoneSkin;
		}
		set {
			if (m_bStoneSkin != value) {
				m_bStoneSkin = value;
				UpdateRendering();
			}
		}
	}

	public bool Zombie {
		get {
			return m_bZombie;
		}
		set {
			if (m_bZombie != value) {
				m_bZombie = value;
				UpdateRendering();
			}
		}
	}

	public FixedPoint DeathShadingStrength {
		get {
			return m_fDeathShadingStrength;
		}
		set {
			if (m_fDeathShadingStrength != value) {
				m_fDeathShadingStrength = value;
				UpdateRendering();
			}
		}
	}

	public FixedPoint PoisonBlinking {
		get {
			return m_fPoisonBlinking;
		}
		set {
			if (m_fPoisonBlinking != value) {
				m_fPoisonBlinking = value;
				UpdateRendering();
			}
		}
	}

	public FixedPoint PoisonShadingStrength {
		get {
			return m_fPoisonShadingStrength;
		}
		set {
			if (m_fPoisonShadingStrength != value) {
				m_fPoisonShadingStrength = value;
				UpdateRendering();
			}
		}
	}

	public bool Ghost {
		get {
			return m_bGhost;
		}
		set {
			if (m_bGhost != value) {
				m_bGhost = value;
				UpdateRendering();
			}
		}
	}

	public bool Berserker {
		get {
			return m_bBerserker;
		}
		set {
			if (m_bBerserker != value) {
				m_bBerserker = value;
				UpdateRendering();
			}
		}
	}

	public bool Sprinting
	{
		get 
		{
			return m_bSprinting;
		}
		set
		{
			if (m_bSprinting != value)
			{
				m_bSprinting = value;
				UpdateRendering();
			}
		}
	}

	/// <summary>
	/// Unlike the state properties above, setting this never calls UpdateRendering, and
	/// UpdateRendering does not read it.
	/// </summary>
	public bool ShieldReady { get; set; }

	protected void UpdateRendering()
	{
		// Starts from the current shader and the normal texture; the branches below override them.
		EShader eNeedShader = m_eShader;
		Texture2D texNeedNormalOrLastDataTexture = m_texNormal;
		Color colTint = Color.white;

		// Blends from the light to the dark poison colour by PoisonBlinking, so 0.5 gives the
		// midpoint. Berserker then replaces this tint, the ghost and invisible branches overwrite
		// it, and death shading blends onward from whichever tint is set.
		if (PoisonShadingStrength > 0) {
			colTint = Color.Lerp( Global.Consts.Battle.Warriors.PoisonedColourLight, Global.Consts.Battle.Warriors.PoisonedColourDark, PoisonBlinking.ToFloat() );
		}
		if (Berserker) {
			colTint = Global.Consts.Battle.Warriors.BerserkerColour;
		}
		// The ghost state is like a very transparent death, except that it depends on a brightness value that we don't have in the shaders yet
		// versus the death which has the hardware brightness in the shaders and not the CPU
		if (Ghost) {
			eNeedShader = EShader.Additive;
			// Alpha falls as death shading grows: DeathShadingStrength 0 gives 0.25, 0.6 gives
			// 0.1, and 1 gives 0.
			colTint = new Color( 0.25f, 0.25f, 0.25f, ((1 - DeathShadingStrength) * 0.25f).ToFloat() );
		} else if (DeathShadingStrength > 0) {
			// Keeps the current shader unless it is SelfIlluminated, which drops back to Diffuse;
			// only the highlighting below turns self-illumination back on.
			eNeedShader = (m_eShader != EShader.SelfIlluminated ? m_eShader : EShader.Diffuse);
			if (!Ghost) {
				colTint = Color.Lerp( colTint, Global.Consts.Battle.Warriors.BlackOutBodyColour, DeathShadingStrength.ToFloat() );
				// Keeps the texture last applied, so a stone skin or zombie texture stays on
				// during death, and the comparison at the end leaves the renderer alone.
				texNeedNormalOrLastDataTexture = m_texLast;
				switch ( m_eHighlighting ) {
					case EHighlighting.PotentialDropTarget:
						eNeedShader = EShader.SelfIlluminated;
						colTint = DropTargetsHighlight.ColorPotentialDropTarget;
						break;
					case EHighlighting.ActualDropTarget:
						eNeedShader = EShader.SelfIlluminated;
						colTint = DropTargetsHighlight.ColorActualDropTarget;
						break;
				}
			}
		} else if ( !Visible ) {
			// Draws translucent with the normal texture at alpha 0.15, raised to 0.3 or 0.4 while
			// the warrior is a drop target.
			eNeedShader = EShader.TransparentDiffuse;

			texNeedNormalOrLastDataTexture = m_texNormal;
			switch ( m_eHighlighting ) {
				case EHighlighting.PotentialDropTarget:
					colTint = new Color( 1.0f, 1.0f, 1.0f, 0.3f );
					break;
				case EHighlighting.ActualDropTarget:
					colTint = new Color( 1.0f, 1.0f, 1.0f, 0.4f );
					break;
				default:
					colTint = new Color( 1.0f, 1.0f, 1.0f, 0.15f );
					break;
			}
		} else {
			// Stone skin takes priority over zombie when both are set.
			if (StoneSkin) {
				texNeedNormalOrLastDataTexture = TexStoneSkin;
			} else if (Zombie) {
				texNeedNormalOrLastDataTexture = TexZombie;
			} else {
				texNeedNormalOrLastDataTexture = m_texNormal;
			}

			switch ( m_eHighlighting ) {
				case EHighlighting.ForceNoEffect:
					eNeedShader = EShader.Diffuse;
					colTint = Global.Consts.Battle.Powerups.Colour.ForceNoEffect;
					break;
				case EHighlighting.PotentialDropTarget:
					eNeedShader = EShader.SelfIlluminated;
					colTint = DropTargetsHighlight.ColorPotentialDropTarget;
					break;
				case EHighlighting.ActualDropTarget:
					eNeedShader = EShader.SelfIlluminated;
					colTint = DropTargetsHighlight.ColorActualDropTarget;
					break;
				default:
					// None falls through here and keeps any poison or berserker tint chosen above.
					eNeedShader = EShader.Diffuse;
					break;
			}
		}

		SwitchShader( eNeedShader );
		// The tint is assigned on every call, even when it has not changed.
		TintColor = colTint;
		
		if ( texNeedNormalOrLastDataTexture != m_texLast ) {
			SkinnedMeshRenderer renderer = GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
			renderer.material.mainTexture = texNeedNormalOrLastDataTexture;
			m_texLast = texNeedNormalOrLastDataTexture;
		}
	}

	protected void SwitchShader(EShader eNeedShader)
	{
		// Returning early also skips the GetComponentInChildren lookup when nothing changes.
		if ( m_eShader == eNeedShader ) {
			return;
		}
		
		SkinnedMeshRenderer renderer = GameObject.GetComponentInChildren<SkinnedMeshRenderer>();

		switch ( eNeedShader ) {
			case EShader.TransparentDiffuse: renderer.material.shader = Shader.Find("Transparent/Diffuse"); break;
			case EShader.Diffuse: renderer.material.shader = Shader.Find("Diffuse"); break;
			case EShader.Additive: renderer.material.shader = Shader.Find("Particles/Additive"); break;
			case EShader.SelfIlluminated: renderer.material.shader = Shader.Find("Self-Illumin/Diffuse"); break;
		}

		// Recorded after the assignment, so later calls compare against what the material now
		// uses.
		m_eShader = eNeedShader;
	}
}
