/// <summary>
/// Warrior textures, with four levels (0 to 3) for each warrior kind, listed in EWarrior order. A
/// texture value is therefore warrior times four plus level: Orc (4) at level 2 gives 4*4+2 = 18,
/// which is Orc_Level2. Unknown is 24.
/// </summary>
public enum EWarriorTexture {
	Mercenary_Level0,
	Mercenary_Level1,
	Mercenary_Level2,
	Mercenary_Level3,
	Knight_Level0,
	Knight_Level1,
	Knight_Level2,
	Knight_Level3,
	Paladin_Level0,
	Paladin_Level1,
	Paladin_Level2,
	Paladin_Level3,

	Goblin_Level0,
	Goblin_Level1,
	Goblin_Level2,
	Goblin_Level3,
	Orc_Level0,
	Orc_Level1,
	Orc_Level2,
	Orc_Level3,
	Mutant_Level0,
	Mutant_Level1,
	Mutant_Level2,
	Mutant_Level3,

	Unknown
}
