using System;
using System.Security.Cryptography;
using System.Text;
using Daldevel.RemoteDesktopManager;

namespace RemoteDesktopManager.Business.Shared.Dashboard
{
    /// <summary>
    /// What a dashboard widget is: its ID, title, card kind, icon, the action its card links to and
    /// whether it shows by default. The ID is derived from the definition's type name, so a saved
    /// widget layout finds its widget again from run to run. A definition with no title of its own
    /// takes the widget's name (the type name without "DashboardWidget" and "Definition").
    /// </summary>
    public abstract class DashboardWidgetDefinition
    {
        protected DashboardWidgetDefinition(DashboardWidgetType widgetType, string title = null, string svgName = null,
            ProtocolHandlerAction protocolHandler = ProtocolHandlerAction.None,
            DashboardWidgetVisibility defaultVisibility = DashboardWidgetVisibility.Always)
        {
            string name = GetType().Name;
            ID = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(name))).ToString();
            Title = title ?? name.Replace("DashboardWidget", string.Empty).Replace("Definition", string.Empty);
            WidgetType = widgetType;
            SvgName = svgName;
            ProtocolHandler = protocolHandler;
            DefaultVisibility = defaultVisibility;
        }

        public DashboardWidgetVisibility DefaultVisibility { get; }

        public string ID { get; }

        public ProtocolHandlerAction ProtocolHandler { get; }

        public string SvgName { get; }

        public string Title { get; }

        public DashboardWidgetType WidgetType { get; }
    }
}
