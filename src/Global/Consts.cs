/*
 * Holds the game's fixed tuning values, grouped by area into nested static classes: audio, battle,
 * campaign map, fades, gameplay, input, maps, shop, story, tutorial and UI. No methods are
 * declared; other code reads each value by its full path, as EndGame does with Maps.Count.Campaign
 * to spot the last campaign map, with UI.Button.InitializationAnimTime.MainMenu for its buttons'
 * entry animation and with UI.FontColour.DarkerOrder and DefaultChaos for its text. Plain numbers,
 * strings and enums are const, so their values are copied into each caller when it is compiled.
 * Colours, rectangles and arrays are static readonly fields because C# allows const only for
 * built-in simple types, strings and enums.
 */
using UnityEngine;

namespace Global
{
    /// <summary>
    /// Tuning values of the game. Times are in seconds, distances in world units (warriors are about
    /// 2 units tall), screen sizes in pixels of the 800x480 reference layout (see Stage.FixX/FixY).
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// Being const, this text is copied into every caller when the caller is compiled, so a
        /// caller built against an older copy keeps the old text until it is rebuilt.
        /// </summary>
        public const string Version = "1.0.0";

        public static class Audio
        {
            /// <summary>
            /// Five seconds, the longest time in the audio group; every volume below lies between 0
            /// and 1.
            /// </summary>
            public const float GameplayMusicOverlapDuration = 5f;

            public static class Volume
            {
                public const float DefaultMusic = 0.8f;
                /// <summary>
                /// Two Min/Max pairs sit side by side here: volumes from 0.3 to 1 and building
                /// damage from 5 to 50. In both pairs Min is below Max.
                /// </summary>
                public const float BuildingDamageEffectsMin = 0.3f;
                public const float BuildingDamageEffectsMax = 1f;
                public const float BuildingDamageForEffectsMin = 5f;
                public const float BuildingDamageForEffectsMax = 50f;
                public const float BuildingFireEffects = 0.6f;
                /// <summary>
                /// The three hit strengths step up evenly from 0.4 through 0.7 to 1, and the top
                /// one matches BuildingDamageEffectsMax.
                /// </summary>
                public const float WarriorHitEffectsWeak = 0.4f;
                public const float WarriorHitEffectsMedium = 0.7f;
                public const float WarriorHitEffectsLaud = 1f;
            }
        }

        public static class Battle
        {
            public static class Camera
            {
                /// <summary>
                /// Both zoom distances, 20 and 40 units, lie inside the 12 to 60 range set by
                /// DistanceToLookAtMin and DistanceToLookAtMax. The second is exactly twice the
                /// first.
                /// </summary>
                public const float ZoomDistance1 = 20f;
                public const float ZoomDistance2 = 40f;
                public const float DistanceToLookAtMin = 12f;
                public const float DistanceToLookAtMax = 60f;
                /// <summary>
                /// The GUI fade band runs from 45 to 60 units, and its end equals
                /// DistanceToLookAtMax. Changing only one of the two moves the end of the band away
                /// from the distance limit.
                /// </summary>
                public const float GUIFadeDistanceStart = 45f;
                public const float GUIFadeDistanceEnd = 60f;
                public const float SlowZoomInTime = 0.8f;
                public const float SlowZoomOutTime = 0.8f;
                public const float MouseWheelMoveMult = 1f;
                public const float MouseWheelZoomTime = 0.2f;
                public const float MoveSpeedAvg = 20f;
                public const float ZoomSpeedAvg = 1f;
                public const float RotationSpeedAvg = 90f;
                /// <summary>
                /// Read as updates per second, 30 gives a step of 1/30 s, about 0.033 s.
                /// Marketplace.AutoScrollUpdateFrequency uses the same 30.
                /// </summary>
                public const float InertialMovementUpdateFrequency = 30f;
                public const float TimeBetweenTapsForReset = 0.3f;
                /// <summary>
                /// Both camera moves are timed in seconds. The look at the main building at the end
                /// (2 s) takes longer than the look at the first destroyed building (1.5 s).
                /// </summary>
                public const float MoveToLookAtFirstDestroyedBuilding = 1.5f;
                public const float MoveToLookAtMainBuildingInTheEndTime = 2f;
                // Ground area the screen centre may look at; wider when close, narrower when far.
                public static readonly Rect CameraBordersLowZoom = new Rect(-30f, -30f, 60f, 60f);
                /// <summary>
                /// Unity's Rect takes x, y, width and height, so the low-zoom border spans -30 to
                /// 30 on both axes and this one -15 to 15. Both are centred on the origin. Changing
                /// a width without changing its offset by half as much moves the centre off the
                /// origin.
                /// </summary>
                public static readonly Rect CameraBordersHighZoom = new Rect(-15f, -15f, 30f, 30f);
            }

            public static class Difficulty
            {
                /// <summary>
                /// The two bounds sit 0.4 either side of 1, so the range is symmetric around an
                /// unchanged value.
                /// </summary>
                public const float DamageMin = 0.6f;
                public const float DamageMax = 1.4f;
            }

            public static class Enchantments
            {
                public static class Cost
                {
                    /// <summary>
                    /// Cost, Duration and Range list the same eight enchantments under the same
                    /// names and in the same order. Effect uses its own, more detailed names.
                    /// </summary>
                    public const float Armour = 100f;
                    public const float Repair = 80f;
                    public const float Explosives = 150f;
                    public const float DoubleEffort = 120f;
                    public const float PatchUp = 80f;
                    public const float Fear = 120f;
                    public const float Overwork = 120f;
                    public const float Spikes = 100f;
                }

                public static class Duration
                {
                    /// <summary>
                    /// Fear's 15 s is the only duration outside the 10-or-20 pattern. Repair and
                    /// PatchUp last 10 s; the other five last 20 s.
                    /// </summary>
                    public const float Armour = 20f;
                    public const float Repair = 10f;
                    public const float Explosives = 20f;
                    public const float DoubleEffort = 20f;
                    public const float PatchUp = 10f;
                    public const float Fear = 15f;
                    public const float Overwork = 20f;
                    public const float Spikes = 20f;
                }

                public static class Range
                {
                    /// <summary>
                    /// Fear is the only enchantment with a nonzero range (8 world units, about four
                    /// warrior heights). The other seven have 0.
                    /// </summary>
                    public const float Armour = 0f;
                    public const float Repair = 0f;
                    public const float Explosives = 0f;
                    public const float DoubleEffort = 0f;
                    public const float PatchUp = 0f;
                    public const float Fear = 8f;
                    public const float Overwork = 0f;
                    public const float Spikes = 0f;
                }

                public static class Effect
                {
                    /// <summary>
                    /// Armour's 0.5 sits with the other Effect values; unlike Repair's per-second
                    /// share, the code here says nothing of its unit.
                    /// </summary>
                    public const float Armour = 0.5f;
                    // Repair and patch-up heal this share of the building's full health per second.
                    public const float Repair = 0.02f;
                    /// <summary>
                    /// At 0.01 per second over PatchUp's 10-second duration, the heal adds up to
                    /// 0.1 of full health, or 200 points on a 2000-point MainCamp. That is half of
                    /// what Repair's 0.02 gives in its own 10 seconds. PatchUpNormal and
                    /// PatchUpMainCamp currently hold the same value.
                    /// </summary>
                    public const float PatchUpNormal = 0.01f;
                    public const float PatchUpMainCamp = 0.01f;
                    /// <summary>
                    /// Explosives raises damage by 1.5 and radius by the smaller 1.3. Both are
                    /// above 1, while the reload and time values further down are below 1.
                    /// </summary>
                    public const float ExplosivesDamageMult = 1.5f;
                    public const float ExplosivesRadiusMult = 1.3f;
                    /// <summary>
                    /// DoubleEffort and Overwork carry the same three values: 2 for construction
                    /// speed, 0.5 for reload and 0.5 for time. Only Overwork also has damage
                    /// entries.
                    /// </summary>
                    public const float DoubleEffortConstructionSpeedMult = 2f;
                    public const float DoubleEffortReloadMult = 0.5f;
                    public const float DoubleEffortTimeMult = 0.5f;
                    public const float Fear = 0.5f;
                    public const float OverworkConstructionSpeedMult = 2f;
                    public const float OverworkReloadMult = 0.5f;
                    public const float OverworkEffortTimeMult = 0.5f;
                    /// <summary>
                    /// The main camp's Overwork damage (10) is twice that of houses and towers (5
                    /// each).
                    /// </summary>
                    public const float OverworkDamageHouses = 5f;
                    public const float OverworkDamageTowers = 5f;
                    public const float OverworkDamageMainCamp = 10f;
                    /// <summary>
                    /// Spikes halves both figures, against warriors and against buildings alike.
                    /// </summary>
                    public const float SpikesDamageToWarriorsMult = 0.5f;
                    public const float SpikesDamageToBuildingMult = 0.5f;
                }
            }

            public static class FlyingResourcesText
            {
                public static class SellResourceType
                {
                    // Passed as the text's depth, the same one warrior rewards use.
                    public const int BuildingSold = 4;
                }
            }

            public static class Help
            {
                /// <summary>
                /// Help fades in and out in 0.5 s each, a little longer than the 0.4 s page switch.
                /// </summary>
                public const float FadeInTime = 0.5f;
                public const float FadeOutTime = 0.5f;
                public const float SwitchPagesTime = 0.4f;
            }

            public static class LevelObjs
            {
                /// <summary>
                /// Level objects sit at z 0; the markers under OtherObjects and the spell glow use
                /// small positive PosZ values between 0.05 and 0.2.
                /// </summary>
                public const float PosZ = 0f;
                /// <summary>
                /// DefaultRadius equals both sides' maximum building radii, all 2 units.
                /// </summary>
                public const float DefaultRadius = 2f;
                public const float MaxOrderBuildingRadius = 2f;
                public const float MaxChaosBuildingRadius = 2f;
                /// <summary>
                /// Thirty buildings per side, half of Warriors.MaxCountPerSide's 60.
                /// </summary>
                public const int MaxCountPerSide = 30;
                public const float CollapseMult = 0.3f;
                public const float CollapsedScaleUp = 0.1f;
                public const float CollapsedScaleSides = 1.2f;
                /// <summary>
                /// SellMult and both on-destruction multipliers are all 0.5.
                /// </summary>
                public const float SellMult = 0.5f;
                public const float SpawnHealthMult = 0.1f;
                /// <summary>
                /// Three seconds, in the same time unit as the rest of the class.
                /// </summary>
                public const float NoSellAfterHitTime = 3f;
                public const float GoldOnDestructionCostMult = 0.5f;
                public const float FoodOnDestructionCostMult = 0.5f;
                public const float ProductivityPenaltyDamageAdd = 0f;
                public const float ProductivityPenaltyMult = 1f;
                /// <summary>
                /// Unity Color takes red, green, blue and alpha from 0 to 1, so this is a fully
                /// opaque light red. Warriors.HighlightAsObstacleColour repeats these four values,
                /// and the two ValidAsDropTargetColour fields likewise match each other. Each is a
                /// separate field, so changing one leaves the other as it is.
                /// </summary>
                public static readonly Color HighlightAsObstacleColour = new Color(1f, 0.4f, 0.4f, 1f);
                public static readonly Color ValidAsDropTargetColour = new Color(0.5f, 1f, 0.5f, 1f);

                public static class BuildTime
                {
                    /// <summary>
                    /// Build times pair the sides by default-market position: the 100-cost
                    /// buildings take 8 s, the 150-cost ones 10 s and the 250-cost towers 14 s.
                    /// </summary>
                    public const float Default = 10f;
                    public const float Cottage = 8f;
                    public const float Temple = 10f;
                    public const float GuardTower = 10f;
                    public const float CanonTower = 14f;
                    public const float Slaughterhouse = 8f;
                    public const float SlavesCage = 10f;
                    public const float ScoutTower = 10f;
                    public const float PoisonTower = 14f;
                }

                public static class Cost
                {
                    /// <summary>
                    /// The costs follow the order of the two default market lists: Castle, Cottage,
                    /// Temple, GuardTower and CannonTower for Order, and MainCamp, Slaughterhouse,
                    /// SlavesCage, ScoutTower and PoisonTower for Chaos. Position by position the
                    /// prices are equal: 500, 100, 150, 150 and 250.
                    /// </summary>
                    public const float Castle = 500f;
                    public const float Cottage = 100f;
                    public const float Temple = 150f;
                    public const float GuardTower = 150f;
                    public const float CannonTower = 250f;
                    public const float MainCamp = 500f;
                    public const float Slaughterhouse = 100f;
                    public const float SlavesCage = 150f;
                    public const float ScoutTower = 150f;
                    public const float PoisonTower = 250f;
                }

                public static class HP
                {
                    /// <summary>
                    /// HP follows the same pairing as Cost, with 2000, 400, 500, 600 and 800 on
                    /// each side. Prop's 300 appears in no other building list here.
                    /// </summary>
                    public const float Default = 500f;
                    public const float Castle = 2000f;
                    public const float Cottage = 400f;
                    public const float Temple = 500f;
                    public const float GuardTower = 600f;
                    public const float CannonTower = 800f;
                    public const float MainCamp = 2000f;
                    public const float Slaughterhouse = 400f;
                    public const float SlavesCage = 500f;
                    public const float ScoutTower = 600f;
                    public const float PoisonTower = 800f;
                    public const float Prop = 300f;
                }

                public static class Height
                {
                    /// <summary>
                    /// Heights mostly mirror across sides (8, 3, 6, 6). The exception is Temple at
                    /// 5 against SlavesCage at 3. BuildingPlace's 0.5 is far below every building.
                    /// </summary>
                    public const float Default = 4f;
                    public const float BuildingPlace = 0.5f;
                    public const float Castle = 8f;
                    public const float Cottage = 3f;
                    public const float Temple = 5f;
                    public const float GuardTower = 6f;
                    public const float CannonTower = 6f;
                    public const float MainCamp = 8f;
                    public const float Slaughterhouse = 3f;
                    public const float SlavesCage = 3f;
                    public const float ScoutTower = 6f;
                    public const float PoisonTower = 6f;
                }

                public static class Damage
                {
                    public static class Colour
                    {
                        /// <summary>
                        /// Full-opacity red, a little deeper than HighlightAsObstacleColour's (1,
                        /// 0.4, 0.4).
                        /// </summary>
                        public static readonly Color Default = new Color(1f, 0.3f, 0.3f, 1f);
                    }

                    public static class SingleShakeDuration
                    {
                        public const float Default = 0.3f;
                    }
                }

                public static class LevelUp
                {
                    // Buildings have prefabs for levels 1 to 3.
                    public const int LevelCap = 3;
                    /// <summary>
                    /// With levels running from 1 up to LevelCap 3, a building goes through at most
                    /// two level-ups. Buildings use 1.5 for health where warriors use 1.2.
                    /// </summary>
                    public const float HealthMult = 1.5f;
                    public const float DamageMult = 1.3f;
                    public const float ScaleMult = 1.1f;
                    public const float ProductionAdd = 0.25f;
                    /// <summary>
                    /// Two world units, about one warrior's height by the class's own scale.
                    /// </summary>
                    public const float IconDropDistance = 2f;
                }

                public static class Production
                {
                    /// <summary>
                    /// The largest slowdown from damage is one half.
                    /// </summary>
                    public const float DamageSlowDownMax = 0.5f;

                    public static class Gold
                    {
                        /// <summary>
                        /// The amounts mirror across sides: the main building makes 20 and the
                        /// 100-cost producer makes 15, whether the resource is gold or food.
                        /// </summary>
                        public const float Castle = 20f;
                        public const float Cottage = 15f;
                    }

                    public static class Food
                    {
                        public const float MainCamp = 20f;
                        public const float Slaughterhouse = 15f;
                    }

                    public static class Faith
                    {
                        public const float Temple = 10f;
                    }

                    public static class Blood
                    {
                        /// <summary>
                        /// A cage with a prisoner yields 20, four times the 5 it yields empty.
                        /// </summary>
                        public const float SlavesCageNoPrisoner = 5f;
                        public const float SlavesCageWithPrisoner = 20f;
                    }

                    public static class ResourceProductionTime
                    {
                        /// <summary>
                        /// This list is keyed by the same building names as the amounts. The
                        /// 100-cost producers, Cottage and Slaughterhouse, take 6 s; every other
                        /// entry takes 5 s.
                        /// </summary>
                        public const float Castle = 5f;
                        public const float Cottage = 6f;
                        public const float Temple = 5f;
                        public const float MainCamp = 5f;
                        public const float Slaughterhouse = 6f;
                        public const float SlavesCage = 5f;
                    }

                    public static class ResourcesTypesCount
                    {
                        /// <summary>
                        /// Every listed building has exactly one resource type.
                        /// </summary>
                        public const int Castle = 1;
                        public const int Cottage = 1;
                        public const int Temple = 1;
                        public const int MainCamp = 1;
                        public const int Slaughterhouse = 1;
                    }
                }

                public static class Spawning
                {
                    /// <summary>
                    /// Raising takes 2 s and the jump 0.5 s. The jump height of 1 unit is about
                    /// half a warrior's height.
                    /// </summary>
                    public const float RaiseToTime = 2f;
                    public const float JumpToTime = 0.5f;
                    public const float JumpHeight = 1f;
                    public const float BounceMax = 0.1f;
                    /// <summary>
                    /// The two scale values differ: 0.2 for the upward scale and 0.8 for the sides.
                    /// </summary>
                    public const float RaiseScaleUpMult = 0.2f;
                    public const float RaiseScaleSidesMult = 0.8f;
                }

                public static class Weapons
                {
                    public const float AimingTimeMax = 1f;
                    public const float DamageSlowDownReloadMax = 2f;
                    /// <summary>
                    /// One second between tortures; the health shares for each torture are set with
                    /// the weapon damage below.
                    /// </summary>
                    public const float SlavesCageTortureDelay = 1f;

                    public static class Damage
                    {
                        /// <summary>
                        /// Every tower has a Min below its Max. The Castle's 15 to 25 matches the
                        /// MainCamp's, and GuardTower's 10 to 16 matches ScoutTower's. The cannon
                        /// (25 to 40) and poison (4 to 8) towers are where the sides differ.
                        /// </summary>
                        public const float CastleMin = 15f;
                        public const float CastleMax = 25f;
                        public const float GuardTowerMin = 10f;
                        public const float GuardTowerMax = 16f;
                        public const float CannonTowerMin = 25f;
                        public const float CannonTowerMax = 40f;
                        public const float MainCampMin = 15f;
                        public const float MainCampMax = 25f;
                        public const float ScoutTowerMin = 10f;
                        public const float ScoutTowerMax = 16f;
                        public const float PoisonTowerMin = 4f;
                        public const float PoisonTowerMax = 8f;
                        // Fractions of the caged warrior's health per torture.
                        public const float SlavesCageMin = 0.05f;
                        public const float SlavesCageMax = 0.1f;
                    }

                    public static class ReloadTime
                    {
                        /// <summary>
                        /// The main buildings reload in 2 s and the lighter towers in 1.5 s.
                        /// CannonTower's 3.5 s is the slowest and PoisonTower's 2.5 s the next.
                        /// </summary>
                        public const float Castle = 2f;
                        public const float GuardTower = 1.5f;
                        public const float CannonTower = 3.5f;
                        public const float MainCamp = 2f;
                        public const float ScoutTower = 1.5f;
                        public const float PoisonTower = 2.5f;
                    }

                    public static class Range
                    {
                        /// <summary>
                        /// Ranges are in world units, so the Castle's 12 is about six warrior
                        /// heights. CannonTower reaches furthest at 13, and ScoutTower outranges
                        /// GuardTower by one unit.
                        /// </summary>
                        public const float Castle = 12f;
                        public const float GuardTower = 10f;
                        public const float CannonTower = 13f;
                        public const float MainCamp = 12f;
                        public const float ScoutTower = 11f;
                        public const float PoisonTower = 10f;
                    }

                    public static class ProjectileSpeed
                    {
                        /// <summary>
                        /// At 10 units per second, the cannon's shot needs 1.3 s to cover its full
                        /// 13-unit range in a straight line. A GuardTower's shot at 18 covers 10
                        /// units in about 0.56 s.
                        /// </summary>
                        public const float Castle = 15f;
                        public const float GuardTower = 18f;
                        public const float CannonTower = 10f;
                        public const float MainCamp = 15f;
                        public const float ScoutTower = 18f;
                        public const float PoisonTower = 14f;
                    }
                }
            }

            public static class Marketplace
            {
                /// <summary>
                /// Thirty updates per second, the same rate as the camera's inertial movement.
                /// </summary>
                public const float AutoScrollUpdateFrequency = 30f;
                public const float PanelScrollAddY = 20f;
                /// <summary>
                /// Half opacity, on Unity's 0-to-1 alpha scale.
                /// </summary>
                public const float PurchaseItemAlpha = 0.5f;
                // Unlocked from the start: each side's buildings and warriors; spells and
                // enchantments are bought in the shop.
                public static readonly EMarketplaceItem[] OrderDefaultItems = new EMarketplaceItem[]
                {
                    EMarketplaceItem.Building_Castle, EMarketplaceItem.Building_Cottage, EMarketplaceItem.Building_Temple,
                    EMarketplaceItem.Building_GuardTower, EMarketplaceItem.Building_CannonTower,
                    EMarketplaceItem.Warrior_Mercenary, EMarketplaceItem.Warrior_Knight, EMarketplaceItem.Warrior_Paladin
                };
                /// <summary>
                /// Each list holds eight items: five buildings, then three warriors, in matching
                /// positions across the sides. readonly fixes only the field's reference, so
                /// writing an element through either array changes it for every later reader.
                /// </summary>
                public static readonly EMarketplaceItem[] ChaosDefaultItems = new EMarketplaceItem[]
                {
                    EMarketplaceItem.Building_MainCamp, EMarketplaceItem.Building_Slaughterhouse, EMarketplaceItem.Building_SlavesCage,
                    EMarketplaceItem.Building_ScoutTower, EMarketplaceItem.Building_PoisonTower,
                    EMarketplaceItem.Warrior_Goblin, EMarketplaceItem.Warrior_Orc, EMarketplaceItem.Warrior_Mutant
                };
            }

            public static class OtherObjects
            {
                public static class BuildingPlace
                {
                    /// <summary>
                    /// The ground markers stack by PosZ: building place at 0.05, select,
                    /// drop-target and tower-range markers at 0.1, and the targeting marker at
                    /// 0.15.
                    /// </summary>
                    public const float PosZ = 0.05f;
                    public const float Scale = 1f;
                }

                public static class BuildingSelectMarker
                {
                    public const float PosZ = 0.1f;
                    public const float Scale = 1.2f;
                }

                public static class DropTargetMarker
                {
                    public const float PosZ = 0.1f;
                    public const float Scale = 1f;
                    /// <summary>
                    /// Once shown, the drop-target marker tints green when valid and red when not,
                    /// both at 0.6 alpha so the ground shows through.
                    /// </summary>
                    public const float AppearingDelay = 0.2f;
                    public static readonly Color ValidColour = new Color(0.3f, 1f, 0.3f, 0.6f);
                    public static readonly Color InvalidColour = new Color(1f, 0.3f, 0.3f, 0.6f);
                }

                public static class TargetingMarker
                {
                    public const float PosZ = 0.15f;
                    public const float Scale = 1.3f;
                    /// <summary>
                    /// Read as degrees per second, 90 gives one full turn every 4 s. The size pulse
                    /// lasts 1 s and adds a scale of 0.1.
                    /// </summary>
                    public const float RotationSpeed = 90f;
                    public const float SizeAnimationDuration = 1f;
                    public const float SizeAnimationScale = 0.1f;
                }

                public static class TowerRangeMarker
                {
                    public const float PosZ = 0.1f;
                    public const float Scale = 1f;
                }
            }

            public static class Particles
            {
                public static class ProjectilesTail
                {
                    public const float MaxAlpha = 0.8f;
                    /// <summary>
                    /// Changing this count alone resizes the whole tail, because the three values
                    /// below are computed from it at compile time. Six positions give 5 quads, 12
                    /// vertices and 30 triangle points.
                    /// </summary>
                    public const int PathPositions = 6;
                    // One quad between each pair of path positions, two vertices per position.
                    public const int Quads = PathPositions - 1;
                    public const int Vertices = PathPositions * 2;
                    /// <summary>
                    /// Six points per quad, for two triangles of three points each: 5 quads × 6 =
                    /// 30.
                    /// </summary>
                    public const int TrianglePoints = Quads * 6;
                    /// <summary>
                    /// After the 0.5 start distance and the 1-unit second distance, each further
                    /// quad adds 0.5.
                    /// </summary>
                    public const float TailStartDist = 0.5f;
                    public const float TailSecondDist = 1f;
                    public const float TailNextQuadsLen = 0.5f;
                }
            }

            public static class Physics
            {
                /// <summary>
                /// Twenty units per second squared, about ten warrior heights, in the world units
                /// the class summary names.
                /// </summary>
                public const float GravityForProjectiles = 20f;
                /// <summary>
                /// The fire point sits at half the tower's radius and 0.9 of its height.
                /// </summary>
                public const float TowerFireRadiusMult = 0.5f;
                public const float TowerFireHeightMult = 0.9f;

                public static class FixedUpdateStep
                {
                    /// <summary>
                    /// A fixed step of 0.02 s is 50 physics steps per second.
                    /// </summary>
                    public const float Default = 0.02f;
                }

                public static class WarriorHitRadiusAdd
                {
                    /// <summary>
                    /// A targeted warrior's hit radius grows by 0.6, twice the 0.3 added normally.
                    /// </summary>
                    public const float Normal = 0.3f;
                    public const float Targeted = 0.6f;
                }
            }

            public static class Resources
            {
                /// <summary>
                /// One tenth: 100 damage corresponds to 10 blood.
                /// </summary>
                public const float DamageToBloodMult = 0.1f;

                public static class MaxLimit
                {
                    /// <summary>
                    /// These limits hold the same values as Gameplay.Resources.MaxLimit but are
                    /// separate constants, so changing one copy leaves the other unchanged. 9999 is
                    /// the largest four-digit number and 999 the largest three-digit one.
                    /// </summary>
                    public const int Production = 9999;
                    public const int Divine = 999;
                    /// <summary>
                    /// The limit flash lasts 0.5 s and dips to alpha 0.3.
                    /// </summary>
                    public const float FlashDuration = 0.5f;
                    public const float FlashMinAlpha = 0.3f;
                }
            }

            public static class Spells
            {
                /// <summary>
                /// A half-second wait, the same length as the fade times used elsewhere.
                /// </summary>
                public const float ApplyEffectDelay = 0.5f;

                public static class Cost
                {
                    /// <summary>
                    /// Cost, Duration and Range list the same eight spells under the same names and
                    /// in the same order. Duplicate and Reanimate cost the most at 250.
                    /// </summary>
                    public const float Heal = 100f;
                    public const float Sprint = 80f;
                    public const float Might = 150f;
                    public const float Duplicate = 250f;
                    public const float Berserker = 150f;
                    public const float StoneSkin = 120f;
                    public const float Reanimate = 250f;
                    public const float Invisibility = 200f;
                }

                public static class Duration
                {
                    /// <summary>
                    /// Heal lasts 5 s. At the per-second share set in Effect.Heal, it restores half
                    /// of max health in total, for example 60 of a Knight's 120 HP.
                    /// </summary>
                    public const float Heal = 5f;
                    public const float Sprint = 10f;
                    public const float Might = 15f;
                    public const float Duplicate = 15f;
                    public const float Berserker = 15f;
                    public const float StoneSkin = 15f;
                    /// <summary>
                    /// Reanimate's 1 s is by far the shortest; most of the others last 10 or 15 s.
                    /// </summary>
                    public const float Reanimate = 1f;
                    public const float Invisibility = 10f;
                }

                public static class Range
                {
                    /// <summary>
                    /// Heal, Sprint and Reanimate reach furthest at 5 units; Duplicate reaches
                    /// least at 3.
                    /// </summary>
                    public const float Heal = 5f;
                    public const float Sprint = 5f;
                    public const float Might = 4f;
                    public const float Duplicate = 3f;
                    public const float Berserker = 4f;
                    public const float StoneSkin = 4f;
                    public const float Reanimate = 5f;
                    public const float Invisibility = 4f;
                }

                public static class Effect
                {
                    // Share of max health healed per second.
                    public const float Heal = 0.1f;
                    /// <summary>
                    /// Sprint speeds running by 1.5 and halves damage to towers.
                    /// </summary>
                    public const float SprintRunSpeedMult = 1.5f;
                    public const float SprintTowerDamageMult = 0.5f;
                    /// <summary>
                    /// Might and Berserker both raise damage dealt by 1.5. Might gives up some run
                    /// speed (0.9) and takes less damage (0.8). Berserker runs faster (1.2) and
                    /// attacks faster (1.5) but takes more damage (1.3).
                    /// </summary>
                    public const float MightRunSpeedMult = 0.9f;
                    public const float MightAttackSpeedMult = 1.2f;
                    public const float MightDamageDealtMult = 1.5f;
                    public const float MightDamageReceivedMult = 0.8f;
                    public const float MightMassMult = 1.5f;
                    public const float MightScaleMult = 1.3f;
                    // Share of max health lost per second by a duplicate.
                    public const float DuplicateHeathLoss = 0.05f;
                    public const float BerserkerRunSpeedMult = 1.2f;
                    public const float BerserkerAttackSpeedMult = 1.5f;
                    public const float BerserkerDamageDealtMult = 1.5f;
                    public const float BerserkerDamageReceivedMult = 1.3f;
                    /// <summary>
                    /// StoneSkin takes the least damage of any spell (0.4), with the heaviest mass
                    /// (2) and slower running (0.7).
                    /// </summary>
                    public const float StoneSkinRunSpeedMult = 0.7f;
                    public const float StoneSkinAttackSpeedMult = 0.9f;
                    public const float StoneSkinDamageDealtMult = 1f;
                    public const float StoneSkinDamageReceivedMult = 0.4f;
                    public const float StoneSkinMassMult = 2f;
                    public const float StoneSkinScaleMult = 1.1f;
                    /// <summary>
                    /// Reanimate scales run speed, attack speed and damage all by the same 0.8.
                    /// </summary>
                    public const float ReanimateRunSpeedMult = 0.8f;
                    public const float ReanimateAttackSpeedMult = 0.8f;
                    public const float ReanimateDamageMult = 0.8f;
                }

                public static class Glow
                {
                    /// <summary>
                    /// The glow sits at 0.2, above every ground marker's PosZ.
                    /// </summary>
                    public const float PosZ = 0.2f;
                    /// <summary>
                    /// Alpha rises from 0 to 1 and scale from 0.5 to 1.
                    /// </summary>
                    public const float AlphaStart = 0f;
                    public const float AlphaFinish = 1f;
                    public const float ScaleStart = 0.5f;
                    public const float ScaleFinish = 1f;
                    public const float FinalAlphaMult = 0.8f;
                    public const float FinalScaleMult = 3f;
                    public const float AlphaPulseImportance = 0.3f;
                    public const float CoreAlphaSineIntensity = 0.3f;
                    public const float SineIntensityScaleMult = 0.2f;
                    public const float SineShiftIntensity = 2f;
                    /// <summary>
                    /// Read as degrees per second, 180 is one turn every 2 s, twice the targeting
                    /// marker's 90.
                    /// </summary>
                    public const float RotationSpeed = 180f;
                    /// <summary>
                    /// Color32 takes bytes from 0 to 255. The Order glow (255, 230, 140) is about
                    /// (1, 0.90, 0.55) in Unity's 0-to-1 Color, and the Chaos glow (200, 40, 40) is
                    /// about (0.78, 0.16, 0.16).
                    /// </summary>
                    public static readonly Color32 OrderColour = new Color32(255, 230, 140, 255);
                    public static readonly Color32 ChaosColour = new Color32(200, 40, 40, 255);
                }
            }

            public static class Time
            {
                /// <summary>
                /// Sixty seconds; Gameplay.Time holds the same three values as separate constants.
                /// </summary>
                public const float DayTimeDuration = 60f;
                // Morning to the last period before MAX.
                public const int DayTimesPerDay = (int)EDayTime.MAX - 1;
                /// <summary>
                /// The starting period is an EDayTime enum value, which is why it can be const.
                /// </summary>
                public const EDayTime StartingDayTime = EDayTime.Morning;
                /// <summary>
                /// The low and high values sit 0.25 either side of 0.5.
                /// </summary>
                public const float CombatEffectivenessLow = 0.25f;
                public const float CombatEffectivenessHigh = 0.75f;
            }

            public static class Warriors
            {
                /// <summary>
                /// Sixty warriors per side. Gameplay.Warriors.MaxCountPerType separately sets 30.
                /// </summary>
                public const int MaxCountPerSide = 60;
                // Warriors have textures for levels 1 to 4.
                public const int LevelCap = 4;
                /// <summary>
                /// At most three warriors on one warrior, the same number as the Tutorial.Arrow
                /// count but an unrelated constant.
                /// </summary>
                public const int MaxWarriorsAttackOneWarrior = 3;
                public const float SpawnDelay = 0.5f;
                /// <summary>
                /// A spawn heals 0.2. The all-warrior heal gives 0.1 after a 1 s delay.
                /// </summary>
                public const float HealOnSpawn = 0.2f;
                public const float AllWarriorsHealDelay = 1f;
                public const float AllWarriorsHealHP = 0.1f;
                /// <summary>
                /// The close-to-target factor of 1.2 is below the hit-distance factor of 2.
                /// </summary>
                public const float CloseToTargetDistanceMult = 1.2f;
                public const float MaxHitDistanceMult = 2f;
                /// <summary>
                /// With the additive 2, sight range reaches 10 units.
                /// </summary>
                public const float EnemyWarriorSightRangeNormal = 8f;
                public const float EnemyWarriorSightRangeAdd = 2f;
                public const float StuckCheckDelay = 1f;
                public const float NoStuckDistanceMult = 0.2f;
                public const float NormalPushImpulseMult = 1f;
                public const float OnDeathPushImpulseMult = 2f;
                public const float PushForceEffectMult = 5f;
                /// <summary>
                /// A wounded warrior's run speed goes no lower than 0.7.
                /// </summary>
                public const float WoundedRunSpeedSlowest = 0.7f;
                /// <summary>
                /// Each Worst/Best pair brackets 1 evenly: 0.8 and 1.2, 0.85 and 1.15, 0.9 and 1.1.
                /// TakeDamage is the exception, with the worst value the larger (1.25) because more
                /// damage taken is worse. Its 1.25 and 0.8 are reciprocals, since 1.25 × 0.8 = 1.
                /// </summary>
                public const float AttackSpeedWorstTimeMult = 0.8f;
                public const float AttackSpeedBestTimeMult = 1.2f;
                public const float RunSpeedWorstTimeMult = 0.85f;
                public const float RunSpeedBestTimeMult = 1.15f;
                public const float ScaleWorstTimeMult = 0.9f;
                public const float ScaleBestTimeMult = 1.1f;
                public const float TakeDamageWorstTimeMult = 1.25f;
                public const float TakeDamageBestTimeMult = 0.8f;
                /// <summary>
                /// Dying lasts 5 s. The descent is 2 units deep over 1 s, which is 2 units per
                /// second.
                /// </summary>
                public const float DyingDuration = 5f;
                public const float ReleaseSoulDelay = 1f;
                public const float DescentToGraveDuration = 1f;
                public const float GraveDepth = 2f;
                public const float BodyBlackOutTime = 1f;
                public const float ApplyPoisonDamageDelay = 0.5f;
                /// <summary>
                /// Each dart deals 10, with 2 lost. Read as an exponent, the 0.5 below takes a
                /// square root, turning a strength of 0.25 into 0.5.
                /// </summary>
                public const float PoisonPerDartDamage = 10f;
                public const float PoisonDamageLost = 2f;
                public const float PoisonRunSpeedMult = 0.5f;
                public const float PoisonSlowDownStrengthPow = 0.5f;
                public const float PoisonedBlinkingDuration = 0.5f;
                /// <summary>
                /// Poison colours pair a light green with a dark green, both opaque.
                /// </summary>
                public static readonly Color PoisonedColourLight = new Color(0.6f, 1f, 0.6f, 1f);
                public static readonly Color PoisonedColourDark = new Color(0.2f, 0.6f, 0.2f, 1f);
                /// <summary>
                /// A near-black body colour, opaque.
                /// </summary>
                public static readonly Color BlackOutBodyColour = new Color(0.1f, 0.1f, 0.1f, 1f);
                public static readonly Color HighlightAsObstacleColour = new Color(1f, 0.4f, 0.4f, 1f);
                public static readonly Color ValidAsDropTargetColour = new Color(0.5f, 1f, 0.5f, 1f);

                public static class Cost
                {
                    /// <summary>
                    /// Costs pair warriors by default-market position: Mercenary with Goblin (50
                    /// and 40), Knight with Orc (100 each) and Paladin with Mutant (200 each).
                    /// </summary>
                    public const float Mercenary = 50f;
                    public const float Knight = 100f;
                    public const float Paladin = 200f;
                    public const float Goblin = 40f;
                    public const float Orc = 100f;
                    public const float Mutant = 200f;
                }

                public static class HP
                {
                    /// <summary>
                    /// Order warriors have 60, 120 and 220 HP; their Chaos counterparts have 50,
                    /// 130 and 240.
                    /// </summary>
                    public const float Mercenary = 60f;
                    public const float Knight = 120f;
                    public const float Paladin = 220f;
                    public const float Goblin = 50f;
                    public const float Orc = 130f;
                    public const float Mutant = 240f;
                }

                public static class Speed
                {
                    /// <summary>
                    /// Lighter warriors run faster, from the Goblin's 3.4 down to the Mutant's 2.
                    /// </summary>
                    public const float Mercenary = 3f;
                    public const float Knight = 2.6f;
                    public const float Paladin = 2.2f;
                    public const float Goblin = 3.4f;
                    public const float Orc = 2.6f;
                    public const float Mutant = 2f;
                    /// <summary>
                    /// MAX is written by hand, not computed. It equals the largest entry above, the
                    /// Goblin's 3.4, so a faster new entry would leave it below that entry.
                    /// </summary>
                    public const float MAX = 3.4f;
                }

                public static class Radius
                {
                    /// <summary>
                    /// Radii grow with warrior weight, from the Goblin's 0.35 to the Mutant's 0.65.
                    /// </summary>
                    public const float Mercenary = 0.4f;
                    public const float Knight = 0.5f;
                    public const float Paladin = 0.6f;
                    public const float Goblin = 0.35f;
                    public const float Orc = 0.5f;
                    public const float Mutant = 0.65f;
                }

                public static class Height
                {
                    public const float Mercenary = 1.6f;
                    public const float Knight = 1.8f;
                    public const float Paladin = 2f;
                    public const float Goblin = 1.2f;
                    public const float Orc = 1.9f;
                    public const float Mutant = 2.3f;
                    /// <summary>
                    /// Max is also written by hand and equals the Mutant's 2.3, the tallest entry.
                    /// </summary>
                    public const float Max = 2.3f;
                }

                public static class Scale
                {
                    /// <summary>
                    /// The Mercenary, Knight and Orc have the neutral scale of 1.
                    /// </summary>
                    public const float Mercenary = 1f;
                    public const float Knight = 1f;
                    public const float Paladin = 1.1f;
                    public const float Goblin = 0.9f;
                    public const float Orc = 1f;
                    public const float Mutant = 1.15f;
                }

                public static class Mass
                {
                    /// <summary>
                    /// Mass runs from the Goblin's 0.8 to the Mutant's 2.5, with the Mercenary at
                    /// 1.
                    /// </summary>
                    public const float Mercenary = 1f;
                    public const float Knight = 1.5f;
                    public const float Paladin = 2f;
                    public const float Goblin = 0.8f;
                    public const float Orc = 1.5f;
                    public const float Mutant = 2.5f;
                }

                public static class ResurrectTime
                {
                    /// <summary>
                    /// Heavier warriors take longer: 5 to 6 s for the light ones and 12 s for the
                    /// Paladin and Mutant.
                    /// </summary>
                    public const float Mercenary = 6f;
                    public const float Knight = 8f;
                    public const float Paladin = 12f;
                    public const float Goblin = 5f;
                    public const float Orc = 8f;
                    public const float Mutant = 12f;
                }

                public static class NormalChangeTargetChance
                {
                    /// <summary>
                    /// Chances run from 0 to 1, and the lightest warriors change target most often
                    /// (Goblin 0.4).
                    /// </summary>
                    public const float Mercenary = 0.3f;
                    public const float Knight = 0.2f;
                    public const float Paladin = 0.1f;
                    public const float Goblin = 0.4f;
                    public const float Orc = 0.2f;
                    public const float Mutant = 0.1f;
                }

                public static class FearChangeTargetChance
                {
                    /// <summary>
                    /// Only the three Order warriors appear here. Each fear chance is well above
                    /// its normal one: 0.8 against 0.3, 0.6 against 0.2 and 0.4 against 0.1.
                    /// </summary>
                    public const float Mercenary = 0.8f;
                    public const float Knight = 0.6f;
                    public const float Paladin = 0.4f;
                }

                public static class TargetAttackChance
                {
                    /// <summary>
                    /// Attack chance rises with weight identically on both sides: 0.5, 0.6 and 0.7.
                    /// </summary>
                    public const float Mercenary = 0.5f;
                    public const float Knight = 0.6f;
                    public const float Paladin = 0.7f;
                    public const float Goblin = 0.5f;
                    public const float Orc = 0.6f;
                    public const float Mutant = 0.7f;
                }

                public static class LevelUpExperience
                {
                    /// <summary>
                    /// Default is 100, above the light and middle warriors' needs and below the
                    /// Paladin's and Mutant's 120.
                    /// </summary>
                    public const int Default = 100;
                    public const int Mercenary = 60;
                    public const int Knight = 80;
                    public const int Paladin = 120;
                    public const int Goblin = 50;
                    public const int Orc = 80;
                    public const int Mutant = 120;
                }

                public static class FoodOnKill
                {
                    /// <summary>
                    /// FoodOnKill names only Order warriors, while GoldOnKill and FaithOnKill name
                    /// only Chaos ones. Each list also has a Default.
                    /// </summary>
                    public const int Default = 20;
                    public const int Mercenary = 15;
                    public const int Knight = 30;
                    public const int Paladin = 60;
                }

                public static class GoldOnKill
                {
                    public const int Default = 20;
                    public const int Goblin = 12;
                    public const int Orc = 30;
                    public const int Mutant = 60;
                }

                public static class FaithOnKill
                {
                    public const int Default = 5;
                    public const int Goblin = 5;
                    public const int Orc = 10;
                    public const int Mutant = 20;
                }

                public static class LevelUp
                {
                    /// <summary>
                    /// With warrior levels running from 1 to LevelCap 4, a warrior goes through at
                    /// most three level-ups.
                    /// </summary>
                    public const float HealthMaxMult = 1.2f;
                    public const float DamageMult = 1.2f;
                    public const float AttackSpeedMult = 1.1f;
                    public const float RunSpeedMult = 1.05f;
                    public const float ScaleMult = 1.1f;
                    /// <summary>
                    /// One application of 1.5 to a Knight's 80 gives 120.
                    /// </summary>
                    public const float ExperienceMaxMult = 1.5f;
                    public const float ResurrectTimeMult = 1.2f;
                    public const float DeathRewardMult = 1.5f;
                }

                public static class LookForEnemyWarriors
                {
                    /// <summary>
                    /// Enemy warriors are looked for every 0.5 s while a building is targeted and
                    /// every 1 s while a warrior is.
                    /// </summary>
                    public const float WhenTargetingBuilding = 0.5f;
                    public const float WhenTargetingWarrior = 1f;
                }

                public static class Souls
                {
                    /// <summary>
                    /// Souls fly at an average of 6 units per second at a height of 3.
                    /// </summary>
                    public const float AvgFlyingSpeed = 6f;
                    public const float FlyingAccelerationEffect = 0.5f;
                    public const float FlyingHeight = 3f;
                    public const float FlyingUpDuration = 1f;
                    /// <summary>
                    /// Scale pulses evenly around 1, from 0.8 to 1.2.
                    /// </summary>
                    public const float ScalePulsingScaleMin = 0.8f;
                    public const float ScalePulsingScaleMax = 1.2f;
                    public const float ShakeAmplitudeMin = 0.1f;
                    public const float ShakeAmplitudeMax = 0.3f;
                    public const float ShakeDurationMin = 0.3f;
                    public const float ShakeDurationMax = 0.6f;
                }

                public static class Weapons
                {
                    /// <summary>
                    /// Attack speed goes from 0.7 at worst health to 1 at best.
                    /// </summary>
                    public const float AttackSpeedMultHealthWorst = 0.7f;
                    public const float AttackSpeedMultHealthBest = 1f;
                    /// <summary>
                    /// A probability of 0.2 is one rare hit in five on average, each worth double
                    /// damage.
                    /// </summary>
                    public const float RareHitProbability = 0.2f;
                    public const float RareHitDamageMult = 2f;

                    public static class Damage
                    {
                        /// <summary>
                        /// Every Min is below its Max. The Goblin sits one point under the
                        /// Mercenary (5 to 9 against 6 to 10), while the Orc and Mutant sit above
                        /// their Order counterparts.
                        /// </summary>
                        public const float MercenaryMin = 6f;
                        public const float MercenaryMax = 10f;
                        public const float KnightMin = 12f;
                        public const float KnightMax = 18f;
                        public const float PaladinMin = 20f;
                        public const float PaladinMax = 30f;
                        public const float GoblinMin = 5f;
                        public const float GoblinMax = 9f;
                        public const float OrcMin = 13f;
                        public const float OrcMax = 19f;
                        public const float MutantMin = 22f;
                        public const float MutantMax = 32f;
                    }

                    public static class NormalAttackDuration
                    {
                        /// <summary>
                        /// Normal attacks last from the Goblin's 0.9 s to the Mutant's 1.5 s.
                        /// </summary>
                        public const float Mercenary = 1f;
                        public const float Knight = 1.2f;
                        public const float Paladin = 1.4f;
                        public const float Goblin = 0.9f;
                        public const float Orc = 1.2f;
                        public const float Mutant = 1.5f;
                    }

                    public static class RareAttackDuration
                    {
                        /// <summary>
                        /// Each rare attack lasts 0.5 to 0.7 s longer than the same warrior's
                        /// normal one.
                        /// </summary>
                        public const float Mercenary = 1.5f;
                        public const float Knight = 1.8f;
                        public const float Paladin = 2f;
                        public const float Goblin = 1.4f;
                        public const float Orc = 1.8f;
                        public const float Mutant = 2.2f;
                    }

                    public static class NormalHitAtPhase
                    {
                        /// <summary>
                        /// Read as a fraction of the attack's duration, a hit at 0.5 of a Knight's
                        /// 1.2 s attack lands at 0.6 s. At 0.6 of the 1.8 s rare attack, the rare
                        /// hit lands at 1.08 s.
                        /// </summary>
                        public const float Mercenary = 0.5f;
                        public const float Knight = 0.5f;
                        public const float Paladin = 0.5f;
                        public const float Goblin = 0.5f;
                        public const float Orc = 0.5f;
                        public const float Mutant = 0.5f;
                    }

                    public static class RareHitAtPhase
                    {
                        public const float Mercenary = 0.6f;
                        public const float Knight = 0.6f;
                        public const float Paladin = 0.6f;
                        public const float Goblin = 0.6f;
                        public const float Orc = 0.6f;
                        public const float Mutant = 0.6f;
                    }
                }
            }
        }

        public static class CampaignMaps
        {
            // One marker per battle on the campaign map (CampaignMap adds 20 marker positions).
            public const int Count = 20;
            /// <summary>
            /// Three stars and eight achievements at most.
            /// </summary>
            public const int MaxStars = 3;
            public const int MaxAchievements = 8;
            /// <summary>
            /// This colour repeats Shop.OrderTextColour, UI.Helper.OrderTextColour and
            /// UI.FontColour.StoryOrderText, all (0.25, 0.15, 0.05). Each is its own field.
            /// </summary>
            public static readonly Color OrderTextColour = new Color(0.25f, 0.15f, 0.05f, 1f);

            public static class BackButton
            {
                public const float AlphaHidden = 0f;
                public const float AlphaVisible = 1f;
                /// <summary>
                /// A 40-pixel radius in the 800x480 layout; the button stays hidden for 0.5 s, then
                /// takes 1 s to show.
                /// </summary>
                public const float Radius = 40f;
                public const float ShowDelay = 0.5f;
                public const float ShowDuration = 1f;
            }

            public static class DescriptionPanel
            {
                /// <summary>
                /// A final y of 240 is the middle of the 480-pixel layout height. HonoursPanel and
                /// Shop.UpgradePanel use the same 240, 0.2 and 0.6.
                /// </summary>
                public const float FinalPosY = 240f;
                public const float ShowDelay = 0.2f;
                public const float ShowDuration = 0.6f;
            }

            public static class HonoursPanel
            {
                public const float FinalPosY = 240f;
                public const float ShowDelay = 0.2f;
                public const float ShowDuration = 0.6f;
            }

            // Scroll limits: positions stay between min and max (min is the lower bound).
            public static class Scroll
            {
                /// <summary>
                /// Horizontal travel spans 1200 pixels and vertical travel 760.
                /// </summary>
                public const float minScrollX = -1200f;
                public const float maxScrollX = 0f;
                public const float minScrollY = -760f;
                public const float maxScrollY = 0f;
            }

            public static class HonourScroll
            {
                /// <summary>
                /// The honours list scrolls through 400 pixels.
                /// </summary>
                public const float minScrollY = -400f;
                public const float maxScrollY = 0f;
            }

            public static class Tile
            {
                public const float ScaleNormal = 1f;
            }
        }

        public static class Fade
        {
            public static class Colours
            {
                /// <summary>
                /// Neutral is opaque black, Order a warm near-white and Chaos a very dark red.
                /// </summary>
                public static readonly Color Neutral = new Color(0f, 0f, 0f, 1f);
                public static readonly Color Order = new Color(1f, 0.97f, 0.88f, 1f);
                public static readonly Color Chaos = new Color(0.1f, 0f, 0f, 1f);
            }

            public static class FadeInTime
            {
                /// <summary>
                /// Splash screen and story fade in over 1 s; everything else takes the 0.5 s
                /// default.
                /// </summary>
                public const float Default = 0.5f;
                public const float SplashScreen = 1f;
                public const float Story = 1f;
            }

            public static class FadeOutTime
            {
                public const float Default = 0.5f;
                public const float SplashScreen = 1f;
            }

            public static class MusicFadeInTime
            {
                /// <summary>
                /// Music fades in over 1 s and out over 0.5 s.
                /// </summary>
                public const float Default = 1f;
            }

            public static class MusicFadeOutTime
            {
                public const float Default = 0.5f;
            }

            public static class LoadingScreen
            {
                /// <summary>
                /// A fade share of 0.2 of the image's time.
                /// </summary>
                public const float ImageFadePercentage = 0.2f;
            }
        }

        public static class Gameplay
        {
            public static class Marketplace
            {
                public static class ItemPrice
                {
                    /// <summary>
                    /// Read as a share of price, a fluctuation of 0.1 moves a price of 100 between
                    /// 90 and 110. The wave spans 2 to 4 days.
                    /// </summary>
                    public const float MultidaySinusDaysMin = 2f;
                    public const float MultidaySinusDaysMax = 4f;
                    public const float MultidaySinusFluctuation = 0.1f;
                }
            }

            public static class Resources
            {
                public static class InitialAmount
                {
                    /// <summary>
                    /// All four starting amounts are below both MaxLimit values.
                    /// </summary>
                    public const float Gold = 600f;
                    public const float Food = 500f;
                    public const float Faith = 300f;
                    public const float Rage = 300f;
                }

                public static class MaxLimit
                {
                    public const int Production = 9999;
                    public const int Divine = 999;
                }
            }

            public static class Time
            {
                public const float DayTimeDuration = 60f;
                /// <summary>
                /// The same expression as in Battle.Time, evaluated separately, so both stay equal
                /// as long as EDayTime is the only input.
                /// </summary>
                public const int DayTimesPerDay = (int)EDayTime.MAX - 1;
                public const EDayTime StartingDayTime = EDayTime.Morning;
            }

            public static class Warriors
            {
                /// <summary>
                /// Thirty per warrior type, half of Battle.Warriors.MaxCountPerSide.
                /// </summary>
                public const int MaxCountPerType = 30;
            }
        }

        public static class Input
        {
            /// <summary>
            /// Forty pixels of the 800x480 layout.
            /// </summary>
            public const float CriticalVerticalDist = 40f;
            public const float SnapMoveMult = 1f;
        }

        public static class Maps
        {
            // Story scripts exist for campaign levels 1 to 6.
            public const int LastCampaignMapIndex = 6;

            public static class Count
            {
                /// <summary>
                /// EndGame.RecordCampaignVictory compares the won map's number with this value, so
                /// a victory on map 6 sets the side's finished-campaign flag. The value equals
                /// LastCampaignMapIndex, but the two are separate constants and changing one leaves
                /// the other as it is.
                /// </summary>
                public const int Campaign = 6;
                /// <summary>
                /// Quick maps are counted apart from the campaign.
                /// </summary>
                public const int Quick = 9;
            }
        }

        public static class Shop
        {
            /// <summary>
            /// The shop dims behind it to alpha 0.4.
            /// </summary>
            public const float FadeAlpha = 0.4f;
            public static readonly Color OrderTextColour = new Color(0.25f, 0.15f, 0.05f, 1f);
            /// <summary>
            /// The currency brown is lighter than the Order text colour above.
            /// </summary>
            public static readonly Color OrderCurrencyColour = new Color(0.45f, 0.3f, 0.05f, 1f);

            public static class UpgradePanel
            {
                public const float FinalPosY = 240f;
                public const float ShowDelay = 0.2f;
                public const float ShowDuration = 0.6f;
            }
        }

        public static class Story
        {
            public static class Letters
            {
                public static class SpawnDelay
                {
                    /// <summary>
                    /// Going by the names, a run of 30 plain letters takes 0.9 s after the 1 s
                    /// initial delay. Each comma adds 0.25 s and each sentence end 0.5 s.
                    /// </summary>
                    public const float InitialDelay = 1f;
                    public const float Default = 0.03f;
                    public const float Space = 0.05f;
                    public const float Comma = 0.25f;
                    public const float Sentence = 0.5f;
                }

                public static class FadeInDelay
                {
                    /// <summary>
                    /// Fade in, fade out and jump delays are 0.3, 0.5 and 0.3 s.
                    /// </summary>
                    public const float Default = 0.3f;
                }

                public static class FadeOutDelay
                {
                    public const float Default = 0.5f;
                }

                public static class JumpDelay
                {
                    public const float Default = 0.3f;
                }

                public static class TopJumpMult
                {
                    /// <summary>
                    /// The top jump (0.3) is three times the bottom one (0.1).
                    /// </summary>
                    public const float Default = 0.3f;
                }

                public static class BottomJumpMult
                {
                    public const float Default = 0.1f;
                }
            }

            public static class TextWindow
            {
                public static class NextLineOffsetY
                {
                    /// <summary>
                    /// Eight rows at 30 pixels each fill 240 pixels, half of the 480-pixel layout
                    /// height, on either side.
                    /// </summary>
                    public const float Order = 30f;
                    public const float Chaos = 30f;
                }

                public static class RowsMax
                {
                    public const int Default = 8;
                }
            }
        }

        public static class Tutorial
        {
            public static class Arrow
            {
                // Battle creates three arrow sprites.
                public const int Count = 3;
                /// <summary>
                /// Arrows animate for 1 s, moving 10 with a multiplier of 5.
                /// </summary>
                public const float AnimationDuration = 1f;
                public const float Movement = 10f;
                public const float MovementMultiplier = 5f;
            }

            public static class Narrator
            {
                /// <summary>
                /// Ten seconds.
                /// </summary>
                public const float PlayerSuggestionDelay = 10f;
            }

            // Battle builds three tutorial overlays; Unknown means a plain dark overlay.
            public static class OverlayType
            {
                public const int Unknown = -1;
                /// <summary>
                /// With three overlays, valid indices are 0, 1 and 2, so Unknown's -1 never matches
                /// one.
                /// </summary>
                public const int Count = 3;
            }
        }

        public static class UI
        {
            public static class Button
            {
                /// <summary>
                /// A scale of 1.3 enlarges the touch area by 30 percent on each axis.
                /// </summary>
                public const float LargerSensitiveAreaScale = 1.3f;

                public static class HoldDownToSelectTime
                {
                    /// <summary>
                    /// In every one of the button timing groups, the ChooseSide value is longer
                    /// than Default.
                    /// </summary>
                    public const float Default = 0.1f;
                    public const float ChooseSide = 0.15f;
                }

                public static class InitializationAnimTime
                {
                    public const float Default = 0.5f;
                    /// <summary>
                    /// EndGame assigns this 0.4 s to its buttons' InitializationAnimTime, the same
                    /// value the main menu's name points to.
                    /// </summary>
                    public const float MainMenu = 0.4f;
                    public const float ChooseSide = 0.8f;
                }

                public static class GoingDownAnimTime
                {
                    public const float Default = 0.1f;
                    public const float ChooseSide = 0.15f;
                }

                public static class NormalizationAnimTime
                {
                    public const float Default = 0.2f;
                    public const float ChooseSide = 0.3f;
                }

                public static class FinalizationAnimTime
                {
                    public const float Default = 0.3f;
                    public const float ChooseSide = 0.5f;
                }

                public static class DelayBeforeAppearing
                {
                    /// <summary>
                    /// Delays before buttons appear range from 0.3 to 1.5 s.
                    /// </summary>
                    public const float HelpNextPrev = 0.5f;
                    public const float HelpBackPlayFast = 0.3f;
                    public const float HelpBackPlaySlow = 1.5f;
                    public const float LoadingToPlay = 0.5f;
                    public const float PayPalButton = 0.5f;
                }

                public static class CycledMovement
                {
                    public static class AmplitudeIncrementTime
                    {
                        /// <summary>
                        /// The amplitude builds over 2 s within a 4 s cycle.
                        /// </summary>
                        public const float Default = 2f;
                    }

                    public static class CycleTime
                    {
                        public const float Default = 4f;
                    }
                }
            }

            public static class BuyPremium
            {
                /// <summary>
                /// The premium page shows in 0.8 s and hides in 0.6 s.
                /// </summary>
                public const float ShowBuyPremiumPageTime = 0.8f;
                public const float HideBuyPremiumPageTime = 0.6f;
                public const float ButtonXNormalizationTime = 0.2f;
                public const float ButtonXFinalizationTime = 0.3f;
                // Pixels per second.
                public const float DefaultImageScrollSpeed = 40f;
                /// <summary>
                /// Three images share the screen. At 40 pixels per second, one crosses the full
                /// 800-pixel width in 20 s.
                /// </summary>
                public const int FeatureImagesOnScreenCount = 3;
                // Degrees.
                public const float MaxInitialRandomAngle = 8f;
                public const float RandomHeightSpread = 20f;
                public const float RotationDuration = 2f;
            }

            public static class ChooseSide
            {
                /// <summary>
                /// An offset of 240 from the top is the middle of the 480-pixel height.
                /// </summary>
                public const float OffsetFromSide = 200f;
                public const float OffsetFromTop = 240f;
            }

            public static class CountText
            {
                /// <summary>
                /// Count text zooms for 0.3 s, to 1.5, or to 1.3 for resources.
                /// </summary>
                public const float ZoomAnimationDuration = 0.3f;

                public static class MaxZoom
                {
                    public const float Default = 1.5f;
                    public const float Resources = 1.3f;
                }
            }

            public static class DayNightIcons
            {
                /// <summary>
                /// The blinking strengths are 0.3 for alpha and 0.1 for scale.
                /// </summary>
                public const float AlphaBlendProximity = 0.3f;
                public const float AlphaBlendRange = 0.2f;
                public const float BlinkingSpeed = 4f;
                public const float AlphaBlinkingStrength = 0.3f;
                public const float ScaleBlinkingStrength = 0.1f;
            }

            public static class Drag
            {
                /// <summary>
                /// Ten pixels of movement start a drag.
                /// </summary>
                public const float activationDistance = 10f;
            }

            public static class Enchantment
            {
                /// <summary>
                /// Two seconds, the longest fade-out in the UI group.
                /// </summary>
                public const float FadeOutTime = 2f;

                public static class Bar
                {
                    /// <summary>
                    /// Every bar group here uses FrontAlpha 1 and BackAlpha 0.5 as its own separate
                    /// constants.
                    /// </summary>
                    public const float FrontAlpha = 1f;
                    public const float BackAlpha = 0.5f;
                }

                public static class Icon
                {
                    public const float Alpha = 1f;
                    public const float ScreenOffsetY = 12f;
                }
            }

            public static class EndGameTexture
            {
                /// <summary>
                /// Fade-in (0.5 s) and zoom-in (1.5 s) fit inside the 5 s total. Scale runs from
                /// 0.2 to 1, then to 1.2 at the end. Read as a share of the zoom, a bump at 0.7
                /// falls at 1.05 s.
                /// </summary>
                public const float TotalDuration = 5f;
                public const float FadeInTime = 0.5f;
                public const float ZoomInTime = 1.5f;
                public const float ScaleMin = 0.2f;
                public const float ScaleTargetNormal = 1f;
                public const float ScaleTargetFinal = 1.2f;
                public const float ScaleBumpPhaseAt = 0.7f;
                public const float ScaleBumpStrength = 0.2f;
            }

            public static class ExperienceBar
            {
                public const float FrontAlpha = 1f;
                public const float BackAlpha = 0.5f;
                /// <summary>
                /// Two pixels high, half of GUIBar's 4.
                /// </summary>
                public const float Height = 2f;
                public const float ScreenOffsetY = 4f;
                /// <summary>
                /// The same yellow as ResourceProductionBar.DefaultColour.
                /// </summary>
                public static readonly Color Colour = new Color(1f, 0.85f, 0.2f, 1f);
            }

            public static class FlyingResourcesText
            {
                /// <summary>
                /// Thirty percent of the 1.5 s animation is 0.45 s.
                /// </summary>
                public const float AnimationDuration = 1.5f;
                public const float FadeOutPercentage = 0.3f;
                public const float FlyHeight = 3f;
                public const float InitialLevelObjHeightMult = 1f;
                public const float ScaleBouncePercentage = 0.2f;
            }

            public static class FontColour
            {
                public static readonly Color DefaultOrder = new Color(1f, 0.9f, 0.5f, 1f);
                /// <summary>
                /// EndGame.CreateText colours its lines with DarkerOrder for Order and DefaultChaos
                /// for Chaos.
                /// </summary>
                public static readonly Color DarkerOrder = new Color(0.3f, 0.2f, 0.05f, 1f);
                public static readonly Color DefaultChaos = new Color(1f, 0.3f, 0.2f, 1f);
                public static readonly Color CantAffordOrder = new Color(0.6f, 0.6f, 0.6f, 1f);
                public static readonly Color CantAffordChaos = new Color(0.45f, 0.35f, 0.35f, 1f);
                /// <summary>
                /// FaithResForOrder and BloodRes repeat ResourceProductionBar's Order and Chaos
                /// resurrect colours. StoryChaosHeader repeats DefaultChaos, and StoryChaosText
                /// repeats Helper.ChaosTextColour.
                /// </summary>
                public static readonly Color FaithResForOrder = new Color(0.6f, 0.85f, 1f, 1f);
                public static readonly Color BloodRes = new Color(0.85f, 0.1f, 0.1f, 1f);
                public static readonly Color RageRes = new Color(1f, 0.45f, 0.1f, 1f);
                public static readonly Color StoryOrderHeader = new Color(0.35f, 0.2f, 0.05f, 1f);
                public static readonly Color StoryOrderText = new Color(0.25f, 0.15f, 0.05f, 1f);
                public static readonly Color StoryChaosHeader = new Color(1f, 0.3f, 0.2f, 1f);
                public static readonly Color StoryChaosText = new Color(0.9f, 0.8f, 0.75f, 1f);
            }

            public static class GUIBar
            {
                /// <summary>
                /// Four pixels.
                /// </summary>
                public const float Height = 4f;
            }

            public static class HealthBar
            {
                public const float FrontAlpha = 1f;
                public const float BackAlpha = 0.5f;
                /// <summary>
                /// Warrior health bars go up to 20 pixels, building bars up to 40.
                /// </summary>
                public const float WarriorHealthBarWidthMax = 20f;
                public const float LevelObjGUIBarWidthMax = 40f;
                public const float MinimumPixelsIfAlive = 1f;
                /// <summary>
                /// The colours go from red at low health through yellow to green at full health.
                /// </summary>
                public static readonly Color LowHealthColour = new Color(1f, 0f, 0f, 1f);
                public static readonly Color AvgHealthColour = new Color(1f, 1f, 0f, 1f);
                public static readonly Color MaxHealthColour = new Color(0f, 1f, 0f, 1f);
            }

            public static class Helper
            {
                /// <summary>
                /// Helper animations take 0.3 s and items are held for 0.5 s.
                /// </summary>
                public const float AnimationDuration = 0.3f;
                public const float ItemHoldDuration = 0.5f;
                public static readonly Color OrderTextColour = new Color(0.25f, 0.15f, 0.05f, 1f);
                public static readonly Color ChaosTextColour = new Color(0.9f, 0.8f, 0.75f, 1f);

                public static class Alpha
                {
                    /// <summary>
                    /// The helper ends at alpha 0.9.
                    /// </summary>
                    public const float Final = 0.9f;
                }
            }

            public static class MainMenu
            {
                /// <summary>
                /// The continue panel waits 0.2 s, shows in 0.6 s and hides in 0.3 s.
                /// </summary>
                public const float ContinueCampaignPanelShowDelay = 0.2f;
                public const float ContinueCampaignPanelShowDuration = 0.6f;
                public const float ContinueCampaignPanelHideDuration = 0.3f;
                public const float LimitedContinueDelayBeforeFadeIn = 0.5f;
                public const float LimitedContinueFadeInDuration = 0.5f;
                public const float LimitedQuickDuelDelayBeforeFadeIn = 0.5f;
                public const float LimitedQuickDuelFadeInDuration = 0.5f;
            }

            public static class Map
            {
                /// <summary>
                /// Screen circles gain 10 pixels and world spheres 0.5 units of touch area.
                /// </summary>
                public const float CircleSensitiveAreaAdd = 10f;
                public const float SphereSensitiveAreaAdd = 0.5f;
            }

            public static class Marketplace
            {
                // The strip of items runs between these x positions of the 800-pixel layout.
                public const float ItemPosFromX = 0f;
                public const float ItemPosToX = 800f;
                /// <summary>
                /// The spacing values (0.12 and 0.03) are small fractions, unlike the pixel bounds
                /// above.
                /// </summary>
                public const float ItemSpacing = 0.12f;
                public const float ItemTypeSpacing = 0.03f;
                public const float ChaosMarketplaceHorizontalPhaseOffset = 0f;
                public const float AutoScrollSpeed = 30f;
                public const float ShowTime = 0.3f;
                public const float HideTime = 0.3f;
                public const float ItemConsumptionTime = 0.3f;
                public const float ItemRespawnTime = 0.5f;
                public const float ItemPicConsumedScale = 0.5f;
                public const float ItemPriceTagConsumedScale = 0.5f;
                public const float ItemSensitiveAreaMult = 1f;

                public static class Contraction
                {
                    public static class AnimationTime
                    {
                        /// <summary>
                        /// Both sides contract in 0.3 s.
                        /// </summary>
                        public const float Order = 0.3f;
                        public const float Chaos = 0.3f;
                    }
                }
            }

            public static class ModelGUI
            {
                /// <summary>
                /// Half a metre above the model, with 3 pixels between elements.
                /// </summary>
                public const float MetersAboveModel = 0.5f;
                public const float PixelsBetweenElements = 3f;
            }

            public static class ObjectivePanel
            {
                /// <summary>
                /// The objective panel and the pause panel share show and hide times and
                /// ExtractPhase. Pause's MaxOffset of 240 is half the layout height.
                /// </summary>
                public const float ShowTimeOrder = 0.6f;
                public const float HideTimeOrder = 0.4f;
                public const float ExtractPhase = 0.6f;
                public const float MaxOffset = 100f;
                public const float BumpOffset = 10f;
            }

            public static class Pause
            {
                public const float ShowTimeOrder = 0.6f;
                public const float HideTimeOrder = 0.4f;
                public const float ShowTimeChaos = 0.6f;
                public const float HideTimeChaos = 0.4f;
                public const float ExtractPhase = 0.6f;
                public const float MaxOffset = 240f;
                public const float BumpOffset = 20f;
            }

            public static class Pictures
            {
                public static class SwitchTime
                {
                    /// <summary>
                    /// Level select switches faster than the default (0.3 s against 0.5 s).
                    /// </summary>
                    public const float Default = 0.5f;
                    public const float LevelSelect = 0.3f;
                }
            }

            public static class ReloadWeaponsBar
            {
                public const float FrontAlpha = 1f;
                public const float BackAlpha = 0.5f;
                public const float FadeOutTime = 0.3f;
                /// <summary>
                /// A pale blue bar that fades in 0.3 s.
                /// </summary>
                public static readonly Color Colour = new Color(0.8f, 0.8f, 1f, 1f);
            }

            public static class ResourceProductionBar
            {
                public const float FrontAlpha = 1f;
                public const float BackAlpha = 0.5f;
                public static readonly Color DefaultColour = new Color(1f, 0.85f, 0.2f, 1f);
                public static readonly Color OrderResurrectColour = new Color(0.6f, 0.85f, 1f, 1f);
                public static readonly Color ChaosResurrectColour = new Color(0.85f, 0.1f, 0.1f, 1f);
            }

            public static class SellButton
            {
                /// <summary>
                /// Ten pixels up, with a modifier of 4.
                /// </summary>
                public const float ScreenOffsetY = 10f;
                public const float GUIElementHeightModifier = 4f;
            }

            public static class SlaveInCage
            {
                public static class Bar
                {
                    public const float FrontAlpha = 1f;
                    public const float BackAlpha = 0.5f;
                    /// <summary>
                    /// Twelve pixels, the same offset as the enchantment, upgrade and cage icons.
                    /// </summary>
                    public const float ScreenOffsetY = 12f;
                }

                public static class Icon
                {
                    public const float Alpha = 1f;
                    public const float ScreenOffsetY = 12f;
                }
            }

            public static class Title
            {
                public static class ShowAnimationDuration
                {
                    /// <summary>
                    /// Titles show over 0.6 s.
                    /// </summary>
                    public const float Default = 0.6f;
                }
            }

            public static class Upgrade
            {
                public static class Bar
                {
                    public const float FrontAlpha = 1f;
                    public const float BackAlpha = 0.5f;
                }

                public static class Icon
                {
                    public const float Alpha = 1f;
                    public const float ScreenOffsetY = 12f;
                }
            }

            public static class WarriorLevelUpMessage
            {
                /// <summary>
                /// The fade-out lasts half as long as the 2 s display.
                /// </summary>
                public const float ShowTime = 2f;
                public const float FadeOutTime = 1f;
            }

            public static class WarriorRank
            {
                public static class Icon
                {
                    public const float Alpha = 1f;
                    /// <summary>
                    /// Eight pixels, lower than the 12 used by the other icons.
                    /// </summary>
                    public const float ScreenOffsetY = 8f;
                }
            }
        }
    }
}
