/*
 * A dialog that either picks an existing data source file or names a new one. The constructor's
 * file names are wrapped in key-value-coding objects and added to an array controller that feeds
 * the table. Double-clicking a row, or OK with a row selected, copies the first selected name into
 * SelectedFiles and closes the dialog. Alternatively, a text field and Create button supplied to
 * the dialog host set SelectedFiles from the typed name, with ".json" appended when needed.
 * Release detaches the table's double-click handler.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.DotNet;

namespace Client
{
    [Register("SelectDataSourceFileViewController")]
    public class SelectDataSourceFileViewController : BaseViewController
    {
        public SelectDataSourceFileViewController(IntPtr handle) : base(handle)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        [Export("initWithCoder:")]
        public SelectDataSourceFileViewController(NSCoder coder) : base(coder)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

		/// <summary>
		/// Only stores the list; the table is filled in AwakeFromNib, after the outlets are
		/// connected.
		/// </summary>
		public SelectDataSourceFileViewController(List<string> files) : base("SelectDataSourceFileView", NSBundle.MainBundle)
		{
			dsFiles = files;
		}

        private string _newDataSourceName;
        private string _selectedFile;
        [Outlet]
        private NSArrayController acDataSources { get; set; }
        [Outlet]
        private HeaderView hvHeader { get; set; }
        [Outlet]
        private NSTableView tvList { get; set; }
        private List<string> dsFiles = new List<string>();

		/// <summary>
		/// This key-value-coding property is the target of the text field binding, so its setter
		/// must keep the will/did notifications.
		/// </summary>
		[Export("newDataSourceName")]
        private string NewDataSourceName
        {
	        get => _newDataSourceName;
	        set
	        {
				WillChangeValue("newDataSourceName");
		        _newDataSourceName = value;
				DidChangeValue("newDataSourceName");
			}
        }

        /// <summary>
        /// These controls are built in code rather than in the nib, and are handed to the dialog
        /// host through AdditionalDialogControls.
        /// </summary>
        readonly NSButton _btnCreate = new NSButton();
        readonly NSTextField _tbNewDataSourceDisplayName = new NSTextField();

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            
            hvHeader.Title = UIResources.lblDaldevelOnlineDrive;
            hvHeader.Image = ImageResources.RibbonCloudEditAccountLarge;

            _btnCreate.Title = UIResources.butCreate;
            _btnCreate.BezelStyle = NSBezelStyle.Rounded;
            _btnCreate.Bordered = true;
            _btnCreate.Font = NSFont.SystemFontOfSize(13);

            _btnCreate.SetButtonType(NSButtonType.MomentaryPushIn);
            _btnCreate.Activated += (sender, e) =>
            {
                // A blank or whitespace-only name is ignored, and the dialog stays open.
                if (!String.IsNullOrWhiteSpace(NewDataSourceName))
                {
                    // For example, typing "Work" yields "Work.json".
                    _selectedFile = GetDataSourceName(NewDataSourceName);
                    DialogHost.Close(DialogResult.OK);
                }
            };

            _tbNewDataSourceDisplayName.Frame = new CoreGraphics.CGRect(_tbNewDataSourceDisplayName.Frame.X, _tbNewDataSourceDisplayName.Frame.Y, 200, 22);
            // ContinuouslyUpdatesValue pushes every keystroke into NewDataSourceName, so Create
            // sees the current text even while the field is still being edited.
            _tbNewDataSourceDisplayName.Bind("value", this, "newDataSourceName", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });

            tvList.DoubleClick += SelectFile;

            // Each name is wrapped in a DS so the array controller can expose it through the
            // "name" key.
            foreach (var item in dsFiles)
            {
                DS ds = new DS(item);
                acDataSources.AddObject(ds);
            }
        }

        public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] { _tbNewDataSourceDisplayName, _btnCreate };


        /// <summary>
        /// Only the first selected object is used. With no selection it returns false and leaves
        /// SelectedFiles unchanged.
        /// </summary>
        public bool FileSelected()
        {
            if(acDataSources.SelectedObjects.Length == 0)
            {
                return false;
            }

            if(!(acDataSources.SelectedObjects[0] is DS file))
            {
                return false;
            }

            SelectedFiles = file.Name;
            return true;
        }

        public string SelectedFiles
        {
            get => _selectedFile;
            set => _selectedFile = value;
        }

        /// <summary>
        /// OK succeeds only if the base check passes and a table row is selected; the Create path
        /// does not go through here.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            return this.FileSelected();
        }

        public void SelectFile(object sender, EventArgs e)
        {
            if(this.FileSelected())
            {
                DialogHost.Close(DialogResult.OK);
            }
        }

        public new SelectDataSourceFileView View => (SelectDataSourceFileView)base.View;

        private string GetDataSourceName(string configName)
        {
			// The check ignores case, so "a.JSON" is kept as is, while "a" becomes "a.json".
			if (!configName.ToLowerInvariant().EndsWith(".json"))
				configName += ".json";
			return configName;
		}

		public override bool Release()
        {
            // The handler is detached only when the base release succeeds; otherwise the method
            // returns false early.
            if (!base.Release())
            {
                return false;
            }

            if (tvList != null)
            {
                // Removes the handler added in AwakeFromNib, so the table no longer calls
                // SelectFile after release.
                tvList.DoubleClick -= SelectFile;
            }

            return true;
        }

        private void ReleaseDesignerOutlets()
        {
            if (acDataSources != null)
            {
                acDataSources.Dispose();
                acDataSources = null;
            }

            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (tvList != null)
            {
                tvList.Dispose();
                tvList = null;
            }
        }

		/// <summary>
		/// A minimal NSObject wrapper that makes a file name available to bindings under the "name"
		/// key.
		/// </summary>
		class DS : NSObject
		{
			string name;
			public DS(string n)
			{ name = n; }
			[Export("name")]
			public string Name
			{
				get => name;
				set
				{
					WillChangeValue("name");
					name = value;
					DidChangeValue("name");
				}
			}
		}

	}
}
