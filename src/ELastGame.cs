/// <summary>
/// Last game result; Story picks minor-victory scripts only for Victory, flawless otherwise.
/// </summary>
public enum ELastGame
{
    Unknown,
    Defeat,
    Victory
}
