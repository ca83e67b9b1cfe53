/*
 * Builds a dialog page where the user picks or creates a keyfile path, with a header above a
 * one-row grid holding a label, a text field, a browse button and a create button. The text field
 * is bound two-way to the KVO property keyfilePath. Both buttons open file panels whose callbacks
 * assign that property, and an observer on it enables the dialog's OK button only while the path
 * is non-empty.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.UIGrid;
using Foundation;
using BaseViewController = Client.BaseViewController;
using ObservingHandler = Client.ObservingHandler;

namespace Daldevel.RemoteDesktopManager
{
	public class SecurityProviderKeyfileViewController : BaseViewController
	{
		private readonly bool isReadMode;
		private string keyfilePath; 
		
		public SecurityProviderKeyfileViewController(Managers.ConnectionEngine engine, bool isReadMode) : base(engine)
		{
			this.isReadMode = isReadMode;
		}

		/// <summary>
		/// Change notifications are raised by hand so the bound text field and the observer started
		/// in BuildUIGrid both see changes made in code, such as those from the file panels.
		/// </summary>
		[Export("keyfilePath")]
		public string KeyfilePath
		{
			get => this.keyfilePath;
			set
			{
				this.WillChangeValue("keyfilePath");
				this.keyfilePath = value;
				this.DidChangeValue("keyfilePath");
			}
		}
		
		public override void LoadView()
		{
			base.LoadView();

			this.View.TranslatesAutoresizingMaskIntoConstraints = false;

			var header = new HeaderView
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Title = Properties.UIResources.gbSecurityProvider,
				Image = ImageResources.DashboardSecurityProviderLarge
			};

			header.EmbedUnder(this.View);

			var uiGrid = this.BuildUIGrid();

			uiGrid.EmbedUnder(this.View, header);

			var size = uiGrid.GetMinimumSize();

			this.View.PreferredSize = new CGSize(size.Width, size.Height + 75);
		}

		private void BrowseCommandLine(object sender, EventArgs e)
		{
			Kernel.UIService.ShowOpenPanel(FilterConsts.BIN_FILTER, false, result =>
			{
				// Takes the first chosen path, or an empty string in place of null, which leaves
				// OK disabled.
				this.KeyfilePath = result[0] ?? string.Empty;
			}, true, true);
		}

		private UIGrid.UIGrid BuildUIGrid()
		{
			var uiGrid = new UIGrid.UIGrid(this.Class.Name);
			
			var uiBox1 = uiGrid.CreateBox(false);

			var ucKeyfielLabel = new UILabelCell(Properties.UIResources.lblKeyfile, 120f, true);
			var ucKeyfile = new UITextFieldCell(320f);

			// ContinuouslyUpdatesValue pushes every keystroke into keyfilePath, so OK becomes
			// enabled as soon as the field is non-empty rather than when editing ends.
			ucKeyfile.NativeTextField.Bind("value".ToNSString(), this, "keyfilePath", new BindingOptions { ContinuouslyUpdatesValue = true });
			
			ucKeyfile.RightPadding = 1;
			
			var ucPickCommandLine = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);

			ucPickCommandLine.Activated += this.BrowseCommandLine;

			ucPickCommandLine.RightPadding = 1;
			ucPickCommandLine.NativeButton.ToolTip = Properties.UIResources.lblBrowse;
			
			var ucCreateCommandLine = new UIButtonCell(NSImage.ImageNamed(NSImageName.AddTemplate), true);

			ucCreateCommandLine.Activated += this.CreateCommandLine;

			ucCreateCommandLine.NativeButton.ToolTip = Properties.UIResources.lblCreate;

			uiBox1.CreateStandardRow(ucKeyfielLabel, ucKeyfile, ucPickCommandLine, ucCreateCommandLine);
			
			// The Initial option runs SetControlState once right away, so OK starts disabled for
			// an empty path; SetControlState does not null-check DialogHost, so a host must exist
			// when LoadView runs.
			ObservingHandler.StartObserving(this, "keyfilePath", NSKeyValueObservingOptions.Initial, this.SetControlState);
			
			return uiGrid;
		}

		private void CreateCommandLine(object sender, EventArgs e)
		{
			// Suggests keyfile.bin as the file name; isReadMode is used only here, passed inverted
			// as one of the panel's arguments.
			Kernel.UIService.ShowSavePanel(FilterConsts.BIN_FILTER, "keyfile.bin", false, (!this.isReadMode), result =>
			{
				this.KeyfilePath = result ?? string.Empty;
			}, true);
		}

		private void SetControlState()
		{
			this.DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(this.KeyfilePath);
		}
	}
}
