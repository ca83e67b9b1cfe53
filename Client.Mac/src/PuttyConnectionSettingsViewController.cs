/*
 * Shows one child settings panel inside a box, chosen by the connection model's integer sub-mode.
 * AwakeFromNib starts key-value observation of "subMode" and selects the first panel. Each later
 * change creates the child controller for that mode, or reuses a cached one, puts its view in the
 * box and resizes this view around it. OK validation runs the base check first and then the
 * current child's check. Release removes the observer and releases every cached child, so it must
 * follow AwakeFromNib.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Daldevel.Utils.Mac;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PuttyConnectionSettingsViewController"), EditorForTypeDescriptor(typeof(PuttyConnectionTypeDescriptor))]
	public class PuttyConnectionSettingsViewController : BaseSettingsViewController
	{
		[Outlet]
		NSBox boxSettings { get; set; }

		public PuttyConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PuttyConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public PuttyConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) :
			base(descriptor, "PuttyConnectionSettingsView", NSBundle.MainBundle)
		{
		}

		void ReleaseDesignerOutlets()
		{
			if (boxSettings != null)
			{
				boxSettings.Dispose();
				boxSettings = null;
			}
		}

		/// <summary>
		/// Child controllers cached by sub-mode value, so returning to a mode shows the same
		/// instance with its edits; entries are only dropped in Release.
		/// </summary>
		private readonly Dictionary<int,NSViewController> mViewControllerSource = new Dictionary<int, NSViewController>(); 
		
		/// <summary>
		/// The child whose view is in the box; null until the first SelectViewController call.
		/// </summary>
		private NSViewController mCurrentViewController;

		/// <summary>
		/// Sub-mode names from the descriptor for bindings; an empty array when no descriptor is
		/// set.
		/// </summary>
		[Export("availableSubModes")]
		public NSArray AvailableSubModes
		{
			get
			{
				if (ConnectionTypeDescriptor != null)
				{
					return NSArray.FromStrings(ConnectionTypeDescriptor.GetSubModes());
				}

				return new NSArray();
			}
		}		

		public override string DefaultName => ConnectionModel.Putty.Host;

		public PuttyConnectionSettingsView View => (PuttyConnectionSettingsView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// The New option makes the change dictionary carry the new value, which ObserveValue
			// reads.
			ConnectionModel.AddObserver(this, "subMode", NSKeyValueObservingOptions.New, IntPtr.Zero);
			SelectViewController(ConnectionModel.SubMode);

		}

		public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
		{
			if (observedObject == ConnectionModel)
			{
				if (keyPath == "subMode")
				{
					// A new value that is not an NSNumber, such as NSNull, is ignored and the
					// current panel stays.
					if (!(change[AppkitConstants.NSKeyValueChangeNewKey] is NSNumber newMode))
					{
						return;
					}

					var mode = newMode.Int32Value;
					SelectViewController(mode);
					return;
				}
			}

			// Other keys or objects go to the base class, so its own observations keep working.
			base.ObserveValue(keyPath, observedObject, change, context);
		}

		public override bool OnBeforeOKClick()
		{
			// Base validation runs first, and the child is asked only if it passes.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (mCurrentViewController is BaseSettingsViewController settings)
			{
				return settings.OnBeforeOKClick();
			}

			// No current child, or one that is not a BaseSettingsViewController, adds no check.
			return true;
		}

		public override bool Release()
		{
			// Nothing is detached if the base release refuses.
			if (!base.Release())
			{
				return false;
			}

			ConnectionModel.RemoveObserver(this, "subMode", IntPtr.Zero);
			// Every cached child is released, not only the visible one; their return values are
			// ignored.
			mViewControllerSource.Values.ForEach(c =>
			{
				if (c is BaseSettingsViewController settings)
				{
					settings.Release();
				}
			});

			mViewControllerSource.Clear(); 
			
			return true;
		}

		private void FixSize()
		{
			if (mCurrentViewController is BaseSettingsViewController settings)
			{
				// The host grows 20 wider and 46 taller than the child, e.g. a 400x300 child gives
				// 420x346.
				View.PreferredSize = new CGSize(settings.View.PreferredSize.Width + 20, settings.View.PreferredSize.Height + 46);
			}
		}

		private void SelectViewController(int value)
		{
			// Already allocated
			if (mViewControllerSource.ContainsKey(value))
			{
				// Reuse skips the port defaults below, so switching back to a mode never resets a
				// port the user changed.
				mCurrentViewController = mViewControllerSource[value];
				boxSettings.ContentView = mCurrentViewController.View;
				FixSize();
			}
			else
			{
				NSViewController newViewController = null;

				switch (value)
				{
					case 0: //Normal
						newViewController = new PuttyConnectionTabsSettingsViewController(ConnectionTypeDescriptor);
						break;
					case 1: //Telnet
						newViewController = new TelnetConnectionSettingsViewController(ConnectionTypeDescriptor);
						// Only a new connection gets the mode's default port, and only when this
						// mode's child is first created.
						if (IsNew)
						{
							ConnectionModel.Putty.Port = 23;
						}
						break;
					case 2: //SSH Shell
						newViewController = new SshShellConnectionSettingsViewController(ConnectionTypeDescriptor);
						if (IsNew)
						{
							ConnectionModel.Putty.Port = 22;
						}
						break;
					case 3: //SSH Tunnel
						newViewController = new SshTunnelConnectionSettingsViewController(ConnectionTypeDescriptor);
						if (IsNew)
						{
							ConnectionModel.Putty.Port = 22;
						}
						break;
					// Any other sub-mode value gets a placeholder controller.
					default:
						newViewController = new FeatureNotSupportedViewController();
						break;
				}				

				if (newViewController == null)
				{
					return;
				}

				// Children share this controller's model through a binding to "connectionModel"
				// and inherit its edit mode and new flag.
				if (newViewController is BaseSettingsViewController baseSettingsViewController)
				{
					baseSettingsViewController.ConnectionEditMode = ConnectionEditMode;
					baseSettingsViewController.IsNew = IsNew;
					baseSettingsViewController.Bind("ConnectionModel", this, "connectionModel", ObjectHelper.NSDictionaryEmpty);
				}

				// Add cannot meet a duplicate key here because this branch runs only when the key
				// is absent.
				mViewControllerSource.Add(value, newViewController);

				mCurrentViewController = newViewController;
				boxSettings.ContentView = mCurrentViewController.View;
				FixSize();
			}
		}
	}
}
