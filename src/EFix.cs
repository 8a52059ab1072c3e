/// <summary>
/// Three fixed values: Order is 0, ChaosLeft 1, ChaosRight 2.
/// </summary>
public enum EFix
{
	Order = 0,
	ChaosLeft = 1,
	ChaosRight = 2,
}
