/// <summary>
/// Pictures for a message box: background, cancel, confirm and diamonds, numbered 0 to 3.
/// </summary>
public enum EMsgBoxPic {
	Background,
	Cancel,
	Confirm,
	Diamonds
}
