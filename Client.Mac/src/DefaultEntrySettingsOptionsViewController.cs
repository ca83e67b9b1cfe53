/*
 * Lets the user manage one default template per connection type. Initialize turns each descriptor
 * given to the descriptor constructor into a DefaultSettingsEntryModel and refills the exported
 * DefaultSettings array. The add and remove actions, and a double-click in the collection, act on
 * the first selected entry of the array controller through Kernel.TemplateService and then update
 * that entry's caption to match. AwakeFromNib sets up the header, the double-click handler and the
 * dialog buttons, then loads the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.IconLibrary;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DefaultEntrySettingsOptionsViewController")]
    public class DefaultEntrySettingsOptionsViewController : BaseViewController
    {
        [Outlet] NSArrayController acDefaultEntries { get; set; }
        [Outlet] DefaultSettingsCollection cvDefaultSettings { get; set; }
        [Outlet] HeaderView headerView { get; set; }

        /// <summary>
        /// Exported under the key defaultSettings; the setter wraps the assignment in
        /// WillChangeValue and DidChangeValue so key-value observers see a replaced array.
        /// </summary>
        [Export("defaultSettings")]
        public SimpleArrayModel DefaultSettings
        {
            get { return _defaultSettings; }
            set
            {
                WillChangeValue("defaultSettings");
                _defaultSettings = value;
                DidChangeValue("defaultSettings");
            }
        }

        /// <summary>
        /// Starts as an empty model so Initialize can clear and fill it without a null check.
        /// </summary>
        private SimpleArrayModel _defaultSettings = new SimpleArrayModel();

        public IConnectionTypeDescriptor[] Descriptors { get; private set; }
        #region Captions
       
        /// <summary>
        /// Caption shown on entries whose type has no default template; a successful add clears it
        /// and the remove action puts it back.
        /// </summary>
        readonly string HasDefaultString = "- " + UIResources.lblNoDefault + " -";
        #endregion

        public DefaultEntrySettingsOptionsViewController(IntPtr handle) : base(handle)
        {            
        }

        [Export("initWithCoder:")]
        public DefaultEntrySettingsOptionsViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Only constructor that sets Descriptors; the handle and coder constructors leave it null,
        /// and Initialize enumerates it when the nib awakes.
        /// </summary>
        public DefaultEntrySettingsOptionsViewController(IConnectionTypeDescriptor[] descriptors) : base("DefaultEntrySettingsOptionsView", NSBundle.MainBundle)
        {
            Descriptors = descriptors;
        }

        #region Boilerplate
        public new DefaultEntrySettingsOptionsView View
        {
            get { return (DefaultEntrySettingsOptionsView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = UIResources.FrmDefaultEntrySettingsOptions_WizardTitle;
            headerView.Image = ImageResources.RibbonTemplateLarge;
            // A double-click behaves like the add button, passing null as the sender.
            cvDefaultSettings.OnDoubleClick += (sender, eventArgs) => btnAddClick(null);

            Initialize();

            // Only when hosted in a dialog: Cancel is hidden and OK is retitled to close.
            if (DialogHost != null)
            {
                DialogHost.CancelButton.Hidden = true;     
                DialogHost.OKButton.Title = UIResources.butClose;                    
            }
        }
        #endregion

        private void Initialize()
        {
            var list = new List<DefaultSettingsEntryModel>();

            foreach (IConnectionTypeDescriptor descriptor in Descriptors)
            {
                var entry = new DefaultSettingsEntryModel(descriptor);         

                entry.Image = descriptor.DefaultLargeImage.ToNSImage();

                // Types without a default template get the caption; the others keep whatever value
                // the model starts with.
                if (!Kernel.TemplateService.HasDefaultTypeTemplate(descriptor.TypeID))
                {
                    entry.HasDefaultString = HasDefaultString;
                }

                list.Add(entry);
            }

            // Clearing before inserting means a second Initialize call rebuilds the list rather
            // than appending duplicates.
            DefaultSettings.RemoveAllObjects();
            DefaultSettings.InsertObjects(list.ToArray());
        }

        [Action("btnAddClick:")]
        void btnAddClick(NSObject obj)
        {
            // Only the first selected entry is used; with no selection, or a selected object of
            // another type, the action does nothing.
            var defaultEntry = acDefaultEntries.SelectedObjects.FirstOrDefault() as DefaultSettingsEntryModel;
            if (defaultEntry == null)
                return;

            // The caption is cleared only when the edit returns true; otherwise the entry keeps
            // its current caption.
            var result = Kernel.TemplateService.EditDefaultTypeTemplate(defaultEntry.TypeID, null);
            if (result)
            {
                defaultEntry.HasDefaultString = string.Empty;
            }
        }

        [Action("btnRemoveClick:")]
        void btnRemoveClick(NSObject obj)
        {
            var defaultEntry = acDefaultEntries.SelectedObjects.FirstOrDefault() as DefaultSettingsEntryModel;
            
            if (defaultEntry == null)
                return;

            // The caption is set back after the reset call without checking any result.
            Kernel.TemplateService.ResetDefaultTypeTemplate(defaultEntry.TypeID);
            defaultEntry.HasDefaultString = HasDefaultString;
        }

        /// <summary>
        /// Disposes each outlet that is set and nulls it, so a repeated call skips outlets already
        /// released.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (acDefaultEntries != null)
            {
                acDefaultEntries.Dispose();
                acDefaultEntries = null;
            }

            if (cvDefaultSettings != null)
            {
                cvDefaultSettings.Dispose();
                cvDefaultSettings = null;
            }
        }
    }
}
