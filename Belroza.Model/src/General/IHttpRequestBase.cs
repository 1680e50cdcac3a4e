using System;

namespace Belroza.Model.General
{
	/// <summary>
	/// Fields shared by requests: error details, an optional request time and a stock account
	/// number.
	/// </summary>
	public interface IHttpRequestBase
	{
		LogError Error { get; set; }
		DateTime? RequestDateTime { get; set; }
		int StockAccountNumber { get; set; }
	}
}
