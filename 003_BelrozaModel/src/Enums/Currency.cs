namespace Belroza.Model.Enums
{
	public enum Currency
	{
		Pesos = 0,
		/// <summary>
		/// The numeric value is what gets serialized, so 9000 must stay as is.
		/// </summary>
		Dolares = 9000,
		ARS = Pesos,
		USD = Dolares
	}

}
