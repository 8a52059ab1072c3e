/// <summary>
/// Game types: unknown, campaign, quick game or multiplayer, with Unknown first.
/// </summary>
public enum EGameType
{
    Unknown,
    Campaign,
    QuickGame,
    Multiplayer
}
