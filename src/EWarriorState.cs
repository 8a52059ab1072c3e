/// <summary>
/// Warrior states. Home is 0 and so is the default; Dead is last at 5.
/// </summary>
public enum EWarriorState {
	Home,
	Moving,
	Attacking,

	Prisoner,

	Dying,
	Dead
}
