/// <summary>
/// Chaos building models, three levels for each of five buildings; levels of one building are
/// consecutive, so level N is its Level1 value plus N-1 (ScoutTower_Level3 = 9 + 2 = 11).
/// </summary>
public enum EChaosLevelObjModels
{
    MainCamp_Level1 = 0,
    MainCamp_Level2 = 1,
    MainCamp_Level3 = 2,
    Slaughterhouse_Level1 = 3,
    Slaughterhouse_Level2 = 4,
    Slaughterhouse_Level3 = 5,
    SlavesCage_Level1 = 6,
    SlavesCage_Level2 = 7,
    SlavesCage_Level3 = 8,
    ScoutTower_Level1 = 9,
    ScoutTower_Level2 = 10,
    ScoutTower_Level3 = 11,
    PoisonTower_Level1 = 12,
    PoisonTower_Level2 = 13,
    PoisonTower_Level3 = 14,
	Unknown = 15
}
