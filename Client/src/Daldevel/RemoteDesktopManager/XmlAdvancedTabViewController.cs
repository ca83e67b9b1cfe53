/*
 * Controls the advanced XML settings tab, which is loaded from the XmlAdvancedTabView nib. Its
 * typed ConnectionDataSource and View properties narrow the base members, and the OK check defers
 * entirely to the base.
 */
using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business.DataSources;

using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("XmlAdvancedTabViewController")]
    public class XmlAdvancedTabViewController : BgalvoTecSourceViewController
    {
        public XmlAdvancedTabViewController (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public XmlAdvancedTabViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// The nib name passed here must match the registered XmlAdvancedTabView, or the typed View
        /// cast fails.
        /// </summary>
        public XmlAdvancedTabViewController (XmlConnectionDataSource dataSource)
            : base ("XmlAdvancedTabView", NSBundle.MainBundle, dataSource)
        {
        }

        /// <summary>
        /// Uses an as-cast, so the getter yields null when the stored source is not an
        /// XmlConnectionDataSourceModel.
        /// </summary>
        public new XmlConnectionDataSourceModel ConnectionDataSource {
            get { return base.ConnectionDataSource as XmlConnectionDataSourceModel; }
            set { base.ConnectionDataSource = value; }
        }

        public new XmlAdvancedTabView View {
            get { return (XmlAdvancedTabView)base.View; }
        }

        /// <summary>
        /// Accepts OK exactly when the base check accepts it.
        /// </summary>
        public override bool OnBeforeOKClick ()
        {
            if (!base.OnBeforeOKClick ())
                return false;

            return true;
        }
    }
}
