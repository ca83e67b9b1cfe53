/*
 * A flow box list item that carries one value of any type in Tag.
 */
using Gtk;

namespace Client.Views.Controls
{
    public class FlowBoxListItem<T> : BaseFlowBoxListItem
    {
        public T Tag { get; set; }
    }
}
