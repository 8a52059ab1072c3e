/// <summary>
/// Chaos marketplace item pictures for five buildings, three warriors, four enchantments and four
/// spells; each normal picture has an even value and its Disabled picture comes right after it, so
/// a disabled value is the normal one plus one (Warrior_Orc 12, Warrior_Orc_Disabled 13).
/// </summary>
public enum EMarketplaceChaosItemPic
{
	Building_MainCamp,
	Building_MainCamp_Disabled,
	Building_Slaughterhouse,
	Building_Slaughterhouse_Disabled,
	Building_SlavesCage,
	Building_SlavesCage_Disabled,
	Building_ScoutTower,
	Building_ScoutTower_Disabled,
	Building_PoisonTower,
	Building_PoisonTower_Disabled,
	Warrior_Goblin,
	Warrior_Goblin_Disabled,
	Warrior_Orc,
	Warrior_Orc_Disabled,
	Warrior_Mutant,
	Warrior_Mutant_Disabled,
	Enchantment_PatchUp,
	Enchantment_PatchUp_Disabled,
	Enchantment_Fear,
	Enchantment_Fear_Disabled,
	Enchantment_Overwork,
	Enchantment_Overwork_Disabled,
	Enchantment_Spikes,
	Enchantment_Spikes_Disabled,
	Spell_Berserker,
	Spell_Berserker_Disabled,
	Spell_StoneSkin,
	Spell_StoneSkin_Disabled,
	Spell_Reanimate,
	Spell_Reanimate_Disabled,
	Spell_Invisibility,
	Spell_Invisibility_Disabled
}
