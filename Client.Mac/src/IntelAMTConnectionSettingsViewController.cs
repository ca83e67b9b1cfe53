/*
 * Assembles the Intel AMT connection editor from three tab controllers: General, Settings and
 * Advanced. The descriptor constructor creates the tabs. LoadView then puts each tab's view in an
 * NSTabView, binds each tab's ConnectionModel to this controller's, and sizes the view to the
 * largest tab. Selecting a tab resizes the view to that tab's preferred size. OK validation and
 * edit-mode changes are passed to every tab.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(IntelAMTConnectionTypeDescriptor))]
	public class IntelAMTConnectionSettingsViewController : BaseSettingsViewController
	{
		readonly IntelAMTSettingsTabViewController m_settingsViewController;
		readonly TabPage<BaseSettingsViewController>[] m_viewControllers;
		NSTabView m_tabView;

		public IntelAMTConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public IntelAMTConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Only this constructor fills m_viewControllers, which LoadView, OnBeforeOKClick and
		/// ConnectionEditModeChanged all use.
		/// </summary>
		public IntelAMTConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, string.Empty, NSBundle.MainBundle)
		{
			m_settingsViewController = new IntelAMTSettingsTabViewController(ConnectionTypeDescriptor);
			m_viewControllers = new[]
			{
				new TabPage<BaseSettingsViewController>(UIResources.gbGeneral, new IntelAMTGeneralTabViewController(ConnectionTypeDescriptor)),
				new TabPage<BaseSettingsViewController>(UIResources.gbSettings, m_settingsViewController),
				new TabPage<BaseSettingsViewController>(UIResources.gbAdvanced, new IntelAMTAdvancedTabViewController(ConnectionTypeDescriptor)),
			};
		}

		public override void LoadView()
		{
			nfloat maxHeight = 0.0f;
			nfloat maxWidth = 0.0f;

			View = new BaseView();

			m_tabView = new NSTabView
			{
				Frame = View.Frame,
				AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable
			};
			// ResizeView finds the selected tab by its label, so tab labels must be unique.
			m_tabView.DidSelect += (sender, e) => ResizeView();

			m_viewControllers.ForEach((vc) =>
			{
				var item = new NSTabViewItem
				{
					Label = vc.Label
				};

				if (vc.ViewController != null)
				{
					// Binding keeps each tab's ConnectionModel in step with this controller's, so
					// all three tabs edit the same model.
					vc.ViewController.Bind("ConnectionModel".ToNSString(), this, "ConnectionModel", ObjectHelper.NSDictionaryEmpty);
					item.View = vc.ViewController.View;

					// The initial preferred size is the largest tab in each dimension plus the tab
					// border and strip padding, e.g. 400x300 and 450x250 give 470x346.
					if (item.View.Frame.Height > maxHeight)
					{
						maxHeight = item.View.Frame.Height;
					}

					if (item.View.Frame.Width > maxWidth)
					{
						maxWidth = item.View.Frame.Width;
					}
				}

				m_tabView.Add(item);
			});

			View.PreferredSize = new CoreGraphics.CGSize(maxWidth + 20, maxHeight + 46);
			View.AddSubview(m_tabView);
		}

		public override bool OnBeforeOKClick()
		{
			bool canOk = base.OnBeforeOKClick();
			// &= evaluates every tab's OnBeforeOKClick even after one has failed, so each tab
			// still runs its own checks and messages.
			m_viewControllers.ForEach(c => canOk &= c.ViewController.OnBeforeOKClick());

			if (!canOk)
			{
				return false;
			}

			return canOk;
		}

		protected override void ConnectionEditModeChanged()
		{
			base.ConnectionEditModeChanged();

			foreach (var uiViewController in m_viewControllers)
			{
				// Every tab gets the new mode; the General tab checks for an empty host only in
				// Add mode.
				uiViewController.ViewController.ConnectionEditMode = ConnectionEditMode;
			}
		}


		private void ResizeView()
		{
			// Single throws if no tab, or more than one tab, carries the selected label.
			TabPage<BaseSettingsViewController> selectedItem = m_viewControllers.Single(c => c.Label == m_tabView.Selected.Label);
			View.PreferredSize = new CoreGraphics.CGSize(selectedItem.ViewController.View.PreferredSize.Width + 20, selectedItem.ViewController.View.PreferredSize.Height + 46);
		}
	}
}
