namespace Belroza.Model.General
{
	/// <summary>
	/// Error sent by the back end; Descripcion is the text shown to the user.
	/// </summary>
	public class LogError
	{
		public string Descripcion { get; set; }
	}
}
