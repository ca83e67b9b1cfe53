/*
 * A Gtk.Builder.ObjectAttribute subclass with no added members, usable as [UI].
 */
using Gtk;
using Builder = Gtk.Builder;

namespace Client.Utils
{
    public class UI : Builder.ObjectAttribute
    {    
        public UI() : base() {}
    }

}
