/// <summary>
/// Startup stages in listed order, from an initial wait through a splash-screen fade-in, display
/// and fade-out.
/// </summary>
public enum EStartGameStage {
	InitialWait,
	FadeInSplashScreen,
	DisplaySplashSceen,
	FadeOutSplashScreen
}
