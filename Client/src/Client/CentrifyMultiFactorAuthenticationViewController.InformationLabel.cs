/*
 * Fills the hint label's text and tooltip from the multi-factor mechanism currently selected in
 * the controller, reading that mechanism's fields by string key. The caller passes whether a
 * request has already been sent, which picks between a "sent" message and a "will send" message
 * for some mechanisms. Nothing changes when no mechanism is selected or its name matches no case.
 */
using Avalonia.Interactivity;
using AppKit;
using Avalonia.Rendering;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using System.Collections.Concurrent;
using Foundation;
using System.Timers;
using Avalonia.Controls;
using Avalonia.Threading;
using System.Data.Common;
using Avalonia.Media.Imaging;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Properties;
using System.Dynamic;

namespace Client
{
    public partial class CentrifyMultiFactorAuthenticationViewController : BaseViewController
    {

        /// <summary>
        /// isFromSentRequest true means the code has already been sent, so SMS and EMAIL show the
        /// follow-up wording and OTP gets its only message; false shows the prompt describing where
        /// the code will go.
        /// </summary>
        private void UpdateInformationLabel(bool isFromSentRequest)
        {
            // With no mechanism selected, the label keeps whatever text it had.
            if (currentSelectedMech != null)
            {
                // If the Name value is not a string, the as-cast gives null and the switch falls
                // to default.
                switch (currentSelectedMech["Name"] as string)
                {
                    case "SMS":

                            // Both branches write the same formatted string to StringValue and
                            // ToolTip, so a long hint cut off in the label can still be read in
                            // full.
                            if (isFromSentRequest)
                            {
                            lblHint.NativeLabel.StringValue = string.Format(MsgResources.SendingATextToMobileEndingWithXEnterTheCodeOrClickTheLinkToProceedWithAuthentication, currentSelectedMech["PartialDeviceAddress"]);
                                lblHint.NativeLabel.ToolTip = string.Format(MsgResources.SendingATextToMobileEndingWithXEnterTheCodeOrClickTheLinkToProceedWithAuthentication, currentSelectedMech["PartialDeviceAddress"]);
                            }
                            else
                            {
                                lblHint.NativeLabel.StringValue = string.Format(MsgResources.SMSToNumberEndingWithX, currentSelectedMech["PartialDeviceAddress"]);
                                lblHint.NativeLabel.ToolTip = string.Format(MsgResources.SMSToNumberEndingWithX, currentSelectedMech["PartialDeviceAddress"]);
                        }
                            break;
                    // EMAIL reads PartialAddress, while SMS reads PartialDeviceAddress.
                    case "EMAIL":
                            if (isFromSentRequest)
                            {
                                lblHint.NativeLabel.StringValue = string.Format(MsgResources.EmailSentToXClickTheLinkOrManuallyEnterTheCodeToAuthenticate, currentSelectedMech["PartialAddress"]);
                                lblHint.NativeLabel.ToolTip = string.Format(MsgResources.EmailSentToXClickTheLinkOrManuallyEnterTheCodeToAuthenticate, currentSelectedMech["PartialAddress"]);
                            }
                            else
                            {
                                lblHint.NativeLabel.StringValue = string.Format(MsgResources.EmailToAddressEndingWithX, currentSelectedMech["PartialAddress"]);
                                lblHint.NativeLabel.ToolTip = string.Format(MsgResources.EmailToAddressEndingWithX, currentSelectedMech["PartialAddress"]);
                            }
                            break;
                        // PF and SQ ignore isFromSentRequest and show the same text in both
                        // states.
                        case "PF":
                            lblHint.NativeLabel.StringValue = string.Format(MsgResources.PhoneCallToNumberEndingWithX, currentSelectedMech["PartialPhoneNumber"]);
                            lblHint.NativeLabel.ToolTip = string.Format(MsgResources.PhoneCallToNumberEndingWithX, currentSelectedMech["PartialPhoneNumber"]);
                            break;
                        case "SQ":
                            lblHint.NativeLabel.StringValue = string.Format(MsgResources.SecurityQuestionX, currentSelectedMech["Question"]);
                            lblHint.NativeLabel.ToolTip = string.Format(MsgResources.SecurityQuestionX, currentSelectedMech["Question"]);
                            break;
                        // With isFromSentRequest false, OTP leaves the label unchanged. When true,
                        // it sets a fixed message with no format argument and leaves the tooltip
                        // as it was.
                        case "OTP":
                            if (isFromSentRequest)
                            {
                                lblHint.NativeLabel.StringValue = MsgResources.SentMobileAutenticatorRequestToYourDevicePleaseFollowTheInstructions;
                            }
                            break;
                    // Unrecognised mechanism names leave both label and tooltip untouched.
                    default:
                            break;
                    }
            }
        }
    }
}
