/*
 * Turns stored connection records into Connection objects in two phases: decryption fills Data
 * from the stored Value, then deserialization parses Data into a Connection.
 * DecryptAndDeserializeData runs both phases over a batch, in parallel unless
 * DisableMultiThreadLoading is set. The parallel decrypt is followed by a sequential retry of
 * items whose Data is still empty. Deserialization first parses every record in one pass and
 * matches the results back by ConnectionID; if any record fails, it parses each record on its own
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Holds one stored record: encrypted text in Value, decrypted text in Data, and the parsed
    /// Connection, plus optional counters.
    /// </summary>
    public class DatabaseConnectionInformation : IDisposable
    {
        private static string DecryptWithEncryptionConfig(string value, BaseConnectionDataSource dataSource)
        {
            return value;
        }

        public int? AttachmentCount { get; set; }

        public int? AttachmentPrivateCount { get; set; }

        private Connection connection = null;

        /// <summary>
        /// Assigning a non-null Connection copies each counter that has a value into its Stats;
        /// null counters leave Stats as they were. Counters set after the Connection do not reach
        /// Stats.
        /// </summary>
        public Connection Connection
        {
            get
            {
                return connection;
            }
            set
            {
                connection = value;

                if (connection != null)
                {
                    //retro compatibility
                    if (this.AttachmentCount.HasValue)
                    {
                        connection.Stats.AttachmentCount = this.AttachmentCount.Value;
                    }

                    if (this.AttachmentPrivateCount.HasValue)
                    {
                        connection.Stats.AttachmentPrivateCount = this.AttachmentPrivateCount.Value;
                    }

                    if (this.TodoOpenCount.HasValue)
                    {
                        connection.Stats.TodoOpenCount = this.TodoOpenCount.Value;
                    }

                    if (this.HandbookCount.HasValue)
                    {
                        connection.Stats.HandbookCount = this.HandbookCount.Value;
                    }
                }
            }
        }

        public Guid ConnectionID { get; set; }

        public ConnectionType? ConnectionType { get; set; }

        public string Data { get; set; }

        public ConnectionEngine Engine { get; set; }

        public int? HandbookCount { get; set; }

        public IntelligentCacheAction IntelligentCacheAction { get; set; }

        public object Object { get; set; }

        public string RepositoryID { get; set; }

        public int? TodoOpenCount { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Sequential second pass after a parallel decrypt. It retries each item whose Data is null
        /// or empty and whose Value is not the empty string, so a null Value is retried too.
        /// </summary>
        private static void VerifyDecryption(ConnectionEngine engine, IEnumerable<DatabaseConnectionInformation> connections, SharedPasswordSecurityProvider customProvider)
        {
            connections.Where(x => string.IsNullOrEmpty(x.Data) && x.Value != string.Empty)
                .ForEach(c => c.DecryptData(engine, customProvider: customProvider));
        }

        /// <summary>
        /// Returns null when connections is null. For example, if one of three records fails to
        /// decrypt in the parallel loop, VerifyDecryption retries it on this thread before parsing
        /// begins.
        /// </summary>
        public static Connection[] DecryptAndDeserializeData(ConnectionEngine engine, IEnumerable<DatabaseConnectionInformation> connections, SharedPasswordSecurityProvider customProvider = null)
        {
            using (var debugStopwatch = DebugStopwatchManager.Create("DecryptData"))
            {
                if (connections == null)
                {
                    return null;
                }

                // Materialized once so that the count and every later pass work on the same item
                // objects that were decrypted.
                connections = connections.ToList();
                debugStopwatch.Count = connections.Count();

                if (!OptionManager.Options.DisableMultiThreadLoading)
                {
                    // Prepares the provider's current state before worker threads read
                    // engine.SecurityProvider.Current inside DecryptData.
                    engine.SecurityProvider.InitializeCurrent();
                    Parallel.ForEach(connections, (c) => { DecryptData(engine, c, customProvider: customProvider); });
                    VerifyDecryption(engine, connections, customProvider);
                }
                else
                {
                    // Each item is decrypted once, in order, so no retry pass follows.
                    connections.ForEach(c => c.DecryptData(engine, customProvider: customProvider));
                }
            }

            return DeserializeData(connections);
        }

        /// <summary>
        /// Null-tolerant wrapper used as the Parallel.ForEach body.
        /// </summary>
        public static void DecryptData(ConnectionEngine engine, DatabaseConnectionInformation item, bool allowFail = false, SharedPasswordSecurityProvider customProvider = null)
        {
            item?.DecryptData(engine, allowFail, customProvider);
        }

        public static void DeserializeData(DatabaseConnectionInformation item, bool throwException)
        {
            item?.DeserializeData(throwException);
        }

        /// <summary>
        /// Sets each item's Connection and returns the parsed connections as an array, or null when
        /// connections is null.
        /// </summary>
        public static Connection[] DeserializeData(IEnumerable<DatabaseConnectionInformation> connections)
        {
            using var debugStopwatch = DebugStopwatchManager.Create("DeserializeData");
            if (connections == null)
            {
                return null;
            }

            connections = connections.ToList();

            var multiThreadLoading = !OptionManager.Options.DisableMultiThreadLoading;
            var result = new List<Connection>();
            var localSuccess = false;

            //First try to deserialize all the data into 1 batch
            try
            {
                var success = true;
                foreach (var connectionInfo in connections)
                {
                    // Each record parses to an array, so one record can yield several connections.
                    var conns = SerializationManager.LoadObjectFromString<Connection>(new[] { connectionInfo.Data }, out localSuccess, true);
                    
                    if (!localSuccess)
                    {
                        success = false;
                        break;
                    }

                    // A null RepositoryID leaves the value the parsed connections already carry.
                    if (connectionInfo.RepositoryID != null)
                    {
                        foreach (var connection in conns)
                        {
                            connection.RepositoryID = connectionInfo.RepositoryID;
                        }
                    }

                    result.AddRange(conns);
                }

                // Reached with success only if every record parsed; one failure abandons the batch
                // and discards its partial results.
                if (success)
                {
                    Dictionary<Guid, Connection> dictionary;
                    try
                    {
                        dictionary = result.ToDictionary(r => r.ID, r => r);
                    }
                    catch (ArgumentException) //Case for duplicate id
                    {
                        // A repeated ID makes ToDictionary throw, so grouping keeps the first
                        // connection per ID and logs each duplicated ID once. For example, IDs A,
                        // B, A log A and map A to the first one, while the returned array still
                        // holds all three.
                        var list = result.ToLookup(r => r.ID, r => r);
                        var accumulateString = list.Where(l => l.Count() > 1).Select((t) => t.First().IDString).Aggregate((p, n) => p + Environment.NewLine + n);
                        LogManager.LogDebug("Duplicate ID" + Environment.NewLine + accumulateString);
                        dictionary = list.ToDictionary(l => l.Key, t => t.First());
                    }

                    // Items whose ConnectionID matches no parsed connection get null, which skips
                    // the counter copy.
                    connections.ForEach(c => c.Connection = dictionary.GetValueOrDefault(c.ConnectionID));
                    debugStopwatch.Count = result.Count;
                    ValidateDeserializeData(connections, result);
                    return result.ToArray();
                }
            }
            catch (Exception ex)
            {
                // Any exception in the batch path is logged silently and handled by the per-item
                // fallback below.
                LogManager.LogSilentError(ex);
            }

            LogManager.LogDebug("Failed to deserialize in a single batch.");

            if (multiThreadLoading)
            {
                // Items left without a Connection after the parallel loop are parsed once more on
                // this thread.
                Parallel.ForEach(connections, (c) => DeserializeData(c, false));
                //Try again the failed one using a single thread
                connections.Where(c => c.Connection == null).ForEach((c) => DeserializeData(c, false));
            }
            else
            {
                connections.ForEach((c) => c.DeserializeData());
            }

            // Unlike the batch path, RepositoryID is copied even when null. Failed items are left
            // out, so the result can be shorter than the input.
            result = connections.Where(c => c.Connection != null).Select(c =>
            {
                c.Connection.RepositoryID = c.RepositoryID;
                return c.Connection;
            }).ToList();

            debugStopwatch.Count = result.Count;

            ValidateDeserializeData(connections, result);
            return result.ToArray();
        }

        /// <summary>
        /// Tries up to three decryptors in turn: customProvider if given, then
        /// SecurityProvider.Current, then the context's DataSource provider. A step succeeds when
        /// the provider reports Value as decrypted or returns non-null text that differs from
        /// Value. Otherwise the next one runs, and the last result is kept unchecked.
        /// </summary>
        public void DecryptData(ConnectionEngine engine, bool allowFail = false, SharedPasswordSecurityProvider customProvider = null)
        {
            try
            {
                if (customProvider != null)
                {
                    this.Data = customProvider.Decrypt(engine.DataSource, this.ConnectionID, this.Value);

                    //If it was decrypted or return another value it success
                    if (customProvider.IsDecrypted(this.Value) || this.Data != null && this.Data != this.Value)
                    {
                        return;
                    }
                }

                var securityProvider = engine.SecurityProvider.Current;

                this.Data = securityProvider.Decrypt(engine.DataSource, this.ConnectionID, this.Value);

                //If it was decrypted or return another value it success
                if (securityProvider.IsDecrypted(this.Value) || this.Data != null && this.Data != this.Value)
                {
                    return;
                }

                securityProvider = engine.Context.SecurityProvider.DataSource;
                this.Data = securityProvider.Decrypt(engine.DataSource, this.ConnectionID, this.Value);

            }
            catch
            {
                // A message is shown only at debug level Info, and Data keeps whatever the last
                // completed step set.
                if (OptionManager.Options.IsDebugLevel(DebugLevel.Info))
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToReadTheConnectionData);
                }

                // When allowFail is true, the exception is rethrown to the caller; otherwise it is
                // swallowed.
                if (allowFail)
                {
                    throw;
                }
            }
        }


        /// <summary>
        /// Sets Connection through the property so the counters are copied. Empty Data returns at
        /// once and leaves Connection unchanged.
        /// </summary>
        public void DeserializeData(bool throwException = false)
        {
            if (string.IsNullOrEmpty(this.Data))
            {
                return;
            }

            try
            {
                try
                {
                    this.Connection = SerializationManager.LoadObjectFromString<Connection>(this.Data);
                }
                catch
                {
                    // This retries after stripping a byte order mark. A second failure is
                    // passed to the outer handler and Connection stays unset.
                    this.Connection = SerializationManager.LoadObjectFromString<Connection>(StringUtils.RemoveBOM(this.Data));
                }
            }
            catch (Exception e)
            {
                // The log holds only the first 20 characters of Data and its length.
                LogManager.LogDebugErrorWithoutErrorHandling(new Exception($"\r\nConnectionID: {this.ConnectionID}\r\nData: {StringUtils.SubString(this.Data, 0, 20)}...({this.Data.Length})\r\n", e));

                // The per-item fallback passes false, so there it never throws.
                if (throwException)
                {
                    throw;
                }
                // Silent logging is skipped at debug level Info or while profiling is on.
                if (!OptionManager.Options.IsDebugLevel(DebugLevel.Info) && !ProfileManager.IsEnabled)
                {
                    LogManager.LogSilentError(e);
                }
            }
        }

        /// <summary>
        /// Because the setter ignores null, clearing Connection leaves its Stats untouched.
        /// </summary>
        public void Dispose()
        {
            this.Data = string.Empty;
            this.Value = string.Empty;
            this.Connection = null;
        }

        /// <summary>
        /// Runs only at the DatabaseLoading profiler level and logs items that produced no
        /// connection when the counts differ.
        /// </summary>
        private static void ValidateDeserializeData(IEnumerable<DatabaseConnectionInformation> connections, List<Connection> result)
        {
            if (!ProfileManager.IsProfilerLevel(ProfilerLevel.DatabaseLoading))
            {
                return;
            }

            var conList = connections.ToList();

            if (ArrayUtils.IsNullOrEmpty(conList))
            {
                return;
            }

            // Equal counts are taken as success without matching IDs.
            if (result.Count == conList.Count)
            {
                return;
            }

            //For general doc
            if (conList.Count == 1 && conList.First().ConnectionID == Guid.Empty)
            {
                return;
            }

            // Only items with IntelligentCacheAction None whose ConnectionID matches no result ID
            // are reported.
            conList.Where(c =>
                c.IntelligentCacheAction == IntelligentCacheAction.None &&
                result.All(r => r.ID != c.ConnectionID)).ToArray().ForEach((m) =>
            {
                ProfileManager.LogDebug($"Failed {m.ConnectionID}", ProfilerLevel.DatabaseLoading);
            });
        }
    }
}
