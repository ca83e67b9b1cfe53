using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Looks a cryptocurrency wallet up on the public blockchain.com explorer.
    /// </summary>
    internal static class CryptocurrencyManager
    {
        private const string BlockchainComUrl = "https://blockchain.info";
        private const double SatoshisPerBitcoin = 100000000d;

        private static readonly HttpClient httpClient = new HttpClient();

        /// <summary>
        /// The balance (in bitcoins), the transactions and the dollar rate of a bitcoin address; null for an
        /// empty address. Network and format errors are thrown to the caller.
        /// </summary>
        internal static BlockchainLookupResult GetBlockchainComData(string publicAddress)
        {
            if (string.IsNullOrWhiteSpace(publicAddress))
            {
                return null;
            }

            var address = JObject.Parse(httpClient.GetStringAsync($"{BlockchainComUrl}/rawaddr/{Uri.EscapeDataString(publicAddress.Trim())}").GetAwaiter().GetResult());
            var ticker = JObject.Parse(httpClient.GetStringAsync($"{BlockchainComUrl}/ticker").GetAwaiter().GetResult());

            return new BlockchainLookupResult
            {
                Balance = (address.Value<double?>("final_balance") ?? 0) / SatoshisPerBitcoin,
                USDMultiplier = ticker["USD"]?.Value<double?>("last") ?? 0,
                Transactions = (address["txs"] as JArray ?? new JArray()).Select(t => new BlockchainLookupResult.TransactionResult
                {
                    Hash = t.Value<string>("hash"),
                    Date = DateTimeOffset.FromUnixTimeSeconds(t.Value<long?>("time") ?? 0).LocalDateTime,
                    Address = publicAddress,
                    Amount = (t.Value<double?>("result") ?? 0) / SatoshisPerBitcoin,
                }).ToList(),
            };
        }
    }
}
