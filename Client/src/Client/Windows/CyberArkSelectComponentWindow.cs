/*
 * Offers a list of components, given as Id and Caption pairs, in a combo box and returns the Id of
 * the one chosen. Each combo row stores the display caption in column 0 and the Id in column 1.
 * Component reads column 1 of the selected row, or "" when nothing is selected.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gdk;
using Gtk;

namespace Client.Windows
{
    public class CyberArkSelectComponentWindow: BaseModalDialog
    {
        #pragma warning disable CS0649
        [UI] private readonly Image imgHeader;
        [UI] private readonly ComboBox cbComponents;
        #pragma warning restore CS0649
        
        public CyberArkSelectComponentWindow((string Id, string Caption)[] components, string defaultComponentId = null) :
            this(components, defaultComponentId, BuilderHelper.CreateBuilder())
        {
        }

        private CyberArkSelectComponentWindow((string Id, string Caption)[] components, string defaultComponentId, Builder builder) :
            base(builder.GetRootWidget())
        {
            builder.Autoconnect(this);
            this.Translate();

            imgHeader.Pixbuf = (Pixbuf) ImageManager.ApplicationSmall;

            components.ForEach(component =>
            {
                // The matching component gets a default suffix and is made active; the active
                // index is the row count minus one, the row just appended. If several IDs match,
                // the last one ends up active.
                if (component.Id == defaultComponentId)
                {
                    cbComponents.AppendValues(component.Caption + " (" + Daldevel.RemoteDesktopManager.Properties.UIResources.lblDefault + ")", component.Id);
                    cbComponents.Active = cbComponents.Model.IterNChildren() - 1;
                }
                else
                    cbComponents.AppendValues(component.Caption, component.Id);
            });
        }

        public string Component => cbComponents.GetSelectedValue<string>(1) ?? string.Empty;
    }
}
