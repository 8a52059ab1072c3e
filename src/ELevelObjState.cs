/// <summary>
/// Level object life states: unknown, building, normal or collapsing, in order.
/// </summary>
public enum ELevelObjState
{
    Unknown,
	Building,
	Normal,
	Collapsing
}
