/*
 * Names one entry for a transfer by its Guid ID and a Group string, and carries data only.
 */
using System;
using System.Runtime.CompilerServices;

namespace Daldevel.RemoteDesktopManager.Business.Models
{
	[AngularModelGenerator(Includes = new int[]
	{
		0
	})]
	public class TransferEntryIdentifier
	{
		public string Group
		{
			get;
			set;
		}

		public Guid ID
		{
			get;
			set;
		}
	}
}
