public static partial class Global
{
	public static partial class Helper
	{
		/// <summary> Default depth when a screen gives none: above every stage's own depths. </summary>
		const int LoadingDepth = 1000;

		/// <summary> "Loading" in the side's colour, centred near the bottom of the screen. </summary>
		public static Text CreateLoadingText( World world, Texts texts, AngelFont font, ESide eSide, FixedPoint fAlpha, int nDepth = LoadingDepth )
		{
			Text text = world.Texts.Create();
			text.Font = font;
			text.Value = texts.GetText( "Loading" );
			text.ResizeToFitTextFixNoStretch();
			text.Colour = eSide == ESide.Chaos ? Global.Consts.UI.FontColour.DefaultChaos : Global.Consts.UI.FontColour.DefaultOrder;
			text.CenterPos = new FixedVector2( Stage.ScreenWidth / 2, 440 * Stage.FixY );
			text.Alpha = fAlpha;
			text.Depth = nDepth;
			return text;
		}

		/// <summary> The game logo in the upper part of the loading screen. </summary>
		public static Sprite2D CreateLoadingLogo( World world, FastTexture texLogo, FixedPoint fAlpha, int nDepth = LoadingDepth )
		{
			Sprite2D sprite = CreateSplashLogo( world, texLogo, fAlpha, nDepth );
			sprite.CenterPos = new FixedVector2( Stage.ScreenWidth / 2, 160 * Stage.FixY );
			return sprite;
		}

		/// <summary> The game logo in the centre of the screen. </summary>
		public static Sprite2D CreateSplashLogo( World world, FastTexture texLogo, FixedPoint fAlpha, int nDepth )
		{
			Sprite2D sprite = world.Sprites.Create();
			sprite.Texture = texLogo;
			sprite.ResizeToTextureFixNoStretch();
			sprite.CenterPos = new FixedVector2( Stage.ScreenWidth / 2, Stage.ScreenHeight / 2 );
			sprite.Alpha = fAlpha;
			sprite.Depth = nDepth;
			return sprite;
		}
	}
}
