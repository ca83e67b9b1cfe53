/*
 * Base class for preference pages whose widgets come from a builder created from the calling
 * subclass's source file path. The chained constructors build the root widget, connect handlers
 * and fields, translate the page and keep the builder for later use.
 */
using System.Runtime.CompilerServices;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Preferences
{
    public abstract class BasePreferencesView : BaseView
    {
        protected BasePreferencesView(ConnectionEngine engine, [CallerFilePath] string path = null) : this(engine, BuilderHelper.CreateBuilder(path), path)
        {
        }
        private BasePreferencesView(ConnectionEngine engine, Builder builder, string path = null) : base(engine, BuilderHelper.GetRootWidget(builder, path))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.Builder = builder;
        }

        protected BasePreferencesView(nint handle) : base(handle)
        {
        }

        public bool NeedRefresh { get; protected set; }
        public string Title { get; protected set; }

        public virtual void Cancel()
        {
        }
    }
}
