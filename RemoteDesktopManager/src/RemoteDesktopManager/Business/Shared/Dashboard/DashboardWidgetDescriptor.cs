using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    /// <summary>
    /// Base of every dashboard widget: its definition, the ID taken from it, and whether the widget
    /// applies to an engine (all engines unless a widget says otherwise).
    /// </summary>
    public abstract class DashboardWidgetDescriptor
    {
        public DashboardWidgetDefinition Definition { get; protected set; }

        public string ID => Definition.ID;

        public virtual bool IsSupported(IConnectionEngine engine)
        {
            return true;
        }
    }
}
