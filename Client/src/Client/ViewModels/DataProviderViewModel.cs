/*
 * Keeps two injectors for an activity and mirrors each into the SavedStateHandle as a Bundle, so a
 * view model recreated with saved state rebuilds them in its constructor. Every assignment through
 * either property rewrites the saved Bundle.
 */
using AndroidX.Lifecycle;
using Client.Model;
using System;

namespace Client.ViewModels;

/// <summary>
/// ViewModel to holde Activity variatble that could be lost after onDestroy.
/// </summary>
public class DataProviderViewModel : ViewModel
{
    private const string KEY_ENGINE_INJECTOR = "ENGINE_PROVIDER";
    private const string KEY_DATA_INJECTOR = "DATA_PROVIDER";

    SavedStateHandle savedStateHandle;
    private ConnectionEngineInjector connectionEngineInjector;
    private BaseViewDataEngineInjector viewDataEngineInjector;

    public DataProviderViewModel(SavedStateHandle savedStateHandle)
    {
        this.savedStateHandle = savedStateHandle;

        // Restores only when the saved entry is a Bundle; otherwise the injector stays null.
        if (this.savedStateHandle.Get(KEY_ENGINE_INJECTOR) is global::Android.OS.Bundle engineInjectorBundle) {
            connectionEngineInjector = ConnectionEngineInjector.GetConnectionEngineInjectorFromBundle(engineInjectorBundle);
        }

        if (savedStateHandle.Get(KEY_DATA_INJECTOR) is global::Android.OS.Bundle dataInjectorBundle) {
            viewDataEngineInjector = BaseViewDataEngineInjector.GetViewDataEngineInjector(dataInjectorBundle);
        }
    }

    public BaseViewDataEngineInjector ViewDataEngineInjector
    {
        get => viewDataEngineInjector;
        set
        {
            viewDataEngineInjector = value;
            // Assigning null saves null under the key.
            savedStateHandle.Set(KEY_DATA_INJECTOR, viewDataEngineInjector?.CreateBundle(new global::Android.OS.Bundle()));
        }
    }

    public ConnectionEngineInjector EngineInjector
    {
        get => connectionEngineInjector;

        set
        {
            // When the current injector equals the new value, the existing instance is kept; the
            // saved Bundle is rewritten either way.
            if(connectionEngineInjector != null)
            {
                if (!connectionEngineInjector.Equals(value))
                    connectionEngineInjector = value;
            }
            else
                connectionEngineInjector = value;

            savedStateHandle.Set(KEY_ENGINE_INJECTOR, connectionEngineInjector?.CreateConnectionEngineInjectorBundle(new global::Android.OS.Bundle()));
        }
    }
}
