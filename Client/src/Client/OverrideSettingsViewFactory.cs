/*
 * Picks the settings-override widget whose OverrideSettingsViewForTypeDescriptorAttribute names
 * the model's exact runtime type, so a descriptor subclass does not match its base's view.
 */
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client
{
    public class OverrideSettingsViewFactory : ViewFactory<Widget, OverrideSettingsViewForTypeDescriptorAttribute, IConnectionTypeDescriptor>
    {
        public override Widget Create(IConnectionTypeDescriptor model, params object[] args)
        {
            // A null model returns null without searching.
            if (model == null)
            {
                return null;
            }

            return Create(x => x != null
                               && ((OverrideSettingsViewForTypeDescriptorAttribute)x).TypeDescriptor == model.GetType(), args);
        }
    }
}
