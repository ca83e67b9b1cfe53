/*
 * Pairs a display text and an SVG name with two handlers: one decides whether the action is
 * enabled for a connection, and the other runs it.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConnectionCustomAction
    {
        public delegate bool ExecuteActionHandler(object sender, Connection connection);

        public delegate bool IsEnabledActionHandler(object sender, Connection connection);

        public event ExecuteActionHandler OnExecute;

        public event IsEnabledActionHandler OnIsEnabled;

        /// <summary>
        /// Passing null for a handler leaves that event with no subscriber, so the matching method
        /// returns false.
        /// </summary>
        public ConnectionCustomAction(string text, string svgName, ExecuteActionHandler onExecute, IsEnabledActionHandler onIsEnabled)
        {
            this.SvgName = svgName;
            this.Text = text;
            this.OnExecute += onExecute;
            this.OnIsEnabled += onIsEnabled;
        }

        public string SvgName { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// With no subscriber, both Execute and IsEnabled return false. With several subscribers,
        /// the multicast call returns only the last handler's result.
        /// </summary>
        public bool Execute(Connection connection) { return this.OnExecute != null && this.OnExecute(this, connection); }

        public bool IsEnabled(Connection connection) { return this.OnIsEnabled != null && this.OnIsEnabled(this, connection); }
    }
}
