/*
 * Advances one step of a Centrify multi-factor login for this dialog. The given mechanism goes to
 * CentrifyManager.AdvanceForMech, along with the typed Answer for text answers. The returned
 * dictionary then decides whether the dialog moves on to the next challenge, keeps waiting on an
 * out-of-band reply or closes. A text out-of-band mechanism is driven by a timer that this method
 * starts and stops. Every failure path closes the dialog host with Abort.
 */
using System;
using System.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Timers;
using Daldevel.UIGrid;
using Newtonsoft.Json;
using Point = System.Drawing.Point;

namespace Client
{
    public partial class CentrifyMultiFactorAuthenticationViewController : BaseViewController
    {
        private void AdvanceAuthentication(dynamic mech)
        {
            if (mech == null)
            {
                UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured);
                LogManager.LogDebug("Centrify : Advance authentication. Mech is empty");
                DialogHost?.Close(DialogResult.Abort);
            }
            else
            {
                Dictionary<string, dynamic> results;

                // StartTextOob runs in two phases. The first call, with the timer off, sends the
                // mechanism without an answer and starts the timer. Later calls made while the
                // timer is enabled send the current Answer with the extra true flag.
                if (mech["AnswerType"] == "StartTextOob")
                {
                    if (textOobTimer.Enabled)
                    {
                        results = CentrifyManager.AdvanceForMech(false, mech, Answer, true);
                    }
                    else
                    {
                        results = CentrifyManager.AdvanceForMech(false, mech);
                        StartTextOobTimer();
                    }
                }
                else if (mech["AnswerType"] == "Text")
                    results = CentrifyManager.AdvanceForMech(false, mech, Answer);
                else
                    results = CentrifyManager.AdvanceForMech(false, mech);

                // A missing dictionary or missing Result entry aborts without showing a message
                // box, unlike the other failure paths.
                if (results == null || results["Result"] == null)
                {
                    StopTextOobTimer();
                    DialogHost?.Close(DialogResult.Abort);                    
                    LogManager.LogDebug("Centrify : Advance authentication. result dictionnary is empty");
                }
                else
                {
                    if (results["success"] == true)
                    {
                        // Any of these three summaries means the step finished. The timer is
                        // stopped, and the answer and send flag are reset so the next challenge
                        // starts from a clean state.
                        if (results["Result"]["Summary"] == "StartNextChallenge"
                            || results["Result"]["Summary"] == "LoginSuccess"
                            || results["Result"]["Summary"] == "NewPackage")
                        {
                            StopTextOobTimer();
                            ProcessResults(results);
                            SendButtonClicked = false;
                            Answer = string.Empty;
                            SetControlStates();
                        }
                        else
                        {
                            // OobPending skips this error branch and only refreshes the
                            // information label, leaving the timer as it is so a later call can
                            // poll again.
                            if (results["Result"]["Summary"] != "OobPending")
                            {
                                if (!string.IsNullOrEmpty(results["Message"]))
                                {
                                    StopTextOobTimer();
                                    UIManager.ShowErrorMessage(string.Format(MsgResources.AnErrorOccuredX, results["Message"]));
                                    DialogHost?.Close(DialogResult.Abort);
                                    // Returning here skips the label update. The no-message branch
                                    // below does not return, so it still reaches
                                    // UpdateInformationLabel(true) after closing the dialog.
                                    return;
                                }
                                else
                                {
                                    StopTextOobTimer();
                                    UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured);
                                    LogManager.LogDebug("Centrify : Advance authentication. Not pending and no error message");
                                    DialogHost?.Close(DialogResult.Abort);
                                }
                            }
                            UpdateInformationLabel(true);
                        }
                    }
                    else
                    {
                        StopTextOobTimer();
                        // The message is matched by prefix to show the
                        // login-failed-or-session-expired text. Any other message is shown inside
                        // the generic error format.
                        if (((string)results["Message"].ToString()).StartsWith("Authentication (login or challenge) has failed"))
                        {
                            UIManager.ShowErrorMessage(MsgResources.AuthenticationHasFailedOrYourSessionHasExpiredPleaseTryAgainOrContactYourSystemAdministrator);
                        }
                        else
                        {
                            UIManager.ShowErrorMessage(string.Format(MsgResources.AnErrorOccuredX, results["Message"]));
                        }
                        DialogHost?.Close(DialogResult.Abort);
                    }
                }
            }
        }
    }
}
