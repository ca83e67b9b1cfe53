using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The names the Duo dialogs read the models by: a device's capabilities and an authentication's answer.
    /// </summary>
    public static class DuoModelsOtherNames
    {
        extension(DuoDevice device)
        {
            public List<DuoCapability> CapabilitiesType => device.CapabilitiesEnum;
        }

        extension(DuoAuthenticationResponse response)
        {
            public DuoAuthenticationStatus AuthenticationStatus => response.AuthenticationStatusResult;
        }
    }
}
