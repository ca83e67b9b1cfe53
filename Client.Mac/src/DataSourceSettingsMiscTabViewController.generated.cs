/*
 * Settings tab that edits a data source's default tags. Tags are picked in a keyword dialog and
 * never typed into the field. The chosen keywords are joined into one string and written through a
 * key-value-observed property straight into DataSourceSettingsModel.DefaultTags, so the field
 * bound to that key can refresh.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;

	using System.CodeDom.Compiler;

	using System.Windows.Forms;

	using Foundation;

	using AppKit;

	using Client;

	using Daldevel.RemoteDesktopManager.Properties;

	using System.Linq;

	[Register ("DataSourceSettingsMiscTabViewController")]
	public partial class DataSourceSettingsMiscTabViewController : BgalvoTecSourceSettingsViewController
	{
		public DataSourceSettingsMiscTabViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DataSourceSettingsMiscTabViewController (NSCoder coder) : base (coder)
		{
		}

		public DataSourceSettingsMiscTabViewController () : base (nameof(DataSourceSettingsMiscTabViewController), NSBundle.MainBundle)
		{
		}

		public new DataSourceSettingsMiscTabView View {
			get { return (DataSourceSettingsMiscTabView)base.View; }
		}

		/// <summary>
		/// Exported to key-value coding under "dataSourceTagsList". It has no backing field: it
		/// reads and writes DataSourceSettingsModel.DefaultTags directly.
		/// </summary>
		[Export ("dataSourceTagsList")]
		private string DataSourceTagsList {
			get {
				return DataSourceSettingsModel.DefaultTags;
			}

			set {
				this.WillChangeValue ("dataSourceTagsList");
				// The field is made editable only while the model value is assigned, then returned
				// to read-only.
				txtTagsList.Editable = true;
				DataSourceSettingsModel.DefaultTags = value;
				txtTagsList.Editable = false; 
				this.DidChangeValue ("dataSourceTagsList");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Read-only from the start, so the tags change only through the add-keyword dialog.
			txtTagsList.Editable = false; 
		}

		[Action ("butAddKeyWord_Click:")]
		private void ButAddKeyWord_Click (NSObject sender){
			using (var frm = new AddKeywordViewController(DataSourceTagsList, true))
			{
				if (DialogHelper.RunSheetForController(frm) != DialogResult.OK)
					return;

				var res = string.Empty;

				// Keywords that contain the separator are wrapped in it, with an extra trailing
				// separator. With separator S, picking "a" and then "xSy" builds "aS" + "SxSySS".
				foreach (var keyword in frm.Keywords.Where(keyword => keyword.Selected))
				{
					if (keyword.Text.Contains(RemoteConstants.Separator))
						res += RemoteConstants.Separator + keyword.Text + RemoteConstants.Separator + RemoteConstants.Separator;
					else
						res += keyword.Text + RemoteConstants.Separator;
				}
				
				// TrimEnd() with no arguments removes only trailing whitespace, not other
				// separator characters.
				res = res.TrimEnd();

				DataSourceTagsList = res;
			}
		}

	}
}
