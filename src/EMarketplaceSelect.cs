/// <summary>
/// What a marketplace selection hit, with fixed values: Outside 0, Panel 1, Item 2.
/// </summary>
public enum EMarketplaceSelect {
	Outside = 0,
	Panel = 1,
	Item = 2,
}
