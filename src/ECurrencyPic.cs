/// <summary>
/// Currency bar pictures: crown, diamond and xp boxes, xp fill, two buttons.
/// </summary>
public enum ECurrencyPic
{
    CrownBox,
    DiamondBox,
    XpBox,
    XpFill,
    BtnPlus,
    BtnGI
}
