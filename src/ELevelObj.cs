/// <summary>
/// Level object kinds: Unknown is -1, BuildingPlace 0, Prop 11, and MAX 12.
/// </summary>
public enum ELevelObj
{
    Unknown = -1,
    BuildingPlace,
    Castle,
    Cottage,
    Temple,
    GuardTower,
    CannonTower,
    MainCamp,
    Slaughterhouse,
    SlavesCage,
    ScoutTower,
    PoisonTower,
    Prop,
    MAX
}
