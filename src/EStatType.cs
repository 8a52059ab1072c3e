/// <summary>
/// Stat kinds: Unknown is -1, WarriorHealth through Discount are 0 to 11, and MAX is 12, the count.
/// </summary>
public enum EStatType {
	Unknown = -1,
	WarriorHealth = 0,
    BuildingHealth,
	ProductionQuantity,
	WarriorSpeed,
	ProductionSpeed,
	FiringRange,
	Reload,
	Damage,
	EnchantDuration,
	EnchantArea,
	EnchantStrength,
	Discount,

	MAX
}
