/*
 * Holds an error code and message. The shorter constructors set the code to 0 or the message to
 * null.
 */
namespace WaykView
{
	public class Error
	{
		public uint Code { get; set; }

		public string Message { get; set; }

		public Error(uint code, string message)
		{
			Code = code;
			Message = message;
		}

		public Error(string message) : this (0, message)
		{
		}

		public Error(uint code) : this (code, null)
		{
		}
	}
}
