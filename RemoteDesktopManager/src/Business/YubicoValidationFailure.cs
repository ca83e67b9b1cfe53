using System;
using System.Runtime.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// The exception that is thrown when a YubicoValidation fail.
	/// </summary>
	public class YubicoValidationFailure : ApplicationException
	{
		/// <summary>
		/// Initializes a new instance of the YubicoValidationFailure class.
		/// </summary>
		public YubicoValidationFailure()
		{
			// nothing to do
		}

		/// <summary>
		/// Initializes a new instance of the YubicoValidationFailure class with a specified message.
		/// </summary>
		/// <param name="message">is the error message that specifies the reasons for the exception.</param>
		public YubicoValidationFailure(string message)
			: base(message)
		{
			// nothing to do
		}

		/// <summary>
		/// Initializes a new instance of the YubicoValidationFailure class with a specified message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">is the error message that specifies the reasons for this exception.</param>
		/// <param name="inner">is a reference to the inner exception that is the cause of this exception. If innerException is specified, the current exception is raised in a catch block handling the inner exception.</param>
		public YubicoValidationFailure(string message, Exception inner)
			: base(message, inner)
		{
			// nothing to do
		}

		/// <summary>
		/// Initializes a new instance of the YubicoValidationFailure class with serialized data.
		/// </summary>
		/// <param name="info">is the object that holds the serialized object data.</param>
		/// <param name="context">is the contextual information about the source or destination.</param>
		protected YubicoValidationFailure(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// nothing to do
		}
	}
}
