/*
 * Shows the Avalonia view that belongs to a dialog view model inside a modal Gtk dialog, through
 * an XEmbed socket. The constructor finds the view and subscribes to the view model's close
 * request. ShowDialog sizes the dialog from the view's measured size, runs the modal loop and
 * disposes the dialog. CloseDialog records the result, ends the loop and disposes as well. The
 * value returned is the result recorded by CloseDialog, or the default when the dialog ended
 * another way.
 */
using System.Reflection.PortableExecutable;
using System.Windows.Forms;
using Avalonia.Controls;
using Client.Views.Controls;
using Daldevel.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using GLib;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
	public class AvaloniaDialog<TViewModel> : BaseModalDialog
		where TViewModel : BaseDialogViewModel
	{
		private readonly BaseAvaloniaView<TViewModel> avaloniaView;
		private DialogResult dialogResult;
		private AvaloniaXEmbedGtkSocket socket;

		public AvaloniaDialog(TViewModel dialogViewModel)
			: base(dialogViewModel.Engine, ApplicationManager.ApplicationName, UIManager.GetCurrentModalWindow(), DialogFlags.Modal | DialogFlags.DestroyWithParent)
		{
			this.avaloniaView = ViewLocator.GetViewForViewModel(dialogViewModel);
			this.avaloniaView.ViewModel.OnCloseDialog += this.CloseDialog;
		}
		
		public DialogResult ShowDialog()
		{
			socket = new AvaloniaXEmbedGtkSocket(ContentArea.StyleContext.GetBackgroundColor(StateFlags.Normal))
			{
				Content = this.avaloniaView
			};

			ContentArea.PackStart(socket, true, true, 0);

			// Realized before measuring; the socket's ScaleFactor divides the desired size, so an
			// 800 by 600 view at factor 2 gives a 400 by 300 dialog.
			socket.Realize();

			this.avaloniaView.Measure(global::Avalonia.Size.Infinity);

			DefaultSize = new Gdk.Size(
				(int)(this.avaloniaView.DesiredSize.Width / socket.ScaleFactor),
				(int)(this.avaloniaView.DesiredSize.Height / socket.ScaleFactor));

			socket.WidthRequest = DefaultSize.Width;
			socket.HeightRequest = DefaultSize.Height;

			// NaN clears the fixed size, so after the initial layout the view follows the socket's
			// size.
			this.avaloniaView.Width = double.NaN;
			this.avaloniaView.Height = double.NaN;

			Resizable = this.avaloniaView.CanResize;
			Title = this.avaloniaView.Title;

			if (!Design.IsDesignMode)
			{
				// Outside design mode the view's active state follows the dialog's "is-active"
				// property; in design mode it is always active.
				this.avaloniaView.IsActive = IsActive;
				this.AddNotification("is-active", AvaloniaDialog_Notification);
			}
			else
			{
				this.avaloniaView.IsActive = true;
			}

			this.ShowAll();

			var dialogResult = (ResponseType)this.Run();
			this.Dispose();

			return this.dialogResult;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.avaloniaView.ViewModel.OnCloseDialog -= this.CloseDialog;
				this.socket?.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Raised by the view model; it records the result that ShowDialog returns.
		/// </summary>
		private void CloseDialog(DialogResult obj)
		{
			dialogResult = obj;
			this.Respond(obj.ToResponseType());
			this.Dispose();
		}

		private void AvaloniaDialog_Notification(object o, NotifyArgs args)
		{
			this.avaloniaView.IsActive = this.IsActive;
		}
	}
}
