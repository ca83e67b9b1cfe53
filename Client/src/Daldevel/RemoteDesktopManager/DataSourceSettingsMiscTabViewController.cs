/*
 * Misc tab of the data source settings, which shows the default tags as read-only text. The only
 * way to change them is the add-keyword sheet. The keywords picked there are joined into one
 * string and written to DataSourceSettingsModel.DefaultTags through a property exported for
 * key-value observing.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsMiscTabViewController")]
    public class DataSourceSettingsMiscTabViewController : BgalvoTecSourceSettingsViewController
    {
        #region Constructors

        public DataSourceSettingsMiscTabViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceSettingsMiscTabViewController(NSCoder coder) : base(coder)
        {
        }

        public DataSourceSettingsMiscTabViewController() : base("DataSourceSettingsMiscTabViewController", NSBundle.MainBundle)
        {

        }

        #endregion Constructors

        public new DataSourceSettingsMiscTabView View
        {
            get
            {
                return (DataSourceSettingsMiscTabView)base.View;
            }
        }

        /// <summary>
        /// Exported under the key dataSourceTagsList so Cocoa can observe it. It has no backing
        /// field here: reads and writes go straight to DataSourceSettingsModel.DefaultTags.
        /// </summary>
        [Export("dataSourceTagsList")]
        private String DataSourceTagsList
        {
            get
            {
                return DataSourceSettingsModel.DefaultTags;
            }
            set
            {
                // The will/did change pair around the write notifies observers of
                // dataSourceTagsList. The field is made editable only for the write and then
                // locked again, so it stays read-only, as AwakeFromNib leaves it.
                WillChangeValue("dataSourceTagsList");
                txtTagsList.Editable = true;
                DataSourceSettingsModel.DefaultTags = value;
                txtTagsList.Editable = false;
                DidChangeValue("dataSourceTagsList");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            txtTagsList.Editable = false;
        }

        [Outlet]
        AppKit.NSTextField txtTagsList { get; set; }

        [Action("butAddKeyWord_Click:")]
        void butAddKeyWord_Click(Foundation.NSObject sender)
        {
            // The sheet starts from the current tags, and the using block disposes the controller
            // after it closes, whatever the result. Any result other than OK leaves the tags
            // unchanged.
            using (var view = new AddKeywordViewController(DataSourceTagsList, true))
            {
                var dialogOK = DialogHelper.RunSheetForController(view) == System.Windows.Forms.DialogResult.OK;
                if (!dialogOK)
                    return;

                String keyWords = String.Empty;

                // Only selected keywords are joined, separated by spaces, the form the model
                // splits into tags. A keyword that itself contains a space is wrapped in double
                // quotes so it stays one tag. For example, a and b c give a "b c"
                foreach (var keyword in view.Keywords)
                {
                    if (keyword.Selected)
                    {
                        if (keyword.Text.Contains(" "))
                            keyWords += String.Format("\"{0}\"", keyword.Text) + " ";
                        else
                            keyWords += keyword.Text + " ";
                    }
                }

                // TrimEnd drops the space after the last keyword. With nothing selected the string
                // stays empty and the tags are cleared.
                keyWords = keyWords.TrimEnd();
                DataSourceTagsList = keyWords;
            }
        }

        void ReleaseDesignerOutlets()
        {
            // Disposes the outlet and sets it to null, so a second call skips it.
            if (txtTagsList != null)
            {
                txtTagsList.Dispose();
                txtTagsList = null;
            }
        }
    }
}
