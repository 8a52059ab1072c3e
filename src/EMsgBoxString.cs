/// <summary>
/// Text slots in a message box: title, description, cancel label and confirm label, numbered 0 to
/// 3.
/// </summary>
public enum EmsgBoxString {
	Title,
	Description,
	Cancel,
	Confirm
}
