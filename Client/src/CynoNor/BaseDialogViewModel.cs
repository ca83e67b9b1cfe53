// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the base of the dialog view
// models, written from the front end's dialog hosts (AvaloniaDialogViewController, AvaloniaWindowHandler).
using System;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.CynoNor.ViewModels
{
    /// <summary>
    /// A view model shown in a dialog or modeless window; it asks its host to close with a result.
    /// </summary>
    public abstract class BaseDialogViewModel : IEngine
    {
        protected BaseDialogViewModel(ConnectionEngine engine)
        {
            Engine = engine;
        }

        public ConnectionEngine Engine { get; private set; }

        public string Title { get; set; }

        public bool IsTopmost { get; set; }

        /// <summary>Raised when the view model asks its host to close with the given result.</summary>
        public event Action<DialogResult> OnCloseDialog;

        public void ClearEngine(bool doOnEngineChanged = true)
        {
            Engine = null;
            if (doOnEngineChanged)
            {
                OnEngineChanged();
            }
        }

        public void LoadEngine(ConnectionEngine engine)
        {
            Engine = engine;
            OnEngineChanged();
        }

        /// <summary>Lets the view model read the engine it was created with once its window is up.</summary>
        public void RaiseInitialEngineChanged()
        {
            OnEngineChanged();
        }

        protected virtual void OnEngineChanged()
        {
        }

        public virtual void OnBeforeShow()
        {
        }

        /// <summary>Returns false to keep the window open when it is closed with the given result.</summary>
        public virtual bool OnBeforeClose(DialogResult result)
        {
            return true;
        }

        protected void CloseDialog(DialogResult result)
        {
            if (OnBeforeClose(result))
            {
                OnCloseDialog?.Invoke(result);
            }
        }
    }
}
