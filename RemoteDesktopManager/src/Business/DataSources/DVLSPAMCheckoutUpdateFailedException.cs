/*
 * Exception whose message is the PamFailedToUpdateCheckout resource text.
 */
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class DVLSPAMCheckoutUpdateFailedException : Exception
{
    // Constructor
    public DVLSPAMCheckoutUpdateFailedException()
      : base(MsgResources.PamFailedToUpdateCheckout)
    {
    }
}
