/// <summary>
/// Price-tag pictures for Order items: Gold is 0 and Faith is 2, each followed by its disabled
/// variant.
/// </summary>
public enum EMarketplaceOrderPriceTagPic {
	PriceTag_Gold,
	PriceTag_Gold_Disabled,
	PriceTag_Faith,
	PriceTag_Faith_Disabled
}
