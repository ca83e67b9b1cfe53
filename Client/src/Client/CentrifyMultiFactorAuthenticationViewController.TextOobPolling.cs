/*
 * Polls the selected out-of-band text mechanism every two seconds until the server reports an
 * outcome. StartTextOobTimer arms the shared textOobTimer with the tick handler. Each tick asks
 * CentrifyManager to poll once and then either passes a final summary to ProcessResults, cancels
 * the dialog on an error or empty response, or leaves the timer running.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Daldevel.RemoteDesktopManager.Business;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Core.Interfaces.Brarovan.Shared;
using Daldevel.RemoteDesktopManager.Managers;

using Newtonsoft.Json.Linq;

using System.Timers;

namespace Client
{
    public partial class CentrifyMultiFactorAuthenticationViewController : BaseViewController
    {
        private void StartTextOob_Tick(object sender, EventArgs e)
        {
            try
            {
                Dictionary<string, dynamic> results = CentrifyManager.AdvanceForMech(false, this.currentSelectedMech, "PollOnce", true);

                // A null response or null Result ends polling and cancels the dialog.
                if (results == null || results["Result"] == null)
                {
                    this.StopTextOobTimer();
                    this.DialogHost?.Close(DialogResult.Cancel);
                    return;
                }

                // Any other summary that still reports success leaves the timer running, so the
                // next tick polls again.
                if (results["Result"]["Summary"] == "StartNextChallenge" || results["Result"]["Summary"] == "LoginSuccess" || results["Result"]["Summary"] == "NewPackage")
                {
                    StopTextOobTimer();
                    this.ProcessResults(results);
                    this.SendButtonClicked = false;
                    this.SetControlStates();
                }
                else if (!results["success"])
                {
                    this.StopTextOobTimer();
                    UIManager.ShowErrorMessage(results["Message"]);
                    this.DialogHost?.Close(DialogResult.Cancel);
                }
            }
            catch
            {
                this.StopTextOobTimer();
                this.DialogHost?.Close(DialogResult.Cancel);
            }
        }

        private void StartTextOobTimer()
        {
            // Detaching first keeps one subscription, so repeated starts don't make each tick poll
            // several times.
            StopTextOobTimer();
            textOobTimer.Elapsed += StartTextOob_Tick;
            textOobTimer.Interval = 2000;
            textOobTimer.Start();
        }

        private void StopTextOobTimer()
        {
            // Removing a handler that is not attached does nothing, so StartTextOobTimer can call
            // this unconditionally.
            textOobTimer.Elapsed -= StartTextOob_Tick;
            textOobTimer.Stop();
        }
    }
}
