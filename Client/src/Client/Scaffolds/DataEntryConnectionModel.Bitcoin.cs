using System;

namespace Client.Scaffolds
{
	public partial class DataEntryConnectionModel
	{
		/// <summary>
		/// The public address of the entry's bitcoin wallet; empty when the entry has no wallet keys.
		/// </summary>
		[Foundation.Export("bitcoinPublicAddress")]
		public string BitcoinPublicAddress => baseObject?.Bitkeys?.PublicAddress ?? string.Empty;
	}
}
