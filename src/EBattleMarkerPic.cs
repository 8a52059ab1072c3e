/// <summary>
/// Battle marker pictures: new and done markers, plus empty and full stars.
/// </summary>
public enum EBattleMarkerPic
{
	MarkerNew,
	MarkerDone,
	StarEmpty,
	StarFull
}
