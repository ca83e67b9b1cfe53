using System;
using System.Linq;

using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(CommandLineConnectionTypeDescriptor))]
	public class CmdConnectionSettingsViewController : BaseSettingsViewController
	{
		readonly TabPage<BaseSettingsViewController>[] allTabItem;

		#region Ctor

		public CmdConnectionSettingsViewController(IntPtr handle) : base(handle)
		{

		}

		#if XAMMAC2
		[Export("initWithCoder:")]
		#else
        [Export("initWithCoder:"), CompilerGenerated]
        #endif
        public CmdConnectionSettingsViewController(NSCoder coder) : base(coder)
		{

		}

		public CmdConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, String.Empty, NSBundle.MainBundle)
		{
			this.allTabItem = new TabPage<BaseSettingsViewController>[]
			{
				new TabPage<BaseSettingsViewController>(Properties.UIResources.gbGeneral, new CmdGeneralTabViewController(this.ConnectionTypeDescriptor)),
				new TabPage<BaseSettingsViewController>(Properties.UIResources.gbHostAndCredentials, new CmdHostTabViewController(this.ConnectionTypeDescriptor)),
				new TabPage<BaseSettingsViewController>(Properties.UIResources.gbParameters, new CmdPrametersTabViewController(this.ConnectionTypeDescriptor)),
			};
		}

		#endregion

		public override string DefaultName { get { return this.allTabItem[0].ViewController.DefaultName; } }

		NSTabView tabView;

		public override void LoadView()
		{
            base.View = new BaseView();

            this.tabView = new NSTabView();
            this.tabView.Frame = this.View.Frame;
            this.tabView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            this.tabView.DidSelect += (sender, e) =>
            {
                this.ResizeToSelectedTab();
            };

            nfloat maxHeight = 0;
            nfloat maxWidth = 0;

            allTabItem.ForEach(t =>
            {
                var tabViewItem = new NSTabViewItem();

                tabViewItem.Label = t.Label;

                if (t.ViewController != null)
                {
                    t.ViewController.Bind(nameof(BaseSettingsViewController.ConnectionModel), this, "connectionModel", null);

                    tabViewItem.View = t.ViewController.View;

                    if (tabViewItem.View.Frame.Height > maxHeight)
                    {
                        maxHeight = tabViewItem.View.Frame.Height;
                    }

                    if (tabViewItem.View.Frame.Width > maxWidth)
                    {
                        maxWidth = tabViewItem.View.Frame.Width;
                    }
                }

                this.tabView.Add(tabViewItem);
            });

            this.View.AddSubview(this.tabView);
        }

		/// <summary>
		/// Executed before the new connection is accepted.
		/// </summary>
		/// <returns>True if we accept the new connections, otherwise false.</returns>
		public override bool OnBeforeOKClick()
		{
			bool result = base.OnBeforeOKClick();

			if (this.ConnectionModel.Connection.ConnectionType != ConnectionType.CommandLine)
			{
				this.ConnectionModel.CommandLine = string.Empty;
				return true;
			}

			this.allTabItem.ForEach(t =>
			{
				result &= t.ViewController.OnBeforeOKClick();
			});

			if (!result) return false;

			return result;
		}

		public override bool Release()
		{
			if (!base.Release()) return false;

			allTabItem.ForEach(c => c.ViewController?.Release());

			return true;
		}

		void ResizeToSelectedTab()
        {
            TabPage<BaseSettingsViewController> selectedTabViewController = this.allTabItem.Single(tc => tc.Label == this.tabView.Selected.Label);

            this.View.PreferredSize = new CGSize(selectedTabViewController.ViewController.View.PreferredSize.Width + 20, selectedTabViewController.ViewController.View.PreferredSize.Height + 46);
        }
	}
}
