/// <summary>
/// Eight enchantments valued 0 to 7; Unknown is -1 and MAX is 8.
/// </summary>
public enum EEnchantment
{
	Unknown = -1,
	Armour = 0, 
	Repair = 1,
	Explosives = 2,
	DoubleEffort = 3,
	PatchUp = 4,
	Fear = 5,
	Overwork = 6,
	Spikes = 7,
	MAX
}
