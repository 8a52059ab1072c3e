/// <summary>
/// Chaos gameplay GUI pictures: resource and troop panels, day and night icons, attack and defence
/// buttons.
/// </summary>
public enum EChaosGameplayGUIPics
{
	ResourcesPanel,
	TroopsPanel,
	DayIcon,
	NightIcon,
	AttackBtn,
	DefenseBtn
}
