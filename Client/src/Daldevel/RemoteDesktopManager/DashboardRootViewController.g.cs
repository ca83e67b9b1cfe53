using System;

using AppKit;
using Client;
using Client.Controls;
using Client.Controls.Table;
using Client.Controls.UIGrid;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DashboardRootView")]
	public class DashboardRootView : RDMBaseView
	{
		public DashboardRootView (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public DashboardRootView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
		
	}
	
	[Register ("DashboardRootViewController")]
	public class DashboardRootViewController : ConnectionModelViewController
	{
		#region Constructors
		
		// The IntPtr and initWithCoder constructors are required for items that need 
		// to be able to be created from a xib rather than from managed code
		
		public DashboardRootViewController (IntPtr handle) : base (handle)
		{
			// Note: this .ctor should not contain any initialization logic.
		}

		[Export ("initWithCoder:")]
		public DashboardRootViewController (NSCoder coder) : base (coder)
		{
			// Note: this .ctor should not contain any initialization logic.
		}

		public DashboardRootViewController () 
			: base ("DashboardRootViewController")

		{
			// Note: this .ctor should not contain any initialization logic.
		}
		#endregion

        private bool _supportAdministration;

        [Outlet]
        private NSView cvActionPanelContainer { get; set; }

        [Outlet]
        private NSBox groupBox { get; set; }

        [Outlet]
        private NSBox groupBoxAdmin { get; set; }

        [Outlet]
        private NSBox rightBox { get; set; }

        [Outlet]
        private NSView svActionPane { get; set; }

        [Outlet]
        private NSSplitView svDashboardRoot { get; set; }

        [Outlet]
        private WebView wvAdminPanel { get; set; }

        private readonly ActionPanelViewController viewController = new ActionPanelViewController();
        private string html = string.Empty;
        // Counts LoadHtml calls so that only the most recent admin build replaces the page.
        private int htmlGeneration;

        #region Properties

        [Export("supportAdministration")]
        public bool SupportAdministation
        {
            get { return _supportAdministration; }
            set
            {
                WillChangeValue("supportAdministration");

                _supportAdministration = value;

                DidChangeValue("supportAdministration");
            }
        }

        public new DashboardRootView View
        {
            get { return (DashboardRootView)base.View; }
        }

        #endregion

        public override void AwakeFromNib()
        {
            LoadOptions();

            svDashboardRoot.Delegate = new SplitViewDelegate(this);

            View.PreventDrawingWithSubViews = false;
            View.BackgroundColour = NSColor.WindowBackground;

            rightBox.FillColor = ColorConstants.DashboardDarkBackground;

            wvAdminPanel.PolicyDelegate = new MyPolicyDelegate();
            UIManager.InitializeGroupBoxForDashboard(groupBox);
            UIManager.InitializeGroupBoxForDashboard(groupBoxAdmin, ColorConstants.DashboardDarkBackground);
            cvActionPanelContainer.AddSubview(viewController.View);
            viewController.View.ResetConstraintsForEmbedding(cvActionPanelContainer);

            viewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuAddEntry);
            ActionPanelViewController.DashboardButton addSettings = viewController.Add(UIManager.MainMenuManager.MnuRootSettings);
            viewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuAddConnection);
            ActionPanelViewController.DashboardButton addGroup = viewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuAddGroup);
            viewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuAddDataEntry);
            ActionPanelViewController.DashboardButton addCredential = viewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuAddCredential);
            ActionPanelViewController.DashboardButton refresh = viewController.Add(UIManager.MainMenuManager.MnuRefresh);

            LoadHtml(true);
            ObservingHandler.StartObserving(this, "supportAdministration", NSKeyValueObservingOptions.New, () => LoadHtml(true));

            base.AwakeFromNib();
        }


        #region Methods

        public void LoadHtml(bool doQuickLoad)
        {
            var generation = ++htmlGeneration;
            if (doQuickLoad)
            {
                using (DebugStopwatchManager.Create("Quick Html Load"))
                {
                    html = RootDashboardOverviewManager.GenerateHtml(false);
                    wvAdminPanel.MainFrame.LoadHtmlString(html, null);
                }
            }

            ThreadManager.Execute(delegate
            {
                if (DataSourceService.DataSource.SupportPAMApproval && DataSourceService.DataSource.IsLogged)
                {
                    using (DebugStopwatchManager.Create("Final Html Load"))
                    {
                        var adminHtml = RootDashboardOverviewManager.GenerateHtml(true);

                        ThreadManager.Invoke(delegate
                        {
                            if (generation != htmlGeneration)
                            {
                                return;
                            }

                            html = adminHtml;
                            wvAdminPanel.MainFrame.LoadHtmlString(html, null);
                        }, false, false);
                    }
                }
            });
        }

        public void LoadOptions()
        {
            if (Daldevel.RemoteDesktopManager.Managers.OptionManager.OptionExtension.DashboardRootViewVerticalSplitterPosition != -1)
            {
                svActionPane.SetFrameSize(new CoreGraphics.CGSize((nfloat)Managers.OptionManager.OptionExtension.DashboardRootViewVerticalSplitterPosition, (nfloat)svActionPane.Frame.Size.Height));
            }
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            return true;
        }

        public void SaveAsRootDashboardOverview()
        {
            string path = string.Empty;
            DialogHelper.ShowSavePanel(new[] { "html" }, path, false, true, fileSelectCallback: (filePath) =>
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    path = filePath;
                }
            });

            if (!string.IsNullOrEmpty(path))
            {
                System.IO.File.WriteAllText(path, html);
            }
        }

        public override void SaveOptions()
        {
            Managers.OptionManager.OptionExtension.DashboardRootViewVerticalSplitterPosition = (float)svActionPane.Frame.Width;
        }
        #endregion

        void ReleaseDesignerOutlets()
        {
            if (cvActionPanelContainer != null)
            {
                cvActionPanelContainer.Dispose();
                cvActionPanelContainer = null;
            }

            if (groupBox != null)
            {
                groupBox.Dispose();
                groupBox = null;
            }

            if (groupBoxAdmin != null)
            {
                groupBoxAdmin.Dispose();
                groupBoxAdmin = null;
            }

            if (rightBox != null)
            {
                rightBox.Dispose();
                rightBox = null;
            }

            if (svActionPane != null)
            {
                svActionPane.Dispose();
                svActionPane = null;
            }

            if (svDashboardRoot != null)
            {
                svDashboardRoot.Dispose();
                svDashboardRoot = null;
            }

            if (wvAdminPanel != null)
            {
                wvAdminPanel.Dispose();
                wvAdminPanel = null;
            }
        }

        private class MyPolicyDelegate : WebPolicyDelegate
        {
            public override void DecidePolicyForNavigation(WebView webView, NSDictionary actionInformation, NSUrlRequest request, WebFrame frame, NSObject decisionToken)
            {
                if (NSUrlConnection.CanHandleRequest(request))
                {
                    DecideUse(decisionToken);
                }
                else
                {
                    if (NavigationInternalManager.IsInternal(request.MainDocumentURL))
                    {
                        NavigationInternalManager.Navigate(request.MainDocumentURL);
                    }
                    else
                    {
                        DecideIgnore(decisionToken);
                    }
                }
            }
        }
        private class SplitViewDelegate : BaseSplitViewDelegate
        {
            private readonly DashboardRootViewController _owner;
            
            public SplitViewDelegate(DashboardRootViewController owner)
            {
                _owner = owner; 
            }
            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return view != _owner.svActionPane;
            }
        }
    }
}
