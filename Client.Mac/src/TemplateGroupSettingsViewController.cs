/*
 * Backs a dialog that edits a connection's template name. The constructor copies the template's
 * current name into the exported templateName property, and the OK button's enabled state is bound
 * to that property through a value transformer. OnBeforeOKClick writes the edited value back to
 * the connection once base validation passes, so the connection is not modified before then.
 */
using System;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TemplateGroupSettingsView")]
	public class TemplateGroupSettingsView : BaseView
	{
		public TemplateGroupSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public TemplateGroupSettingsView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}

	[Register("TemplateGroupSettingsViewController")]
	public class TemplateGroupSettingsViewController : BaseViewController
	{
		private readonly Connection _connection;

		public TemplateGroupSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public TemplateGroupSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public TemplateGroupSettingsViewController(Connection template) : base("TemplateGroupSettingsView",
			NSBundle.MainBundle)
		{
			this._connection = template;
			// A null template leaves the name null instead of throwing here.
			this._templateName = template?.TemplateName;
		}
		//
		// This method is called to initialize our controller after all our UI
		// Outlets has been initialized
		//
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = ImageResources.RibbonTemplateLarge;

			hvHeaderView.Title = UIResources.FrmTemplateGroupSettings_WizardTitle;

			// Without a dialog host, no binding is made and the OK button is not gated by the
			// name.
			if (this.DialogHost != null)
			{
				this.DialogHost.OKButton.Bind(new NSString("enabled"), this, "templateName",
					NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}
		}

		[Outlet]
		HeaderView hvHeaderView { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}
		private string _templateName;

		[Export("templateName")]
		string TemplateName
		{
			get { return _templateName; }
			// The setter brackets the change with key-value notifications so the OK button binding
			// sees each new value.
			set
			{
				WillChangeValue("templateName");
				_templateName = value;
				DidChangeValue("templateName");
			}
		}

		public TemplateGroupSettingsView View
		{
			get { return (TemplateGroupSettingsView) base.View; }
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// This is the only place the connection's template name is changed.
			this._connection.TemplateName = this.TemplateName;

			return true;
		}
	}
}
