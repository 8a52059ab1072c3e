public enum EUpgrade
{
	/// <summary>
	/// Unknown is -1, so the real upgrades run 0 to 7 and can serve as indices.
	/// </summary>
	Unknown=-1,
	Armour=0,	// Order		// increased Armor to 30% from current for all warriors
	AutoRepair,	// Order		// heals and doesn't stop during battles
	Damage,		// Order		// increases Attack to 130% from current for all warriors.
	DoubleEffort, //Order
	PatchUp,	// Chaos		// when a chaos warrior would normally die he disappears, later returns to battle with 120 hp.
	Fear,		// Chaos		// helps them against Order (new)		
	Overwork,	// Chaos		// increases Attack to 120% from current for all warriors
	Spikes,		// Chaos		// increases Block(respamento between attacks)
}
