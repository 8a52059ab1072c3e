/// <summary>
/// Price-tag pictures for Chaos items: Food is 0 and Blood is 2, and each has a disabled variant at
/// the next value.
/// </summary>
public enum EMarketplaceChaosPriceTagPic {
    PriceTag_Food,
    PriceTag_Food_Disabled,
    PriceTag_Blood,
    PriceTag_Blood_Disabled
}
