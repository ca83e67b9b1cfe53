/*
 * Exposes settings held on the object in field c243c40e8506061110f9ed0179cedfe3e as properties of
 * OptionModel that Cocoa code can reach through exported selector names, so bindings and key-value
 * coding can read and change them. Each getter reads through that field and falls back to false, 0
 * or null when the field is null; the string getters also turn a null stored value into
 * string.Empty. Each setter first compares the stored value with the new one, then brackets the
 * write with WillChangeValue and DidChangeValue, and then calls OnPropertyChanged. When the value
 * is unchanged, nothing is written or announced. The settings themselves live only in the backing
 * object, and this part of the class keeps no copy.
 */
namespace Client.Scaffolds
{
	public partial class OptionModel : Foundation.NSObject
	{
		/// <summary>
		/// Export registers the property with the Objective-C runtime under the selector
		/// checkForServerAvailabilityForceAutomaticRefresh, which is the key Cocoa bindings and
		/// key-value coding use to reach it.
		/// </summary>
		[Foundation.ExportAttribute("checkForServerAvailabilityForceAutomaticRefresh")]
		public bool CheckForServerAvailabilityForceAutomaticRefresh
		{
			get
			{
				// With no backing object the getter answers false instead of throwing, so a bound
				// control can be drawn before the field is assigned.
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.CheckForServerAvailabilityForceAutomaticRefresh;
			}
			set
			{
				// The setter dereferences the field without a null check, so a value can only be
				// assigned once the field holds an object. The comparison also means that
				// assigning the current value raises no notifications.
				if (this.c243c40e8506061110f9ed0179cedfe3e.CheckForServerAvailabilityForceAutomaticRefresh != value)
				{
					// WillChangeValue has to come before the write and DidChangeValue after it, so
					// key-value observers can capture the old value and then read the new one.
					// Dropping either call leaves the pair unbalanced for observers.
					WillChangeValue("CheckForServerAvailabilityForceAutomaticRefresh");

					this.c243c40e8506061110f9ed0179cedfe3e.CheckForServerAvailabilityForceAutomaticRefresh = value;

					DidChangeValue("CheckForServerAvailabilityForceAutomaticRefresh");

					// nameof keeps this notification name in step with the property if it is
					// renamed, unlike the literal strings passed to the two calls above.
					OnPropertyChanged(nameof(CheckForServerAvailabilityForceAutomaticRefresh));
				}
			}
		}

		[Foundation.ExportAttribute("checkForServerAvailabilityRefreshTimer")]
		public int CheckForServerAvailabilityRefreshTimer
		{
			get
			{
				// Returns 0 when no backing object exists, which a caller cannot tell apart from a
				// stored 0.
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return 0;
				return this.c243c40e8506061110f9ed0179cedfe3e.CheckForServerAvailabilityRefreshTimer;
			}
			set
			{
				// No range check is applied here, so zero or negative values are compared and
				// stored exactly as given.
				if (this.c243c40e8506061110f9ed0179cedfe3e.CheckForServerAvailabilityRefreshTimer != value)
				{
					WillChangeValue("CheckForServerAvailabilityRefreshTimer");

					this.c243c40e8506061110f9ed0179cedfe3e.CheckForServerAvailabilityRefreshTimer = value;

					DidChangeValue("CheckForServerAvailabilityRefreshTimer");

					OnPropertyChanged(nameof(CheckForServerAvailabilityRefreshTimer));
				}
			}
		}

		[Foundation.ExportAttribute("checkForUpdateAtStartup")]
		public bool CheckForUpdateAtStartup
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.CheckForUpdateAtStartup;
			}
			set
			{
				// For example, assigning true while true is already stored finds equal values and
				// returns without touching the backing object or notifying anyone.
				if (this.c243c40e8506061110f9ed0179cedfe3e.CheckForUpdateAtStartup != value)
				{
					WillChangeValue("CheckForUpdateAtStartup");

					this.c243c40e8506061110f9ed0179cedfe3e.CheckForUpdateAtStartup = value;

					DidChangeValue("CheckForUpdateAtStartup");

					OnPropertyChanged(nameof(CheckForUpdateAtStartup));
				}
			}
		}

		[Foundation.ExportAttribute("checkForUpdateIncludeBeta")]
		public bool CheckForUpdateIncludeBeta
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.CheckForUpdateIncludeBeta;
			}
			set
			{
				if (this.c243c40e8506061110f9ed0179cedfe3e.CheckForUpdateIncludeBeta != value)
				{
					WillChangeValue("CheckForUpdateIncludeBeta");

					// The write sits between the two change calls, so observers never see the new
					// value before WillChangeValue has run.
					this.c243c40e8506061110f9ed0179cedfe3e.CheckForUpdateIncludeBeta = value;

					DidChangeValue("CheckForUpdateIncludeBeta");

					OnPropertyChanged(nameof(CheckForUpdateIncludeBeta));
				}
			}
		}

		[Foundation.ExportAttribute("checkForUpdateVersionToSkip")]
		public string CheckForUpdateVersionToSkip
		{
			get
			{
				// The string getters tell two empty cases apart: null here means the backing
				// object itself is missing.
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return null;

				// A null stored value is reported as string.Empty, so a bound text field receives
				// an empty string rather than null.
				if (this.c243c40e8506061110f9ed0179cedfe3e.CheckForUpdateVersionToSkip is null)
					return string.Empty;

				return this.c243c40e8506061110f9ed0179cedfe3e.CheckForUpdateVersionToSkip;
			}
			set
			{
				// The comparison uses the raw stored value, not the getter's result. Example: the
				// stored value is null and the getter shows "". If a binding writes that "" back,
				// null != "" is true, so "" is stored and both notifications fire even though the
				// visible text is the same.
				if (this.c243c40e8506061110f9ed0179cedfe3e.CheckForUpdateVersionToSkip != value)
				{
					WillChangeValue("CheckForUpdateVersionToSkip");

					// Null may be stored here, and the getter will later present it as empty.
					this.c243c40e8506061110f9ed0179cedfe3e.CheckForUpdateVersionToSkip = value;

					DidChangeValue("CheckForUpdateVersionToSkip");

					OnPropertyChanged(nameof(CheckForUpdateVersionToSkip));
				}
			}
		}

		[Foundation.ExportAttribute("checkOpenedConnectionOnClose")]
		public bool CheckOpenedConnectionOnClose
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				// Bool reads pass the stored value straight through, with no conversion.
				return this.c243c40e8506061110f9ed0179cedfe3e.CheckOpenedConnectionOnClose;
			}
			set
			{
				if (this.c243c40e8506061110f9ed0179cedfe3e.CheckOpenedConnectionOnClose != value)
				{
					WillChangeValue("CheckOpenedConnectionOnClose");

					this.c243c40e8506061110f9ed0179cedfe3e.CheckOpenedConnectionOnClose = value;

					DidChangeValue("CheckOpenedConnectionOnClose");

					OnPropertyChanged(nameof(CheckOpenedConnectionOnClose));
				}
			}
		}

		[Foundation.ExportAttribute("chocolateyInstallationPath")]
		public string ChocolateyInstallationPath
		{
			get
			{
				// This uses the same two-level fallback as the other string properties: null when
				// there is no backing object, and empty when the stored path is null.
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return null;

				if (this.c243c40e8506061110f9ed0179cedfe3e.ChocolateyInstallationPath is null)
					return string.Empty;

				return this.c243c40e8506061110f9ed0179cedfe3e.ChocolateyInstallationPath;
			}
			set
			{
				// String inequality is ordinal, so a path that differs only by letter case counts
				// as a change and triggers notifications.
				if (this.c243c40e8506061110f9ed0179cedfe3e.ChocolateyInstallationPath != value)
				{
					WillChangeValue("ChocolateyInstallationPath");

					// The path is stored unvalidated; nothing here checks that it names an
					// existing location.
					this.c243c40e8506061110f9ed0179cedfe3e.ChocolateyInstallationPath = value;

					DidChangeValue("ChocolateyInstallationPath");

					OnPropertyChanged(nameof(ChocolateyInstallationPath));
				}
			}
		}

		[Foundation.ExportAttribute("ciscoVPNClientInstallationPath")]
		public string CiscoVPNClientInstallationPath
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return null;

				// This null-to-empty step applies only to reads; the setter below still compares
				// against and stores the raw value.
				if (this.c243c40e8506061110f9ed0179cedfe3e.CiscoVPNClientInstallationPath is null)
					return string.Empty;

				return this.c243c40e8506061110f9ed0179cedfe3e.CiscoVPNClientInstallationPath;
			}
			set
			{
				// Setting null while null is already stored raises nothing. Setting null over a
				// non-null path stores null and notifies, after which the getter reports "".
				if (this.c243c40e8506061110f9ed0179cedfe3e.CiscoVPNClientInstallationPath != value)
				{
					WillChangeValue("CiscoVPNClientInstallationPath");

					this.c243c40e8506061110f9ed0179cedfe3e.CiscoVPNClientInstallationPath = value;

					DidChangeValue("CiscoVPNClientInstallationPath");

					OnPropertyChanged(nameof(CiscoVPNClientInstallationPath));
				}
			}
		}

		[Foundation.ExportAttribute("citrixInstallationPath")]
		public string CitrixInstallationPath
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return null;

				if (this.c243c40e8506061110f9ed0179cedfe3e.CitrixInstallationPath is null)
					return string.Empty;

				return this.c243c40e8506061110f9ed0179cedfe3e.CitrixInstallationPath;
			}
			set
			{
				if (this.c243c40e8506061110f9ed0179cedfe3e.CitrixInstallationPath != value)
				{
					WillChangeValue("CitrixInstallationPath");

					// Assigning "" over a stored null counts as a change here, for the reason
					// traced in the setter of CheckForUpdateVersionToSkip.
					this.c243c40e8506061110f9ed0179cedfe3e.CitrixInstallationPath = value;

					DidChangeValue("CitrixInstallationPath");

					OnPropertyChanged(nameof(CitrixInstallationPath));
				}
			}
		}

		[Foundation.ExportAttribute("clearClipboardDelay")]
		public int ClearClipboardDelay
		{
			get
			{
				// Reads 0 when no backing object exists, the same fallback used by every integer
				// property here.
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return 0;
				return this.c243c40e8506061110f9ed0179cedfe3e.ClearClipboardDelay;
			}
			set
			{
				// Integer equality decides whether anything happens, so writing 0 over 0 is a
				// no-op.
				if (this.c243c40e8506061110f9ed0179cedfe3e.ClearClipboardDelay != value)
				{
					WillChangeValue("ClearClipboardDelay");

					// No unit conversion or clamping happens at this point; the integer goes into
					// the backing object unchanged.
					this.c243c40e8506061110f9ed0179cedfe3e.ClearClipboardDelay = value;

					DidChangeValue("ClearClipboardDelay");

					OnPropertyChanged(nameof(ClearClipboardDelay));
				}
			}
		}

		[Foundation.ExportAttribute("clearFilterOnOpenConnection")]
		public bool ClearFilterOnOpenConnection
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.ClearFilterOnOpenConnection;
			}
			set
			{
				// A control bound to this key triggers the full notification sequence only on an
				// actual toggle.
				if (this.c243c40e8506061110f9ed0179cedfe3e.ClearFilterOnOpenConnection != value)
				{
					WillChangeValue("ClearFilterOnOpenConnection");

					this.c243c40e8506061110f9ed0179cedfe3e.ClearFilterOnOpenConnection = value;

					DidChangeValue("ClearFilterOnOpenConnection");

					OnPropertyChanged(nameof(ClearFilterOnOpenConnection));
				}
			}
		}

		[Foundation.ExportAttribute("clearFilterWhenOpeningPrivateVault")]
		public bool ClearFilterWhenOpeningPrivateVault
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.ClearFilterWhenOpeningPrivateVault;
			}
			set
			{
				// The setter requires a non-null backing object, just like every other setter in
				// this class.
				if (this.c243c40e8506061110f9ed0179cedfe3e.ClearFilterWhenOpeningPrivateVault != value)
				{
					WillChangeValue("ClearFilterWhenOpeningPrivateVault");

					this.c243c40e8506061110f9ed0179cedfe3e.ClearFilterWhenOpeningPrivateVault = value;

					DidChangeValue("ClearFilterWhenOpeningPrivateVault");

					OnPropertyChanged(nameof(ClearFilterWhenOpeningPrivateVault));
				}
			}
		}

		[Foundation.ExportAttribute("clearQuickConnectOnExit")]
		public bool ClearQuickConnectOnExit
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.ClearQuickConnectOnExit;
			}
			set
			{
				// Comparing first keeps repeated writes from a binding from producing observer
				// callbacks that carry no change.
				if (this.c243c40e8506061110f9ed0179cedfe3e.ClearQuickConnectOnExit != value)
				{
					WillChangeValue("ClearQuickConnectOnExit");

					this.c243c40e8506061110f9ed0179cedfe3e.ClearQuickConnectOnExit = value;

					DidChangeValue("ClearQuickConnectOnExit");

					OnPropertyChanged(nameof(ClearQuickConnectOnExit));
				}
			}
		}

		[Foundation.ExportAttribute("clearRDPPasswordOnDisconnect")]
		public bool ClearRDPPasswordOnDisconnect
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.ClearRDPPasswordOnDisconnect;
			}
			set
			{
				// Observers registered for this key are told only when the stored flag really
				// flips.
				if (this.c243c40e8506061110f9ed0179cedfe3e.ClearRDPPasswordOnDisconnect != value)
				{
					WillChangeValue("ClearRDPPasswordOnDisconnect");

					this.c243c40e8506061110f9ed0179cedfe3e.ClearRDPPasswordOnDisconnect = value;

					DidChangeValue("ClearRDPPasswordOnDisconnect");

					OnPropertyChanged(nameof(ClearRDPPasswordOnDisconnect));
				}
			}
		}

		[Foundation.ExportAttribute("clipboardSecureCopyDelay")]
		public int ClipboardSecureCopyDelay
		{
			get
			{
				// With a null field this delay reads as 0, indistinguishable from a stored zero
				// delay.
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return 0;
				return this.c243c40e8506061110f9ed0179cedfe3e.ClipboardSecureCopyDelay;
			}
			set
			{
				if (this.c243c40e8506061110f9ed0179cedfe3e.ClipboardSecureCopyDelay != value)
				{
					WillChangeValue("ClipboardSecureCopyDelay");

					// Any integer, including negative ones, is stored as given.
					this.c243c40e8506061110f9ed0179cedfe3e.ClipboardSecureCopyDelay = value;

					DidChangeValue("ClipboardSecureCopyDelay");

					OnPropertyChanged(nameof(ClipboardSecureCopyDelay));
				}
			}
		}

		[Foundation.ExportAttribute("collapseOnClearFilter")]
		public bool CollapseOnClearFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.CollapseOnClearFilter;
			}
			set
			{
				// Bool setters compare with !=, so only a true-to-false or false-to-true change
				// proceeds.
				if (this.c243c40e8506061110f9ed0179cedfe3e.CollapseOnClearFilter != value)
				{
					WillChangeValue("CollapseOnClearFilter");

					this.c243c40e8506061110f9ed0179cedfe3e.CollapseOnClearFilter = value;

					DidChangeValue("CollapseOnClearFilter");

					OnPropertyChanged(nameof(CollapseOnClearFilter));
				}
			}
		}

		[Foundation.ExportAttribute("collapseOnClose")]
		public bool CollapseOnClose
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.CollapseOnClose;
			}
			set
			{
				// DidChangeValue here follows the assignment directly, so an observer reading the
				// property during that callback gets the new value.
				if (this.c243c40e8506061110f9ed0179cedfe3e.CollapseOnClose != value)
				{
					WillChangeValue("CollapseOnClose");

					this.c243c40e8506061110f9ed0179cedfe3e.CollapseOnClose = value;

					DidChangeValue("CollapseOnClose");

					OnPropertyChanged(nameof(CollapseOnClose));
				}
			}
		}

		[Foundation.ExportAttribute("collapseOnOpenEmbedded")]
		public bool CollapseOnOpenEmbedded
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.CollapseOnOpenEmbedded;
			}
			set
			{
				// Nothing is written when the value is unchanged, so the backing object sees
				// writes only for real changes.
				if (this.c243c40e8506061110f9ed0179cedfe3e.CollapseOnOpenEmbedded != value)
				{
					WillChangeValue("CollapseOnOpenEmbedded");

					this.c243c40e8506061110f9ed0179cedfe3e.CollapseOnOpenEmbedded = value;

					DidChangeValue("CollapseOnOpenEmbedded");

					OnPropertyChanged(nameof(CollapseOnOpenEmbedded));
				}
			}
		}

		[Foundation.ExportAttribute("collapseRoot")]
		public bool CollapseRoot
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.CollapseRoot;
			}
			set
			{
				// The key strings passed to the two change calls must match each other for
				// observers to pair them.
				if (this.c243c40e8506061110f9ed0179cedfe3e.CollapseRoot != value)
				{
					WillChangeValue("CollapseRoot");

					this.c243c40e8506061110f9ed0179cedfe3e.CollapseRoot = value;

					DidChangeValue("CollapseRoot");

					OnPropertyChanged(nameof(CollapseRoot));
				}
			}
		}

		[Foundation.ExportAttribute("collapseSubConnectionsOnFilter")]
		public bool CollapseSubConnectionsOnFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.CollapseSubConnectionsOnFilter;
			}
			set
			{
				// Same order as the other setters: announce, write, announce, then call
				// OnPropertyChanged.
				if (this.c243c40e8506061110f9ed0179cedfe3e.CollapseSubConnectionsOnFilter != value)
				{
					WillChangeValue("CollapseSubConnectionsOnFilter");

					this.c243c40e8506061110f9ed0179cedfe3e.CollapseSubConnectionsOnFilter = value;

					DidChangeValue("CollapseSubConnectionsOnFilter");

					OnPropertyChanged(nameof(CollapseSubConnectionsOnFilter));
				}
			}
		}

		[Foundation.ExportAttribute("commandLineCodePage")]
		public int CommandLineCodePage
		{
			get
			{
				// A null field yields 0 here, which is a value a caller could also store
				// deliberately.
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return 0;
				return this.c243c40e8506061110f9ed0179cedfe3e.CommandLineCodePage;
			}
			set
			{
				// The code page number is not checked against any known set; any int is accepted.
				if (this.c243c40e8506061110f9ed0179cedfe3e.CommandLineCodePage != value)
				{
					WillChangeValue("CommandLineCodePage");

					this.c243c40e8506061110f9ed0179cedfe3e.CommandLineCodePage = value;

					DidChangeValue("CommandLineCodePage");

					OnPropertyChanged(nameof(CommandLineCodePage));
				}
			}
		}

		[Foundation.ExportAttribute("compatibleConsoleMode")]
		public bool CompatibleConsoleMode
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.CompatibleConsoleMode;
			}
			set
			{
				// Toggling to the current value produces no notifications and no write.
				if (this.c243c40e8506061110f9ed0179cedfe3e.CompatibleConsoleMode != value)
				{
					WillChangeValue("CompatibleConsoleMode");

					this.c243c40e8506061110f9ed0179cedfe3e.CompatibleConsoleMode = value;

					DidChangeValue("CompatibleConsoleMode");

					OnPropertyChanged(nameof(CompatibleConsoleMode));
				}
			}
		}

		[Foundation.ExportAttribute("confirmExit")]
		public bool ConfirmExit
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.ConfirmExit;
			}
			set
			{
				// The backing object holds the only copy of this flag; OptionModel reads it afresh
				// on every get.
				if (this.c243c40e8506061110f9ed0179cedfe3e.ConfirmExit != value)
				{
					WillChangeValue("ConfirmExit");

					this.c243c40e8506061110f9ed0179cedfe3e.ConfirmExit = value;

					DidChangeValue("ConfirmExit");

					OnPropertyChanged(nameof(ConfirmExit));
				}
			}
		}

		[Foundation.ExportAttribute("confirmOnDragAndDropMove")]
		public bool ConfirmOnDragAndDropMove
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.ConfirmOnDragAndDropMove;
			}
			set
			{
				// The null check in the getter is not repeated here, so a set before the field is
				// assigned will throw.
				if (this.c243c40e8506061110f9ed0179cedfe3e.ConfirmOnDragAndDropMove != value)
				{
					WillChangeValue("ConfirmOnDragAndDropMove");

					this.c243c40e8506061110f9ed0179cedfe3e.ConfirmOnDragAndDropMove = value;

					DidChangeValue("ConfirmOnDragAndDropMove");

					OnPropertyChanged(nameof(ConfirmOnDragAndDropMove));
				}
			}
		}

		[Foundation.ExportAttribute("contextMenuIncludeFavorite")]
		public bool ContextMenuIncludeFavorite
		{
			get
			{
				// Reads false when there is no backing object, the same default used by all the
				// bool properties here.
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.ContextMenuIncludeFavorite;
			}
			set
			{
				// Only a real change reaches the backing object and the listeners.
				if (this.c243c40e8506061110f9ed0179cedfe3e.ContextMenuIncludeFavorite != value)
				{
					WillChangeValue("ContextMenuIncludeFavorite");

					this.c243c40e8506061110f9ed0179cedfe3e.ContextMenuIncludeFavorite = value;

					DidChangeValue("ContextMenuIncludeFavorite");

					OnPropertyChanged(nameof(ContextMenuIncludeFavorite));
				}
			}
		}

		[Foundation.ExportAttribute("contextMenuIncludeImportExport")]
		public bool ContextMenuIncludeImportExport
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.ContextMenuIncludeImportExport;
			}
			set
			{
				if (this.c243c40e8506061110f9ed0179cedfe3e.ContextMenuIncludeImportExport != value)
				{
					WillChangeValue("ContextMenuIncludeImportExport");

					// Listeners on both notification paths fire only after this write.
					this.c243c40e8506061110f9ed0179cedfe3e.ContextMenuIncludeImportExport = value;

					DidChangeValue("ContextMenuIncludeImportExport");

					OnPropertyChanged(nameof(ContextMenuIncludeImportExport));
				}
			}
		}

		[Foundation.ExportAttribute("contextMenuIncludePlayList")]
		public bool ContextMenuIncludePlayList
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.ContextMenuIncludePlayList;
			}
			set
			{
				// The property name passed to OnPropertyChanged comes from nameof, while the
				// change calls use literals; renaming the property means updating those literals.
				if (this.c243c40e8506061110f9ed0179cedfe3e.ContextMenuIncludePlayList != value)
				{
					WillChangeValue("ContextMenuIncludePlayList");

					this.c243c40e8506061110f9ed0179cedfe3e.ContextMenuIncludePlayList = value;

					DidChangeValue("ContextMenuIncludePlayList");

					OnPropertyChanged(nameof(ContextMenuIncludePlayList));
				}
			}
		}

		[Foundation.ExportAttribute("contextMenuIncludeProperties")]
		public bool ContextMenuIncludeProperties
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.ContextMenuIncludeProperties;
			}
			set
			{
				// If the stored and new values are equal, the block is skipped entirely.
				if (this.c243c40e8506061110f9ed0179cedfe3e.ContextMenuIncludeProperties != value)
				{
					WillChangeValue("ContextMenuIncludeProperties");

					this.c243c40e8506061110f9ed0179cedfe3e.ContextMenuIncludeProperties = value;

					DidChangeValue("ContextMenuIncludeProperties");

					OnPropertyChanged(nameof(ContextMenuIncludeProperties));
				}
			}
		}

		[Foundation.ExportAttribute("contextMenuIncludeTreeView")]
		public bool ContextMenuIncludeTreeView
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e is null)
					return false;
				return this.c243c40e8506061110f9ed0179cedfe3e.ContextMenuIncludeTreeView;
			}
			set
			{
				// This last setter follows the same compare, announce, write and announce order as
				// all the others above.
				if (this.c243c40e8506061110f9ed0179cedfe3e.ContextMenuIncludeTreeView != value)
				{
					WillChangeValue("ContextMenuIncludeTreeView");

					this.c243c40e8506061110f9ed0179cedfe3e.ContextMenuIncludeTreeView = value;

					DidChangeValue("ContextMenuIncludeTreeView");

					OnPropertyChanged(nameof(ContextMenuIncludeTreeView));
				}
			}
		}
	}
}
