// Moved unchanged from UIService.ErrorsAndLogins.cs: the free registration sheet, which nothing calls; its page makes a licence
// serial locally (License.GenerateKey), and no key is made in this build, so it stays out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Settings;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Core;
using Core.Graphics;
using Client;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.Resources;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService
    {
        public bool ShowFreeRegistration()
        {
            var controller = new RegistrationFreeOptionsViewController();
            try
            {
                if (DialogHelper.RunSheetForController(controller) == DialogResult.OK)
                {
                    return true;
                }
                else
                {
                    // A non-OK result can also ask the whole application to exit, depending on the
                    // controller's ShouldClose flag.
                    if (controller.ShouldClose)
                    {
                        ApplicationManager.Exit();
                    }

                    return false;
                }
            }
            finally
            {
                // Release runs in the finally block, so the controller is released on every path,
                // including after Exit has been requested.
                controller.Release();
            }
        }
    }
}
