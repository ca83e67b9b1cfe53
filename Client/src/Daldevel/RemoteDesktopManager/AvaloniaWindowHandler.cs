/*
 * Shows a dialog view model as a modeless AppKit window. ShowDialog delegates the modal case to
 * ViewLocator. Show lazily creates a window controller around a non-sheet
 * AvaloniaDialogViewController and brings it to the front. When the window closes, the handler
 * unhooks its events and drops the controller, so the next Show builds a fresh window.
 */
using AppKit;
using Avalonia;
using Client;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class AvaloniaWindowHandler<TViewModel> : NSObject, CynoNor.Interfaces.IAvaloniaWindow<TViewModel> where TViewModel : BaseDialogViewModel
    {
        private readonly TViewModel dialogViewModel;

        private DialogWindowController? dialogWindowController;

        public TViewModel ViewModel => dialogViewModel;

        public AvaloniaWindowHandler(TViewModel dialogViewModel)
        {
            this.dialogViewModel = dialogViewModel;
        }

        public void Close()
        {
            dialogWindowController?.Close();
        }

        public System.Windows.Forms.DialogResult ShowDialog()
        {
            return ViewLocator.ShowDialog(dialogViewModel);
        }

        public void Show()
        {
            // Centering happens only on the call that creates the window, so reactivating it keeps
            // its current position.
            var firstOpen = false;
            if (dialogWindowController is null)
            {
                dialogWindowController = DialogHelper.GetDialogWindowForViewController(new AvaloniaDialogViewController<TViewModel>(dialogViewModel, isSheet: false));
                dialogWindowController.DialogShouldClose += DialogShouldClose;
                dialogWindowController.DialogWillClose += DialogWillClose;
                firstOpen = true;
            }

            dialogWindowController.Window.MakeKeyAndOrderFront(this);
            if (firstOpen)
            {
                dialogWindowController.Window.Center();
            }
        }

        /// <summary>
        /// Asks the view model whether it may close with a Cancel result. A false answer vetoes the
        /// close.
        /// </summary>
        private void DialogShouldClose(object? sender, DialogWindowController.ShouldCloseEventArgs e)
        {
            if (!dialogViewModel.OnBeforeClose(System.Windows.Forms.DialogResult.Cancel))
            {
                e.ShouldClose = false;
            }
        }

        /// <summary>
        /// Unsubscribes before clearing the reference so that the closing controller keeps no link
        /// back to this handler.
        /// </summary>
        private void DialogWillClose()
        {
            dialogWindowController.DialogShouldClose -= DialogShouldClose;
            dialogWindowController.DialogWillClose -= DialogWillClose;
            dialogWindowController = null;
        }
    }
}
