/*
 * Lists computers that advertise the "_rdp._tcp." service over Bonjour so the user can pick one or
 * several, and returns the pick as a name, address or IP depending on a stored option. Refresh
 * starts a top-level browser whose delegate starts one sub-browser per found service. Each service
 * found by a sub-browser is resolved, and each resolved service is handed to a worker thread that
 * looks up its IP and sessions. The result is then marshalled back and appended to the observable
 * hosts list. A shared timer, restarted on every find, ends the loading state once discovery has
 * been quiet for one interval.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Resources;
using Daldevel.Utils;
using Foundation;
using Services;
using System.Linq;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The registered Objective-C name lets the nib and runtime find this controller by class name.
    /// </summary>
    [Register("SelectComputerViewController")]
    public class SelectComputerViewController : BaseViewController
    {
        public SelectComputerViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectComputerViewController(NSCoder coder) : base(coder)
        {
        }

        #region members

        private readonly NSButton _removeButton = new NSButton();
        /// <summary>
        /// Set only by the bool constructor; the handle and coder constructors leave single
        /// selection.
        /// </summary>
        private readonly bool _multiSelect;
        private readonly NSPopUpButton _selectionMethod = new NSPopUpButton();
        /// <summary>
        /// Backing store for the exported "hosts" key; change it only through AddHost and
        /// ClearHosts so observers are notified.
        /// </summary>
        private readonly List<Host> hosts = new List<Host>();
        private readonly NSTextField _selectionMethodLabel = new NSTextField();
        /// <summary>
        /// Replaced on every Refresh; the previous browser is stopped first so two top-level
        /// searches never run at once.
        /// </summary>
        private NSNetServiceBrowser networkBrowser;
        /// <summary>
        /// Created once in AwakeFromNib and reused by every browser Refresh creates, so its timer
        /// and sub-browser list outlive a single search.
        /// </summary>
        private ServiceDelegate networkDiscoveryDelegate;

        [Export("availableHostValues")]
        public NSArray AvailableHostValues
        {
            get
            {
                // Built on first read and cached, so the popup and SelectedHostValue see the same
                // array.
                if (_availableHostValues == null)
                {
                    _availableHostValues = UIHelper.GetEnumValues<HostValue>();
                }
                return _availableHostValues;
            }
        }

        private NSArray _availableHostValues;

        #endregion

        #region Outlets

        private NSArrayController _acList;
        [Outlet]
        NSArrayController acList
        {
            get { return _acList; }
            set { _acList = value; }
        }

        private NSTableView _tvList;
        [Outlet]
        NSTableView tvList
        {
            get { return _tvList; }
            set { _tvList = value; }
        }

        private void ReleaseDesignerOutlets ()
        {
            if (acList != null) {
                acList.Dispose ();
                acList = null;
            }

            if (tvList != null) {
                tvList.Dispose ();
                tvList = null;
            }
        }

        #endregion

        #region IDialogControl implementation

		/// <summary>
		/// Extra controls offered to the hosting dialog, in the order refresh button, label, popup.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new NSControl[] { this._removeButton, this._selectionMethodLabel, this._selectionMethod };
            }
        }

        /// <summary>
        /// With several rows selected only the first is used; with none, or without a selection
        /// array, the result is an empty string.
        /// </summary>
        public string Computer
        {
            get
            {
                if (acList.SelectedObjects == null || acList.SelectedObjects.Length < 1)
                    return string.Empty;

                var host = acList.SelectedObjects[0] as Host;

				// Any option other than Address or IP falls back to the host name.
				switch (Kernel.OptionService.SelectHostByOption)
				{
					case HostValue.Address:
						return host.Address;
					case HostValue.IP:
						return host.Ip;
					default:
						return host.Name;
				}
            }
        }

        /// <summary>
        /// Selected objects that are not Host are skipped; the Address and IP cases use continue
        /// and the default uses break, with the same effect here.
        /// </summary>
        public List<string> Computers
        {
            get
            {
                var pcs = new List<string>();
                foreach(NSObject obj in this.acList.SelectedObjects)
                {
                    var host = obj as Host;
                    if (host != null)
                    {
						switch (Kernel.OptionService.SelectHostByOption)
						{
							case HostValue.Address:
								pcs.Add(host.Address);
								continue;
							case HostValue.IP:
								pcs.Add(host.Ip);
								continue;
							default:
								pcs.Add(host.Name);
								break;
						}
                    }
                }

                return pcs;
            }
        }

        private bool _loadingList;
        /// <summary>
        /// Gets or sets the loading list state. When the loading list is active, the OKButton is disabled
        /// </summary>
        /// <value><c>true</c> if loading list; otherwise, <c>false</c>.</value>
        [Export("loadingList")]
        public bool LoadingList
        {
            get { return this._loadingList; }
            set
            {
                WillChangeValue(nameof(LoadingList));
                this._loadingList = value;
                if (DialogHost != null)
                {
                    DialogHost.OKButton.Enabled = !value;
                }
                DidChangeValue(nameof(LoadingList));
            }
        }

        [Export("selectedHostValue")]
        public EnumValueModel SelectedHostValue
        {
            get
            {
                // Yields null when no entry's integer Value matches the stored option.
                return this.AvailableHostValues.ToManagedArray<EnumValueModel>().FirstOrDefault(t => t.Value == (int)Kernel.OptionService.SelectHostByOption);
            }

            set
            {
                WillChangeValue(nameof(SelectedHostValue));
                // The option is written straight to the option service, so Computer and Computers
                // use the new choice on their next read.
                Kernel.OptionService.SelectHostByOption = (HostValue)value.Value;
                DidChangeValue(nameof(SelectedHostValue));
            }
        }

        #endregion

        #region Constructor

		/// <summary>
		/// Loads the nib named after the class from the main bundle.
		/// </summary>
		public SelectComputerViewController(bool multiSelect = false) : base("SelectComputerViewController", NSBundle.MainBundle)
        {
            _multiSelect = multiSelect;
        }

        public SelectComputerView View
        {
            get { return (SelectComputerView)base.View; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns a fresh copy on every read, so callers holding an earlier array do not see later
        /// additions.
        /// </summary>
        [Export("hosts")]
        private Host[] Hosts
        {
            get
            {
                return hosts.ToArray();
            }
        }

        #endregion

        #region NSViewController overrides

        /// <summary>
        /// Must run before Refresh, because Refresh hands every new browser the delegate created
        /// here.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this._removeButton.Title = UIResources.butRefresh;
            this._removeButton.BezelStyle = NSBezelStyle.SmallSquare;
            this._removeButton.SetButtonType(NSButtonType.MomentaryPushIn);
            this._removeButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            // The button carries the refresh caption and restarts discovery; pressing it clears
            // the current list.
            this._removeButton.Activated += (sender, e) => this.Refresh();

            this._selectionMethodLabel.StringValue = UIResources.lblSelectBy + ":";
            this._selectionMethodLabel.Bordered = false;
            this._selectionMethodLabel.DrawsBackground = false;
            this._selectionMethodLabel.Editable = false;
            this._selectionMethodLabel.Selectable = false;

            // The popup's values, titles and selection all come from KVO bindings, so choosing an
            // entry calls the SelectedHostValue setter.
            this._selectionMethod.Bind("availableValues", this, "availableHostValues", Client.UIHelper.defaultBindingOptions);
            this._selectionMethod.Bind("title", this, "availableHostValues.text", Client.UIHelper.defaultBindingOptions);
            this._selectionMethod.Bind("selectedValue", this, "selectedHostValue",Client.UIHelper.defaultBindingOptions);

            // Sorts on the exported "name" key of Host, ascending, so rows stay in name order as
            // hosts arrive.
            this.acList.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("name", true) };
            networkDiscoveryDelegate = new ServiceDelegate(this);

            // Double-clicking a row acts like pressing OK, guarded by PerformOk.
            this.tvList.DoubleClick += (sender, e) => this.PerformOk();

            this.tvList.AllowsMultipleSelection = this._multiSelect;
            Refresh();
        }

        /// <summary>
        /// Disables OK through LoadingList; the flag is cleared again only by the timer callback in
        /// ServiceDelegate.
        /// </summary>
        public void Refresh()
        {
            this.LoadingList = true;
            ClearHosts();
            networkBrowser?.Stop();
            networkBrowser = new NSNetServiceBrowser();
            networkBrowser.Delegate = networkDiscoveryDelegate;
            // An empty domain string asks Bonjour for the default browsing domains.
            networkBrowser.SearchForServices("_rdp._tcp.", "");
        }

        /// <summary>
        /// Will/DidChangeValue on "hosts" make observers re-read the Hosts array after the list
        /// changes.
        /// </summary>
        private void AddHost(Host newHost)
        {
            this.WillChangeValue("hosts");
            hosts.Add(newHost);
            this.DidChangeValue("hosts");
        }

        private void ClearHosts()
        {
            this.WillChangeValue("hosts");
            hosts.Clear();
            this.DidChangeValue("hosts");
        }

        private void PerformOk()
        {
            if (this.DialogHost != null)
            {
                // Clicks OK only when at least one row is selected, so a double-click on empty
                // space does nothing.
                if (!this.acList.SelectedObjects.IsNullOrEmpty())
                {
                    this.DialogHost.OKButton.PerformClick(this);
                }
            }
        }

        #endregion NSViewController overrides

        #region Support Classes

        /// <summary>
        /// One row of the table; each setter raises KVO notifications for its exported key so bound
        /// cells update.
        /// </summary>
        private class Host : NSObject
        {
            private string _address;
            private string _ip;
            private string _name;
            private string _sessions;

            /// <summary>
            /// The resolver passes the service's host name as address and the looked-up IP text as
            /// ip.
            /// </summary>
            public Host(string name, string address, string ip, string sessions)
            {
                this._name = name;
                this._address = address;
                this._ip = ip;
                this._sessions = sessions;
            }

            [Export("address")]
            public string Address
            {
                get { return this._address; }
                set
                {
                    this.WillChangeValue("address");
                    this._address = value;
                    this.DidChangeValue("address");
                }
            }

            [Export("ip")]
            public string Ip
            {
                get { return this._ip; }
                set
                {
                    this.WillChangeValue("ip");
                    this._ip = value;
                    this.DidChangeValue("ip");
                }
            }

            [Export("name")]
            public string Name
            {
                get { return this._name; }
                set
                {
                    this.WillChangeValue("name");
                    this._name = value;
                    this.DidChangeValue("name");
                }
            }

            [Export("sessions")]
            public string Sessions
            {
                get { return this._sessions; }
                set
                {
                    this.WillChangeValue("sessions");
                    this._sessions = value;
                    this.DidChangeValue("sessions");
                }
            }
        }

        /// <summary>
        /// Delegate of the top-level browser; for each advertised service it starts a sub-browser
        /// and owns the idle timer that ends loading.
        /// </summary>
        private sealed class ServiceDelegate : NSNetServiceBrowserDelegate
        {
            private readonly SelectComputerViewController _controller;
            /// <summary>
            /// One instance is shared by every sub-browser, so all found services reach the same
            /// resolver.
            /// </summary>
            private ServiceResolverDelegate serviceResolverDelegate;
            /// <summary>
            /// Sub-browsers started for the current search, kept so they can be stopped when a new
            /// search starts or the timer fires.
            /// </summary>
            private readonly List<NSNetServiceBrowser> NetworkBrowsers = new List<NSNetServiceBrowser>();
            /// <summary>
            /// Used as an idle timeout: each find stops and restarts it, so it fires only after one
            /// full interval with no new results.
            /// </summary>
            private readonly System.Timers.Timer _resolverTimer = new System.Timers.Timer();

            public ServiceDelegate(SelectComputerViewController controller)
            {
                _controller = controller;
                serviceResolverDelegate = new ServiceResolverDelegate(this);
                _resolverTimer.Elapsed += OnTimedEvent;
                // System.Timers.Timer reads Interval in milliseconds.
                _resolverTimer.Interval = Kernel.OptionService.ServicesSearchTimeout;
                _resolverTimer.Enabled = false;
            }

            /// <summary>
            /// This constructor leaves the controller, resolver and timer handler unset.
            /// </summary>
            public ServiceDelegate(IntPtr handle) : base(handle)
            {
            }

            public override void FoundService(NSNetServiceBrowser sender, NSNetService service, bool moreComing)
            {
                if (service != null)
                {
                    var newResolver = new NSNetServiceBrowser();
                    NetworkBrowsers.Add(newResolver);
                    // Example: name "pc" and type "_rdp._tcp." give segments "pc", "_rdp", "_tcp"
                    // and an empty one, so serviceDomain becomes "_rdp._tcp.".
                    var domains = string.Format("{0}.{1}", service.Name, service.Type).Split('.');
                    var serviceDomain = string.Empty;

                    var domainsList = domains.ForEach(s => { if (s.StartsWith("_")) serviceDomain += s + "."; });
                    // In the same example the first segment without a leading underscore is "pc",
                    // which becomes "pc." and is used as the sub-browser's domain.
                    var domainsToSearch = domains.FirstOrDefault(s => !s.StartsWith("_"));

                    if (!string.IsNullOrEmpty(domainsToSearch))
                        domainsToSearch += ".";

                    newResolver.Delegate = serviceResolverDelegate;
                    newResolver.SearchForServices(serviceDomain, domainsToSearch);
                }

                // The timer is also started after the last result of a batch; it is normally
                // already running from SearchStarted.
                if (!moreComing)
                {
                    _resolverTimer.Start();
                }
            }

            /// <summary>
            /// Browsers from an earlier search are stopped and dropped from the list here, and
            /// the timer is started so loading ends even when nothing is found.
            /// </summary>
            public override void SearchStarted(NSNetServiceBrowser sender)
            {
                foreach (var browser in NetworkBrowsers)
                {
                    browser.Stop();
                }
                NetworkBrowsers.Clear();
                _resolverTimer.Enabled = false;
                _resolverTimer.Enabled = true;
            }

            /// <summary>
            /// Elapsed is raised on a thread-pool thread, so the cleanup is handed to
            /// ThreadManager.Invoke rather than done here.
            /// </summary>
            private void OnTimedEvent(Object source, EventArgs e)
            {
                ThreadManager.Invoke(() => 
                {
					// Disabling first keeps the timer from firing again until the next search or
					// find re-enables it.
					this._resolverTimer.Enabled = false;

					foreach (var browser in NetworkBrowsers)
					{
						browser.Stop();
					}

					NetworkBrowsers.Clear();
					// Ends the loading state, which re-enables the dialog's OK button.
					this._controller.LoadingList = false;
				},
				false, false);
            }

            /// <summary>
            /// Delegate of the sub-browsers: it resolves each service they find and keeps the
            /// owner's idle timer from expiring while results keep coming.
            /// </summary>
            private sealed class ServiceResolverDelegate : NSNetServiceBrowserDelegate
            {
                private readonly ServiceDelegate _owner;
                private readonly AddressResolverDelegate _addressResolverDelegate;

                public ServiceResolverDelegate(ServiceDelegate owner)
                {
                    this._owner = owner;
                    this._addressResolverDelegate = new AddressResolverDelegate(this._owner._controller);
                }

                public ServiceResolverDelegate(IntPtr handle) : base(handle)
                {
                }

                /// <summary>
                /// Runs once per service, even when moreComing is true.
                /// </summary>
                public override void FoundService(NSNetServiceBrowser sender, NSNetService service, bool moreComing)
                {
                    service.Delegate = _addressResolverDelegate;
                    // Resolution is asynchronous with a five-second timeout; on success
                    // AddressResolved is called on the shared address delegate.
                    service.Resolve(5);

                    {
                        // Stopping then re-enabling restarts the countdown, giving late
                        // resolutions a full interval before loading ends.
                        _owner._resolverTimer.Enabled = false;
                        _owner._resolverTimer.Enabled = true;
                    }
                }

                /// <summary>
                /// Turns a resolved service into a Host row.
                /// </summary>
                private sealed class AddressResolverDelegate : NSNetServiceDelegate
                {
                    public AddressResolverDelegate(SelectComputerViewController controller)
                    {
                        this._controller = controller;
                    }

                    public AddressResolverDelegate(IntPtr handle) : base(handle)
                    {
                    }

                    private readonly SelectComputerViewController _controller;

                    /// <summary>
                    /// Uses the service's Name and HostName; the IP and session lookups run off the
                    /// calling thread.
                    /// </summary>
                    public override void AddressResolved(NSNetService sender)
                    {
                        var btn = sender;
                        // The handle constructor leaves the controller null; such an instance adds
                        // nothing.
                        if (_controller == null)
                        {
                            return;
                        }

                        // A new thread per resolved service, so the lookups below do not hold up
                        // the callback.
                        var t = new Thread(ParalllelServiceResolution);
                        t.Start();

                        void ParalllelServiceResolution()
                        {
                            try
                            {
                                var hostName = btn.Name;
                                var host = btn.HostName;
                                // When the IP cannot be resolved the row still gets an empty
                                // string as its Ip.
                                var address = PingManager.ResolveHostIP(host, true)?.ToString() ?? string.Empty;
                                // An exception here or in the IP lookup is caught below, and no
                                // row is added for that service.
                                var sessions = Kernel.ImportExportService.ExistList(hostName, host);

                                void addHost()
                                {
                                    // Built in the marshalled delegate, so hostName, host, address
                                    // and sessions come from this thread's lookups.
                                    var hostModel = new Host(hostName, host, address, sessions);

                                    // A service reported again with the same name and IP is
                                    // ignored; the check runs inside the marshalled delegate, just
                                    // before AddHost.
                                    if (_controller.hosts.Any(c => c.Name == hostName && c.Ip == address))
                                    {
                                        return;
                                    }

                                    _controller.AddHost(hostModel);
                                }

                                // The list change and its KVO notifications are made through the
                                // UI service, not on this worker thread.
                                Kernel.UIService.Invoke(addHost);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
