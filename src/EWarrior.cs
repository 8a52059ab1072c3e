/// <summary>
/// Warrior kinds are 0 to 5 and MAX is 6. Since Unknown is -1, a default EWarrior is Mercenary.
/// </summary>
public enum EWarrior {
    Unknown = -1,
    Mercenary = 0,
    Knight,
    Paladin,

    Goblin,
    Orc,
    Mutant,

    MAX
}
