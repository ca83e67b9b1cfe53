/*
 * Lets the user pick one CyberArk account from a tree of safes, each safe holding its accounts.
 * Safes are wrapped as InternalSafe nodes and fed to an NSTreeController, which reads their
 * "children", "leaf" and "count" keys and drives the outline view. Expanding a safe while no
 * filter is set fetches its first page of 500 accounts. Double-clicking the trailing filler row
 * fetches the next page, and double-clicking a real account closes the dialog with OK. Filter
 * edits are debounced by a 250 ms timer before the safes are re-filtered, and the OK button tracks
 * whether the selection is a real account.
 */
using System;
using System.Linq;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using AppKit;
using Foundation;
using System.Timers;
using System.Collections.Generic;
using Daldevel.Mac.UI.Utils;

namespace Client
{
	[Register("SelectCyberArkAccountView")]
	public class SelectCyberArkAccountView : BaseView
	{
		public SelectCyberArkAccountView(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public SelectCyberArkAccountView(NSCoder coder) : base(coder)
		{
		}
	}
	
	[Register("SelectCyberArkAccountViewController")]
	public class SelectCyberArkAccountViewController : BaseViewController
	{
		/// <summary>
		/// Leaf node exposed to the tree controller through key-value coding; built without an
		/// account it is the filler row, showing the double-click label, no image and empty address
		/// and username.
		/// </summary>
		private sealed class InternalAccount : NSObject
		{
			private static readonly NSImage DefaultImage = ImageResources.CredentialCyberArkSmall;
			
			public CyberArkAccountV10 Account { get; private set; } = null;
			
			public InternalAccount()
			{
			}
			
			public InternalAccount(CyberArkAccountV10 account)
			{
				Account = account;
			}
			
			public bool IsFiller => Account == null;
			
			[Export("address")]
			string AddressString => Account?.Address ?? string.Empty;
			
			[Export("children")]
			NSObject[] ChildrenDummy => new NSObject[0];

			[Export("count")]
			int Count => 0;

			[Export("image")]
			NSImage ProviderImage => !IsFiller ? DefaultImage : null;

			[Export("leaf")]
			bool IsLeaf => true;

			[Export("name")]
			string NameString => Account?.Name ?? $"[{UIResources.lblDoubleClickToExpand}]";
			
			[Export("username")]
			string UsernameString => Account?.Username ?? string.Empty;
		}
		
		/// <summary>
		/// Safe node: _originals accumulates every account fetched so far, while _children is the
		/// possibly filtered array the tree shows; _page counts fetched pages and _isComplete turns
		/// true once a page comes back short.
		/// </summary>
		private sealed class InternalSafe : NSObject
		{
			private static readonly NSImage DefaultImage = ImageResources.GroupFolderSmall;
			
			private readonly CyberArkContext _appId;
			private readonly string _url;
			private readonly string _virtualApp;
			private bool _isComplete = false;
			private int _page = 0;
			private bool _expanded = false;
			
			private readonly List<InternalAccount> _originals = new List<InternalAccount>();
			private InternalAccount[] _children = new InternalAccount[0];
			
			public InternalSafe(CyberArkSafe safe, string url, string virtualApp, CyberArkContext appId)
			{
				Safe = safe;
				_url = url;
				_virtualApp = virtualApp;
				_appId = appId;
			}
			
			[Export("count")]
			public int Count => _children.Length;
			
			public bool Expanded
			{
				get => _expanded;
				set => _expanded = value;
			}

			public CyberArkSafe Safe { get; private set; }

			[Export("address")]
			string AddressString => string.Empty;

			[Export("children")]
			InternalAccount[] Children
			{
				get { return _children; }
				// Wrapping the assignment in WillChangeValue/DidChangeValue is what lets the bound
				// tree controller notice the new array.
				set
				{
					WillChangeValue("children");
					_children = value;
					DidChangeValue("children");
				}
			}

			[Export("image")]
			NSImage ProviderImage => DefaultImage;
			
			[Export("leaf")]
			bool IsLeaf => false;

			[Export("name")]
			string NameString => Safe?.SafeName ?? string.Empty;
			
			[Export("username")]
			string UsernameString => string.Empty;

			/// <summary>
			/// Takes a copy of _originals under the lock so a concurrent AddAccounts cannot alter
			/// the list mid-iteration; the filler row is appended only when unfiltered and more
			/// pages may exist.
			/// </summary>
			public void DisplayAccounts(string filter)
			{
				var displays = new List<InternalAccount>();
				InternalAccount[] originals;
				
				lock (_originals)
				{
					originals = _originals.ToArray();
				}
				
				if (string.IsNullOrEmpty(filter))
				{
					displays.AddRange(originals);
					
					if (!_isComplete)
					{
						displays.Add(new InternalAccount());
					}
				}
				else
				{
					foreach (var display in originals)
					{
						// Matching is a case-insensitive substring test, tried on name, then
						// address, then username, and an account is added at most once; e.g.
						// filter "Adm" matches name "admin-01".
						var f = filter.ToLower();
						
						if (display.Account.Name.ToLower().Contains(f))
						{
							displays.Add(display);
						}
						else if (display.Account.Address.ToLower().Contains(f))
						{
							displays.Add(display);
						}
						else if (display.Account.Username.ToLower().Contains(f))
						{
							displays.Add(display);
						}
					}
				}

				// The new Children value is handed to ThreadManager.Invoke rather than set
				// directly, since the setter raises the change notifications the bound view reacts
				// to.
				ThreadManager.Invoke(() => Children = displays.ToArray(), false, false);
			}

			/// <summary>
			/// Once the safe is complete no fetch happens and the current accounts are only
			/// redisplayed with the filter.
			/// </summary>
			public void FillMoreAccounts(string filter)
			{
				if (!_isComplete)
				{
					// The offset is the page count times 500: the first call asks from 0, the
					// second from 500; only Item1 of the result is used.
					var accounts = CyberArkManager.GetAccounts(_appId, Safe.SafeName, _page * 500).Item1;

					// A full page keeps the safe incomplete; e.g. 500 returned leaves it open with
					// _page 1, then 120 returned marks it complete so the filler row disappears.
					_isComplete = accounts.Count < 500;
					_page = _page + 1;
					
					AddAccounts(accounts);
				}
				
				DisplayAccounts(filter);
			}
			
			/// <summary>
			/// Declares "count" dependent on "children", so replacing Children also notifies
			/// observers of the count key path.
			/// </summary>
			[Export("keyPathsForValuesAffectingCount")]
			static NSSet KeyPathsForValuesAffectingCount()
			{
				return new NSSet(new string[] { "children" });
			}
			
			private void AddAccounts(IEnumerable<CyberArkAccountV10> accounts)
			{
				var added = accounts.Select(x => new InternalAccount(x)).ToList();
				
				lock (_originals)
				{
					_originals.AddRange(added);
				}
			}
		}

		private readonly CyberArkSafe[] _safes;
		private readonly InternalSafe[] _providers;
		private readonly CyberArkContext _appId;
		private readonly string _url;
		private readonly string _virtualAppName;
		
		private string _filter = null;

		/// <summary>
		/// Debounce timer for filter edits; AwakeFromNib makes it one-shot and hooks the refilter
		/// handler.
		/// </summary>
		private readonly System.Timers.Timer _timer = new System.Timers.Timer(250);

		/// <summary>
		/// Bound as "filter"; each set restarts the timer, so rapid typing triggers a single
		/// refilter 250 ms after the last change.
		/// </summary>
		[Export("filter")]
		string Filter
		{
			get { return _filter; }
			set
			{
				WillChangeValue("filter");
				_filter = value;
				DidChangeValue("filter");
				
				_timer.Stop();
				_timer.Start();
			}
		}
		
		public SelectCyberArkAccountViewController(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public SelectCyberArkAccountViewController(NSCoder coder) : base(coder)
		{
		}
		
		public SelectCyberArkAccountViewController(CyberArkSafe[] safes, string url, string virtualAppName, CyberArkContext token) : base("SelectCyberArkAccountView", NSBundle.MainBundle)
		{
			_safes = safes;
			_url = url;
			_virtualAppName = virtualAppName;
			_appId = token;

			if (_safes != null)
			{
				// One InternalSafe per safe; _providers stays null when no safes were given, and
				// later code checks for that.
				_providers = _safes.Select(x => new InternalSafe(x, _url, _virtualAppName, _appId)).ToArray();
			}
		}
		
		/// <summary>
		/// Yields the first selected object's account, or null when nothing is selected, a safe is
		/// selected, or the filler row (whose Account is null) is selected.
		/// </summary>
		public CyberArkAccountV10 SelectedAccount
		{
			get
			{
				var nodes = treeController.SelectedObjects;
				
				if (nodes == null || nodes.Length < 1)
				{
					return null;
				}
				
				if (!(nodes[0] is InternalAccount provider))
				{
					return null;
				}
				
				return provider.Account;
			}
		}

		public new SelectCyberArkAccountView View => (SelectCyberArkAccountView)base.View;

		[Outlet]
		private HeaderView headerView { get; set; }

		[Outlet]
		private NSOutlineView outlineView { get; set; }

		[Outlet]
		private NSTreeController treeController { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = UIResources.gbCyberArkSelectAccount;
			headerView.Image = ImageResources.CredentialCyberArkLarge;
			
			outlineView.Delegate = new OutlineDelegate(this);
			outlineView.DoubleClick += DoubleClickOutline;

			// The safes and their accounts, as the nib binds them: the tree controller reads each node's "children",
			// "leaf" and "count", and the outline view shows the controller's nodes and selection.
			treeController.ChildrenKeyPath = "children";
			treeController.LeafKeyPath = "leaf";
			treeController.CountKeyPath = "count";
			outlineView.Bind("content", treeController, "arrangedObjects", null);
			outlineView.Bind("selectionIndexPaths", treeController, "selectionIndexPaths", null);
			
			if (_providers != null)
			{
				treeController.Content = NSArray.FromNSObjects(_providers);
			}

			if (DialogHost != null)
			{
				if (DialogHost.OKButton != null)
				{
					// OK starts disabled; ObserveValue enables it once a real account is selected.
					DialogHost.OKButton.Enabled = false;
				}
			}

			_timer.AutoReset = false;
			_timer.Elapsed += DelayedFilterTextChanged;
			ObservingHandler.StartObserving(treeController, "selectedObjects", NSKeyValueObservingOptions.New, ObserveValue);
		}

		/// <summary>
		/// Cleanup runs only when the base release succeeds; the timer is stopped and unhooked
		/// before disposal so no further refilter is started.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}
			
			_timer.Stop();
			_timer.Elapsed -= DelayedFilterTextChanged;
			_timer.Dispose();
			
			outlineView.Delegate = null;
			
			return true;
		}

		private void DoubleClickOutline(object sender, EventArgs e)
		{
			var clickedRow = outlineView.ClickedRow;
			
			// ClickedRow is negative when the click lands outside any row, hence the bounds check.
			if (clickedRow >= 0 && clickedRow < outlineView.RowCount)
			{
				if (outlineView.ItemAtRow(clickedRow) is NSTreeNode node)
				{
					if (node.RepresentedObject is InternalAccount acct)
					{
						if (acct.IsFiller)
						{
							if (outlineView.GetParent(node) is NSTreeNode pdr)
							{
								if (pdr.RepresentedObject is InternalSafe provider)
								{
									// The filler's parent node is its safe, which loads the next
									// page and redisplays with the current filter.
									provider.FillMoreAccounts(Filter);
								}
							}
						}
						else
						{
							DialogHost?.Close(System.Windows.Forms.DialogResult.OK);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Runs on the timer's thread. With a non-empty filter, a safe is kept only if it was
		/// expanded and still shows matches after refiltering; e.g. three safes, filter "sql", only
		/// B expanded with 2 matches, so the tree shows just B. An empty filter keeps every safe.
		/// </summary>
		private void DelayedFilterTextChanged(object sender, ElapsedEventArgs e)
		{
			if (_providers == null)
			{
				return;
			}
			
			var idx = new List<InternalSafe>(_providers);
			var vFilterString = Filter;
			
			foreach (var prov in _providers)
			{
				if (prov.Expanded)
				{
					prov.DisplayAccounts(vFilterString);
				
					if (prov.Count > 0)
					{
						continue;
					}
				}

				if (!string.IsNullOrEmpty(vFilterString))
				{
					idx.Remove(prov);
				}
			}
			
			ThreadManager.Invoke(() =>
			{
				treeController.Content = NSArray.FromNSObjects(idx.ToArray());
				
				if (!string.IsNullOrEmpty(vFilterString))
				{
					// Passing null with true expands every item recursively, so the remaining
					// matches are visible.
					outlineView.ExpandItem(null, true);
				}
			}, false, false);
		}

		/// <summary>
		/// Fired on each change of the tree controller's selectedObjects.
		/// </summary>
		private void ObserveValue(string keypath, NSObject ofobject, NSDictionary change)
		{
			if (DialogHost != null)
			{
				if (DialogHost.OKButton != null)
				{
					DialogHost.OKButton.Enabled = SelectedAccount != null;
				}
			}
		}

		/// <summary>
		/// Disposes each outlet that is still set and clears it.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (outlineView != null)
			{
				outlineView.Dispose();
				outlineView = null;
			}

			if (treeController != null)
			{
				treeController.Dispose();
				treeController = null;
			}
		}
		
		private sealed class OutlineDelegate : NSOutlineViewDelegate
		{
			private readonly SelectCyberArkAccountViewController _parentView;
			
			public OutlineDelegate(SelectCyberArkAccountViewController parentView)
			{
				_parentView = parentView;
			}
			
			/// <summary>
			/// Only with an empty filter, and only on a safe's first expansion, is its first page
			/// fetched; the Expanded flag prevents refetching. Expansion is always allowed.
			/// </summary>
			public override bool ShouldExpandItem(NSOutlineView outlineView, NSObject item)
			{
				if (string.IsNullOrEmpty(_parentView.Filter))
				{
					switch (item)
					{
						case NSTreeNode node:
						{
							if (node.RepresentedObject is InternalSafe prov && !prov.Expanded)
							{
								prov.FillMoreAccounts(_parentView.Filter);
								prov.Expanded = true;
							}
						
							break;
						}
					}
				}
			
				return true;
			}
		}
	}
}
