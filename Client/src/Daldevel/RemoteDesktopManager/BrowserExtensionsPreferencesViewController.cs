/*
 * Backs the browser-extension preferences pane. It lists stored DWL key entries as masked
 * DwlKeyItem rows in an array controller, and deletes the selected entry through the table's
 * delete action. It also hosts a port selector for the HTTP browser linker port. The list is
 * rebuilt from OptionManager.Options each time the window becomes key and after each removal, and
 * the previous selection is restored where possible. Port changes are observed so the pane can
 * flag that a restart is needed.
 */
using System;
using AppKit;
using Foundation;
using System.Linq;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("BrowserExtensionsPreferencesViewController")]
	public class BrowserExtensionsPreferencesViewController : BasePreferencesViewController
	{
		/// <summary>
		/// Row object for one DWL key entry, exported to Objective-C so table columns can bind to
		/// its key, dates and friendly name.
		/// </summary>
		public class DwlKeyItem : NSObject
		{
			readonly string key;
			readonly string creationDate;
			readonly string friendlyName;
			readonly string id;
			readonly string lastUsedDate;

			/// <summary>
			/// Parses a pipe-separated record of id, key, friendly name, creation date and
			/// last-used date. Any other field count leaves every field null, and ReloadDwlKeys
			/// then drops the item because its ID is null.
			/// </summary>
			public DwlKeyItem(string data)
			{
				var infos = data.Split('|');
				if (infos.Length != 5)
					return;


				this.id = infos[0];
				this.key = infos[1];
				this.friendlyName = infos[2];
				this.creationDate = infos[3];
				this.lastUsedDate = infos[4];
			}

			[Export("key")]
			public string Key
			{
				get
				{
					// Shows only the first four characters, padded with asterisks to eight, so
					// "abcd1234" displays as "abcd****"; a null key yields an empty string.
					return (this.key?.Substring(0, 4)?.PadRight(8, '*')) ?? string.Empty;
				}
			}

			[Export("creationDate")]
			public string CreationDate
			{
				get
				{
					return this.creationDate;
				}
			}

			[Export("friendlyName")]
			public string FriendlyName
			{
				get
				{
					return this.friendlyName;
				}
			}

			[Export("lastUsedDate")]
			public string LastUsedDate
			{
				get
				{
					return this.lastUsedDate;
				}
			}

			public string ID
			{
				get
				{
					return this.id;
				}
			}
		}

		#region Properties

		public override NSImage Icon
		{
			get
			{
				if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur)
				{
					return BigSurHelper.GetSystemSymbol("rectangle.on.rectangle", null);
				}
				else
				{
					return ImageResources.PreferencesExtensionManagerLarge;
				}
			}
		}

		public BrowserExtensionsPreferencesView View => (BrowserExtensionsPreferencesView) base.View;

		[Export("httpBrowserLinkerApplicationKey")]
		string HttpBrowserLinkerApplicationKey
		{
			get
			{
				return Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.HttpBrowserLinkerApplicationKey;
			}
			set
			{
				// The will/did-change pair makes bindings on this key refresh after the option is
				// written.
				WillChangeValue("httpBrowserLinkerApplicationKey");
				Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.HttpBrowserLinkerApplicationKey = value;
				DidChangeValue("httpBrowserLinkerApplicationKey");
			}
		}

		bool checkboxRestartRequired;

		[Export("restartRequiredForHttpBrowserLinkerPort")]
		bool RestartRequiredForHttpBrowserLinkerPort
		{
			get
			{
				return this.checkboxRestartRequired;
			}
			set
			{
				WillChangeValue("restartRequiredForHttpBrowserLinkerPort");
				this.checkboxRestartRequired = value;
				DidChangeValue("restartRequiredForHttpBrowserLinkerPort");
			}
		}

		#endregion

		#region Constructors

		// Called when created directly from a XIB file
		public BrowserExtensionsPreferencesViewController(NSCoder coder) : base(coder)
		{
		}

		// Call to load from the XIB/NIB file
		public BrowserExtensionsPreferencesViewController() : base("BrowserExtensionsPreferencesViewController")
		{
		}

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			this.associationsTableView.SetDeleteAction(this.RemoveAssociation, null);
			
			// The default port depends on which application is running, and serves as both the
			// selector's default value and its displayed default.
			var port = ApplicationManager.IsRemoteDesktopManager ? 19443 : 19444;
			this.psPort.DefaultPort = port;
			this.psPort.DefaultPortLabel = port;
			this.psPort.Bind("port", this, "values.httpBrowserLinkerPort", ObjectHelper.NSDictionaryEmpty);

			// Recomputes the restart flag on every port change. It is true while the model port
			// differs from the port captured at startup, and becomes false again once the user
			// restores that value.
			ObservingHandler.StartObserving(this, "values.httpBrowserLinkerPort", NSKeyValueObservingOptions.New, (context, value, data) =>
			{
				this.RestartRequiredForHttpBrowserLinkerPort = !(ApplicationManager.InitialHttpBrowserLinkerPort == Model.HttpBrowserLinkerPort);
			});
		}

		public override void UpdateWhenWindowIsKey()
		{
			base.UpdateWhenWindowIsKey();
			this.ReloadDwlKeys();
		}

		protected override void Initialize()
		{
			this.Title = UIResources.gbBrowserExtensions;
			base.Initialize();
		}

		#region Outlets

		[Outlet]
		NSArrayController associationsArrayController { get; set; }

		[Outlet]
		Daldevel.RemoteDesktopManager.Client.Controls.RDMTableView associationsTableView { get; set; }

		[Outlet]
		Daldevel.RemoteDesktopManager.Client.Controls.PortSelectorView psPort { get; set; }

		#endregion

		#region Actions

		[Action("RemoveAssociation:")]
		void RemoveAssociation(NSObject sender)
		{
			// Does nothing when nothing is selected or the selected object is not a DwlKeyItem;
			// with several rows selected, only the first is removed.
			if (this.associationsArrayController.SelectedObjects == null || this.associationsArrayController.SelectedObjects.Length == 0)
				return;

			var ass = this.associationsArrayController.SelectedObjects[0] as DwlKeyItem;
			if (ass == null)
				return;

			OptionManager.Options.RemoveDwlKey(ass.ID);
			OptionManager.SaveOptions(false);
			this.ReloadDwlKeys();
		}

		void ReloadDwlKeys()
		{
			// Keeps only the first selected index so the selection can be restored after the
			// content is replaced.
			nuint? index = null;
			if (this.associationsArrayController.SelectionIndexes != null)
			{
				if (this.associationsArrayController.SelectionIndexes.Any())
					index = this.associationsArrayController.SelectionIndexes.FirstIndex;
			}

			this.associationsArrayController.Content = NSArray.FromNSObjects(OptionManager.Options
															  .GetDwlData()
															  .Select(o => new DwlKeyItem(o))
															  .Where(o => o.ID != null).ToArray());

			if (index.HasValue)
			{
				var count = this.associationsArrayController.GetCount();
				if (count > 0)
				{
					// Clamps to the last row when the list shrank: with index 3 and three
					// remaining rows, row 2 is selected. An empty list leaves nothing selected.
					if (index.Value >= count)
					{
						this.associationsArrayController.SelectionIndexes = new NSIndexSet(count - 1);
					}
					else
					{
						this.associationsArrayController.SelectionIndexes = new NSIndexSet(index.Value);
					}
				}
			}
		}
		
		#endregion


		void ReleaseDesignerOutlets()
		{
			if (this.psPort != null) {
				this.psPort.Dispose ();
				this.psPort = null;
			}

			if (this.associationsTableView != null) {
				this.associationsTableView.Dispose ();
				this.associationsTableView = null;
			}

			if (this.associationsArrayController != null) {
				this.associationsArrayController.Dispose ();
				this.associationsArrayController = null;
			}
		}

	}
}
