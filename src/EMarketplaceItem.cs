/// <summary>
/// Every item that can be bought at the marketplace, as a kind prefix and a name. Unknown is -1, so
/// the real items start at 0. The first sixteen run from Building_Castle (0) to Spell_Duplicate
/// (15). The next sixteen run from Building_MainCamp (16) to Spell_Invisibility (31). MAX is
/// therefore 32, the item count.
/// </summary>
public enum EMarketplaceItem {
    Unknown = -1,
    Building_Castle,
    Building_Cottage,
    Building_Temple,
    Building_GuardTower,
    Building_CannonTower,
    Warrior_Mercenary,
    Warrior_Knight,
    Warrior_Paladin,
    Enchantment_Armour,
    Enchantment_Repair,
    Enchantment_Explosives,
    Enchantment_DoubleEffort,
    Spell_Heal,
    Spell_Sprint,
    Spell_Might,
    Spell_Duplicate,

    Building_MainCamp,
    Building_Slaughterhouse,
    Building_SlavesCage,
    Building_ScoutTower,
    Building_PoisonTower,
    Warrior_Goblin,
    Warrior_Orc,
    Warrior_Mutant,
    Enchantment_PatchUp,
    Enchantment_Fear,
    Enchantment_Overwork,
    Enchantment_Spikes,
    Spell_Berserker,
    Spell_StoneSkin,
    Spell_Reanimate,
    Spell_Invisibility,

    MAX
}
