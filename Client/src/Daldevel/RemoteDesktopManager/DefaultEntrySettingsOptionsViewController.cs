/*
 * Shows one row per connection type descriptor in a bound collection, marks the types that have no
 * default template, and lets the user edit or reset the default template of the selected type.
 * Descriptors arrive through the descriptor constructor, and they must be set before AwakeFromNib,
 * because LoadContent iterates them there. AwakeFromNib fills the header, routes double-clicks to
 * the add action, and builds the DefaultSettings model. The add and remove actions read the first
 * selected object from the array controller, call the template service and then update that
 * entry's HasDefaultString so its row shows the result.
 */
using System;

using AppKit;
using Foundation;
using System.Linq;
using System.Collections.Generic;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// View controller for Options window
	/// </summary>
	[Register("DefaultEntrySettingsOptionsViewController")]
	public class DefaultEntrySettingsOptionsViewController : BaseViewController
	{
        #region Private fields

        /// <summary>
        /// Marker text for rows whose type has no default template; it is built once and reused by
        /// LoadContent and by the remove action.
        /// </summary>
        private readonly string _noDefaultString = Constants.RedBox + UIResources.lblNoDefault + Constants.RedBoxEnd;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="handle">Object handle to bind</param>
        public DefaultEntrySettingsOptionsViewController(IntPtr handle)
			: base(handle)
		{

		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="coder">Object decoder from binder data transmission</param>
		[Export("initWithCoder:")]
		public DefaultEntrySettingsOptionsViewController(NSCoder coder)
			: base(coder)
		{

		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="descriptors">List of available connection descriptors</param>
        public DefaultEntrySettingsOptionsViewController(IConnectionTypeDescriptor[] descriptors)
            : base("DefaultEntrySettingsOptionsView", NSBundle.MainBundle)
		{
            this.Descriptors = descriptors;
        }

        #endregion

        #region "Default settings collection"

        /// <summary>
        /// Starts as an empty model so the binding has an object to observe before LoadContent
        /// fills it.
        /// </summary>
        SimpleArrayModel defaultSettings = new SimpleArrayModel();

        /// <summary>
        /// Array of default settings entries. Bound to the collection view
        /// </summary>
        [Export("defaultSettings")]
        public SimpleArrayModel DefaultSettings
        {
            get { return this.defaultSettings; }
            set
            {
                // The WillChangeValue and DidChangeValue calls bracket the swap so key-value
                // observers bound to "defaultSettings" refresh when the whole model is replaced;
                // the key must match the Export name above.
                WillChangeValue("defaultSettings");
                this.defaultSettings = value;
                DidChangeValue("defaultSettings");
            }
        }

        #endregion	

        #region Outlets

        [Outlet]
        private NSArrayController acDefaultEntries { get; set; }

        [Outlet]
        private DefaultSettingsCollection cvDefaultSettings { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        #endregion

        /// <summary>
        /// List of available connection descriptors
        /// </summary>
        public IConnectionTypeDescriptor[] Descriptors { get; private set; }

        /// <summary>
        /// Main view
        /// </summary>
        new public DefaultEntrySettingsOptionsView View
        {
            get { return (DefaultEntrySettingsOptionsView)base.View; }
        }        

        #region Methods

        /// <summary>
        /// Initializing 
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.FrmDefaultEntrySettingsOptions_WizardTitle;
            this.headerView.Image = ImageResources.RibbonTemplateLarge;

            // A double-click passes a null sender, which BtnAddClick ignores, so it edits the
            // currently selected entry just as the add button does.
            cvDefaultSettings.OnDoubleClick += (s, e) => BtnAddClick(null);
            
            this.LoadContent();

            // Each add or remove goes straight to the template service, so there is nothing to
            // cancel and the dialog shows only a close button.
            if (this.DialogHost != null)
            {
                this.DialogHost.CancelButton.Hidden = true;
                this.DialogHost.OKButton.Title = UIResources.butClose;
            }
        }

        /// <summary>
        /// Loads content in the default settings collection view
        /// </summary>
        private void LoadContent()
        {
            List<DefaultSettingsEntryModel> items = new List<DefaultSettingsEntryModel>();

            foreach (IConnectionTypeDescriptor descriptor in this.Descriptors)
            {
                DefaultSettingsEntryModel entry = new DefaultSettingsEntryModel(descriptor)
                {
                    Image = (NSImage)descriptor.DefaultLargeImage
                };

                // Only types without a default template get the marker; the others keep the
                // model's own HasDefaultString.
                if (!Kernel.TemplateService.HasDefaultTypeTemplate(descriptor.TypeID))
                {
                    entry.HasDefaultString = this._noDefaultString;
                }

                items.Add(entry);
            }

            // Clearing before inserting makes a second call replace the rows instead of appending
            // duplicates.
            this.DefaultSettings.RemoveAllObjects();
            this.DefaultSettings.InsertObjects(items.ToArray());
        }

        /// <summary>
        /// Action associated to the add button
        /// </summary>
        /// <param name="sender">Object that triggered the event</param>
        [Action("btnAddClick:")]
        void BtnAddClick(NSObject sender)
        {
            // Only the first selected entry is used; with an empty selection, or an object of
            // another type, the action does nothing.
            var entry = this.acDefaultEntries.SelectedObjects.FirstOrDefault() as DefaultSettingsEntryModel;

            if (entry == null)
                return;

            // The marker is cleared only when the edit call returns true, so a false result leaves
            // the row as it was.
            if (Kernel.TemplateService.EditDefaultTypeTemplate(entry.TypeID))
            {
                entry.HasDefaultString = string.Empty;
            }
        }

        /// <summary>
        /// Action associated to the remove button
        /// </summary>
        /// <param name="sender">Object that triggered the event</param>
        [Action("btnRemoveClick:")]
        void BtnRemoveClick(NSObject sender)
        {
            var entry = this.acDefaultEntries.SelectedObjects.FirstOrDefault() as DefaultSettingsEntryModel;

            if (entry == null)
                return;

            // The reset result is not checked, so the marker is shown again right after the call.
            Kernel.TemplateService.ResetDefaultTypeTemplate(entry.TypeID);
            entry.HasDefaultString = this._noDefaultString;
        }

        /// <summary>
        /// Free resources
        /// </summary>
        private void ReleaseDesignerOutlets() 
		{
			// Each outlet is set to null after disposal, so a second call skips the ones already
			// released.
			if (headerView != null) 
			{
				headerView.Dispose();
				headerView = null;
			}


			if (acDefaultEntries != null) {
				acDefaultEntries.Dispose ();
				acDefaultEntries = null;
			}

			if (cvDefaultSettings != null) {
				cvDefaultSettings.Dispose ();
				cvDefaultSettings = null;
			}
		}

		#endregion
	}
}
