/// <summary>
/// The four projectile kinds fired by towers are numbered 0 to 3, and Unknown is 4.
/// </summary>
public enum EProjectile {
	GuardTowerArrow,
	CannonTowerBall,
	ScoutTowerSpear,
	PoisonTowerDart,

	Unknown
}
