/*
 * Controller for the offline cache diagnostic dialog, with buttons to analyse the cache, clear the
 * output and delete the cache. Analysis and deletion write their results through WriteOutput. The
 * text appears in Output, which is exposed to Cocoa bindings. DataSource must be assigned before
 * any button is used, because every action except clearing reads its OfflineEngine.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DiagnoseMCDFOfflineCacheViewController")]
    public partial class DiagnoseMCDFOfflineCacheViewController : BaseViewController
    {
        /// <summary>
        /// Backing store for Output. It changes only through the property setter, so bound views
        /// are always notified.
        /// </summary>
        private string _output;

        public DiagnoseMCDFOfflineCacheViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public DiagnoseMCDFOfflineCacheViewController(NSCoder coder) : base(coder)
        {

        }

        public DiagnoseMCDFOfflineCacheViewController() : base("DiagnoseMCDFOfflineCacheViewController", NSBundle.MainBundle)
        {

        }
        #region Outlets

        [Outlet]
        private HeaderView hvHeader { get; set; }

        [Outlet]
        private NSScrollView svOutput { get; set; }

        #endregion

        #region Actions
        [Action("butAnalyseClick:")]
        private void ButAnalyseClick(NSObject sender)
        {
            // WriteOutput is handed to the engine as a callback, so the analysis writes its
            // results into the same output as the other actions.
            DataSource.OfflineEngine.PerformCacheAnalysis(WriteOutput);
        }

        [Action("butClearOutputClick:")]
        private void ButClearOutputClick(NSObject sender)
        {
            // Uses the Output setter rather than the field, so the bound text view receives the
            // change and empties.
            Output = string.Empty;
        }

        [Action("butDeleteClick:")]
        private void ButDeleteClick(NSObject sender)
        {
            // The prompt names the engine's cache file. Deletion runs only when the user confirms;
            // declining does nothing and writes no output.
            if (UIManager.ShowConfirmationMessage(string.Format(MsgResources.AreYouSureYouWantToDeleteTheCacheFile, DataSource.OfflineEngine.OfflineFileName)))
            {
                ActionManager.ClearOfflineCache(DataSource, WriteOutput);
            }
        }

        #endregion

        #region Methods
        private void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }
            if (svOutput != null)
            {
                svOutput.Dispose();
                svOutput = null;
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Must be set by the caller before the dialog is shown. A null value throws as soon as
        /// Analyse or Delete is clicked.
        /// </summary>
        public BaseConnectionDataSource DataSource { get; set; }

        #endregion

        #region Bindable Properties

        /// <summary>
        /// Exported constant that bindings can read. It is always false, so the bound output stays
        /// read-only.
        /// </summary>
        [Export("editable")]
        public bool Editable => false;

        [Export("output")]
        public string Output { get => _output;
            set
            {
                // The change notifications bracket the assignment so Cocoa bindings observing
                // "output" refresh the bound view. Setting the field directly would leave the view
                // stale.
                WillChangeValue("output");
                _output = value;
                DidChangeValue("output");
            }
        }

        #endregion

        public new DiagnoseMCDFOfflineCacheView View => (DiagnoseMCDFOfflineCacheView)base.View;

        #region Events
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Header image and title are set here because outlets are connected only once the nib
            // has loaded.
            hvHeader.Image = ImageResources.RibbonCleanUpLogsLarge;
            hvHeader.Title = UIResources.FrmDiagnoseMCDFOfflineCache_WizardTitle;

            // DialogHost is null when the controller is not shown in a dialog. When it is set, the
            // dialog keeps a single Close button.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.butClose;
                DialogHost.CancelButton.Hidden = true;
            }
        }
        #endregion
    }
}
