/*
 * Hosts an embedded panel that runs ping, traceroute or a single port check against one address
 * and streams the output into a text view. Bindable properties raise key-value change
 * notifications around each write so the nib's controls follow them. Appearing or the refresh
 * action calls Execute, which picks the mode, prints a header and starts one worker thread. Each
 * worker appends lines through AppendText, checks cancelAction between probes, and finally clears
 * Running and refreshes the controls. Ping results also go into a capped list, shared under a
 * lock, that the statistics action summarises.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using AppKit;
    using Business;
    using Client;
    using Client.Scaffolds;
    using Core;
    using Foundation;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Managers;
    using ObjCRuntime;

    [Register("EmbeddedPingViewController")]
    public partial class EmbeddedPingViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Rolling record of ping results, written by the ping worker and read by ShowStatistics;
        /// the list object is also the lock for every access to it.
        /// </summary>
        private readonly List<PingInformationItem> pingInformationItems = [];
        private string address;
        private bool autoscroll;
        private NSArray availablePingMode;
        /// <summary>
        /// Set by Stop and cleared by Execute; workers read it only at the top of each iteration,
        /// so a probe already sent runs to its timeout before the loop exits.
        /// </summary>
        private bool cancelAction;
        private PingMode pingMode = PingMode.Ping;
        private Thread pingThread;
        private int pingTimeout;
        /// <summary>
        /// Fixed at construction: true makes StartPing loop until cancelled and shows the
        /// statistics button, false limits it to four probes.
        /// </summary>
        private readonly bool pingUntilClosed;
        private int port;
        private bool portEnabled;
        private bool running;

        public EmbeddedPingViewController(NativeHandle handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmbeddedPingViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>The view (EmbeddedPingView) loads on first use, as a nib named for it does; the ping starts when it appears.</summary>
        public EmbeddedPingViewController(string address, int port, int pingTimeout, bool pingUntilClosed, PingMode pingMode, Connection connection)
            : base("EmbeddedPingView")
        {
            this.Connection = connection;
            this.address = address;
            this.port = port;
            this.pingTimeout = pingTimeout;
            this.pingUntilClosed = pingUntilClosed;
            this.pingMode = pingMode;
            // The port field is only relevant for a port scan, so its enabled state follows the
            // starting mode.
            this.portEnabled = pingMode == PingMode.PortScan;
        }

        /// <summary>
        /// Each bindable setter brackets the write with WillChangeValue and DidChangeValue under
        /// its exported key, which is how key-value observers and the nib's bindings learn of the
        /// change.
        /// </summary>
        [Export("address")]
        public string Address
        {
            get { return this.address; }

            set
            {
                this.WillChangeValue("address");
                this.address = value;
                this.DidChangeValue("address");
            }
        }

        [Export("autoscroll")]
        public bool Autoscroll
        {
            get { return this.autoscroll; }

            set
            {
                this.WillChangeValue("autoscroll");
                this.autoscroll = value;
                this.DidChangeValue("autoscroll");
            }
        }

        /// <summary>
        /// Built on first read and cached, so every later read returns the same array instance that
        /// SelectedPingMode searches.
        /// </summary>
        [Export("availablePingMode")]
        public NSArray AvailablePingMode
        {
            get
            {
                if (this.availablePingMode == null)
                {
                    this.availablePingMode = UIHelper.GetEnumValues<PingMode>();
                }

                return this.availablePingMode;
            }
        }

        [Export("pingTimeout")]
        public int PingTimeOut
        {
            get { return this.pingTimeout; }

            set
            {
                this.WillChangeValue("pingTimeout");
                this.pingTimeout = value;
                this.DidChangeValue("pingTimeout");
            }
        }

        [Export("port")]
        public int Port
        {
            get { return this.port; }

            set
            {
                this.WillChangeValue("port");
                this.port = value;
                this.DidChangeValue("port");
            }
        }

        [Export("portEnabled")]
        public bool PortEnabled
        {
            get { return this.portEnabled; }

            set
            {
                this.WillChangeValue("portEnabled");
                this.portEnabled = value;
                this.DidChangeValue("portEnabled");
            }
        }

        [Export("running")]
        public bool Running
        {
            get { return this.running; }

            set
            {
                this.WillChangeValue("running");
                this.running = value;
                this.DidChangeValue("running");
            }
        }

        [Export("selectedPingMode")]
        public EnumValueModel SelectedPingMode
        {
            // Finds the entry whose integer Value equals the current mode, or null if none
            // matches.
            get => this.AvailablePingMode.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)this.pingMode);

            set
            {
                this.WillChangeValue("selectedPingMode");

                // A null selection or an integer that is not a defined PingMode falls back to Ping
                // rather than storing an invalid mode.
                if ((value == null) || !Enum.IsDefined(typeof(PingMode), value.Value))
                {
                    this.pingMode = PingMode.Ping;
                }
                else
                {
                    this.pingMode = (PingMode)value.Value;
                }

                // Going through the property, not the field, raises its own portEnabled
                // notification inside this one.
                this.PortEnabled = this.pingMode == PingMode.PortScan;

                this.DidChangeValue("selectedPingMode");
            }
        }

        public new EmbeddedPingView View => (EmbeddedPingView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Statistics only make sense for a continuous run, so the button shows only when
            // pingUntilClosed is true.
            this.butStatistics.Hidden = !this.pingUntilClosed;
            this.butStatistics.Image = Properties.Resources.StatisticsTemplate;
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();

            // Starts a run on each appearance, so showing the view again clears the output and
            // probes afresh.
            this.Execute();
        }

        /// <summary>
        /// Keeps at most 500 entries: with 500 stored, adding one drops the oldest first, so the
        /// list stays at 500.
        /// </summary>
        private void AddPingInformationItem(PingInformationItem pingInformationItem)
        {
            lock (this.pingInformationItems)
            {
                if (this.pingInformationItems.Count >= 500)
                {
                    this.pingInformationItems.RemoveAt(0);
                }

                this.pingInformationItems.Add(pingInformationItem);
            }
        }

        /// <summary>
        /// Called from the worker threads; the text-view update and optional scroll are passed to
        /// ThreadManager.Invoke, and any exception from it is only logged so a worker is not
        /// stopped by a display failure.
        /// </summary>
        private void AppendText(string text)
        {
            try
            {
                ThreadManager.Invoke(
                    () =>
                        {
                            this.pingTextView.Value = this.pingTextView.Value + "\r\n" + text;

                            if (this.Autoscroll)
                            {
                                // A zero-length range at the end of the text scrolls the newest
                                // line into view.
                                this.pingTextView.ScrollRangeToVisible(new NSRange(this.pingTextView.Value.Length, 0));
                            }
                        });
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        /// <summary>
        /// Resets the output, the history and the cancel flag, then starts the worker for the
        /// current mode; every path returns true, including the early exits for an empty or
        /// unresolvable address.
        /// </summary>
        private bool Execute()
        {
            lock (this.pingInformationItems)
            {
                this.pingInformationItems.Clear();
            }

            this.pingTextView.Value = string.Empty;
            this.cancelAction = false;

            if (string.IsNullOrEmpty(this.Address))
            {
                this.pingTextView.Value += "No host specified.";
                return true;
            }

            if (this.pingMode == PingMode.PortScan)
            {
                this.pingTextView.Value += string.Format("Verifying host '{0}' [port {1}]:\r\n", this.Address, this.port);

                this.pingThread = new Thread(this.StartPortScan);
                // The address is passed unresolved, since the port check takes a host name or
                // address string.
                this.pingThread.Start(new object[]
                {
                    this.Address,
                    this.Port
                });
            }
            else
            {
                IPAddress host;

                try
                {
                    // Ping and traceroute need an IPAddress; a SocketException or a null result
                    // both end the run with a DNS message and start no thread.
                    host = PingManager.ResolveHostIP(this.Address, true);
                }
                catch (SocketException)
                {
                    this.pingTextView.Value += " DNS Error, unable to resolve the host name";
                    return true;
                }

                if (null == host)
                {
                    this.pingTextView.Value += " DNS Error, unable to resolve the host name";
                    return true;
                }

                // Set before the worker starts so the controls show a running state; the worker's
                // finally block sets it back.
                this.Running = true;

                switch (this.pingMode)
                {
                    case PingMode.Ping:
                        this.pingTextView.Value += string.Format("Pinging {0}  [{1}] with 32 bytes of data:\r\n", this.Address, host);

                        this.pingThread = new Thread(this.StartPing);
                        this.pingThread.Start(
                            new object[]
                            {
                                host,
                                this.pingTimeout,
                                this.pingUntilClosed
                            });

                        break;
                    case PingMode.Tracert:
                        this.pingTextView.Value += string.Format("Tracing route {0}  [{1}]:\r\n", this.Address, host);

                        this.pingThread = new Thread(this.StartTraceroute);
                        this.pingThread.Start(new object[] { host });
                        break;
                }
            }

            // Reached after any thread start; the early returns above skip it.
            this.SetControlStates();
            return true;
        }

        /// <summary>
        /// Runs on its own thread with arguments packed as host, timeout and continuous flag; a
        /// one-shot run sends four probes, a continuous one loops until cancelled.
        /// </summary>
        private void StartPing(object argument)
        {
            // Read once at the start, so changing the option affects only later runs.
            var pingWaitTime = OptionManager.Options.PingContinuousWaitTime;
            try
            {
                object[] arguments = (object[])argument;

                IPAddress host = (IPAddress)arguments[0];
                int timeout = (int)arguments[1];
                bool continuousPing = (bool)arguments[2];

                // A TTL of 128 with fragmentation allowed; this TTL is shown only when a reply
                // carries no options of its own.
                PingOptions pingOptions = new PingOptions(128, false);
                using Ping ping = new Ping();

                // A 32-byte zeroed payload matches the size named in the header Execute prints.
                byte[] data = new byte[32];
                int noOfPacketsSucceeded = 0;

                List<long> roundTripTimes = [];

                int noOfIterations = int.MaxValue;
                if (!continuousPing)
                {
                    noOfIterations = 4;
                }

                for (int i = 0; i < noOfIterations; i++)
                {
                    if (this.cancelAction)
                    {
                        return;
                    }

                    // Blocks this thread for up to the timeout; a cancel during the wait takes
                    // effect only at the next iteration.
                    PingReply reply = ping.Send(host, timeout, data, pingOptions);

                    if (reply != null)
                    {
                        switch (reply.Status)
                        {
                            case IPStatus.Success:
                                string ttl = pingOptions.Ttl.ToString(CultureInfo.InvariantCulture);

                                if (reply.Options != null)
                                {
                                    ttl = reply.Options.Ttl.ToString(CultureInfo.InvariantCulture);
                                }

                                if (OptionManager.Options.ShowPingTimeStamps)
                                {
                                    this.AppendText(string.Format("Reply from {0}: bytes={1} time={2}ms TTL={3} | {4}", reply.Address, reply.Buffer.Length, reply.RoundtripTime, ttl, DateTime.Now));
                                }
                                else
                                {
                                    this.AppendText(string.Format("Reply from {0}: bytes={1} time={2}ms TTL={3}", reply.Address, reply.Buffer.Length, reply.RoundtripTime, ttl));
                                }

                                noOfPacketsSucceeded++;
                                roundTripTimes.Add(reply.RoundtripTime);

                                this.AddPingInformationItem(new PingInformationItem(reply.Address.ToString(), true, reply.RoundtripTime));

                                // Only a successful reply waits the configured interval, since a
                                // timeout has already spent its own wait; every iteration then
                                // pauses another 250 ms.
                                Thread.Sleep(pingWaitTime);
                                break;
                            case IPStatus.TimedOut:
                                this.AppendText("Request timed out.");
                                // Failed probes are stored with the typed address and a round trip
                                // of -1, and ShowStatistics excludes them from timing figures.
                                this.AddPingInformationItem(new PingInformationItem(this.Address, false, -1));
                                break;
                            default:
                                this.AppendText(string.Format("Ping failed {0}", reply.Status));
                                this.AddPingInformationItem(new PingInformationItem(this.Address, false, -1));
                                break;
                        }
                    }
                    else
                    {
                        this.AppendText("Ping failed for an unknown reason");
                    }

                    Thread.Sleep(250);
                }

                // -1 marks "no successful reply"; the first sample resets it to 0 before adding.
                // With times 10, 30, 20 the loop gives minimum 10, maximum 30, sum 60, and the
                // average below is 60 / 3 = 20.
                long averageLatency = -1;
                long lowestLatency = 0;
                long highestLatency = 0;

                for (int i = 0; i < roundTripTimes.Count; ++i)
                {
                    if (i == 0)
                    {
                        lowestLatency = roundTripTimes[i];
                        highestLatency = roundTripTimes[i];
                        averageLatency = 0;
                    }
                    else
                    {
                        if (roundTripTimes[i] > highestLatency)
                        {
                            highestLatency = roundTripTimes[i];
                        }

                        if (roundTripTimes[i] < lowestLatency)
                        {
                            lowestLatency = roundTripTimes[i];
                        }
                    }

                    averageLatency += roundTripTimes[i];
                }

                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendFormat("Ping statistics for {0}:", host);
                stringBuilder.AppendLine();
                // Loss is computed against four packets with integer division: three replies give
                // (4 - 3) * 100 / 4 = 25%.
                stringBuilder.AppendFormat("     Packets: Sent = 4, Received = {0}, Lost = {1} <{2}% loss>,", noOfPacketsSucceeded, 4 - noOfPacketsSucceeded, Convert.ToInt32((4 - noOfPacketsSucceeded) * 100 / 4));
                stringBuilder.AppendLine();
                stringBuilder.Append("Approximate round trip times in milli-seconds:");
                stringBuilder.AppendLine();

                // Without any reply only the packet counts are printed, which also keeps the
                // division from using a zero count.
                if (averageLatency != -1 && noOfPacketsSucceeded != 0)
                {
                    stringBuilder.AppendFormat("      Minimum = {0}ms, Maximum = {1}ms, Average = {2}ms", lowestLatency, highestLatency, averageLatency / noOfPacketsSucceeded);
                }

                this.AppendText(string.Empty);
                this.AppendText(stringBuilder.ToString());
                this.AppendText(string.Empty);
            }
            catch (Exception ex)
            {
                // A PingException is reported in the output and ends the run; other exceptions are
                // logged, except a ThreadAbortException, and print nothing.
                if (ex is PingException)
                {
                    LogManager.LogDebug(ex);
                    this.AppendText(string.Format("Ping failed: {0}", ex.Message));
                    return;
                }

                if (!(ex is ThreadAbortException))
                {
                    LogManager.LogDebug(ex);
                }
            }
            finally
            {
                // Runs after normal completion, a cancel return or an exception, so the controls
                // always leave the running state; a failure here is swallowed because no caller is
                // left on this thread.
                try
                {
                    ThreadManager.Invoke(
                        () =>
                            {
                                this.Running = false;
                                this.SetControlStates();
                            });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Checks one port once: the arguments are the host string and the port, and the result
        /// prints as an open or unreachable line.
        /// </summary>
        private void StartPortScan(object argument)
        {
            try
            {
                object[] parameters = (object[])argument;

                string host = (string)parameters[0];
                // The port arrives boxed inside the object array, so it is converted rather than
                // cast.
                int port = Convert.ToInt32(parameters[1]);

                // The check runs through ThreadManager.InvokeAndReturn with the value 5 passed to
                // PingManager.ExecutePortScan, and this worker waits for its boolean result.
                bool isConnected = ThreadManager.InvokeAndReturn(() => PingManager.ExecutePortScan(host, port, 5));

                if (isConnected)
                {
                    this.AppendText("Port opened [OK]");
                }
                else
                {
                    this.AppendText("Not reachable [FAIL]");
                }
            }
            catch (Exception ex)
            {
                // Errors are logged silently and shown with their message, then the finally block
                // restores the controls as in StartPing.
                LogManager.LogSilentError(ex);
                this.AppendText(string.Format("Port scan failed: {0}", ex.Message));
            }
            finally
            {
                try
                {
                    ThreadManager.Invoke(
                        () =>
                            {
                                this.Running = false;
                                this.SetControlStates();
                            });
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                }
            }
        }

        /// <summary>
        /// Discovers the route by sending probes with a TTL that starts at 1 and grows by one per
        /// hop: a router that drops a probe when its TTL runs out answers with its own address, so
        /// line i names hop i.
        /// </summary>
        private void StartTraceroute(object argument)
        {
            try
            {
                var parameters = (object[])argument;
                var host = (IPAddress)parameters[0];
                var maxHops = 30;
                // Each hop waits up to 5000 ms, independent of the configured ping timeout.
                var timeout = 5000;

                using (Ping ping = new Ping())
                {
                    PingOptions pingOptions = new PingOptions();
                    Stopwatch stopwatch = new Stopwatch();

                    pingOptions.DontFragment = true;
                    pingOptions.Ttl = 1;

                    this.AppendText(string.Format("Tracing route to {0} over a maximum of {1} hops:", host, maxHops));
                    this.AppendText(string.Empty);

                    // Counts hops 1 through 30 inclusive; the TTL is raised at the end of each
                    // pass so it always equals the hop number on the next send.
                    for (int i = 1; i < maxHops + 1; i++)
                    {
                        if (this.cancelAction)
                        {
                            return;
                        }

                        stopwatch.Reset();
                        stopwatch.Start();
                        // A fresh 32-byte buffer is allocated per hop; the stopwatch times the
                        // whole Send call, so a hop that times out shows roughly the full timeout.
                        PingReply pingReply = ping.Send(host, timeout, new byte[32], pingOptions);
                        stopwatch.Stop();

                        if (pingReply != null)
                        {
                            this.AppendText(string.Format("{0}\t{1} ms\t{2}", i, stopwatch.ElapsedMilliseconds, pingReply.Address));

                            // Success means the destination itself answered, which ends the trace
                            // early; any other status, such as TTL expiry, moves on to the next
                            // hop.
                            if (pingReply.Status == IPStatus.Success)
                            {
                                this.AppendText(string.Empty);
                                this.AppendText("Trace complete.");
                                break;
                            }
                        }

                        pingOptions.Ttl++;
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                this.AppendText(string.Format("Trace route failed: {0}", ex.Message));
            }
            finally
            {
                try
                {
                    ThreadManager.Invoke(
                        () =>
                            {
                                this.Running = false;
                                this.SetControlStates();
                            });
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                }
            }
        }

        /// <summary>
        /// Clears the history and asks a running worker to stop; the flag is set only once a thread
        /// has been created, and Running is left for that worker's finally block to reset.
        /// </summary>
        private void Stop()
        {
            lock (this.pingInformationItems)
            {
                this.pingInformationItems.Clear();
            }

            if ((this.pingThread == null) == false)
            {
                this.cancelAction = true;
            }
        }

        #region Wiring

        /// <summary>
        /// Summarises the rolling history, so after more than 500 probes only the latest 500 count.
        /// For ten entries with seven successes it reports three lost, 3 * 100 / 10 = 30% loss.
        /// </summary>
        [Action("ShowStatistics:")]
        private void ShowStatistics(NSObject sender)
        {
            List<PingInformationItem> items;
            lock (this.pingInformationItems)
            {
                items = this.pingInformationItems.ToList();
            }

            // With an empty history nothing is printed, which also keeps the loss percentage from
            // dividing by zero.
            if (items.Count < 1)
            {
                return;
            }

            var succeededItems = items.Where(p => p.PingSucceeded).ToList();
            int numberOfPings = items.Count;
            int numberOfSucceededPings = succeededItems.Count;
            int averageTime = 0;
            int minimumTime = 0;
            int maximumTime = 0;

            if (succeededItems.Count > 0)
            {
                // Only successful entries take part, so the -1 stored for failures never lowers
                // the minimum or the average; the average is truncated to whole milliseconds.
                averageTime = (int)succeededItems.Average(p => p.RoundTripTime);
                minimumTime = (int)succeededItems.OrderBy(p => p.RoundTripTime).First().RoundTripTime;
                maximumTime = (int)succeededItems.OrderByDescending(p => p.RoundTripTime).First().RoundTripTime;
            }

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendFormat("Ping statistics for {0}:", this.Address);
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("      Packets: Sent = {0}, Received = {1}, Lost = {2} <{3}% loss>,", numberOfPings, numberOfSucceededPings, numberOfPings - numberOfSucceededPings, Convert.ToInt32((numberOfPings - numberOfSucceededPings) * 100 / numberOfPings));
            stringBuilder.AppendLine();
            stringBuilder.Append("Approximate round trip times in milli-seconds:");
            stringBuilder.AppendLine();

            if (numberOfSucceededPings > 0)
            {
                stringBuilder.AppendFormat("      Minimum = {0}ms, Maximum = {1}ms, Average = {2}ms", minimumTime, maximumTime, averageTime);
            }

            this.AppendText(string.Empty);
            this.AppendText(stringBuilder.ToString());
            this.AppendText(string.Empty);
        }

        [Action("butClipboard:")]
        private void butClipboard(NSObject sender)
        {
            ClipboardManager.SetText(this.pingTextView.Value);
        }

        [Action("butComputerList:")]
        private void butComputerList(NSObject sender)
        {
            // Passing null to the host picker and ignoring an empty result keeps the current
            // address when the user cancels.
            var targetComputer = UIService.SelectHost(null);

            if (!string.IsNullOrEmpty(targetComputer))
            {
                this.Address = targetComputer;
            }
        }

        [Action("butRefresh:")]
        private void butRefresh(NSObject sender)
        {
            // Ignored while Running is true, so a refresh cannot clear the output under a ping or
            // traceroute worker.
            if (!this.Running)
            {
                this.Execute();
            }
        }

        [Action("butStop:")]
        private void butStop(NSObject sender)
        {
            this.Stop();
        }

        #endregion

        #region Designer

        [Outlet]
        private NSButton butStatistics { get; set; }

        [Outlet]
        private NSScrollView pingScrollView { get; set; }

        [Outlet]
        private NSTextView pingTextView { get; set; }

        /// <summary>
        /// Disposes each outlet that is set and clears the reference, so calling it again does
        /// nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.butStatistics != null)
            {
                this.butStatistics.Dispose();
                this.butStatistics = null;
            }

            if (this.pingTextView != null)
            {
                this.pingTextView.Dispose();
                this.pingTextView = null;
            }

            if (this.pingScrollView != null)
            {
                this.pingScrollView.Dispose();
                this.pingScrollView = null;
            }
        }

        #endregion

        /// <summary>
        /// One probe outcome kept for statistics: the replying address and its time on success, or
        /// the typed address with -1 on failure.
        /// </summary>
        internal class PingInformationItem
        {
            public PingInformationItem(string ipAddress, bool pingSucceeded, long roundTripTime)
            {
                this.IPAddress = ipAddress;
                this.PingSucceeded = pingSucceeded;
                this.RoundTripTime = roundTripTime;
            }

            public string IPAddress { get; set; }

            public bool PingSucceeded { get; set; }

            public long RoundTripTime { get; set; }
        }
    }
}
