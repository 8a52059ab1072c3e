/// <summary>
/// Three strategic choices, numbered 0 to 2: recruit a warrior, construct a building or upgrade
/// one.
/// </summary>
public enum EStrategicOption
{
	RecruitWarrior,
	ConstructBuilding,
	UpgradeBuilding,
}
