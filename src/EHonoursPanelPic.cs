/// <summary>
/// Honours panel pictures: banner pieces, frame, crowns, diamonds, banner box, complete mark.
/// </summary>
public enum EHonoursPanelPic
{
    BannerLeft,
    BannerMain,
    BannerRight,
    Frame,
	Crowns,
	Diamonds,
    BannerBox,
    Complete
}
