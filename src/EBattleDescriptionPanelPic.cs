/// <summary>
/// Picture slots of the battle description panel: banner pieces, frame, arrows, map points, scroll
/// bar and stars.
/// </summary>
public enum EBattleDescriptionPanelPic
{
    BannerLeft,
    BannerMain,
    BannerRight,
    Frame,
    ArrowLeft,
    ArrowRight,
    Play,
    ChaosMapPoint,
    HighscoresBG,
    HighscoresMark,
    MapBG,
    MissionsBG,
    OrderMapPoint,
    ScrollBar,
    ScrollBarIndicator,
    StarEmpty,
    StarFull
}
