/*
 * Edits the connection root's handbook settings: whether a custom template style is in use, the
 * template list and one style sheet. The style sheet is copied into a field when the view loads
 * and is written back to the root only in ViewWillDisappear, so sheet edits in between stay local
 * to the controller. A key-value observer on the template type keeps IsCustomTemplate in step with
 * the model, and Dispose removes it. The template and style sheet buttons open modal sheets and
 * apply their results according to the dialog result.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using AppKit;
	using Foundation;
	using Client;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Managers;

	public partial class ConnectionRootSettingsViewController : ConnectionModelViewController
    {
        public ConnectionRootSettingsViewController (IntPtr handle) : base (handle)
        {
		}

		[Export("initWithCoder:")]
		public ConnectionRootSettingsViewController (NSCoder coder) : base (coder)
		{
		}

		public ConnectionRootSettingsViewController () : base ("ConnectionRootSettingsViewController")
		{
		}

		[Export("showDocumentation")]
		public bool ShowDocumentation => Kernel.DataSourceService.DataSource.Handbook.IsSupported;

		public new ConnectionRootSettingsView View => (ConnectionRootSettingsView)base.View;

		/// <summary>
		/// Working copy of the root's single style sheet; null means no custom sheet.
		/// </summary>
		HandbookStyleSheet handbookStyleSheetType;
		bool isCustomTemplate = false;
		/// <summary>
		/// Records that the observer was added, so Dispose removes it only once and only if it was
		/// registered.
		/// </summary>
		bool isObservingTemplateType = false;

		[Export("isCustomTemplate")]
		public bool IsCustomTemplate
		{
			get => this.isCustomTemplate;

			set
			{
				// The change notifications let bindings on isCustomTemplate refresh when
				// SelectHTSTemplate updates the value.
				this.WillChangeValue("isCustomTemplate");
				this.isCustomTemplate = value;
				this.DidChangeValue("isCustomTemplate");
			}
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();


			// Only the first sheet is kept, because ViewWillDisappear writes back at most one.
			if (this.ConnectionModel.Connection.Root.HandbookStyleSheets != null && this.ConnectionModel.Connection.Root.HandbookStyleSheets.Length > 0)
			{
				this.handbookStyleSheetType = this.ConnectionModel.Connection.Root.HandbookStyleSheets[0];
            }
			
			this.AddObserver(this, new NSString("ConnectionModel.Connection.Root.HandbookTemplateType"), NSKeyValueObservingOptions.New, IntPtr.Zero);
			this.isObservingTemplateType = true;

			// Sets the flag once at load, since the observer is registered without the Initial
			// option.
			this.SelectHTSTemplate();
		}

		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if (keyPath == "ConnectionModel.Connection.Root.HandbookTemplateType")
			{
				this.SelectHTSTemplate();
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Removing an observer that was never added raises an exception in Cocoa, hence the
			// flag check.
			if (disposing && this.isObservingTemplateType)
			{
				this.RemoveObserver(this, new NSString("ConnectionModel.Connection.Root.HandbookTemplateType"));
				this.isObservingTemplateType = false;
			}

			base.Dispose(disposing);
		}

		public override void ViewWillDisappear()
		{
			// This is where sheet edits reach the model: a null working copy clears the root's
			// sheets, and otherwise the root gets a one-element array.
			if (this.handbookStyleSheetType == null)
			{
				this.ConnectionModel.Connection.Root.HandbookStyleSheets = null;
            }
			else
			{
				this.ConnectionModel.Connection.Root.HandbookStyleSheets = new HandbookStyleSheet[] { this.handbookStyleSheetType };
            }
		}

		void SelectHTSTemplate()
        {
			this.IsCustomTemplate = (this.ConnectionModel.Connection.Root.HandbookTemplateType == HandbookTemplateType.CustomStyle);
		}

		[Action("butManageTemplatesClick:")]
		void butStyleSheetTemplateClick(NSObject sender)
		{
			ConnectionHandbookTemplatesViewController handbookTemplates = new ConnectionHandbookTemplatesViewController(this.ConnectionModel.Connection.Root.HandbookTemplates);

			var dr = DialogHelper.RunSheetForController(handbookTemplates);

			if (dr != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			// An empty result is stored as null rather than as an empty array.
			if (handbookTemplates.Templates.Length == 0)
			{
				this.ConnectionModel.Connection.Root.HandbookTemplates = null;
			}
			else
			{
				this.ConnectionModel.Connection.Root.HandbookTemplates = handbookTemplates.Templates;
			}

			// The wrapper copy on the model is refreshed as well, so views bound to it show the
			// new list.
			this.ConnectionModel.Root.HandbookTemplates = handbookTemplates.TemplatesMacWrapper;
		}

		[Action("butStyleSheetClick:")]
		void windowsEditorHandbookStyleSheetButClick(NSObject sender)
		{
			// A missing sheet opens the editor with empty text.
			var iStyleSheetEditorViewController = new StyleSheetEditorViewController(this.handbookStyleSheetType?.Data ?? String.Empty);


			var dr = DialogHelper.RunSheetForController(iStyleSheetEditorViewController);

			if (dr == System.Windows.Forms.DialogResult.OK)
			{
				if (this.handbookStyleSheetType == null)
				{
					// The first OK with no existing sheet creates one named "Root style".
					this.handbookStyleSheetType = new HandbookStyleSheet();
					this.handbookStyleSheetType.Name = "Root style";
				}

				this.handbookStyleSheetType.Data = iStyleSheetEditorViewController.Data;
			}


			// No comes from the editor's default style sheet button and drops the custom sheet.
			// Any other result leaves it unchanged.
			if (dr == System.Windows.Forms.DialogResult.No)
			{
				this.handbookStyleSheetType = null;
            }
		}
	}
}
