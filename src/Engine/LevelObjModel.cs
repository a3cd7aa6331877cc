namespace Engine
{
    using UnityEngine;

    /// <summary>
    /// Derives model to add extra functionality for the level objects 
    /// </summary>
    public class LevelObjModel : Model
    {
        #region Managers
        /// <summary>
        /// enumerator to define different shader types
        /// </summary>
        protected enum EShader
        {
            Diffuse,
            SelfIlluminated
        }
        #endregion

        /// <summary>
        /// enumerator stating the types of highlighting to assign to the object
        /// </summary>
        public enum EHighlighting
        {
            None,
            ForceNoEffect,
            PotentialDropTarget,
            ActualDropTarget
        }


        /// <summary>
        /// Shader starts as Diffuse, so SwitchShader skips a first request for Diffuse without
        /// touching the material.
        /// </summary>
        private LevelObjModel.EHighlighting m_eHighlighting = LevelObjModel.EHighlighting.None;
        private LevelObjModel.EShader m_eShader = LevelObjModel.EShader.Diffuse;
        private ELevelObj m_eLevelObj = ELevelObj.Unknown;
        private WorldLevelObjManager.LevelObjNodes m_levelObjNodes = new WorldLevelObjManager.LevelObjNodes();
        private FixedPoint m_fAITowerValue = 1f;
        private bool m_bCanBeHighlighted = true;
        private FixedPoint m_fCollapseShadingStrength = 0;
        private FixedPoint m_fDamageShadingStrength = 0;
        private FixedPoint m_fShakeStrength = 0;

        protected bool m_bSaveTransform = true;
        protected Quaternion m_defaultRotation = new Quaternion();


        #region Public Properties

        public ELevelObj LevelObj
        {
            get { return m_eLevelObj; }
            set { m_eLevelObj = value; }
        }

        /// <summary>
        /// The LevelObj's Soul, which is used by its AI as an incentive to continue an activity.
        /// Temporarily placed here until I can create a better solution. 
        /// </summary>
        public LevelObjSoul Soul { get; set; }
        
        /// <summary>
        /// Manages the levelObj's interactivity across the WorldLevelObjManager
        /// </summary>
        public WorldLevelObjManager.LevelObjNodes LevelObjNodes
        {
            get { return m_levelObjNodes; }
            set { m_levelObjNodes = value; }
        }
        /// <summary>
        /// Determines whether or not battle entities damaging it can destroy it
        /// </summary>
        public bool Destructable { get; set; }
        public FixedPoint AITowerValue
        {
            get { return m_fAITowerValue; }
            set { m_fAITowerValue = value; }
        }
        public bool CanBeHighlighted
        {
            get { return m_bCanBeHighlighted; }
            set { m_bCanBeHighlighted = value; }
        }
        
        /// <summary>
        /// Determines the type of highlighting
        /// </summary>
        public LevelObjModel.EHighlighting Highlighting
        {
            get { return m_eHighlighting; }
            // Shading is redrawn only on change, because a shader switch replaces the material's
            // shader.
            set { 
                if (m_eHighlighting != value)
                {
                    m_eHighlighting = value;
                    UpdateRendering();
                }
            }
        }
        
        /// <summary>
        /// Amount of darkness to throw over its rendering, if it's collapsing
        /// </summary>
        public FixedPoint CollapseShadingStrength
        {
            get { return m_fCollapseShadingStrength; }
            set
            {
                // Strength is used as a 0 to 1 blend from white toward the collapsed colour.
                if (m_fCollapseShadingStrength != value)
                {
                    m_fCollapseShadingStrength = value;
                    UpdateRendering();
                }
            }
        }
        /// <summary>
        /// Amount of redness to throw over its rendering, if it's being damaged
        /// </summary>
        public FixedPoint DamageShadingStrength
        {
            get { return m_fDamageShadingStrength; }
            set
            {
                // Blend from white toward the damage colour; it is only shown while the object is
                // not collapsing and has no highlight.
                if (m_fDamageShadingStrength != value)
                {
                    m_fDamageShadingStrength = value;
                    UpdateRendering();
                }
            }
        }
        public FixedPoint ShakeStrength
        {
            get { return m_fShakeStrength; }
            set
            {
                // Updates when shaking starts, continues or stops; setting 0 while already still
                // skips the work.
                bool bAtLeastOneShaking = m_fShakeStrength > 0 || value > 0;
                m_fShakeStrength = value;

                // No need to update this all the time, but if it turns off or on
                if(bAtLeastOneShaking)
                    UpdateShake();
            }
        }


		public override bool IsParticipatingInFight
		{
			// If we're able to capture and need them to occupy it in order to take control, then treat like participating in fight
			get { return base.IsParticipatingInFight || HasAPrisoner; }
		}

        /// <summary>
        /// An auto target already in a fight gets weight 0, so selection favours other targets.
        /// </summary>
        public override FixedPoint TargetSelectionWeight
        {
            get { return EffectiveTargetType == ETargetType.Auto && IsParticipatingInFight ? 0 : base.TargetSelectionWeight; }
        }

        public bool CanCapturePrisoner
        {
            get { return LevelObj == ELevelObj.SlavesCage; }
        }
        public bool HasAPrisoner
        {
            // Soul must be set for cage objects, or this throws.
            get { return CanCapturePrisoner && Soul.AllWarriorsWaiting.List.Count > 0; }
        }

        #endregion

        #region Overriding Functions
        /// <summary>
        /// Restores the saved rotation and, while shaking, turns it randomly by an amount based on the shake strength
        /// </summary>
        protected void UpdateShake()
        {
            // The rotation is saved the first time only, so later shakes always jitter around the
            // rest pose and never drift.
            if (m_bSaveTransform)
            {
                m_defaultRotation = m_transform.rotation;
                m_bSaveTransform = false;
            }

            m_transform.rotation = m_defaultRotation;

            if (ShakeStrength > 0)
            {
                // Taller objects shake less: strength 1 and height 6 gives 0.01 of the way toward
                // a random rotation.
                float fFraction = 0.06f * ShakeStrength.ToFloat() / Height.ToFloat();
                m_transform.rotation = Quaternion.Lerp(m_transform.rotation, Random.rotation, fFraction);
            }
        }

        /// <summary>
        /// Update the rendering to accomodate the Collapse level obj highlight color and damage color
        /// </summary>
        protected void UpdateRendering()
        {
            LevelObjModel.EShader eShader;
            Color highlightColour;

            // Collapse shading takes priority over every highlight and over damage tint.
            if (CollapseShadingStrength > 0)
            {
                eShader = LevelObjModel.EShader.Diffuse;
                highlightColour = Color.Lerp(Color.white, Global.Consts.Battle.LevelObjs.Colour.Collapsed, CollapseShadingStrength.ToFloat());
            }

			else
			{
				switch (m_eHighlighting)
				{
					case LevelObjModel.EHighlighting.ForceNoEffect:
						eShader = LevelObjModel.EShader.Diffuse;
						highlightColour = Global.Consts.Battle.Powerups.Colour.ForceNoEffect;
						break;
					case LevelObjModel.EHighlighting.PotentialDropTarget:
						eShader = LevelObjModel.EShader.SelfIlluminated;
						highlightColour = DropTargetsHighlight.ColorPotentialDropTarget;
						break;
					case LevelObjModel.EHighlighting.ActualDropTarget:
						eShader = LevelObjModel.EShader.SelfIlluminated;
						highlightColour = DropTargetsHighlight.ColorActualDropTarget;
						break;
					default:
						eShader = LevelObjModel.EShader.Diffuse;
						highlightColour = Color.Lerp(Color.white, Global.Consts.Battle.LevelObjs.Colour.Damage, DamageShadingStrength.ToFloat());
						break;
				}
			}

            SwitchShader(eShader);

            //Lerp the color from white to the highlight
            TintColor = highlightColour;
        }

        /// <summary>
        /// Change a levelObj's shader
        /// </summary>
        /// <param name="eShader">The shader type</param>
        protected void SwitchShader(LevelObjModel.EShader eShader)
        {
            // Skips the lookup when the shader is unchanged, since UpdateRendering runs on every
            // shading change.
            if (m_eShader == eShader)
            {
                return;
            }

            // Reading .material makes a per-renderer material instance, so the shared material is
            // left as it is.
            var localModelAvatar = GameObject.GetComponentInChildren<MeshRenderer>();
            switch (eShader)
            {
                case LevelObjModel.EShader.Diffuse:
                    localModelAvatar.material.shader = Shader.Find("Diffuse");
                    break;
                case LevelObjModel.EShader.SelfIlluminated:
                    //Self-illuminated shader currently doesn't work for WP8 and Metro, so revert back to diffuse ones in these cases currently
                    localModelAvatar.material.shader = (Platform.IsUnityMetro || Platform.IsUnityWP8) ? Shader.Find("Diffuse") : Shader.Find("Self-Illumin/Diffuse");
                    break;
            }
            m_eShader = eShader;
        }
        #endregion
    }
}
