/*
 * Groups the inputs for a validation code: a recipient string, a secret key and the user's Guid.
 */
using System;
using System.Runtime.CompilerServices;

namespace Daldevel.RemoteDesktopManager.Business.Models
{
	[AngularModelGenerator]
	public class ValidationCodeParameters
	{
		public string Receipient
		{
			get;
			set;
		}

		public string SecretKey
		{
			get;
			set;
		}

		public Guid UserID
		{
			get;
			set;
		}
	}
}
