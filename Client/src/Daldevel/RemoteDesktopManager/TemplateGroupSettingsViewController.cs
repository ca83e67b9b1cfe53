/*
 * Backs a dialog page that edits a connection template's name. The name is copied from the
 * template at construction and exposed as an observable key. That key is bound to the OK button's
 * enabled state. The name is written back to the template only when OK is accepted.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using AppKit;
	using Client;
	using Foundation;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Properties;
	using Daldevel.RemoteDesktopManager.Business;
	
	[Register("TemplateGroupSettingsViewController")]
	public class TemplateGroupSettingsViewController : BaseViewController
	{
		private string _templateName;
		private readonly Connection _template;
		
		public TemplateGroupSettingsViewController (IntPtr handle) : base (handle)
		{
		}
		
		[Export("initWithCoder:")]
		public TemplateGroupSettingsViewController (NSCoder coder) : base (coder)
		{
		}
		
		public TemplateGroupSettingsViewController(Connection template) : base("TemplateGroupSettingsView", NSBundle.MainBundle)
		{
			this._template = template;
			// The null-conditional read leaves the name null when no template is given.
			this._templateName = template?.TemplateName;
		}
		
		[Outlet]
		private HeaderView hvHeaderView { get; set; }
		
		private void ReleaseDesignerOutlets()
		{
			if (this.hvHeaderView != null)
			{
				this.hvHeaderView.Dispose();
				this.hvHeaderView = null;
			}
		}
		
		public new TemplateGroupSettingsView View => (TemplateGroupSettingsView) base.View;
		
		[Export("templateName")]
		private string TemplateName
		{
			get
			{
				return this._templateName;
			}
			set
			{
				// The property is exported with its setter, so native key-value coding can change
				// it, and these notifications let the OK button binding follow each edit.
				this.WillChangeValue("templateName");
				this._templateName = value;
				this.DidChangeValue("templateName");
			}
		}
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			this.hvHeaderView.Image = ImageResources.RibbonTemplateLarge;
			this.hvHeaderView.Title = UIResources.FrmTemplateGroupSettings_WizardTitle;

			if (this.DialogHost != null)
			{
				this.DialogHost.OKButton.Bind(
					new NSString("enabled"),
					this,
					new NSString("templateName"),
					NSDictionary.FromObjectAndKey(
						new IsNotNullNorEmptyTransformer(),
						AppkitConstants.NSValueTransformerBindingOption));
			}

		}
		
		public override bool OnBeforeOKClick()
		{
			// A veto from the base class stops the write-back below, leaving the template
			// unchanged.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}
			
			// Copies the edited name onto the template object passed to the constructor.
			this._template.TemplateName = this.TemplateName;
			
			return true;
		}
		
	}
}
