/*
 * Plain data holders: a balance, a multiplier value and a list of transactions, each with a hash,
 * date, address and amount. The types carry values only and have no behaviour.
 */
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager
{
    public class BlockchainLookupResult
    {
        public class TransactionResult
        {
            public string Hash { get; set; }
            public DateTime Date { get; set; }
            public string Address { get; set; }
            public double Amount { get; set; }
        }

        public double Balance { get; set; }
        public double USDMultiplier { get; set; }
        public List<TransactionResult> Transactions { get; set; }
    }
}
