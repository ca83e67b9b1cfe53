/*
 * Drives a dialog page that names a group created from a template. It fills the header, and it
 * holds the group name and template name as key-value observable properties. When the page is
 * hosted in a dialog, it binds the OK button's enabled state to the group name through a value
 * transformer.
 */
using System;
using AppKit;
using Client;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AddFromTemplateGroupViewController")]
	public class AddFromTemplateGroupViewController : BaseViewController
	{
		private readonly string _templateName;
		private string _groupName;
		
		public AddFromTemplateGroupViewController (IntPtr handle) : base (handle)
		{
		}
		
		[Export("initWithCoder:")]
		public AddFromTemplateGroupViewController (NSCoder coder) : base (coder)
		{
		}
		
		public AddFromTemplateGroupViewController(string templateName, string oldGroup) : base("AddFromTemplateGroupView", NSBundle.MainBundle)
		{
			this._templateName = templateName;
			// Goes through the setter rather than the field so the will/did change notifications
			// fire and observers of groupName stay in step.
			this.GroupName = oldGroup;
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
		
		[Export("groupName")]
		public string GroupName
		{
			get 
			{ 
				return this._groupName; 
			}
			private set
			{
				// These bracketing notifications let the OK button binding re-evaluate whenever
				// the name changes.
				this.WillChangeValue("groupName");
				this._groupName = value;
				this.DidChangeValue("groupName");
			}
		}
		
		public new AddFromTemplateGroupView View => (AddFromTemplateGroupView) base.View;
		
		[Export("templateName")]
		private string TemplateName => this._templateName;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			this.hvHeaderView.Image = ImageResources.RibbonGroupLarge;
			this.hvHeaderView.Title = UIResources.FrmNewGroupName_WizardTitle;

			// Without a dialog host no binding is made, so this controller leaves the OK button's
			// state alone.
			if (this.DialogHost != null)
			{
				this.DialogHost.OKButton.Bind(
					new NSString("enabled"),
					this,
					new NSString("groupName"),
					NSDictionary.FromObjectAndKey(
						new IsNotNullNorEmptyNorWhitespacesTransformer(),
						AppkitConstants.NSValueTransformerBindingOption));
			}

		}
		
	}
}
