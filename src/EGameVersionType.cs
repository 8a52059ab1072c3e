/// <summary>
/// Two game versions; SplashScreen and Story handle ads only for Full.
/// </summary>
public enum EGameVersionType
{
	Full,
	Premium
}
