/*
 * A dialog page that lists the data sources from OptionManager.Options.DataSourceList in an array
 * controller and lets the user pick one. AwakeFromNib sets the header, hides the Cancel button as
 * the constructor asked, enables OK only while something is selected, fills the list and selects
 * the first entry. When OK is clicked, OnBeforeOKClick first defers to the base check. It then
 * copies the selected model's DataSource into the DataSource property, where it can be read after
 * the dialog closes.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectDataSourceViewController")]
    public class SelectDataSourceViewController : BaseViewController
    {
        #region Fields

        #endregion

        #region Constructor
        public SelectDataSourceViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectDataSourceViewController(NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// The flag defaults to true and takes effect in AwakeFromNib. The handle and coder
        /// constructors leave it false, so Cancel stays visible.
        /// </summary>
        public SelectDataSourceViewController(bool hideCancelButton = true) : base("SelectDataSourceViewController", NSBundle.MainBundle)
        {
            _hideCancelButton = hideCancelButton;
        }
        #endregion

        #region Properties

        /// <summary>
        /// This is null until OK is clicked while a data source is selected.
        /// </summary>
        public BaseConnectionDataSource DataSource { get; private set; }

        #region View

        public new SelectDataSourceView View
        {
            get
            {
                return (SelectDataSourceView)base.View;
            }
        }
        #endregion        
        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Title = UIResources.FrmDataSourceSelection_WizardTitle;
            hvHeaderView.Image = ImageResources.RibbonDataSourcesLarge;

            // The flag chosen at construction is applied here, once the dialog host exists.
            DialogHost.CancelButton.Hidden = _hideCancelButton;

            // OK is enabled only while the array controller has a selection.
            // HasSelectionTransformer converts hasSelectedObject into the enabled value.
            DialogHost.OKButton.Bind(new NSString("enabled"), acDataSources, "hasSelectedObject", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            foreach(var i in OptionManager.Options.DataSourceList)
            {
                acDataSources.AddObject(new BaseConnectionDataSourceModel(i));
            }

            // With an empty list nothing is selected, so OK stays disabled.
            if (acDataSources.ArrangedObjects().Length > 0)
            {
                acDataSources.SelectionIndex = 0;
            }
        }

        public override bool OnBeforeOKClick()
        {
            // If the base check vetoes, DataSource is left as it was and the dialog is told not to
            // close.
            if (!base.OnBeforeOKClick())
                return false;

            onButtonOkClick();
            return true;
        }

        private void onButtonOkClick()
        {
            // With no selection, DataSource keeps its previous value, and OnBeforeOKClick still
            // returns true.
            if (acDataSources.SelectedObjects.Length == 0)
                return;

            // Only the first selected object is used.
            DataSource = (acDataSources.SelectedObjects[0] as BaseConnectionDataSourceModel).DataSource;
        }
        #endregion

        #region OUTLETS

        [Outlet]
        AppKit.NSArrayController acDataSources { get; set; }

        [Outlet]
        Client.HeaderView hvHeaderView { get; set; }

        /// <summary>
        /// This disposes of both outlets and clears them, so later access sees null rather than a
        /// disposed object.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acDataSources != null)
            {
                acDataSources.Dispose();
                acDataSources = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        #endregion

        /// <summary>
        /// The constructor sets this, and AwakeFromNib reads it.
        /// </summary>
        private bool _hideCancelButton;
    }
}
