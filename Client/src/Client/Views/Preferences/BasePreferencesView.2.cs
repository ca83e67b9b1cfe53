using System;
using System.Runtime.CompilerServices;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Preferences {
    /// <summary>
    /// Base for every preferences page. Subclasses set Name and Title, which PagedPreferencesView
    /// uses as the stack child name and the sidebar label.
    /// </summary>
    public class BasePreferencesView : Container
    {
        /// <summary>
        /// CallerFilePath passes the deriving file's path to BuilderHelper, so each page finds its
        /// own builder resources.
        /// </summary>
        protected BasePreferencesView([CallerFilePath] string path = null) : this(BuilderHelper.CreateBuilder(path), path)
        {

        }

        private BasePreferencesView(Builder builder, string path = null) : base(BuilderHelper.GetRootWidget(builder, path))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            Builder = builder;
        }

        protected BasePreferencesView(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Pages set this when a change needs the UI rebuilt. PagedPreferencesView collects it
        /// after a successful Save.
        /// </summary>
        public bool NeedRefresh { get; protected set; }

        public string Title { get; protected set; }

        protected Builder Builder { get; init; }

        public virtual void Cancel()
        {
        }

        /// <summary>
        /// The engine the page edits (ISettingPage is an IEngine): the current UI engine until one is
        /// loaded, a dummy one once cleared.
        /// </summary>
        public ConnectionEngine Engine { get; private set; } = EngineCurrencyManager.CurrentUIEngine;

        public virtual void ClearEngine(bool doOnEngineChanged = true)
        {
            Engine = ConnectionEngine.Dummy;
            if (doOnEngineChanged)
            {
                OnEngineChanged();
            }
        }

        public virtual void LoadEngine(ConnectionEngine engine)
        {
            Engine = engine;
            OnEngineChanged();
        }

        public virtual void OnEngineChanged()
        {
        }

        /// <summary>
        /// Fills the combo box with the localized values of T (see WidgetUtils.PopulateLocalized).
        /// </summary>
        protected void PopulateLocalized<T>(ComboBox comboBox, Predicate<T> isDefault = null, T[] excludedValues = null)
        {
            Client.Utils.WidgetUtils.PopulateLocalized(comboBox, isDefault, excludedValues);
        }
    }
}
