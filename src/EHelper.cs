/// <summary>
/// Helper entries listed in groups: buildings, single warriors, enchantments, building places,
/// resources, warrior groups, then spells and strengths; Unknown takes 0 and every later entry
/// counts up in declaration order, so inserting one shifts all that follow.
/// </summary>
public enum EHelper
{
    Unknown,

    Castle,
    Cottage,
    Temple,
    GuardTower,
    CannonTower,
    MainCamp,
    Slaughterhouse,
    SlavesCage,
    ScoutTower,
    PoisonTower,

    Mercenary,
    Knight,
    Paladin,
    Goblin,
    Orc,
    Mutant,

    DoubleEffort,
    Armour,
    Explosives,
    Repair,
    Overwork,
    Spikes,
    Fear,
    PatchUp,

    BuildingPlaceOrder,
    BuildingPlaceChaos,
    
    Gold,
    Faith,

    Mercenaries,
    Knights,
    Paladins,
    
    Food,
    Blood,
    
    Goblins,
    Orcs,
    Mutants,

    Heal,
    Sprint,
    Might,
    Duplicate,
    
    Berserker,
    StoneSkin,
    Reanimate,
    Invisibility,
    OrderStrength,
    ChaosStrength
}
