/// <summary>
/// Four battle resources; MAX follows them and equals their count, 4.
/// </summary>
public enum EBattleResource
{
    Food,
    Blood,
    Gold,
    Faith,
    MAX
}
