namespace Belroza.Model.UI
{
	/// <summary>
	/// Implicit values start at zero with Danger.
	/// </summary>
	public enum UIStyle
	{
		Danger,
		Success,
		Primary,
		Default,
		Custom
	}
}
