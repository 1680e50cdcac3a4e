/*
 * Stock account data read by Newtonsoft.Json from the keys Denominacion, NroComitente, CI and
 * Opera.
 */
using Newtonsoft.Json;

namespace Belroza.Model.General
{
	public class StockAccountInformation
	{
		[JsonProperty(PropertyName = "Denominacion")]
		public string Name { get; set; }
		[JsonProperty(PropertyName = "NroComitente")]
		public int Number { get; set; }
		/// <summary>
		/// The JSON key "CI" differs from this property's name.
		/// </summary>
		[JsonProperty(PropertyName = "CI")]
		public bool OperaContado { get; set; }
		[JsonProperty(PropertyName = "Opera")]
		public bool Opera { get; set; }
	}
}
