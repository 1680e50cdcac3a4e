/*
 * The values are implicit, so CajaDeAhorro is 0 and CuentaCorriente is 1.
 */
namespace Belroza.Model.Enums
{
	public enum BankAccountType
	{
		CajaDeAhorro,
		CuentaCorriente
	}

}
