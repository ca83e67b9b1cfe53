/*
 * Holds one object shared between screens: SetItem stores it only while none is held, whereas
 * UpdateItem and the SharedObject setter always overwrite.
 */
using AndroidX.Lifecycle;

namespace Client.ViewModels;

public class SharedViewModel : ViewModel
{
    private const string KEY = "SHARED_OBJECT_KEY";

    SavedStateHandle savedStateHandle;

    public SharedViewModel(SavedStateHandle savedStateHandle)
    {
        this.savedStateHandle = savedStateHandle;
    }

    public object SharedObject { get; set; }

    public void SetItem(object obj)
    {
        if (this.SharedObject == null)
            SharedObject = obj;
    }

    public void UpdateItem(object obj)
    {
        SharedObject = obj;
    }
}
