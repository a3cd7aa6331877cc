// Stand-in for the editor's scenes: builds, for each scene name, only the objects the game's scripts look up there.
using System;
using System.Linq;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The scene table (the scenes themselves are not written as files): each scene holds "Game",
	/// a GUI camera, "NewSharedState", the element holders and one object per stage, named as the
	/// stage; a battle scene also holds its marketplace, settings, camera, lights, particles and the
	/// level objects tagged "LevelObj".
	/// </summary>
	public static class Scenes
	{
		static readonly string[] ms_astrElements = { "CommonElements", "MissionsPanelElements", "DailyRewardPanelElements", "AchievementsElements", "LoginPanelElements", "ShopElements", "SharedPanelsElements", "MarketplaceElements" };

		/// <summary> The stage the scene begins with when it is the first scene (the editor's play button). </summary>
		public static string FirstStage( string strScene )
		{
			if( strScene == "Intro" )
				return "IntroVideo";
			if( strScene == "OSLogo" || strScene == "LogoFadeIn" || strScene == "ChooseSide" )
				return strScene == "OSLogo" ? "LogoFadeIn" : strScene;
			if( strScene == "TutorialOrderMap" )
				return "TutorialOrder";
			if( strScene.StartsWith( "Story" ) || strScene.StartsWith( "Duel" ) )
				return "Gameplay" + Side( strScene );
			if( strScene.StartsWith( "EndGame" ) )
				return strScene + "Victory";
			return strScene;
		}

		static string Side( string strScene )
		{
			return strScene.Contains( "Chaos" ) ? "Chaos" : "Order";
		}

		public static void Build( string strScene )
		{
			Console.WriteLine( "Scene " + strScene );
			Add<Game>( "Game" );
			Add<Camera>( "GUICamera" ).gameObject.AddComponent<GUICam>();
			SharedState state = Add<SharedState>( "NewSharedState" );
			state.NextStageName = FirstStage( strScene );
			if( strScene.StartsWith( "Story" ) )
			{
				// A campaign battle started directly: the side and map that the campaign map sets before loading it.
				state.NextSide = Side( strScene ) == "Chaos" ? ESide.Chaos : ESide.Order;
				state.MapNumber = int.Parse( strScene.Substring( strScene.LastIndexOf( "Map" ) + 3 ) );
			}
			foreach( string strSide in new[] { "Order", "Chaos" } )
				foreach( string strElements in ms_astrElements )
					Add( strSide + strElements, Type.GetType( strElements + ", Assembly-CSharp" ) );
			Add<TutorialElements>( "TutorialElements" );

			string strSide0 = Side( strScene );
			if( strScene == "Intro" )
			{
				Add<IntroVideo>( "IntroVideo" ).strNextStageName = "OSLogo";
				Add<OSLogo>( "OSLogo" ).m_type = Fade.Type.FadeIn;
			}
			else if( strScene == "OSLogo" || strScene == "LogoFadeIn" || strScene == "ChooseSide" )
			{
				Add<OSLogo>( "OSLogo" ).m_type = Fade.Type.FadeOut;
				SplashScreen splash = Add<SplashScreen>( "LogoFadeIn" );
				splash.m_type = SplashScreen.EType.OnlyFadeIn;
				splash.m_strStageName = "LogoFadeOut";
				Add<ChooseSide>( "ChooseSide" );
			}
			else if( strScene.StartsWith( "CampaignMap" ) )
			{
				AddSplashFadeOut( strScene );
				Add<CampaignMap>( strScene );
			}
			else if( strScene.StartsWith( "EndGame" ) )
			{
				Add<EndGame>( strScene + "Victory" );
				Add<EndGame>( strScene + "Defeat" );
				Add<EndCampaignScreen>( "EndCampaignScreen" + strSide0 );
			}
			else
			{
				if( strScene == "TutorialOrderMap" )
					AddSplashFadeOut( "TutorialOrder" );
				BuildBattleObjects( Add<Battle>( FirstStage( strScene ) ) );
			}
		}

		static void AddSplashFadeOut( string strNextStage )
		{
			SplashScreen splash = Add<SplashScreen>( "LogoFadeOut" );
			splash.m_type = SplashScreen.EType.OnlyFadeOut;
			splash.m_strStageName = strNextStage;
		}

		static void BuildBattleObjects( Battle battle )
		{
			Add<ValidMarketplaceItems>( "Marketplace" ).m_validItemsArray = Enum.GetValues( typeof( EMarketplaceItem ) ).Cast<EMarketplaceItem>().Where( e => e >= 0 && e < EMarketplaceItem.MAX ).ToArray();
			Add<InitialSettings>( "InitialSettings" );
			Add<Camera>( "Main Camera" ).gameObject.tag = "MainCamera";
			Add<Light>( "Directional Light" );
			Add<Light>( "WarriorsLight" );
			Add<ParticleSystem>( "Souls" );
			Add<ParticleSystem>( "SpellGlowParticles" );

			battle.m_prfbBuildingPlaceOrder = LevelObjPrefab( ELevelObj.BuildingPlace, ESide.Order, null );
			battle.m_prfbBuildingPlaceChaos = LevelObjPrefab( ELevelObj.BuildingPlace, ESide.Chaos, null );
			battle.m_prfbOrderLevelObjs = Enum.GetNames( typeof( EOrderLevelObjModels ) ).Where( s => s != "Unknown" ).Select( s => LevelObjPrefab( Enum.Parse<ELevelObj>( s.Split( '_' )[0] ), ESide.Order, battle.m_prfbBuildingPlaceOrder ) ).ToArray();
			battle.m_prfbChaosLevelObjs = Enum.GetNames( typeof( EChaosLevelObjModels ) ).Where( s => s != "Unknown" ).Select( s => LevelObjPrefab( Enum.Parse<ELevelObj>( s.Split( '_' )[0] ), ESide.Chaos, battle.m_prfbBuildingPlaceChaos ) ).ToArray();

			// The level objects of a map: each side's main building, a tower and free building places.
			LevelObj( ELevelObj.Castle, ESide.Order, -22, 0, battle.m_prfbBuildingPlaceOrder );
			LevelObj( ELevelObj.GuardTower, ESide.Order, -14, 6, battle.m_prfbBuildingPlaceOrder );
			LevelObj( ELevelObj.MainCamp, ESide.Chaos, 22, 0, battle.m_prfbBuildingPlaceChaos );
			LevelObj( ELevelObj.ScoutTower, ESide.Chaos, 14, -6, battle.m_prfbBuildingPlaceChaos );
			for( int n = 0; n < 3; ++n )
			{
				LevelObj( ELevelObj.BuildingPlace, ESide.Order, -16, -10 + n * 8, null );
				LevelObj( ELevelObj.BuildingPlace, ESide.Chaos, 16, -8 + n * 8, null );
			}
		}

		static GameObject LevelObjPrefab( ELevelObj eLevelObj, ESide eSide, GameObject prfbReplace )
		{
			GameObject go = Placeholders.Prefab( eSide + eLevelObj.ToString() );
			LevelObjData data = go.AddComponent<LevelObjData>();
			data.m_levelObj = eLevelObj;
			data.m_side = eSide;
			data.m_destructable = eLevelObj != ELevelObj.BuildingPlace;
			data.m_prfbReplaceOnDestruction = prfbReplace;
			return go;
		}

		static void LevelObj( ELevelObj eLevelObj, ESide eSide, float fX, float fZ, GameObject prfbReplace )
		{
			GameObject go = LevelObjPrefab( eLevelObj, eSide, prfbReplace );
			go.tag = "LevelObj";
			go.transform.position = new Vector3( fX, 0, fZ );
		}

		static T Add<T>( string strName ) where T : Component
		{
			return (T)Add( strName, typeof( T ) );
		}

		static Component Add( string strName, Type type )
		{
			return Placeholders.Fill( new GameObject( strName ).AddComponent( type ) );
		}
	}
}
