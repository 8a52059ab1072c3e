/// <summary>
/// Spells: Unknown is 0, then two groups of four spells at 1 to 8, and MAX is 9.
/// </summary>
public enum ESpell {
	Unknown = 0,

	Heal,
	Sprint,
	Might,
	Duplicate,

	Berserker,
	StoneSkin,
	Reanimate,
	Invisibility,

	MAX
}
