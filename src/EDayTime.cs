/// <summary>
/// Times of day, morning to night; MAX is 5, counting Unknown.
/// </summary>
public enum EDayTime
{
	Unknown,
	Morning,
	Noon,
	Evening,
	Night,
	MAX
}
