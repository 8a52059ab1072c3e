/// <summary>
/// Analytics events with explicit values, so that logged numbers stay stable.
/// </summary>
public enum ECohortEvent
{
	Default = 0,

	/// <summary>
	/// SplashScreen logs MilaZoLogo when its level name is "EQLogo" and EquilibriumLogo
	/// otherwise, so the label does not follow the level name.
	/// </summary>
	MilaZoLogo = 1,
	EquilibriumLogo = 2,

	ChooseSideScreen = 3,
	ClickedOrderSideFirst = 4,
	ClickedChaosSideFirst = 5,
	ReturnedToChooseSide = 6,

	OrderMainMenu = 7,
	ClickCampaignBtn = 8,

	ClickPlayBasicTutorial = 9,
	FirstTapInBasicTutorial = 10,
	ShowBuildingPurchaseDemo = 11,
	PlayerBoughtABuilding = 12,
	AskPlayerToAttack = 13,
	PlayerClickAttackButton = 14,
	WonBasicTutorial = 15,
	LostBasicTutorial = 16,

	FirstStepInCombatTutorial = 17,
	WaitingForMiddayInCombatTutorial = 18,
	AskPlayerToAttackDuringMidday = 19,
	PlayerClickAttackButtonDuringMidday = 20,
	AskPlayerToTargetAnyBuilding = 21,
	PlayerTargetedAnyBuilding = 22,
	AskPlayerToRetreat = 23,
	PlayerClickedRetreat = 24,
	WonCombatTutorial = 25,
	LostCombatTutorial = 26,

	/// <summary>
	/// Markers at Order campaign progress percentages, in steps of 15 from 5 to 95.
	/// </summary>
	OrderCampaignProgress5 = 27,
	OrderCampaignProgress20 = 28,
	OrderCampaignProgress35 = 29,
	OrderCampaignProgress50 = 30,
	OrderCampaignProgress65 = 31,
	OrderCampaignProgress80 = 32,
	OrderCampaignProgress95 = 33,
	FinishedOrderCampaign = 34
}
