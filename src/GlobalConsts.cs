/*
 * Holds the game's tuning values, grouped by area in nested static classes under Global.Consts,
 * the second part of the partial class Global. Most are readonly FixedPoint fields, so gameplay
 * math with them stays in fixed point. Plain const int, float and double values hold counts,
 * prices, limits and some timings, and Color, Rect and Vector2 fields hold look and layout. Only
 * the two action server ports depend on anything outside this code: they are read once, from
 * environment variables. Every other value is fixed here, and MultiplayerMovieFrames is the one
 * computed from another constant.
 */
using System;
using UnityEngine;

public static partial class Global
{
	/// <summary>
	/// The game's tuning values. Durations are in seconds, distances in battle map units (metres),
	/// screen sizes in pixels of the 800x480 design screen, volumes and alphas 0..1, battle prices
	/// in the battle resources, shop prices in gold or diamonds.
	/// </summary>
	public static class Consts
	{
		public const string Version = "1.0.0";
		/// <summary>
		/// Set to true, it makes ClientConnectionUDP.ReceiveLoop log each exception it catches;
		/// while false, that loop only sleeps and retries.
		/// </summary>
		public const bool DetailedLogs = false;
		/// <summary>
		/// Seconds: 1800 is 30 minutes.
		/// </summary>
		public const int CheckForRewardsAndUpdatesCooldown = 1800;
		/// <summary>
		/// A double in seconds: 86400 is one day.
		/// </summary>
		public const double NewVersionAvailableMessageCooldown = 86400;
		/// <summary>
		/// A float literal turned into FixedPoint by an implicit conversion; every readonly
		/// FixedPoint here written with an f suffix is made the same way, and those without one
		/// come from int literals.
		/// </summary>
		public static readonly FixedPoint DefaultBrightnessBoost = 0.2f;
		public static readonly FixedPoint SplashScreenDelay = 2;

		public static class ActionServer
		{
			/// The ports come from the settings ACTION_SERVER_PORT_UDP / ACTION_SERVER_PORT_TCP.
			public static readonly int PortUDP = GetPortSetting( "ACTION_SERVER_PORT_UDP", 7777 );
			/// <summary>
			/// Parsed by GetPortSetting below; with neither variable set, UDP uses 7777 and TCP
			/// 7778.
			/// </summary>
			public static readonly int PortTCP = GetPortSetting( "ACTION_SERVER_PORT_TCP", 7778 );
			/// <summary>
			/// A count of tries, not a duration.
			/// </summary>
			public const int NumberOfConnectionAttempts = 3;
			public const float GetActionServerInfoDelay = 1f;
			public const float DelayToRequestAgainActionServerInfo = 2f;
			public const float TimeSinceLastPingToRestartConnection = 15f;
			public const float ForcedDelayToRestartConnection = 20f;
			public const float LockCancelDuration = 3f;
			public const float MaxDelayToSendPing = 1f;
			/// <summary>
			/// ClientConnectionUDP.BlockToReadLine disconnects once more than 10 s pass with no
			/// datagram received. With a Ping each second while waiting, that is about ten missed
			/// pings in a row.
			/// </summary>
			public const float MaxTimeBetweenPings = 10f;
			public const float UDPResendMultiplierForFragmentedMessages = 0.5f;
			public const float UDPResendMultiplierForSmallMessages = 0.25f;
			// The reserve is the buffered duel time (s) kept back; the mults scale the physics step
			// (below 1 plays faster, above 1 slower).
			public const float ReservedMovieTimeLimit = 1f;
			public const float LowMovieReserveTimeMult = 1.5f;
			public const float IncreaseReservedMovieTimeMult = 0.5f;
			public const float DecreaseReservedMovieTimeMult = 0.1f;
			/// <summary>
			/// By the rule in the comment above, 2 is the slowest setting and 0.5 the fastest: the
			/// one halves play speed and the other doubles it.
			/// </summary>
			public const float MinPhysicsSpeedTimeMult = 2f;
			public const float MaxPhysicsSpeedTimeMult = 0.5f;
			public const float MaxPhysicsSpeedAtTime = 2f;

			static int GetPortSetting( string strName, int nDefault )
			{
				int nPort;
				// An unset variable reads as null, which TryParse rejects, so the default is used;
				// so is any text that is not an integer. For example, ACTION_SERVER_PORT_TCP=9000
				// makes PortTCP 9000.
				return int.TryParse( Environment.GetEnvironmentVariable( strName ), out nPort ) ? nPort : nDefault;
			}
		}

		public static class MainServerCommunications
		{
			/// <summary>
			/// The same '\n' that ConnectionTCP ends each line with.
			/// </summary>
			public const string MessagesSeparator = "\n";
		}

		public static class Multiplayer
		{
			public static class GlobalGame
			{
				/// <summary>
				/// Seconds, as a FixedPoint.
				/// </summary>
				public static readonly FixedPoint DelayBeforeLocationRefreshRetry = 10;
				/// <summary>
				/// Five minutes as a TimeSpan, for comparing with DateTime differences rather than
				/// with the FixedPoint seconds used elsewhere.
				/// </summary>
				public static readonly TimeSpan ScoreDataCachingDuration = TimeSpan.FromMinutes( 5 );
			}
		}

		public static class Audio
		{
			public static readonly FixedPoint GameplayMusicOverlapDuration = 10;

			public static class Volume
			{
				public static readonly FixedPoint DefaultMasterMusic = 1;
				public static readonly FixedPoint DefaultMasterSound = 1;
				public static readonly FixedPoint DefaultMusic = 0.7f;
				public static readonly FixedPoint DefaultPauseMusic = 0.5f;
				public static readonly FixedPoint DefaultTutorialMusic = 0.35f;
				public static readonly FixedPoint BuildingFireEffects = 0.5f;
				public static readonly FixedPoint BuildingDamageEffectsMin = 0.3f;
				/// <summary>
				/// The damage effect volume spans 0.3 to 1, and the damage values beside it span 5
				/// to 40.
				/// </summary>
				public static readonly FixedPoint BuildingDamageEffectsMax = 1;
				public static readonly FixedPoint BuildingDamageForEffectsMin = 5;
				public static readonly FixedPoint BuildingDamageForEffectsMax = 40;
				public static readonly FixedPoint WarriorHitEffectsWeak = 0.35f;
				public static readonly FixedPoint WarriorHitEffectsMedium = 0.6f;
				public static readonly FixedPoint WarriorHitEffectsLaud = 0.9f;
			}
		}

		public static class Battle
		{
			/// <summary>
			/// Equal to one Time.DayTimeDuration of 60 s.
			/// </summary>
			public static readonly FixedPoint SignificantBattleDuration = 60;

			public static class AI
			{
				public static class Improver
				{
					/// <summary>
					/// Degrees: a 30-degree step gives 12 directions around a full circle.
					/// </summary>
					public static readonly FixedPoint EnchantProbingAngleStepDeg = 30;
					public static readonly FixedPoint IndecisivenessValue = 1;
					public static readonly FixedPoint ReduceEnchantRange = 1;
				}

				public static class Tactician
				{
					public static readonly FixedPoint InitialDelay = 10;
					/// <summary>
					/// Seconds: Min and Max bound a range of 1 to 3 s, after the 10 s InitialDelay
					/// above.
					/// </summary>
					public static readonly FixedPoint ActionDelayMin = 1;
					public static readonly FixedPoint ActionDelayMax = 3;
					// Health fractions (0..1).
					public static readonly FixedPoint DamageDoneToRetreatLow = 0.3f;
					/// <summary>
					/// Low, Default and High run 0.3, 0.5 and 0.7, 0.2 apart.
					/// </summary>
					public static readonly FixedPoint DamageDoneToRetreatDefault = 0.5f;
					public static readonly FixedPoint DamageDoneToRetreatHigh = 0.7f;
					/// <summary>
					/// Both are health fractions by the comment above: 0.3 of a 3000 HP Castle is
					/// 900 HP, and 0.8 of a 100 HP Knight is 80 HP.
					/// </summary>
					public static readonly FixedPoint HomeLowOnHP = 0.3f;
					public static readonly FixedPoint MinHPForHealthyWarrior = 0.8f;
				}
			}

			public static class Camera
			{
				/// <summary>
				/// Rect takes x, y, width and height, so this spans x from -30 to 30 and y from -25
				/// to 25, centred on the origin.
				/// </summary>
				public static readonly Rect CameraBordersLowZoom = new Rect( -30, -25, 60, 50 );
				/// <summary>
				/// Spans x from -18 to 18 and y from -14 to 14, inside the low zoom borders above.
				/// </summary>
				public static readonly Rect CameraBordersHighZoom = new Rect( -18, -14, 36, 28 );
				public const float DistanceToLookAtMin = 10f;
				public const float DistanceToLookAtMax = 40f;
				/// <summary>
				/// Both zoom distances, 18 and 32, lie within the DistanceToLookAt range of 10 to
				/// 40.
				/// </summary>
				public const float ZoomDistance1 = 18f;
				public const float ZoomDistance2 = 32f;
				/// <summary>
				/// Radians: 0.65 to 1.05 is about 37 to 60 degrees.
				/// </summary>
				public const float ZoomMinAngleRad = 0.65f;
				public const float ZoomMaxAngleRad = 1.05f;
				public const float ZoomAcceleration = 0.5f;
				public const float MouseWheelMoveMult = 1f;
				public const float MoveSpeedAvg = 20f;
				public const float ZoomSpeedAvg = 300f;
				public const float RotationSpeedAvg = 90f;
				public static readonly FixedPoint GUINearFadeEnd = 11;	// above DistanceToLookAtMin, or the GUI never hides for a close-up
				/// <summary>
				/// With GUINearFadeEnd at 11, the near fade spans 3 map units. The far fade below
				/// spans 12, from 36 to 48.
				/// </summary>
				public static readonly FixedPoint GUINearFadeStart = 14;
				public static readonly FixedPoint GUIFarFadeStart = 36;
				public static readonly FixedPoint GUIFarFadeEnd = 48;
				public static readonly FixedPoint InertialMovementUpdateFrequency = 30;
				public static readonly FixedPoint MouseWheelZoomTime = 0.2f;
				public static readonly FixedPoint SlowZoomInTime = 0.6f;
				public static readonly FixedPoint SlowZoomOutTime = 0.6f;
				/// <summary>
				/// Seconds between two taps.
				/// </summary>
				public static readonly FixedPoint TimeBetweenTapsForReset = 0.4f;
				public static readonly FixedPoint MoveToLookAtMainBuildingInTheEndTime = 2;
			}

			public static class Difficulty
			{
				/// <summary>
				/// Hit strength spans 0 to 1.
				/// </summary>
				public static readonly FixedPoint WarriorHitStrengthMin = 0;
				public static readonly FixedPoint WarriorHitStrengthMax = 1;
			}

			/// Enemy strength (0..1) on the first (Early) and last (Late) campaign map.
			public static class DifficultyMods
			{
				/// <summary>
				/// On each difficulty, the Late value is 0.15 above the Early one, and Hard's Late
				/// value of 0.55 equals Unfair's Early value.
				/// </summary>
				public static readonly FixedPoint OrderEarlyEasy = 0.2f;
				public static readonly FixedPoint OrderLateEasy = 0.35f;
				public static readonly FixedPoint OrderEarlyHard = 0.4f;
				public static readonly FixedPoint OrderLateHard = 0.55f;
				public static readonly FixedPoint OrderEarlyUnfair = 0.55f;
				public static readonly FixedPoint OrderLateUnfair = 0.7f;
				/// <summary>
				/// Chaos repeats the six Order values exactly.
				/// </summary>
				public static readonly FixedPoint ChaosEarlyEasy = 0.2f;
				public static readonly FixedPoint ChaosLateEasy = 0.35f;
				public static readonly FixedPoint ChaosEarlyHard = 0.4f;
				public static readonly FixedPoint ChaosLateHard = 0.55f;
				public static readonly FixedPoint ChaosEarlyUnfair = 0.55f;
				public static readonly FixedPoint ChaosLateUnfair = 0.7f;
				public static readonly FixedPoint BossLevelDifficultyAdd = 0.1f;
				public static readonly FixedPoint ImpossibleDifficultyAdd = 0.15f;
			}

			public static class Enchantments
			{
				public static class Cost
				{
					/// <summary>
					/// The same eight names recur in Duration and Range below, with Range 5 map
					/// units for all of them.
					/// </summary>
					public const int Armour = 20;
					public const int Repair = 15;
					public const int Explosives = 25;
					public const int DoubleEffort = 20;
					public const int PatchUp = 15;
					public const int Fear = 20;
					public const int Overwork = 20;
					public const int Spikes = 25;
				}

				public static class Duration
				{
					/// <summary>
					/// Seconds each enchantment lasts.
					/// </summary>
					public static readonly FixedPoint Armour = 20;
					public static readonly FixedPoint Repair = 15;
					public static readonly FixedPoint Explosives = 20;
					public static readonly FixedPoint DoubleEffort = 20;
					public static readonly FixedPoint PatchUp = 15;
					public static readonly FixedPoint Fear = 15;
					public static readonly FixedPoint Overwork = 20;
					public static readonly FixedPoint Spikes = 20;
				}

				public static class Range
				{
					public static readonly FixedPoint Armour = 5;
					public static readonly FixedPoint Repair = 5;
					public static readonly FixedPoint Explosives = 5;
					public static readonly FixedPoint DoubleEffort = 5;
					public static readonly FixedPoint PatchUp = 5;
					public static readonly FixedPoint Fear = 5;
					public static readonly FixedPoint Overwork = 5;
					public static readonly FixedPoint Spikes = 5;
				}

				public static class Effect
				{
					public static readonly FixedPoint Armour = 0.5f;
					// Shares of max health per second.
					public static readonly FixedPoint RepairNormal = 0.03f;
					/// <summary>
					/// Over the 15 s of Duration.Repair, 0.03 per second adds up to 0.45 of max
					/// health. The castle's 0.015 adds up to 0.225, which is 675 of HP.Castle's
					/// 3000.
					/// </summary>
					public static readonly FixedPoint RepairCastle = 0.015f;
					public static readonly FixedPoint PatchUpNormal = 0.03f;
					public static readonly FixedPoint PatchUpMainCamp = 0.015f;
					public static readonly FixedPoint OverworkDamageMult = 0.01f;
					/// <summary>
					/// 1.5 times the damage, and with the radius 1.25 times larger the area is
					/// 1.25² = 1.5625 times larger.
					/// </summary>
					public static readonly FixedPoint ExplosivesDamageMult = 1.5f;
					public static readonly FixedPoint ExplosivesRadiusMult = 1.25f;
					/// <summary>
					/// Overwork is the stronger of the two: construction speed ×3 against ×2, and
					/// reload ×0.4 against ×0.5. A 1.5 s Castle reload becomes 0.6 s or 0.75 s.
					/// </summary>
					public static readonly FixedPoint DoubleEffortConstructionSpeedMult = 2;
					public static readonly FixedPoint DoubleEffortReloadMult = 0.5f;
					public static readonly FixedPoint DoubleEffortTimeMult = 0.5f;
					public static readonly FixedPoint OverworkConstructionSpeedMult = 3;
					public static readonly FixedPoint OverworkReloadMult = 0.4f;
					public static readonly FixedPoint OverworkEffortTimeMult = 0.4f;
					public static readonly FixedPoint Fear = 0.5f;
					public static readonly FixedPoint SpikesDamageToWarriorsMult = 0.5f;
					public static readonly FixedPoint SpikesDamageToBuildingMult = 0.75f;
				}
			}

			/// Resource packs bought with diamonds during a battle.
			public static class InGamePurchases
			{
				/// <summary>
				/// In diamonds, like the packs below.
				/// </summary>
				public const int SpellEnablePrice = 20;
				public const int SpellTryPrice = 5;
				public static readonly FixedPoint TryPriceMultiplier = 0.3f;

				public static class OrderFood
				{
					/// <summary>
					/// The bigger pack is the better value: 150 / 5 = 30 units per diamond, against
					/// 450 / 12 = 37.5.
					/// </summary>
					public const int Price1 = 5;
					public const int Units1 = 150;
					public const int Price2 = 12;
					public const int Units2 = 450;
				}

				public static class ChaosFood
				{
					/// <summary>
					/// Same prices and units as OrderFood.
					/// </summary>
					public const int Price1 = 5;
					public const int Units1 = 150;
					public const int Price2 = 12;
					public const int Units2 = 450;
				}

				public static class Faith
				{
					/// <summary>
					/// 40 / 5 = 8 units per diamond, and 120 / 12 = 10 for the bigger pack; Rage
					/// below uses the same numbers.
					/// </summary>
					public const int Price1 = 5;
					public const int Units1 = 40;
					public const int Price2 = 12;
					public const int Units2 = 120;
				}

				public static class Rage
				{
					public const int Price1 = 5;
					public const int Units1 = 40;
					public const int Price2 = 12;
					public const int Units2 = 120;
				}
			}

			public static class LevelObjs
			{
				/// <summary>
				/// A count of level objects per side.
				/// </summary>
				public const int MaxCountPerSide = 30;
				public static readonly FixedPoint DefaultRadius = 2;
				/// <summary>
				/// Map units; both sides' largest building radius is 2.5, above DefaultRadius 2.
				/// </summary>
				public static readonly FixedPoint MaxOrderBuildingRadius = 2.5f;
				public static readonly FixedPoint MaxChaosBuildingRadius = 2.5f;
				public static readonly FixedPoint PosZ = 0;
				public static readonly FixedPoint SpawnHealthMult = 0.1f;
				public static readonly FixedPoint CollapseMult = 0.5f;
				public static readonly FixedPoint CollapsedScaleUp = 0.2f;
				public static readonly FixedPoint CollapsedScaleSides = 1.2f;
				public static readonly FixedPoint NoSellAfterHitTime = 3;
				/// <summary>
				/// A multiplier: 0.5 of Cost.Cottage's 100 is 50.
				/// </summary>
				public static readonly FixedPoint SellMult = 0.5f;
				public static readonly FixedPoint FoodOnDestructionCostMult = 0.25f;
				public static readonly FixedPoint OrderFaithOnDestructionCostMult = 0.1f;
				// A hit sets reload and production back by (add + damage) / max health * mult seconds.
				public static readonly FixedPoint ProductivityPenaltyDamageAdd = 10;
				/// <summary>
				/// Example: a 30-damage hit on a 600 HP Cottage gives (10 + 30) / 600 × 10 ≈ 0.67
				/// s.
				/// </summary>
				public static readonly FixedPoint ProductivityPenaltyMult = 10;

				public static class BuildTime
				{
					/// <summary>
					/// Seconds; the longest builds are CanonTower and PoisonTower at 15 s.
					/// </summary>
					public static readonly FixedPoint Default = 10;
					public static readonly FixedPoint BuildingPlace = 2;
					public static readonly FixedPoint Cottage = 10;
					public static readonly FixedPoint Temple = 12;
					public static readonly FixedPoint GuardTower = 12;
					public static readonly FixedPoint CanonTower = 15;
					public static readonly FixedPoint Slaughterhouse = 10;
					public static readonly FixedPoint SlavesCage = 12;
					public static readonly FixedPoint ScoutTower = 12;
					public static readonly FixedPoint PoisonTower = 15;
				}

				public static class Colour
				{
					/// <summary>
					/// Color with three arguments has alpha 1, so collapsed buildings are drawn
					/// opaque.
					/// </summary>
					public static readonly Color Collapsed = new Color( 0.3f, 0.3f, 0.3f );
					public static readonly Color Damage = new Color( 1f, 0.4f, 0.4f );
				}

				/// Order buildings cost OrderFood, Chaos buildings ChaosFood.
				public static class Cost
				{
					/// <summary>
					/// Castle and MainCamp cost the same 400, and Cottage and Slaughterhouse the
					/// same 100.
					/// </summary>
					public const int Castle = 400;
					public const int Cottage = 100;
					public const int Temple = 150;
					public const int GuardTower = 150;
					public const int CannonTower = 250;
					public const int MainCamp = 400;
					public const int Slaughterhouse = 100;
					public const int SlavesCage = 150;
					public const int ScoutTower = 140;
					public const int PoisonTower = 230;
				}

				public static class Damage
				{
					public static class Shake
					{
						/// <summary>
						/// Seconds of shaking.
						/// </summary>
						public static readonly FixedPoint DamageShakeDuration = 0.5f;
						/// <summary>
						/// Damage shakes range from 0.05 to 0.2; a death's 0.3 lies above that
						/// range.
						/// </summary>
						public static readonly FixedPoint DamageShakeStrengthMin = 0.05f;
						public static readonly FixedPoint DamageShakeStrengthMax = 0.2f;
						public static readonly FixedPoint DeathShakeStrength = 0.3f;
					}
				}

				public static class HP
				{
					/// <summary>
					/// Castle and MainCamp, at 3000, have five times a Cottage's 600.
					/// </summary>
					public static readonly FixedPoint Default = 600;
					public static readonly FixedPoint Prop = 300;
					public static readonly FixedPoint Castle = 3000;
					public static readonly FixedPoint Cottage = 600;
					public static readonly FixedPoint Temple = 700;
					public static readonly FixedPoint GuardTower = 900;
					public static readonly FixedPoint CannonTower = 1000;
					public static readonly FixedPoint MainCamp = 3000;
					public static readonly FixedPoint Slaughterhouse = 600;
					public static readonly FixedPoint SlavesCage = 700;
					public static readonly FixedPoint ScoutTower = 800;
					public static readonly FixedPoint PoisonTower = 900;
				}

				public static class Height
				{
					/// <summary>
					/// Map units; the Castle is the tallest at 8.
					/// </summary>
					public static readonly FixedPoint Default = 4;
					public static readonly FixedPoint BuildingPlace = 0.5f;
					public static readonly FixedPoint Castle = 8;
					public static readonly FixedPoint Cottage = 3.5f;
					public static readonly FixedPoint Temple = 5;
					public static readonly FixedPoint GuardTower = 7;
					public static readonly FixedPoint CannonTower = 6;
					public static readonly FixedPoint MainCamp = 7;
					public static readonly FixedPoint Slaughterhouse = 3.5f;
					public static readonly FixedPoint SlavesCage = 3;
					public static readonly FixedPoint ScoutTower = 7;
					public static readonly FixedPoint PoisonTower = 6;
				}

				public static class LevelUp
				{
					/// <summary>
					/// Three levels mean two level-ups. At a DamageMult of 1.3 each, damage grows
					/// to 1.3 × 1.3 = 1.69 times, and health likewise.
					/// </summary>
					public const int LevelCap = 3;
					public static readonly FixedPoint ProductionAdd = 0.5f;
					public static readonly FixedPoint DamageMult = 1.3f;
					public static readonly FixedPoint HealthMaxMult = 1.3f;
					public static readonly FixedPoint ScaleMult = 1.1f;
					/// <summary>
					/// Map units.
					/// </summary>
					public static readonly FixedPoint IconDropDistance = 1.5f;
				}

				public static class Production
				{
					public static readonly FixedPoint DamageSlowDownMax = 2;
					public static readonly FixedPoint VisualBounceMaxBase = 0.05f;
					public static readonly FixedPoint VisualBounceMaxHeightMult = 0.02f;
					public static readonly FixedPoint VisualBounceTime = 0.5f;

					/// Amounts made per production cycle.
					public static class OrderFood
					{
						/// <summary>
						/// With ResourceProductionTime below, a Castle makes 10 every 4 s and a
						/// Cottage 15 every 6 s: both come to 2.5 per second.
						/// </summary>
						public static readonly FixedPoint Castle = 10;
						public static readonly FixedPoint Cottage = 15;
					}

					public static class ChaosFood
					{
						/// <summary>
						/// MainCamp makes 10 every 4 s, which is 2.5 per second; Slaughterhouse
						/// makes 10 every 6 s, about 1.67 per second.
						/// </summary>
						public static readonly FixedPoint MainCamp = 10;
						public static readonly FixedPoint Slaughterhouse = 10;
					}

					public static class Faith
					{
						/// <summary>
						/// 6 every 6 s: one Faith per second.
						/// </summary>
						public static readonly FixedPoint Temple = 6;
					}

					public static class Rage
					{
						/// <summary>
						/// 3 Rage per cycle without a prisoner; with one, the multiplier of 3 makes
						/// it 9.
						/// </summary>
						public static readonly FixedPoint SlavesCageNoPrisoner = 3;
						public static readonly FixedPoint SlavesCageWithPrisonerMult = 3;
					}

					public static class ResourceProductionTime
					{
						/// <summary>
						/// Seconds per production cycle.
						/// </summary>
						public static readonly FixedPoint Castle = 4;
						public static readonly FixedPoint Cottage = 6;
						public static readonly FixedPoint Temple = 6;
						public static readonly FixedPoint MainCamp = 4;
						public static readonly FixedPoint Slaughterhouse = 6;
						public static readonly FixedPoint SlavesCage = 6;
					}
				}

				/// Times count down to the end of the build: raise below RaiseToTime, jump below JumpToTime.
				public static class Spawning
				{
					/// <summary>
					/// So the last 1.2 s of a build raise the building, and within those the last
					/// 0.6 s make it jump.
					/// </summary>
					public static readonly FixedPoint RaiseToTime = 1.2f;
					public static readonly FixedPoint JumpToTime = 0.6f;
					public static readonly FixedPoint RaiseScaleUpMult = 0.6f;
					public static readonly FixedPoint RaiseScaleSidesMult = 1.2f;
					public static readonly FixedPoint JumpHeight = 1;
					public static readonly FixedPoint BounceMax = 0.1f;
				}

				public static class Weapons
				{
					public static readonly FixedPoint AimingTimeMax = 0.3f;
					/// <summary>
					/// A 1.5 s Castle reload becomes 1.2 s at the best daytime and 1.875 s at the
					/// worst.
					/// </summary>
					public static readonly FixedPoint BestDaytimeReloadMult = 0.8f;
					public static readonly FixedPoint WorstDaytimeReloadMult = 1.25f;
					public static readonly FixedPoint DamageSlowDownReloadMax = 1.5f;
					public static readonly FixedPoint SlavesCageTortureDelay = 1;
					/// <summary>
					/// Within 2 map units of where a cannon ball lands, half damage: a 30 hit gives
					/// 15 around it.
					/// </summary>
					public static readonly FixedPoint CannonBallSplashDamageDistance = 2;
					public static readonly FixedPoint CannonBallSplashDamageMult = 0.5f;

					public static class Damage
					{
						/// <summary>
						/// Min and Max bound each tower's damage. A CannonTower deals 20 to 30
						/// every 3 s (about 6.7 to 10 per second); a Castle deals 10 to 16 every
						/// 1.5 s (6.7 to 10.7 per second).
						/// </summary>
						public static readonly FixedPoint CastleMin = 10;
						public static readonly FixedPoint CastleMax = 16;
						public static readonly FixedPoint GuardTowerMin = 8;
						public static readonly FixedPoint GuardTowerMax = 14;
						public static readonly FixedPoint CannonTowerMin = 20;
						public static readonly FixedPoint CannonTowerMax = 30;
						public static readonly FixedPoint MainCampMin = 10;
						public static readonly FixedPoint MainCampMax = 16;
						public static readonly FixedPoint ScoutTowerMin = 6;
						public static readonly FixedPoint ScoutTowerMax = 10;
						public static readonly FixedPoint PoisonTowerMin = 3;
						public static readonly FixedPoint PoisonTowerMax = 6;
						// Shares of the prisoner's max health per second.
						public static readonly FixedPoint SlavesCageMin = 0.02f;
						/// <summary>
						/// Against a 100 HP Knight, 0.02 to 0.05 is 2 to 5 HP per second.
						/// </summary>
						public static readonly FixedPoint SlavesCageMax = 0.05f;
					}

					public static class ProjectileSpeed
					{
						/// <summary>
						/// Map units per second: at 20, a shot crosses the Castle's Range of 9 in
						/// 0.45 s.
						/// </summary>
						public static readonly FixedPoint Castle = 20;
						public static readonly FixedPoint GuardTower = 20;
						public static readonly FixedPoint CannonTower = 12;
						public static readonly FixedPoint MainCamp = 20;
						public static readonly FixedPoint ScoutTower = 22;
						public static readonly FixedPoint PoisonTower = 16;
					}

					public static class Range
					{
						/// <summary>
						/// Map units; ScoutTower reaches farthest at 11 and PoisonTower shortest at
						/// 8.
						/// </summary>
						public static readonly FixedPoint Castle = 9;
						public static readonly FixedPoint GuardTower = 9;
						public static readonly FixedPoint CannonTower = 10;
						public static readonly FixedPoint MainCamp = 9;
						public static readonly FixedPoint ScoutTower = 11;
						public static readonly FixedPoint PoisonTower = 8;
					}

					public static class ReloadTime
					{
						/// <summary>
						/// Seconds between shots; RapidReload's 0.3 s is far below every tower's
						/// entry.
						/// </summary>
						public static readonly FixedPoint Castle = 1.5f;
						public static readonly FixedPoint GuardTower = 1.2f;
						public static readonly FixedPoint CannonTower = 3;
						public static readonly FixedPoint MainCamp = 1.5f;
						public static readonly FixedPoint ScoutTower = 1;
						public static readonly FixedPoint PoisonTower = 2;
						public static readonly FixedPoint RapidReload = 0.3f;
					}
				}
			}

			public static class Marketplace
			{
				/// <summary>
				/// Five items per side: three buildings and two warriors each, led by Order's
				/// Castle and Chaos's MainCamp.
				/// </summary>
				public static readonly EMarketplaceItem[] OrderDefaultItems = { EMarketplaceItem.Building_Castle, EMarketplaceItem.Building_Cottage, EMarketplaceItem.Building_GuardTower, EMarketplaceItem.Warrior_Mercenary, EMarketplaceItem.Warrior_Knight };
				public static readonly EMarketplaceItem[] ChaosDefaultItems = { EMarketplaceItem.Building_MainCamp, EMarketplaceItem.Building_Butchery, EMarketplaceItem.Building_ScoutTower, EMarketplaceItem.Warrior_Goblin, EMarketplaceItem.Warrior_Orc };
				public static readonly FixedPoint AutoScrollUpdateFrequency = 30;
				public static readonly FixedPoint PanelScrollAddY = 40;
				/// <summary>
				/// An alpha from 0 to 1.
				/// </summary>
				public static readonly FixedPoint PurchaseItemAlpha = 0.6f;
			}

			public static class Missions
			{
				/// <summary>
				/// The Easy, Hard and Unfair counts of 1, 2 and 3 never exceed MissionsPerBattle.
				/// </summary>
				public const int MissionsPerBattle = 3;
				public const int EasyMissions = 1;
				public const int HardMissions = 2;
				public const int UnfairMissions = 3;
				/// In battle days.
				public const int DestroyFastMissionTimer = 3;
			}

			public static class OtherObjects
			{
				public static class BuildingPlace
				{
					public static readonly FixedPoint PosZ = 0.02f;
					public static readonly FixedPoint Scale = 1;
				}

				public static class BuildingSelectMarker
				{
					public static readonly FixedPoint PosZ = 0.05f;
					public static readonly FixedPoint Scale = 2.4f;
				}

				public static class DropTargetMarker
				{
					public static readonly FixedPoint PosZ = 0.05f;
					public static readonly FixedPoint Scale = 2;
					public static readonly FixedPoint AppearingDelay = 0.3f;
					public static readonly Color ValidColour = new Color( 0.3f, 1f, 0.3f, 0.5f );
					public static readonly Color InvalidColour = new Color( 1f, 0.25f, 0.25f, 0.5f );
				}

				public static class TargetingMarker
				{
					public static readonly FixedPoint PosZ = 0.05f;
					public static readonly FixedPoint Scale = 2.4f;
					public static readonly FixedPoint RotationSpeed = 90;
					public static readonly FixedPoint SizeAnimationDuration = 1;
					public static readonly FixedPoint SizeAnimationScale = 0.1f;
				}

				public static class TowerRangeMarker
				{
					public static readonly FixedPoint PosZ = 0.04f;
					public static readonly FixedPoint Scale = 2;
				}
			}

			public static class Particles
			{
				/// The alpha table in ProjectilesTailRenderer has 6 entries: Quads = PathPositions - 1,
				/// Vertices = 2 * PathPositions, TrianglePoints = 6 * Quads.
				public static class ProjectilesTail
				{
					/// <summary>
					/// 5 = 6 - 1, 12 = 2 × 6 and 30 = 6 × 5. Being separate constants, the other
					/// three do not follow a change to PathPositions on their own.
					/// </summary>
					public const int PathPositions = 6;
					public const int Quads = 5;
					public const int Vertices = 12;
					public const int TrianglePoints = 30;
					public static readonly FixedPoint TailStartDist = 0.1f;
					public static readonly FixedPoint TailSecondDist = 0.3f;
					public static readonly FixedPoint TailNextQuadsLen = 0.4f;
					public static readonly FixedPoint MaxAlpha = 0.8f;
					public static readonly FixedPoint BrightnessMin = 0.3f;
				}
			}

			public static class Pause
			{
				public static readonly FixedPoint PanelShowDuration = 0.4f;
				public static readonly FixedPoint PanelHideDuration = 0.3f;
			}

			public static class Physics
			{
				/// <summary>
				/// Map units per second squared.
				/// </summary>
				public static readonly FixedPoint GravityForProjectiles = 15;
				public static readonly FixedPoint TowerFireHeightMult = 0.9f;
				public static readonly FixedPoint TowerFireRadiusMult = 0.5f;
				public static readonly FixedPoint WarriorLookAtTargetUpdateDelay = 0.1f;

				public static class FixedUpdateStep
				{
					/// <summary>
					/// 0.04 s per step is 25 steps per second; a duel movie frame of two steps
					/// lasts 0.08 s, 12.5 frames per second.
					/// </summary>
					public static readonly FixedPoint Default = 0.04f;
					/// A duel movie frame spans two steps.
					public static readonly FixedPoint MultiplayerMovieFrames = Default * 2;
				}

				public static class WarriorHitRadiusAdd
				{
					public static readonly FixedPoint Normal = 0.2f;
					public static readonly FixedPoint Targeted = 0.5f;
				}
			}

			public static class Powerups
			{
				public static class Colour
				{
					/// <summary>
					/// Color with three arguments: alpha 1.
					/// </summary>
					public static readonly Color PotentialDropTargetOrder = new Color( 1f, 0.9f, 0.5f );
					public static readonly Color PotentialDropTargetChaos = new Color( 1f, 0.6f, 0.4f );
					public static readonly Color ActualDropTargetOrder = new Color( 1f, 1f, 0.2f );
					public static readonly Color ActualDropTargetChaos = new Color( 1f, 0.3f, 0.1f );
					public static readonly Color ForceNoEffect = new Color( 1f, 1f, 1f );
				}
			}

			public static class Resources
			{
				public static readonly FixedPoint DamageToBloodMult = 0.2f;

				public static class MaxLimit
				{
					/// <summary>
					/// Caps of 9999 and 999: four and three digits.
					/// </summary>
					public const int Production = 9999;
					public const int Divine = 999;
					public static readonly FixedPoint FlashDuration = 0.5f;
					public static readonly FixedPoint FlashMinAlpha = 0.3f;
				}
			}

			public static class Spells
			{
				public static readonly FixedPoint ApplyEffectDelay = 0.5f;

				/// Order spells cost Faith, Chaos spells Rage.
				public static class Cost
				{
					/// <summary>
					/// In Faith for Order spells and Rage for Chaos ones, by the comment above.
					/// </summary>
					public const int Heal = 20;
					public const int Sprint = 15;
					public const int Might = 30;
					public const int Duplicate = 40;
					public const int Berserker = 25;
					public const int StoneSkin = 30;
					public const int Reanimate = 40;
					public const int Invisibility = 30;
				}

				public static class Duration
				{
					/// <summary>
					/// Seconds: Heal's 5 s at 0.1 of max health per second comes to 0.5 of max
					/// health.
					/// </summary>
					public static readonly FixedPoint Heal = 5;
					public static readonly FixedPoint Sprint = 10;
					public static readonly FixedPoint Might = 15;
					public static readonly FixedPoint Duplicate = 20;
					public static readonly FixedPoint Berserker = 15;
					public static readonly FixedPoint StoneSkin = 15;
					public static readonly FixedPoint Reanimate = 20;
					public static readonly FixedPoint Invisibility = 10;
				}

				public static class Range
				{
					/// <summary>
					/// Map units; Heal and Reanimate reach 5 and the rest 4.
					/// </summary>
					public static readonly FixedPoint Heal = 5;
					public static readonly FixedPoint Sprint = 4;
					public static readonly FixedPoint Might = 4;
					public static readonly FixedPoint Duplicate = 4;
					public static readonly FixedPoint Berserker = 4;
					public static readonly FixedPoint StoneSkin = 4;
					public static readonly FixedPoint Reanimate = 5;
					public static readonly FixedPoint Invisibility = 4;
				}

				public static class Effect
				{
					/// Share of max health healed per second.
					public static readonly FixedPoint Heal = 0.1f;
					/// Added to the run speed.
					public static readonly FixedPoint SprintRunSpeedMult = 1.5f;
					public static readonly FixedPoint SprintTowerDamageMult = 0.5f;
					/// Share of max health a duplicate loses per second.
					public static readonly FixedPoint DuplicateHeathLoss = 0.05f;
					public static readonly FixedPoint MightRunSpeedMult = 1.1f;
					public static readonly FixedPoint MightAttackSpeedMult = 1.2f;
					/// <summary>
					/// Might deals 1.5 times damage and takes 0.7 times; Berserker deals the same
					/// 1.5 times but takes 1.3 times.
					/// </summary>
					public static readonly FixedPoint MightDamageDealtMult = 1.5f;
					public static readonly FixedPoint MightDamageReceivedMult = 0.7f;
					public static readonly FixedPoint MightScaleMult = 1.25f;
					public static readonly FixedPoint MightMassMult = 1.5f;
					public static readonly FixedPoint BerserkerRunSpeedMult = 1.3f;
					public static readonly FixedPoint BerserkerAttackSpeedMult = 1.5f;
					public static readonly FixedPoint BerserkerDamageDealtMult = 1.5f;
					public static readonly FixedPoint BerserkerDamageReceivedMult = 1.3f;
					public static readonly FixedPoint StoneSkinRunSpeedMult = 0.7f;
					public static readonly FixedPoint StoneSkinAttackSpeedMult = 0.8f;
					public static readonly FixedPoint StoneSkinDamageDealtMult = 0.8f;
					/// <summary>
					/// StoneSkin takes 0.3 of incoming damage, the lowest DamageReceived multiplier
					/// here.
					/// </summary>
					public static readonly FixedPoint StoneSkinDamageReceivedMult = 0.3f;
					public static readonly FixedPoint StoneSkinScaleMult = 1.1f;
					public static readonly FixedPoint StoneSkinMassMult = 2;
					public static readonly FixedPoint ReanimateRunSpeedMult = 0.8f;
					public static readonly FixedPoint ReanimateAttackSpeedMult = 0.8f;
					public static readonly FixedPoint ReanimateDamageMult = 0.7f;
				}

				public static class Glow
				{
					/// <summary>
					/// Color32 channels are bytes from 0 to 255, so an alpha of 255 is opaque.
					/// </summary>
					public static readonly Color32 OrderColour = new Color32( 255, 230, 120, 255 );
					public static readonly Color32 ChaosColour = new Color32( 255, 70, 30, 255 );
					public static readonly FixedPoint PosZ = 0.1f;
					public static readonly FixedPoint RotationSpeed = 90;
					/// <summary>
					/// Scale grows from 0.5 to 1 and alpha from 0.2 to 0.8.
					/// </summary>
					public static readonly FixedPoint ScaleStart = 0.5f;
					public static readonly FixedPoint ScaleFinish = 1;
					public static readonly FixedPoint AlphaStart = 0.2f;
					public static readonly FixedPoint AlphaFinish = 0.8f;
					public static readonly FixedPoint SineShiftIntensity = 2;
					public static readonly FixedPoint CoreAlphaSineIntensity = 0.3f;
					public static readonly FixedPoint FinalAlphaMult = 0.8f;
					public static readonly FixedPoint FinalScaleMult = 3;
					public static readonly FixedPoint SineIntensityScaleMult = 0.2f;
					public static readonly FixedPoint AlphaPulseImportance = 0.4f;
				}
			}

			public static class StartBonuses
			{
				public static class Easy
				{
					/// <summary>
					/// Easy gives twice Hard's bonus: 100 against 50 food and 10 against 5
					/// spiritual.
					/// </summary>
					public const int PlayerFoodBonus = 100;
					public const int PlayerSpiritualBonus = 10;
				}

				public static class Hard
				{
					public const int PlayerFoodBonus = 50;
					public const int PlayerSpiritualBonus = 5;
				}

				public static class Better
				{
					/// <summary>
					/// Better costs 10 diamonds for 150 food and 20 Faith or Rage.
					/// </summary>
					public const int PriceDiamonds = 10;
					public const int OrderFood = 150;
					public const int Faith = 20;
					public const int ChaosFood = 150;
					public const int Rage = 20;
				}

				public static class Best
				{
					/// <summary>
					/// Best costs 25 diamonds, 2.5 times Better's price, for twice the food, 2.5
					/// times the Faith or Rage, and three warriors.
					/// </summary>
					public const int PriceDiamonds = 25;
					public const int OrderFood = 300;
					public const int Faith = 50;
					public const int ChaosFood = 300;
					public const int Rage = 50;
					public const int Knights = 3;
					public const int Orcs = 3;
				}

				/// The enemy's extra start on Impossible; the per-map part grows with the map number.
				public static class Impossible
				{
					public const int Knights = 4;
					public const int Orcs = 4;
					public const int OrderFoodStart = 200;
					/// <summary>
					/// Per map, food grows by 20, a tenth of its start of 200; Faith and Rage grow
					/// by 3 on a start of 20.
					/// </summary>
					public const int OrderFoodPerMap = 20;
					public const int FaithStart = 20;
					public const int FaithPerMap = 3;
					public const int ChaosFoodStart = 200;
					public const int ChaosFoodPerMap = 20;
					public const int RageStart = 20;
					public const int RagePerMap = 3;
				}
			}

			public static class SuperchargedOffer
			{
				/// <summary>
				/// Diamonds.
				/// </summary>
				public const int CostDiamonds = 30;
			}

			public static class Targeting
			{
				public static readonly FixedPoint RegularTargetSelectionWeight = 1;
				/// <summary>
				/// Auto-selected targets weigh half as much as regular ones.
				/// </summary>
				public static readonly FixedPoint AutoTargetSelectionWeight = 0.5f;
			}

			public static class Time
			{
				/// <summary>
				/// Four day times of 60 s each make a 240 s battle day, so
				/// Missions.DestroyFastMissionTimer's 3 days are 720 s.
				/// </summary>
				public const int DayTimesPerDay = 4;
				public const EDayTime DefaultDayTime = EDayTime.Morning;
				public static readonly FixedPoint DayTimeDuration = 60;
				public static readonly FixedPoint CombatEffectivenessLow = 0.3f;
				public static readonly FixedPoint CombatEffectivenessHigh = 0.7f;
				public static readonly FixedPoint TopLevelCombatEffectivenessMult = 0.5f;
			}

			public static class Warriors
			{
				/// <summary>
				/// Four levels mean three level-ups, the cube in the 1.1³ of Height.Max.
				/// </summary>
				public const int LevelCap = 4;
				public const int MaxWarriorsAttackOneWarrior = 3;
				/// Health healed per heal tick while waiting at home.
				public const float AllWarriorsHealHP = 5f;
				/// <summary>
				/// Seconds between heal ticks.
				/// </summary>
				public static readonly FixedPoint AllWarriorsHealDelay = 1;
				public static readonly FixedPoint HealOnSpawn = 0.2f;
				public static readonly FixedPoint SpawnDelay = 0.5f;
				public static readonly FixedPoint CloseToTargetDistanceMult = 1.2f;
				public static readonly FixedPoint MaxHitDistanceMult = 1.6f;
				public static readonly FixedPoint MaxSplashDamageDistanceMult = 3;
				public static readonly FixedPoint EnemyWarriorSightRangeAdd = 2;
				/// <summary>
				/// Map units: 8, or 10 with EnemyWarriorSightRangeAdd.
				/// </summary>
				public static readonly FixedPoint EnemyWarriorSightRangeNormal = 8;
				public static readonly FixedPoint StuckCheckDelay = 1;
				public static readonly FixedPoint NoStuckDistanceMult = 0.1f;
				public static readonly FixedPoint PushForceEffectMult = 5;
				public static readonly FixedPoint NormalPushImpulseMult = 1;
				public static readonly FixedPoint OnDeathPushImpulseMult = 4;
				public static readonly FixedPoint RetreatDamageMult = 0.5f;
				public static readonly FixedPoint AttackType2Chance = 0.5f;
				public static readonly FixedPoint DeathType2Chance = 0.5f;
				/// <summary>
				/// Seconds.
				/// </summary>
				public static readonly FixedPoint DyingDuration = 4;
				public static readonly FixedPoint DescentToGraveDuration = 1.5f;
				public static readonly FixedPoint ReleaseSoulDelay = 1;
				public static readonly FixedPoint GettingColderAfterDeathDuration = 3;
				public static readonly FixedPoint GraveDepth = 1;
				public static readonly FixedPoint DeathReleaseAnimationSpeed = 1;
				public static readonly FixedPoint WoundedRunSpeedSlowest = 0.6f;
				/// <summary>
				/// Run and attack speeds drop below 1 at the worst daytime and rise above 1 at the
				/// best; damage taken runs the other way, 1.2 at the worst and 0.8 at the best.
				/// </summary>
				public static readonly FixedPoint RunSpeedWorstTimeMult = 0.85f;
				public static readonly FixedPoint RunSpeedBestTimeMult = 1.15f;
				public static readonly FixedPoint AttackSpeedWorstTimeMult = 0.8f;
				public static readonly FixedPoint AttackSpeedBestTimeMult = 1.2f;
				public static readonly FixedPoint TakeDamageWorstTimeMult = 1.2f;
				public static readonly FixedPoint TakeDamageBestTimeMult = 0.8f;
				public static readonly FixedPoint ScaleWorstTimeMult = 0.95f;
				public static readonly FixedPoint ScaleBestTimeMult = 1.05f;
				public static readonly FixedPoint ScaleLeftPow = 2;
				// Poison is counted in shares of max health taken per tick.
				public static readonly FixedPoint PoisonPerDartDamage = 0.04f;
				/// <summary>
				/// For a 100 HP Knight, the 0.04 per-dart share above is 4 HP.
				/// </summary>
				public static readonly FixedPoint PoisonDamageLost = 0.01f;
				public static readonly FixedPoint ApplyPoisonDamageDelay = 1;
				public static readonly FixedPoint PoisonRunSpeedMult = 0.6f;
				public static readonly FixedPoint PoisonSlowDownStrengthPow = 0.5f;
				public static readonly FixedPoint PoisonedBlinkingDuration = 0.5f;
				/// <summary>
				/// Color with three arguments: alpha 1.
				/// </summary>
				public static readonly Color PoisonedColourLight = new Color( 0.7f, 1f, 0.5f );
				public static readonly Color PoisonedColourDark = new Color( 0.3f, 0.6f, 0.2f );
				public static readonly Color BerserkerColour = new Color( 1f, 0.55f, 0.5f );
				public static readonly Color BlackOutBodyColour = new Color( 0.1f, 0.1f, 0.1f );

				/// Order warriors cost OrderFood (ChiefPaladin Faith), Chaos warriors ChaosFood
				/// (SuperMutant Rage).
				public static class Cost
				{
					/// <summary>
					/// The cheapest is Goblin at 35 and the dearest Paladin at 120. The two chiefs
					/// cost 100, paid in Faith or Rage.
					/// </summary>
					public const int Mercenary = 40;
					public const int Knight = 70;
					public const int Paladin = 120;
					public const int ChiefPaladin = 100;
					public const int Goblin = 35;
					public const int Orc = 65;
					public const int Mutant = 115;
					public const int SuperMutant = 100;
				}

				public static class HP
				{
					/// <summary>
					/// The chiefs, ChiefPaladin at 400 and SuperMutant at 420, have about 2.5 times
					/// a Paladin's or Mutant's health.
					/// </summary>
					public static readonly FixedPoint Mercenary = 60;
					public static readonly FixedPoint Knight = 100;
					public static readonly FixedPoint Paladin = 160;
					public static readonly FixedPoint ChiefPaladin = 400;
					public static readonly FixedPoint Goblin = 50;
					public static readonly FixedPoint Orc = 110;
					public static readonly FixedPoint Mutant = 170;
					public static readonly FixedPoint SuperMutant = 420;
				}

				public static class Speed
				{
					/// <summary>
					/// Map units per second.
					/// </summary>
					public static readonly FixedPoint Mercenary = 2.6f;
					public static readonly FixedPoint Knight = 2.3f;
					public static readonly FixedPoint Paladin = 2;
					public static readonly FixedPoint ChiefPaladin = 2.1f;
					public static readonly FixedPoint Goblin = 2.9f;
					public static readonly FixedPoint Orc = 2.4f;
					public static readonly FixedPoint Mutant = 1.9f;
					public static readonly FixedPoint SuperMutant = 2;
					/// <summary>
					/// Equal to Goblin's 2.9, the fastest entry above.
					/// </summary>
					public static readonly FixedPoint MAX = 2.9f;
				}

				public static class Radius
				{
					/// <summary>
					/// Map units.
					/// </summary>
					public static readonly FixedPoint Mercenary = 0.45f;
					public static readonly FixedPoint Knight = 0.5f;
					public static readonly FixedPoint Paladin = 0.55f;
					public static readonly FixedPoint ChiefPaladin = 0.7f;
					public static readonly FixedPoint Goblin = 0.4f;
					public static readonly FixedPoint Orc = 0.55f;
					public static readonly FixedPoint Mutant = 0.6f;
					public static readonly FixedPoint SuperMutant = 0.75f;
				}

				public static class Height
				{
					/// <summary>
					/// Map units.
					/// </summary>
					public static readonly FixedPoint Mercenary = 1.8f;
					public static readonly FixedPoint Knight = 1.9f;
					public static readonly FixedPoint Paladin = 2;
					public static readonly FixedPoint ChiefPaladin = 2.5f;
					public static readonly FixedPoint Goblin = 1.4f;
					public static readonly FixedPoint Orc = 2;
					public static readonly FixedPoint Mutant = 2.2f;
					public static readonly FixedPoint SuperMutant = 2.8f;
					/// The tallest height at the level cap (2.8 * 1.1^3).
					public static readonly FixedPoint Max = 3.75f;
				}

				public static class Scale
				{
					/// <summary>
					/// Multipliers of the model size; Goblin is the smallest at 0.85.
					/// </summary>
					public static readonly FixedPoint Mercenary = 1;
					public static readonly FixedPoint Knight = 1;
					public static readonly FixedPoint Paladin = 1.05f;
					public static readonly FixedPoint ChiefPaladin = 1.25f;
					public static readonly FixedPoint Goblin = 0.85f;
					public static readonly FixedPoint Orc = 1;
					public static readonly FixedPoint Mutant = 1.1f;
					public static readonly FixedPoint SuperMutant = 1.25f;
				}

				public static class Mass
				{
					public static readonly FixedPoint Mercenary = 70;
					public static readonly FixedPoint Knight = 90;
					public static readonly FixedPoint Paladin = 110;
					public static readonly FixedPoint ChiefPaladin = 150;
					public static readonly FixedPoint Goblin = 50;
					public static readonly FixedPoint Orc = 100;
					public static readonly FixedPoint Mutant = 130;
					public static readonly FixedPoint SuperMutant = 170;
				}

				public static class ResurrectTime
				{
					/// <summary>
					/// Seconds; there are no entries for ChiefPaladin or SuperMutant.
					/// </summary>
					public static readonly FixedPoint Mercenary = 8;
					public static readonly FixedPoint Knight = 12;
					public static readonly FixedPoint Paladin = 16;
					public static readonly FixedPoint Goblin = 7;
					public static readonly FixedPoint Orc = 12;
					public static readonly FixedPoint Mutant = 16;
				}

				/// Experience is damage dealt.
				public static class LevelUpExperience
				{
					public const int Default = 150;
					public const int Mercenary = 60;
					/// <summary>
					/// A Knight needs 100 damage dealt: at 10 to 16 per hit, that takes 7 to 10
					/// hits.
					/// </summary>
					public const int Knight = 100;
					public const int Paladin = 150;
					public const int Goblin = 50;
					public const int Orc = 100;
					public const int Mutant = 150;
				}

				public static class LevelUp
				{
					/// <summary>
					/// Over the three level-ups, health grows 1.2³ = 1.728 times and damage 1.15³ ≈
					/// 1.52 times.
					/// </summary>
					public static readonly FixedPoint HealthMaxMult = 1.2f;
					public static readonly FixedPoint DamageMult = 1.15f;
					public static readonly FixedPoint AttackSpeedMult = 1.1f;
					public static readonly FixedPoint RunSpeedMult = 1.05f;
					public static readonly FixedPoint ScaleMult = 1.1f;
					public static readonly FixedPoint ExperienceMaxMult = 1.5f;
					public static readonly FixedPoint DeathRewardMult = 1.5f;
					public static readonly FixedPoint ResurrectTimeMult = 1.2f;
				}

				/// ChaosFood for the Chaos side when an Order warrior dies.
				public static class ChaosFoodOnKill
				{
					public const int Mercenary = 5;
					/// <summary>
					/// A dead Knight gives Chaos 10 ChaosFood, a seventh of its Cost of 70.
					/// </summary>
					public const int Knight = 10;
					public const int Paladin = 15;
					public const int Default = 20;
				}

				/// OrderFood and Faith for the Order side when a Chaos warrior dies.
				public static class OrderFoodOnKill
				{
					/// <summary>
					/// A dead Goblin gives Order 4 OrderFood here, plus 2 Faith from FaithOnKill.
					/// </summary>
					public const int Goblin = 4;
					public const int Orc = 8;
					public const int Mutant = 12;
					public const int Default = 16;
				}

				public static class FaithOnKill
				{
					public const int Goblin = 2;
					public const int Orc = 4;
					public const int Mutant = 6;
					public const int Default = 10;
				}

				public static class LookForEnemyWarriors
				{
					public static readonly FixedPoint WhenTargetingBuilding = 0.5f;
					public static readonly FixedPoint WhenTargetingWarrior = 1;
				}

				public static class Souls
				{
					/// <summary>
					/// Map units.
					/// </summary>
					public static readonly FixedPoint CloseToTargetDist = 3;
					public static readonly FixedPoint AvgFlyingSpeed = 6;
					public static readonly FixedPoint OrderSoulSpeedMult = 1;
					public static readonly FixedPoint ChaosSoulSpeedMult = 1;
					public static readonly FixedPoint MainBuildingLevelUpSpeedMult = 1.2f;
					public static readonly FixedPoint FlyingAccelerationEffect = 0.5f;
					public static readonly FixedPoint FlyingHeightMin = 2;
					/// <summary>
					/// Souls fly between 2 and 5 map units high.
					/// </summary>
					public static readonly FixedPoint FlyingHeightMax = 5;
					public static readonly FixedPoint FlyingUpDuration = 1;
					public static readonly FixedPoint PosUpdateDelay = 0.05f;
					public static readonly FixedPoint SizeUpdateDelay = 0.1f;
					public static readonly FixedPoint ScalePhase1Duration = 1.3f;
					public static readonly FixedPoint ScalePhase2Duration = 0.9f;
					public static readonly FixedPoint ScalePulsingScaleMin = 0.8f;
					/// <summary>
					/// The pulse runs from 0.8 to 1.2 of the soul's scale.
					/// </summary>
					public static readonly FixedPoint ScalePulsingScaleMax = 1.2f;
					public static readonly FixedPoint ShakeDurationMin = 0.3f;
					public static readonly FixedPoint ShakeDurationMax = 0.8f;
					public static readonly FixedPoint ShakeAmplitudeMin = 0.05f;
					public static readonly FixedPoint ShakeAmplitudeMax = 0.15f;

					public static class UpdateDelay
					{
						/// <summary>
						/// Seconds.
						/// </summary>
						public static readonly FixedPoint Default = 0.2f;
						public static readonly FixedPoint Combat = 0.1f;
						public static readonly FixedPoint Attack = 0.05f;
						public static readonly FixedPoint BackToDefault = 2;
					}
				}

				public static class Specials
				{
					public static readonly FixedPoint OrcDashTime = 1;
					/// <summary>
					/// A 1 s dash at double speed: an Orc at 2.4 covers 4.8 map units.
					/// </summary>
					public static readonly FixedPoint OrcDashSpeedMult = 2;
					public static readonly FixedPoint MutantsSplashDamageMult = 0.5f;
					public static readonly FixedPoint PaladinsExtraDamageToBuildingsMult = 1.5f;
					public static readonly FixedPoint SuperWarriorsAttackMainBuildingDamageMult = 2;
				}

				public static class Weapons
				{
					/// <summary>
					/// 15% of hits are rare, and a rare hit does double damage.
					/// </summary>
					public static readonly FixedPoint RareHitProbability = 0.15f;
					public static readonly FixedPoint RareHitDamageMult = 2;
					public static readonly FixedPoint AttackSpeedMultHealthWorst = 0.7f;
					public static readonly FixedPoint AttackSpeedMultHealthBest = 1;

					public static class Damage
					{
						/// <summary>
						/// Each warrior's pair bounds its damage. Order and Chaos counterparts are
						/// close: Knight 10 to 16 against Orc 11 to 17.
						/// </summary>
						public static readonly FixedPoint MercenaryMin = 6;
						public static readonly FixedPoint MercenaryMax = 10;
						public static readonly FixedPoint KnightMin = 10;
						public static readonly FixedPoint KnightMax = 16;
						public static readonly FixedPoint PaladinMin = 14;
						public static readonly FixedPoint PaladinMax = 22;
						public static readonly FixedPoint ChiefPaladinMin = 30;
						public static readonly FixedPoint ChiefPaladinMax = 45;
						public static readonly FixedPoint GoblinMin = 5;
						public static readonly FixedPoint GoblinMax = 9;
						public static readonly FixedPoint OrcMin = 11;
						public static readonly FixedPoint OrcMax = 17;
						public static readonly FixedPoint MutantMin = 15;
						public static readonly FixedPoint MutantMax = 23;
						public static readonly FixedPoint SuperMutantMin = 32;
						public static readonly FixedPoint SuperMutantMax = 48;
					}

					public static class NormalAttackDuration1
					{
						/// <summary>
						/// Seconds per swing.
						/// </summary>
						public static readonly FixedPoint Mercenary = 1;
						public static readonly FixedPoint Knight = 1.1f;
						public static readonly FixedPoint Paladin = 1.3f;
						public static readonly FixedPoint ChiefPaladin = 1.4f;
						public static readonly FixedPoint Goblin = 0.9f;
						public static readonly FixedPoint Orc = 1.1f;
						public static readonly FixedPoint Mutant = 1.4f;
						public static readonly FixedPoint SuperMutant = 1.5f;
					}

					public static class NormalAttackDuration2
					{
						public static readonly FixedPoint Mercenary = 1.1f;
						public static readonly FixedPoint Knight = 1.2f;
						public static readonly FixedPoint Paladin = 1.4f;
						public static readonly FixedPoint ChiefPaladin = 1.5f;
						public static readonly FixedPoint Goblin = 1;
						public static readonly FixedPoint Orc = 1.2f;
						public static readonly FixedPoint Mutant = 1.5f;
						public static readonly FixedPoint SuperMutant = 1.6f;
					}

					public static class RareAttackDuration
					{
						public static readonly FixedPoint Mercenary = 1.6f;
						public static readonly FixedPoint Knight = 1.8f;
						public static readonly FixedPoint Paladin = 2;
						public static readonly FixedPoint ChiefPaladin = 2.2f;
						public static readonly FixedPoint Goblin = 1.5f;
						public static readonly FixedPoint Orc = 1.8f;
						public static readonly FixedPoint Mutant = 2.2f;
						public static readonly FixedPoint SuperMutant = 2.4f;
					}

					/// Phases (0..1) of the swing at which a hit lands; the ...2 values are second hits.
					public static class NormalHitAtPhase1
					{
						public static readonly FixedPoint Mercenary = 0.5f;
						/// <summary>
						/// A Knight's hit at phase 0.5 of its 1.1 s swing lands 0.55 s in.
						/// </summary>
						public static readonly FixedPoint Knight = 0.5f;
						public static readonly FixedPoint Paladin = 0.55f;
						public static readonly FixedPoint ChiefPaladin = 0.55f;
						public static readonly FixedPoint Goblin = 0.45f;
						public static readonly FixedPoint Orc = 0.4f;
						public static readonly FixedPoint Orc2 = 0.75f;
						public static readonly FixedPoint Mutant = 0.4f;
						public static readonly FixedPoint Mutant2 = 0.75f;
						public static readonly FixedPoint SuperMutant = 0.4f;
						public static readonly FixedPoint SuperMutant2 = 0.75f;
					}

					public static class NormalHitAtPhase2
					{
						public static readonly FixedPoint Mercenary = 0.5f;
						public static readonly FixedPoint Knight = 0.4f;
						public static readonly FixedPoint Knight2 = 0.75f;
						public static readonly FixedPoint Paladin = 0.55f;
						public static readonly FixedPoint ChiefPaladin = 0.55f;
						public static readonly FixedPoint Goblin = 0.45f;
						public static readonly FixedPoint Orc = 0.5f;
						public static readonly FixedPoint Mutant = 0.55f;
						public static readonly FixedPoint SuperMutant = 0.55f;
					}

					public static class RareHitAtPhase
					{
						/// <summary>
						/// Goblin2 at 0.8 is a second hit within the same rare swing.
						/// </summary>
						public static readonly FixedPoint Mercenary = 0.6f;
						public static readonly FixedPoint Knight = 0.6f;
						public static readonly FixedPoint Paladin = 0.65f;
						public static readonly FixedPoint ChiefPaladin = 0.65f;
						public static readonly FixedPoint Goblin = 0.45f;
						public static readonly FixedPoint Goblin2 = 0.8f;
						public static readonly FixedPoint Orc = 0.6f;
						public static readonly FixedPoint Mutant = 0.65f;
						public static readonly FixedPoint SuperMutant = 0.65f;
					}
				}
			}
		}

		public static class Campaign
		{
			/// <summary>
			/// Per map.
			/// </summary>
			public const int MaxStars = 3;
			public const int MaxPowerups = 8;
			public static readonly FixedPoint ServerTimeCheckPeriod = 5;

			/// The campaign map picture; sizes and positions in design pixels.
			public static class BattleMap
			{
				/// Each side's missions cover maps 0..19 (MapMissionsFactory); Order's map shows one marker more.
				public const int Count = 20;
				/// <summary>
				/// Indices 0 to 19 cover Count's 20 maps.
				/// </summary>
				public const int FirstMapIndex = 0;
				public const int LastMapIndex = 19;
				public static readonly FixedPoint Width = 1920;
				public static readonly FixedPoint Height = 1200;
				/// <summary>
				/// Half of Width and Height: 960 = 1920 / 2 and 600 = 1200 / 2.
				/// </summary>
				public static readonly Vector2 MapOffset = new Vector2( 960, 600 );
				public static readonly Color LightColor = new Color( 1f, 1f, 1f );
				public static readonly Color DimmedColor = new Color( 0.45f, 0.45f, 0.45f );
				public static readonly FixedPoint DimmingDuration = 0.3f;
				public static readonly FixedPoint LightingUpDuration = 0.3f;

				public static class Spline
				{
					public const int FragmentsCount = 50;
					/// <summary>
					/// Design pixels between dots.
					/// </summary>
					public static readonly FixedPoint DotSpacing = 20;
				}

				public static class Zoom
				{
					/// <summary>
					/// The zoom ranges from 0.6 to 1.5 times.
					/// </summary>
					public static readonly FixedPoint Min = 0.6f;
					public static readonly FixedPoint Max = 1.5f;
					public static readonly FixedPoint MouseWheelMult = 1;
				}
			}

			public static class Buttons
			{
				public static readonly FixedPoint ShowDuration = 0.3f;
				public static readonly FixedPoint HideDuration = 0.3f;
			}

			public static class CurrencyBox
			{
				public const int StarsLimit = 63;
				/// <summary>
				/// The sensitive area is 1.2 times as wide and 1.5 times as tall as the box.
				/// </summary>
				public static readonly FixedPoint SensitivityAreaWidthMult = 1.2f;
				public static readonly FixedPoint SensitivityAreaHeightMult = 1.5f;
				public static readonly FixedPoint ValueChangeUpAnimationDuration = 1;
				public static readonly FixedPoint ValueChangeDownAnimationDuration = 0.5f;

				public static class Buttons
				{
					public static class MaxScale
					{
						public static readonly FixedPoint Default = 1.15f;
						public static readonly FixedPoint Upgrades = 1.2f;
					}
				}
			}

			public static class MissionsPanel
			{
				public static readonly FixedPoint LockedMissionAlpha = 0.4f;
				public static readonly FixedPoint MissionDescriptionFontScale = 0.8f;
				public static readonly FixedPoint RewardFontScale = 0.9f;
			}

			public static class Panel
			{
				public static readonly FixedPoint ShowDurationNormal = 0.4f;
				public static readonly FixedPoint ShowDurationFast = 0.2f;
				public static readonly FixedPoint HideDuration = 0.3f;
			}

			public static class PowerupsPanel
			{
				/// <summary>
				/// Eight positions, one for each of MaxPowerups: two rows of four, x from -225 to
				/// 225 in steps of 150, at y -55 and 65.
				/// </summary>
				public static readonly Vector2[] PowerupsPos = { new Vector2( -225, -55 ), new Vector2( -75, -55 ), new Vector2( 75, -55 ), new Vector2( 225, -55 ), new Vector2( -225, 65 ), new Vector2( -75, 65 ), new Vector2( 75, 65 ), new Vector2( 225, 65 ) };
				public static readonly FixedPoint GoldIconScale = 0.6f;
				public static readonly FixedPoint GoldTextScale = 0.8f;
				public static readonly FixedPoint SpellTextScale = 0.8f;
				public static readonly FixedPoint SpellTextMaxWidth = 300;
				public static readonly FixedPoint StarsRequiredTextScale = 0.8f;
			}

			/// Bundles from the biggest to the smallest; a first purchase (Special) gives double.
			public static class PurchasePanel
			{
				/// <summary>
				/// Each array below lines up with this one by index: entry 0 is the biggest bundle
				/// in every one of them.
				/// </summary>
				public static readonly int[] GoldOptions = { 1000000, 475000, 185000, 91000, 44500, 16500 };
				/// <summary>
				/// The same numbers as GoldOptions, grouped by thousands with commas.
				/// </summary>
				public static readonly string[] GoldTexts = { "1,000,000", "475,000", "185,000", "91,000", "44,500", "16,500" };
				public static readonly string[] GoldSpecialTexts = { "2,000,000", "950,000", "370,000", "182,000", "89,000", "33,000" };
				/// <summary>
				/// About 12 diamonds per USD for the biggest bundle (1200 / 99.99) and about 10 for
				/// the smallest (20 / 1.99).
				/// </summary>
				public static readonly int[] DiamondOptions = { 1200, 580, 224, 110, 54, 20 };
				public static readonly string[] DiamondTexts = { "1,200", "580", "224", "110", "54", "20" };
				public static readonly string[] DiamondSpecialTexts = { "2,400", "1,160", "448", "220", "108", "40" };
				public static readonly float[] PricesUSD = { 99.99f, 49.99f, 19.99f, 9.99f, 4.99f, 1.99f };
				public static readonly float[] PricesHKD = { 788f, 388f, 158f, 78f, 38f, 15f };
			}

			public static class ShopButton
			{
				public static class Shining
				{
					/// <summary>
					/// Seconds: of each 4 s cycle, 1 s is ShiningTime.
					/// </summary>
					public static readonly FixedPoint TotalAnimationTime = 4;
					public static readonly FixedPoint ShiningTime = 1;
					public static readonly FixedPoint Angle = 0.8f;
					public static readonly FixedPoint RadiusMult = 0.8f;
				}
			}

			public static class TapHere
			{
				public static readonly FixedPoint ShowDuration = 0.3f;
				public static readonly FixedPoint HideDuration = 0.3f;
				public static readonly FixedPoint FlashDuration = 1;
			}
		}

		/// Days 1..4 give gold, day 5 diamonds.
		public static class DailyRewards
		{
			public const int DayCount = 5;
			/// <summary>
			/// The comment above gives diamonds on day 5, and 4 here names that fifth day, so these
			/// day numbers start at 0.
			/// </summary>
			public const int DiamondsDayNum = 4;
			/// <summary>
			/// The four gold days add up to 11,000 gold.
			/// </summary>
			public const int DayOneGold = 1000;
			public const int DayTwoGold = 2000;
			public const int DayThreeGold = 3000;
			public const int DayFourGold = 5000;
			public const int DayFiveDiamonds = 5;
		}

		public static class Fade
		{
			public static class Colours
			{
				/// <summary>
				/// Dark tints; Color with three arguments has alpha 1.
				/// </summary>
				public static readonly Color Order = new Color( 0.1f, 0.07f, 0.03f );
				public static readonly Color Chaos = new Color( 0.08f, 0f, 0f );
				public static readonly Color Neutral = new Color( 0f, 0f, 0f );
			}

			public static class FadeInTime
			{
				public static readonly FixedPoint Default = 0.5f;
				public static readonly FixedPoint SplashScreen = 1;
				public static readonly FixedPoint FastSplashScreen = 0.3f;
			}

			public static class FadeOutTime
			{
				public static readonly FixedPoint Default = 0.5f;
				public static readonly FixedPoint SplashScreen = 1;
				public static readonly FixedPoint FastSplashScreen = 0.3f;
			}

			public static class MusicFadeInTime
			{
				public static readonly FixedPoint Default = 1;
			}

			public static class MusicFadeOutTime
			{
				public static readonly FixedPoint Default = 0.5f;
			}

			public static class LoadingScreen
			{
				/// <summary>
				/// A fraction, so 0.3 means 30%.
				/// </summary>
				public static readonly FixedPoint ImageFadePercentage = 0.3f;
			}
		}

		public static class Input
		{
			/// <summary>
			/// Design pixels.
			/// </summary>
			public static readonly FixedPoint CriticalVerticalDist = 40;
			public const float SnapMoveMult = 0.5f;
		}

		public static class OneTimeOffers
		{
			/// <summary>
			/// A count of diamonds.
			/// </summary>
			public const int DiamondMinCountToTriggerOffer = 5;
			public const int RewardDiamonds = 100;
			public const float PriceUSD = 0.99f;
		}

		public static class Shop
		{
			public static readonly FixedPoint FadeAlpha = 0.4f;
			public static readonly FixedPoint NavigationDotSpacing = 20;
			public static readonly FixedPoint StatsSelectorWidthMult = 1.1f;

			public static class Panel
			{
				/// <summary>
				/// 240 is half of the 480-pixel design height.
				/// </summary>
				public static readonly FixedPoint FinalPosY = 240;
			}
		}

		public static class SocialBonuses
		{
			/// <summary>
			/// Both logins give the same 5000 gold and 5 diamonds.
			/// </summary>
			public const int FacebookLoginGold = 5000;
			public const int FacebookLoginDiamonds = 5;
			public const int TwitterLoginGold = 5000;
			public const int TwitterLoginDiamonds = 5;
			public static readonly FixedPoint IconsScale = 0.6f;
			public static readonly FixedPoint LoginPanelCloseTime = 2;
		}

		public static class Story
		{
			public static class Letters
			{
				public static class SpawnDelay
				{
					/// <summary>
					/// Seconds before each letter appears: a comma's 0.3 s equals six ordinary
					/// letters at 0.05, and a sentence end's 0.5 s equals ten.
					/// </summary>
					public static readonly FixedPoint InitialDelay = 1;
					public static readonly FixedPoint Default = 0.05f;
					public static readonly FixedPoint Space = 0.08f;
					public static readonly FixedPoint Comma = 0.3f;
					public static readonly FixedPoint Sentence = 0.5f;
				}

				public static class FadeInDelay
				{
					public static readonly FixedPoint Default = 0.3f;
				}

				public static class FadeOutDelay
				{
					public static readonly FixedPoint Default = 0.5f;
				}

				public static class JumpDelay
				{
					public static readonly FixedPoint Default = 0.6f;
				}

				public static class BottomJumpMult
				{
					public static readonly FixedPoint Default = 0.2f;
				}

				public static class TopJumpMult
				{
					public static readonly FixedPoint Default = 0.15f;
				}
			}

			public static class TextWindow
			{
				public static class NextLineOffsetY
				{
					/// <summary>
					/// Design pixels per line: with RowsMax at 8, a full window is 8 × 32 = 256
					/// pixels tall.
					/// </summary>
					public static readonly FixedPoint Order = 32;
					public static readonly FixedPoint Chaos = 32;
				}

				public static class RowsMax
				{
					public const int Default = 8;
				}
			}
		}

		public static class SuperOfferPanel
		{
			/// <summary>
			/// The same 30 diamonds as Battle.SuperchargedOffer.CostDiamonds.
			/// </summary>
			public const int PriceDiamonds = 30;
			public const int MinMapToShowOrder = 3;
			public const int MinMapToShowChaos = 2;
			public static readonly FixedPoint MinChanceToShow = 0.7f;
		}

		public static class Tutorial
		{
			/// One angle for each count of a warrior type still housed (God.cs); 64 covers a crowded battle.
			public static readonly int[] DefaultSpawningAnglesOrder = { 0, 45, -45, 90, -90, 135, -135, 180, 20, -20, 70, -70, 110, -110, 160, -160, 10, 55, -55, 100, -100, 145, -145, 190, 30, -30, 80, -80, 120, -120, 170, -170, 5, 50, -50, 95, -95, 140, -140, 185, 25, -25, 75, -75, 115, -115, 165, -165, 15, 60, -60, 105, -105, 150, -150, 195, 35, -35, 85, -85, 125, -125, 175, -175 };
			public static readonly int[] DefaultSpawningAnglesChaos = { 180, 135, -135, 90, -90, 45, -45, 0, 160, -160, 110, -110, 70, -70, 20, -20, 190, 145, -145, 100, -100, 55, -55, 10, 170, -170, 120, -120, 80, -80, 30, -30, 185, 140, -140, 95, -95, 50, -50, 5, 165, -165, 115, -115, 75, -75, 25, -25, 195, 150, -150, 105, -105, 60, -60, 15, 175, -175, 125, -125, 85, -85, 35, -35 };
			public static readonly FixedPoint DefaultWait = 2;
			public static readonly FixedPoint TextDelayBase = 2;
			public static readonly FixedPoint TextDelayMult = 0.06f;
			public static readonly FixedPoint IgnoreClicksDuration = 0.5f;
			public static readonly FixedPoint SuggestionDelay = 5;
			/// <summary>
			/// A multiplier, not seconds.
			/// </summary>
			public static readonly FixedPoint FastFwdTimeMult = 4;
			/// <summary>
			/// Seconds: 300 is five minutes.
			/// </summary>
			public static readonly FixedPoint MechanicalTimeToComplete = 300;
			public static readonly FixedPoint BasicOverlayAlpha = 0.6f;
			public static readonly FixedPoint ContinueFlashDuration = 1.2f;
			public static readonly FixedPoint ContinueFlashMinAlpha = 0.3f;
			public static readonly FixedPoint MaxWarriorDragDistY = 250;

			public static class Arrow
			{
				public const int Count = 1;
				public static readonly FixedPoint FadeInDuration = 0.5f;
				public static readonly FixedPoint AnimationDuration = 1;
				public static readonly FixedPoint StartPhase = 0.5f;
				public static readonly FixedPoint Movement = 15;
				public static readonly FixedVector2 MovementMultiplier = new FixedVector2( 10, 10 );
			}

			public static class CinematicStrips
			{
				/// <summary>
				/// 0.12 of the screen height is 57.6 pixels on the 480-pixel design screen.
				/// </summary>
				public const float StripToScreenHeightRatio = 0.12f;
				public static readonly FixedPoint Alpha = 0.8f;
				public static readonly FixedPoint ShowDuration = 0.5f;
				public static readonly FixedPoint HideDuration = 0.5f;
				public static readonly FixedPoint ProgressBarBorderSize = 2;
			}

			public static class Demo
			{
				public static readonly FixedPoint PickDuration = 0.3f;
				public static readonly FixedPoint NormalDuration = 1.5f;
				public static readonly FixedPoint ReleaseDuration = 0.3f;
			}

			public static class Narrator
			{
				public static readonly FixedPoint FadeInDuration = 0.4f;

				public static class Scale
				{
					public static readonly FixedPoint LinearMin = 0.5f;
					public static readonly FixedPoint LinearMax = 1;
					public static readonly FixedPoint SinMult = 0.3f;
					public static readonly FixedPoint Final = 1;
				}
			}

			/// Narrator positions in design pixels.
			public static class Position
			{
				/// <summary>
				/// All at y 330, with x symmetric about 400, the middle of the 800-pixel design
				/// width: 150 and 650, 280 and 520.
				/// </summary>
				public static readonly FixedVector2 Left = new FixedVector2( 150, 330 );
				public static readonly FixedVector2 LeftCenter = new FixedVector2( 280, 330 );
				public static readonly FixedVector2 Center = new FixedVector2( 400, 330 );
				public static readonly FixedVector2 RightCenter = new FixedVector2( 520, 330 );
				public static readonly FixedVector2 Right = new FixedVector2( 650, 330 );
			}

			public static class TextBox
			{
				public static readonly FixedPoint FadeInDuration = 0.3f;
				public static readonly FixedPoint StartPhase = 0.6f;

				public static class Scale
				{
					public static readonly FixedPoint Min = 0.5f;
					public static readonly FixedPoint Final = 1;
					public static readonly FixedPoint Ratio = 0.9f;
				}
			}
		}

		public static class UI
		{
			public static class Button
			{
				/// <summary>
				/// The sensitive area is 1.3 times the button.
				/// </summary>
				public static readonly FixedPoint LargerSensitiveAreaScale = 1.3f;

				public static class DelayBeforeAppearing
				{
					public static readonly FixedPoint LoadingToPlay = 1;
				}

				public static class InitializationAnimTime
				{
					public static readonly FixedPoint Default = 0.3f;
				}

				public static class GoingDownAnimTime
				{
					public static readonly FixedPoint Default = 0.1f;
				}

				public static class NormalizationAnimTime
				{
					public static readonly FixedPoint Default = 0.15f;
				}

				public static class FinalizationAnimTime
				{
					public static readonly FixedPoint Default = 0.15f;
				}

				public static class HoldDownToSelectTime
				{
					public static readonly FixedPoint Default = 0.03f;	// at most GoingDownAnimTime, or no press ever counts
				}
			}

			public static class CountText
			{
				public static readonly FixedPoint ZoomAnimationDuration = 0.3f;

				public static class MaxZoom
				{
					public static readonly FixedPoint Default = 1.3f;
					public static readonly FixedPoint Resources = 1.5f;
				}
			}

			public static class DayNightIcons
			{
				public static readonly FixedPoint BlinkingSpeed = 1.5f;
				public static readonly FixedPoint AlphaBlinkingStrength = 0.3f;
				public static readonly FixedPoint ScaleBlinkingStrength = 0.1f;
			}

			public static class DoubleTap
			{
				/// <summary>
				/// Design pixels.
				/// </summary>
				public static readonly FixedPoint ActivationDistance = 30;
			}

			public static class Drag
			{
				/// <summary>
				/// Design pixels of movement; WaitForClickTime is in seconds.
				/// </summary>
				public static readonly FixedPoint ActivationDistance = 15;
				public static readonly FixedPoint WaitForClickTime = 0.2f;
			}

			public static class Enchantment
			{
				public static readonly FixedPoint FadeOutTime = 2;

				public static class Bar
				{
					public static readonly FixedPoint FrontAlpha = 1;
					public static readonly FixedPoint BackAlpha = 0.5f;
				}

				public static class Icon
				{
					public static readonly FixedPoint Alpha = 1;
					public static readonly FixedPoint ScreenOffsetY = 10;
				}
			}

			public static class EndGame
			{
				public const int StarCount = 3;
				public const int LowestMapNumToRateTheGame = 3;
				/// <summary>
				/// Seconds: 259200 is three days.
				/// </summary>
				public const double RateTheGameMessageCooldown = 259200;
				public static readonly FixedPoint NextFinalTextDelays = 1.5f;
				public static readonly FixedPoint DelayBeforeFinalMainMenuButton = 3;

				public static class Animations
				{
					public static readonly FixedPoint InitialDelay = 0.5f;
					public static readonly FixedPoint ShowThePanelDelay = 0.5f;
					public static readonly FixedPoint BeforeDiamondsReward = 0.5f;
					public static readonly FixedPoint GiveDiamondsDelay = 0.5f;
					public static readonly FixedPoint BeforeGoldDelay = 0.5f;
					public static readonly FixedPoint ShowGoldReward = 1.5f;
					public static readonly FixedPoint AfterGoldDelay = 1;
				}

				public static class Stars
				{
					public static readonly FixedPoint ScaleDefault = 1;
					public static readonly FixedPoint ScaleMax = 1.5f;
					public static readonly FixedPoint ScaleAnimationDuration = 0.5f;
				}
			}

			/// The victory / defeat picture at the end of a battle.
			public static class EndGameTexture
			{
				public static readonly FixedPoint ShowDelay = 1;
				/// <summary>
				/// Seconds.
				/// </summary>
				public static readonly FixedPoint TotalDuration = 4;
				public static readonly FixedPoint FadeInTime = 0.5f;
				public static readonly FixedPoint ZoomInTime = 1;
				public static readonly FixedPoint ScaleMin = 0.2f;
				public static readonly FixedPoint ScaleTargetNormal = 1;
				public static readonly FixedPoint ScaleTargetFinal = 1.2f;
				public static readonly FixedPoint ScaleBumpPhaseAt = 0.7f;
				public static readonly FixedPoint ScaleBumpStrength = 0.1f;
			}

			public static class ExperienceBar
			{
				public static readonly Color Colour = new Color( 1f, 0.85f, 0.2f );
				public static readonly FixedPoint FrontAlpha = 1;
				public static readonly FixedPoint BackAlpha = 0.5f;
				/// <summary>
				/// Design pixels.
				/// </summary>
				public static readonly FixedPoint Height = 3;
				public static readonly FixedPoint ScreenOffsetY = 4;
			}

			public static class FlyingResourcesText
			{
				public static readonly FixedPoint AnimationDuration = 1.5f;
				public static readonly FixedPoint FlyHeight = 2;
				public static readonly FixedPoint InitialLevelObjHeightMult = 1;
				public static readonly FixedPoint FadeOutPercentage = 0.3f;
				public static readonly FixedPoint ScaleBouncePercentage = 0.2f;
			}

			public static class FontColour
			{
				public static readonly Color DefaultOrder = new Color( 0.25f, 0.15f, 0.05f );
				public static readonly Color DefaultChaos = new Color( 1f, 0.9f, 0.8f );
				public static readonly Color OrderMenuInfoTextColour = new Color( 0.3f, 0.2f, 0.1f );
				public static readonly Color ChaosMenuInfoTextColour = new Color( 0.95f, 0.85f, 0.7f );
				public static readonly Color OrderPanelTitleTextColour = new Color( 0.45f, 0.25f, 0.05f );
				public static readonly Color ChaosPanelTitleTextColour = new Color( 1f, 0.6f, 0.2f );
				public static readonly Color OrderMoney = new Color( 0.35f, 0.22f, 0.08f );
				public static readonly Color OrderRealMoney = new Color( 0.1f, 0.45f, 0.1f );
				public static readonly Color ChaosRealMoney = new Color( 0.6f, 1f, 0.4f );
				public static readonly Color OrderGoldCurrency = new Color( 0.75f, 0.55f, 0.05f );
				public static readonly Color OrderGoldCurrencyDisabled = new Color( 0.5f, 0.45f, 0.35f, 0.6f );
				public static readonly Color OrderDiamondsCurrency = new Color( 0.1f, 0.5f, 0.8f );
				public static readonly Color OrderStarsCurrency = new Color( 0.85f, 0.65f, 0.05f );
				public static readonly Color OrderStarsRequired = new Color( 0.6f, 0.1f, 0.1f );
				public static readonly Color CampaignMapOrderText = new Color( 0.3f, 0.2f, 0.1f );
				public static readonly Color CantAffordOrder = new Color( 0.7f, 0.1f, 0.1f, 0.6f );
				public static readonly Color CantAffordChaos = new Color( 1f, 0.3f, 0.3f, 0.6f );
				public static readonly Color FaithResForOrder = new Color( 0.3f, 0.6f, 1f );
				public static readonly Color RageRes = new Color( 0.9f, 0.15f, 0.1f );
				public static readonly Color LevelUpOrder = new Color( 1f, 0.85f, 0.2f );
				public static readonly Color LevelUpChaos = new Color( 1f, 0.5f, 0.1f );
				public static readonly Color LimitedTimeOffer = new Color( 1f, 0.2f, 0.1f );
				public static readonly Color StoryOrderText = new Color( 0.95f, 0.85f, 0.6f );
				public static readonly Color StoryChaosText = new Color( 0.9f, 0.2f, 0.1f );
				public static readonly Color FacebookColour = new Color( 0.23f, 0.35f, 0.6f );
				public static readonly Color TwitterColour = new Color( 0.11f, 0.63f, 0.95f );
			}

			public static class GlobalGamePanel
			{
				public static readonly FixedPoint TopBottomFadeDistance = 30;
			}

			public static class GUIBar
			{
				public static readonly FixedPoint Height = 4;
			}

			public static class GUIPanels
			{
				public static readonly FixedPoint ShowTimeOrder = 0.4f;
				public static readonly FixedPoint HideTimeOrder = 0.3f;
				public static readonly FixedPoint ShowTimeChaos = 0.4f;
				public static readonly FixedPoint HideTimeChaos = 0.3f;
			}

			public static class HealthBar
			{
				public static readonly Color OrderHealthColour = new Color( 0.2f, 0.8f, 0.2f );
				public static readonly Color ChaosHealthColour = new Color( 0.9f, 0.15f, 0.1f );
				public static readonly FixedPoint FrontAlpha = 1;
				public static readonly FixedPoint BackAlpha = 0.5f;
				/// <summary>
				/// Design pixels; a level object's bar is twice a warrior's.
				/// </summary>
				public static readonly FixedPoint WarriorHealthBarWidthMax = 30;
				public static readonly FixedPoint LevelObjGUIBarWidthMax = 60;
				public static readonly FixedPoint MinimumPixelsIfAlive = 1;
			}

			/// The hint box shown while an item is held.
			public static class Helper
			{
				public static readonly FixedPoint AnimationDuration = 0.3f;
				public static readonly FixedPoint ItemHoldDuration = 0.5f;
				public static readonly FixedPoint BottomGUIHeight = 100;
				public static readonly FixedPoint SideOffset = 10;

				public static class Alpha
				{
					public static readonly FixedPoint LinearMin = 0;
					public static readonly FixedPoint LinearMax = 1;
				}

				public static class MessageBox
				{
					public static readonly FixedPoint OffsetDownIfAbove = 150;
					public static readonly FixedPoint OffsetDown = 90;
					public static readonly FixedPoint OffsetUp = -90;
				}

				public static class Scale
				{
					public static readonly FixedPoint LinearMin = 0.5f;
					public static readonly FixedPoint LinearMax = 1;
					public static readonly FixedPoint SinMult = 0.3f;
					public static readonly FixedPoint BoxFinal = 1;
					public static readonly FixedPoint OrderDescFinal = 0.8f;
				}
			}

			public static class Map
			{
				public static readonly FixedPoint CircleSensitiveAreaAdd = 1;
				public static readonly FixedPoint SphereSensitiveAreaAdd = 1;
			}

			/// The battle's item strip: item positions run 0..1 across ItemPosFromX..ItemPosToX.
			public static class Marketplace
			{
				public const float ItemPosFromX = 0f;
				/// <summary>
				/// Item positions from 0 to 1 map onto 0 to 800 pixels, the design width:
				/// ItemSpacing 0.13 is 104 pixels and ItemTypeSpacing 0.05 is 40.
				/// </summary>
				public const float ItemPosToX = 800f;
				public const float ItemSpacing = 0.13f;
				public const float ItemTypeSpacing = 0.05f;
				public const int ItemsCountMin = 20;
				/// <summary>
				/// Design pixels per second.
				/// </summary>
				public static readonly FixedPoint AutoScrollSpeed = 500;
				public static readonly FixedPoint ChaosMarketplaceHorizontalPhaseOffset = 0.05f;
				public static readonly FixedPoint GrabbedItemAlpha = 0.6f;
				public static readonly FixedPoint ItemSensitiveAreaMult = 1.2f;
				public static readonly FixedPoint ItemPicConsumedScale = 0.3f;
				public static readonly FixedPoint ShowTime = 0.3f;
				public static readonly FixedPoint HideTime = 0.3f;
				public static readonly FixedPoint ItemConsumptionTime = 0.5f;
				public static readonly FixedPoint ItemFadeOutTime = 0.3f;
				public static readonly FixedPoint ItemRespawnTime = 0.5f;

				public static class Contraction
				{
					public static class AnimationTime
					{
						public static readonly FixedPoint Order = 0.3f;
						public static readonly FixedPoint Chaos = 0.4f;
					}
				}
			}

			public static class ModelGUI
			{
				public static readonly FixedPoint MetersAboveModel = 0.5f;
				public static readonly FixedPoint PixelsBetweenElements = 2;
			}

			public static class ObjectivePanel
			{
				public static readonly FixedPoint ShowTimeOrder = 0.5f;
				public static readonly FixedPoint HideTimeOrder = 0.4f;
				public static readonly FixedPoint ExtractPhase = 0.7f;
				/// <summary>
				/// Design pixels.
				/// </summary>
				public static readonly FixedPoint MaxOffset = 200;
				public static readonly FixedPoint BumpOffset = 15;
			}

			public static class Panel
			{
				public static readonly FixedPoint TitleScale = 1.2f;
			}

			public static class Pause
			{
				public static readonly FixedPoint ShowTimeOrder = 0.4f;
				public static readonly FixedPoint HideTimeOrder = 0.3f;
				public static readonly FixedPoint ShowTimeChaos = 0.4f;
				public static readonly FixedPoint HideTimeChaos = 0.3f;
				public static readonly FixedPoint ExtractPhase = 0.7f;
				/// <summary>
				/// Design pixels.
				/// </summary>
				public static readonly FixedPoint MaxOffset = 300;
				public static readonly FixedPoint BumpOffset = 20;
			}

			public static class ReloadWeaponsBar
			{
				public static readonly Color Colour = new Color( 0.9f, 0.9f, 0.9f );
				public static readonly FixedPoint FrontAlpha = 0.8f;
				public static readonly FixedPoint BackAlpha = 0.4f;
				public static readonly FixedPoint FadeOutTime = 0.3f;
			}

			public static class ResourceProductionBar
			{
				public static readonly Color DefaultColour = new Color( 1f, 0.8f, 0.3f );
				public static readonly Color OrderResurrectColour = new Color( 0.5f, 0.8f, 1f );
				public static readonly Color ChaosResurrectColour = new Color( 0.8f, 0.3f, 1f );
				public static readonly FixedPoint FrontAlpha = 0.8f;
				public static readonly FixedPoint BackAlpha = 0.4f;
			}

			public static class Screenshot
			{
				public static readonly FixedPoint ShowDuration = 0.3f;
				public static readonly FixedPoint HideDuration = 0.3f;
				public static readonly FixedPoint FlashDuration = 0.5f;
			}

			public static class SellButton
			{
				/// <summary>
				/// Design pixels; negative is the opposite direction to the positive ScreenOffsetY
				/// values elsewhere.
				/// </summary>
				public static readonly FixedPoint ScreenOffsetY = -5;
				public static readonly FixedPoint GUIElementHeightModifier = 2;
			}

			public static class SlaveInCage
			{
				public static class Bar
				{
					public static readonly FixedPoint FrontAlpha = 1;
					public static readonly FixedPoint BackAlpha = 0.5f;
					public static readonly FixedPoint ScreenOffsetY = 6;
				}

				public static class Icon
				{
					public static readonly FixedPoint Alpha = 1;
					public static readonly FixedPoint ScreenOffsetY = 12;
				}
			}

			public static class Title
			{
				public static class ShowAnimationDuration
				{
					public static readonly FixedPoint Default = 0.5f;
				}
			}
		}
	}
}
