/*
 * Base for counter widgets. Each subclass supplies GenerateCounter, which returns a card or null,
 * and calls CreateDashboardInfoCard to assemble that card from the definition set in its
 * constructor. The definition must be assigned before either helper runs, because both read its
 * title, protocol action and SVG name. GetSvgData is the overridable hook for changing the icon.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    public abstract class DashboardWidgetCounterDescriptor : DashboardWidgetCoreDescriptor
    {
        public abstract DashboardInfoCard GenerateCounter(DashboardWidgetData data);

        protected DashboardInfoCard CreateDashboardInfoCard(int count, string className = null)
        {
            string hyperlink = null;
            // A card whose action opens settings, in either the current or the deprecated form,
            // gets no hyperlink. Every other action is turned into a URI by the protocol handler
            // manager.
            if (this.Definition.ProtocolHandler != ProtocolHandlerAction.OpenSettings && this.Definition.ProtocolHandler != ProtocolHandlerAction.OpenSettings_Deprecated)
            {
                hyperlink = ProtocolHandlerManager.GenerateUriAction(this.Definition.ProtocolHandler);
            }
            return new DashboardInfoCard()
            {
                DashboardWidgetID = this.ID,
                Title = this.Definition.Title,
                SVGData = this.GetSvgData(),
                ClassName = className,
                Count = count,
                Hyperlink = hyperlink
            };
        }
        
        protected virtual string GetSvgData()
        {
            return ImageResources.GetSvgRaw(this.Definition.SvgName, DefaultCounterColor);
        }
    }
}
