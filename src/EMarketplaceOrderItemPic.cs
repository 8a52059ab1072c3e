/// <summary>
/// Order item pictures, made of sixteen items across buildings, warriors, enchantments and spells.
/// Each item has a normal value followed by its disabled variant. Because of this pairing, normal
/// pictures fall on even values and disabled ones on the next odd value. For example,
/// Building_Cottage is 2 and Building_Cottage_Disabled is 3. The last value is
/// Spell_Duplicate_Disabled at 31, so there are 32 values in all.
/// </summary>
public enum EMarketplaceOrderItemPic {
    Building_Castle,
    Building_Castle_Disabled,
    Building_Cottage,
    Building_Cottage_Disabled,
    Building_Temple,
    Building_Temple_Disabled,
    Building_GuardTower,
    Building_GuardTower_Disabled,
    Building_CannonTower,
    Building_CannonTower_Disabled,

    Warrior_Mercenary,
    Warrior_Mercenary_Disabled,
    Warrior_Knight,
    Warrior_Knight_Disabled,
    Warrior_Paladin,
    Warrior_Paladin_Disabled,

    Enchantment_Armour,
    Enchantment_Armour_Disabled,
    Enchantment_Explosives,
    Enchantment_Explosives_Disabled,
    Enchantment_Repair,
    Enchantment_Repair_Disabled,
    Enchantment_DoubleEffort,
    Enchantment_DoubleEffort_Disabled,

    Spell_Heal,
    Spell_Heal_Disabled,
    Spell_Sprint,
    Spell_Sprint_Disabled,
    Spell_Might,
    Spell_Might_Disabled,
    Spell_Duplicate,
    Spell_Duplicate_Disabled
}
