/// <summary>
/// Game states: unknown, playing, paused, going to menu or restart, ended.
/// </summary>
public enum EGameState
{
    Unknown,
    Playing,
    Paused,
    GoToMainMenu,
	GoToRestart,
    EndGame
}
