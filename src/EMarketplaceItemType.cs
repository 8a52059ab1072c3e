/// <summary>
/// Marketplace item categories: Unknown is 0, the four real categories are 1 to 4, and MAX is 5.
/// </summary>
public enum EMarketplaceItemType {
	Unknown,
	Building,
	Enchantment,
	Warrior,
	Spell,
	MAX
}
