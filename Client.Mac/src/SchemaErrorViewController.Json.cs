using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager
{
	public partial class SchemaErrorViewController
	{
		/// <summary>
		/// The error as sent with the schema to support: the message shown and the exception.
		/// </summary>
		private string GetJsonLogSchemaError()
		{
			return JsonConvert.SerializeObject(new { Message = this.Message, Exception = this._exception?.ToString() }, Formatting.Indented);
		}
	}
}
