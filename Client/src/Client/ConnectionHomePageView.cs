/*
 * Shows a connection's home page URL in a one-row grid with a label, a text field bound to the
 * connection's metadata URL, and a button that opens that URL in a browser. AwakeFromNib builds
 * the grid and pins it to the view, and the button handler reads the same bound URL property.
 */
using Foundation;
using AppKit;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Images;
using System;
using Client.Scaffolds;

namespace Client
{
	[Register("ConnectionHomePageView")]
	public partial class ConnectionHomePageView : BaseView
	{
		public ConnectionHomePageView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ConnectionHomePageView(NSCoder coder) : base (coder)
		{}
	}

	[Register ("ConnectionHomePageViewController")]
	public class ConnectionHomePageViewController : ConnectionModelViewController
	{
		public ConnectionHomePageViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ConnectionHomePageViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Loads the page template that EmbedManager provides for the Home page name.
		/// </summary>
		public ConnectionHomePageViewController () : base (EmbedManager.Instance.GetConnectionPageTemplate(PageNames.Home))
		{

		}

		/// <summary>
		/// Casts the base view, so it throws InvalidCastException if the nib's root view is of
		/// another type.
		/// </summary>
		public new ConnectionHomePageView View => (ConnectionHomePageView) base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			var gridView = CreateHomePageGridView ().GetView();

			this.View.AddSubview(gridView);

			// Each edge is set equal to the matching edge of the host view with multiplier 1 and
			// offset 0, so the grid fills the view and resizes with it.
			this.View.AddConstraints(new[] {
				NSLayoutConstraint.Create(gridView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Left, 1f, 0f),  		 //Left
				NSLayoutConstraint.Create(gridView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Top, 1f, 0f),  //Top
				NSLayoutConstraint.Create(gridView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Right, 1f, 0f),  	 //Right
				NSLayoutConstraint.Create(gridView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Bottom, 1f, 0f)   //Bottom
			});
		}

		private UIGrid CreateHomePageGridView()
		{
			UIGrid grid = new UIGrid ("HomePageGridView");;
			// The grid has one box with a single row of height 32 that holds all three cells.
			UIRow line = grid.CreateBox().CreateRow(32);     

			UILabelCell labelCell = new UILabelCell(UIResources.lblHomePage, 200, true);
			line.AddCell(labelCell);

			UITextFieldCell txtCell = new UITextFieldCell(200);
			// ContinuouslyUpdatesValue writes ServerHomePageUrl on every keystroke, so the button
			// reads the current text even before editing ends.
			txtCell.NativeTextField.Bind("value", ConnectionModel.MetaInformation, nameof(ConnectionModel.MetaInformation.ServerHomePageUrl),new NSObjectExtensions.BindingOptions() {ContinuouslyUpdatesValue = true});
			txtCell.RightPadding = 0;
			line.AddCell(txtCell);

			UIButtonCell btn = new UIButtonCell(Resources.NavWebTemplate, true);
			btn.Activated += UrlHomeText_Click;
			btn.RightPadding = 1;
			line.AddCell(btn);

			return grid;
		}


		private void UrlHomeText_Click(object sender, EventArgs e)
		{
			// Variables in the stored URL are expanded against the current connection before the
			// browser opens it.
			var val = VariableManager.ReplaceVariables(ConnectionModel.MetaInformation.ServerHomePageUrl, ConnectionModel.Connection);

			var result = WebBrowserService.OpenBrowser(val);
		}
	}
}
