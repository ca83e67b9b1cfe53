// Members of ActionManager moved whole from ActionManager.5.cs (a GTK piece in the copies group): the only copy of them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Client.Windows.Export;
using Client.Windows.Result;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using GLib;
using File = System.IO.File;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
    }
}
