/// <summary>
/// Level object roles: unknown, building place, production or defense, in order.
/// </summary>
public enum ELevelObjType
{
    Unknown,
    BuildingPlace,
    Production,
    Defense
}
