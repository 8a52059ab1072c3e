/// <summary>
/// Order gameplay GUI pictures: a top panel, day and night icons, and attack and defense buttons
/// with inactive variants.
/// </summary>
public enum EOrderGameplayGUIPics {
	TopPanel,
	DayIcon,
	NightIcon,
	AttackBtn,
	DefenseBtn,
	AttackBtnInactive,
	DefenseBtnInactive
}
