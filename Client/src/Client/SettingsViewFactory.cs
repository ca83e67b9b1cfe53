/*
 * Finds the editor widget whose EditorForTypeDescriptorAttribute names the model's exact runtime
 * type, built with args. A null model returns null.
 */
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client
{
    public class SettingsViewFactory : ViewFactory<Widget, EditorForTypeDescriptorAttribute, IConnectionTypeDescriptor>
    {
        public override Widget Create(IConnectionTypeDescriptor model, params object[] args)
        {
            if (model == null)
            {
                return null;
            }

            return Create(x => x != null
                               && ((EditorForTypeDescriptorAttribute)x).TypeDescriptor == model.GetType(), args);
        }
    }
}
