/// <summary>
/// Game sides. Unknown is 0, so an uninitialised ESide field reads as Unknown.
/// </summary>
public enum ESide {
    Unknown = 0,
    Neutral,
    Order,
    Chaos

}
