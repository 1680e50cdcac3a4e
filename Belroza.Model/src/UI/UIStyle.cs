namespace Belroza.Model.UI
{
	/// <summary>
	/// The values are implicit, starting at 0 with Danger. Reordering or inserting members shifts
	/// the numbers of every member after that point.
	/// </summary>
	public enum UIStyle
	{
		Danger,
		Success,
		Primary,
		Default,
		Custom,
		Accent,
		Base,
		BaseHorizontal,
		BlueButtonRoundCorners,
		Caution,
		DARK,
		File,
		Info,
		LightGray,
		Link,
		MainButton,
		NORMAL,
		None,
		Quaternary,
		Secondary,
		SecondaryButton,
		SelectedOption,
		SimpleButton,
		Warning,
		reverse
	}
}
