/*
 * Suspends UI control-state updates for the span of a using block. The constructor disables them,
 * and Dispose re-enables them, passing whether states should be set then.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SetControlStatesDisabler : IDisposable
    {
        private bool shouldSetControlStates = false;

        public SetControlStatesDisabler(bool shouldSetControlStates = true)
        {
            this.shouldSetControlStates = shouldSetControlStates;
            Kernel.UIService.DisableSetControlStates();
        }

        public void Dispose()
        {
            Kernel.UIService.EnableSetControlStates(shouldSetControlStates);
        }
    }
}
