/*
 * Base class for SSH shell settings pages whose widget tree comes from a Gtk Builder definition
 * found through the calling page's source file path, which CallerFilePath fills in. The builder's
 * root widget becomes this container's child, and the builder is kept for subclasses. Save passes
 * the held Connection to the abstract SaveInConnection.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System.Runtime.CompilerServices;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    public abstract class BaseSshShellConnectionSettingsView : Container, IConnectionSettingPage
    {
        protected BaseSshShellConnectionSettingsView(Connection connection, ConnectionEngine engine, [CallerFilePath] string? path = null)
            : this(connection, engine, BuilderHelper.CreateBuilder(path), path)
        {
        }

        /// <summary>
        /// The same, with the engine first as several pages pass it.
        /// </summary>
        protected BaseSshShellConnectionSettingsView(ConnectionEngine engine, Connection connection, [CallerFilePath] string? path = null)
            : this(connection, engine, BuilderHelper.CreateBuilder(path), path)
        {
        }

        /// <summary>
        /// Both public constructors create the builder once and pass it here, so the root widget,
        /// Autoconnect and the Builder property all use the same builder instance.
        /// </summary>
        private BaseSshShellConnectionSettingsView(Connection connection, ConnectionEngine engine, Builder builder, string? path)
            : base(BuilderHelper.GetRootWidget(builder, path))
        {
            Connection = connection;
            Engine = engine;
            Builder = builder;
            // Autoconnect binds the builder's objects and signal handlers to this instance, and
            // translation runs only after that.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public Connection Connection { get; set; }
        public ConnectionEngine Engine { get; set; }
        public Builder Builder { get; init; }

        public bool Save()
        {
            return SaveInConnection(Connection);
        }

        public abstract bool SaveInConnection(Connection connection);
    }
}
