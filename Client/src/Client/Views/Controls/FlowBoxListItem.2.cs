using Gtk;

namespace Client.Views.Controls
{
    // Custom FlowBox Items, we use these for our UI.
    // Params: <T> = Type
    public class FlowBoxListItem<T> : BaseFlowBoxListItem
    {
        // Tag that can be set taken. Should be the same as the Enumerable type.
        // E.g T == Enums.MessageTypes, this == Enums.MessageTypes
        public T Tag { get; set; }
    }
}
