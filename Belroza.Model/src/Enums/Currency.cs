namespace Belroza.Model.Enums
{
	/// <summary>
	/// ARS is 0, so an unset Currency field reads as ARS.
	/// </summary>
	public enum Currency
	{
		ARS = 0,
		USD = 9000
	}

}
