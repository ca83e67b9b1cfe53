// Members of ActionManager moved whole from ActionManager.9.cs (a GTK piece in the copies group): the only copy of them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Authentication;
using System.Windows.Forms;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.Connections.Attributes;
using Daldevel.RemoteDesktopManager.Commands;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Plugins;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.UI;
using Daldevel.Utils;
using Client.Utils;
using Client.Views;
using Client.Views.Dashboard;
using Client.Views.Embedded;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Client.Windows.Handbook;
using Client.Windows.Login;
using Client.Windows.Search;
using Client.Windows.Select;
using Client.Windows.Settings;
using Client.Windows.TemporaryAccess;
using Daldevel.RemoteDesktopManager.CynoNor;
using ConnectionType = Daldevel.RemoteDesktopManager.ConnectionType;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static void ShowAcademy()
        {
            TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteAcademy, TrackingManager.CampaignHelp);
        }

        public static void ShowBlog()
        {
            TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteFollowUsBlog, TrackingManager.CampaignHelp);
        }

        public static void ShowRequestFeature()
        {
            TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteRequestFeature, TrackingManager.CampaignHelp);
        }
    }
}
