/*
 * Base dashboard panel built from a UI definition: an action list in the top container and a
 * secondary view in the second pane of a split view. The action list takes AllowedActions and the
 * secondary view takes AllowedDashboards, both read while the base constructor runs. Subclasses
 * narrow these lists and can override AddSecondaryView. The remaining public methods pass work to
 * the action list or the secondary view.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Views.Controls.Dashboard;
using Client.Enums;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Dashboard
{
    public class BaseDashboardView : Box
    {
        [Builder.Object] private readonly Paned splitView;
        [Builder.Object] private readonly Viewport actionContainer;
        [Builder.Object] private readonly Image connectionImage;
        [Builder.Object] private readonly Label connectionName;

        private DashboardActionList actionList;

        public string DashboardName { get; }
        public DashboardSecondaryView SecondaryView { get; private set; }

        /// <summary>
        /// Read in the base constructor, so an override must have its list ready before any
        /// constructor body of the subclass runs.
        /// </summary>
        protected virtual List<DashboardActionType> AllowedActions { get; } = new ();
        protected virtual List<DashboardViewsOption> AllowedDashboards { get; } = new ();         

        protected BaseDashboardView() : this(BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Dashboard/BaseDashboardView.cs")) {}
        
        private BaseDashboardView(Builder builder) : base(builder.GetRawOwnedObject("MainView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // The runtime type name, so a subclass reports its own class name rather than this
            // one.
            DashboardName = GetType().Name;
            actionList = new DashboardActionList(AllowedActions);
            actionContainer.Add(actionList);
            AddSecondaryView();
            // Runs after both children are added so they are shown along with the panel.
            ShowAll();
        }        
        
        public void SetConnectionInfo(Connection connection)
        {
            // A null connection leaves the current image and name in place.
            if (connection == null)
            {
                return;
            }

            connectionImage.Pixbuf = connection.LargeImage.ToPixbuf();
            connectionName.Text = connection.NameExpanded;
        }

        public void LoadConnectionViews(IConnectionSource source)
        {
            // Does nothing when no secondary view was created, for example by an override of
            // AddSecondaryView that doesn't set it.
            SecondaryView?.LoadConnectionViews(source);
        }

        public virtual void SetControlState()
        {
            // Re-reads the main window's tree source on each call before refreshing, so the
            // buttons follow the current selection source.
            actionList.Source = UIManager.FrmMain.TreeSource;
            actionList.RefreshActionButtons();
        }

        public void SaveDashboardViews()
        {
            SecondaryView?.SaveEmbeddedViews();
        }

        protected void AddInSplitView(Widget view)
        {
            splitView.Add2(view);
        }

        protected virtual void AddSecondaryView()
        {
            // Called from the constructor, so an override runs before the subclass constructor
            // body and must not depend on state it sets.
            SecondaryView = new DashboardSecondaryView(AllowedDashboards);
            AddInSplitView(SecondaryView);
        }
    }
}
