/*
 * Hosts the Avalonia view of a dialog view model in a non-modal, centered Gtk window through an
 * XEmbed socket. The initial size is the view's explicit Width and Height when set (not zero or
 * NaN), otherwise its measured desired size. The minimum is its MinWidth and MinHeight, otherwise
 * the desired size, given to the socket as a size request so the window cannot shrink below it.
 * All sizes are divided by the socket's ScaleFactor. A close request from the view model closes
 * the window, and Dispose unsubscribes, destroys the window and disposes the socket.
 */
using Avalonia;
using Avalonia.Media;
using Client.Views.Controls;
using Daldevel.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Windows
{
	public class AvaloniaWindow<TViewModel>:Window
		where TViewModel : BaseDialogViewModel
	{
		private readonly BaseAvaloniaView<TViewModel> dialogView;
		private readonly AvaloniaXEmbedGtkSocket socket;
		
		public AvaloniaWindow(TViewModel dialogViewModel) : base(ApplicationManager.ApplicationName)
		{
			this.dialogView = ViewLocator.GetViewForViewModel(dialogViewModel);
			this.dialogView.ViewModel.OnCloseDialog += this.Close;
			
			var vbox = new VBox();
			socket = new AvaloniaXEmbedGtkSocket(vbox.StyleContext.GetBackgroundColor(StateFlags.Normal))
			{
				Content = this.dialogView
			};
			vbox.PackStart(socket, true, true, 0);
			Add(vbox);

			// A width or height counts as set only when it is neither zero nor NaN.
			bool isWidthSet = this.dialogView.Width != 0 && !double.IsNaN(this.dialogView.Width);
			bool isHeightSet = this.dialogView.Height != 0 && !double.IsNaN(this.dialogView.Height);

			if (isWidthSet || isHeightSet)
			{
				DefaultSize = new Gdk.Size((int)(this.dialogView.Width/socket.ScaleFactor), (int)(this.dialogView.Height/socket.ScaleFactor));
			}

			socket.Realize();
			
			this.dialogView.Measure(global::Avalonia.Size.Infinity);
			
			// Each axis is chosen separately: with Width 600, Height unset and factor 2, the width
			// becomes 300 and the height is half the measured desired height.
			var initialWidth  = isWidthSet  ? this.dialogView.Width  : this.dialogView.DesiredSize.Width;
			var initialHeight = isHeightSet ? this.dialogView.Height : this.dialogView.DesiredSize.Height;
			
			DefaultSize = new Gdk.Size(
				(int)(initialWidth / socket.ScaleFactor),
				(int)(initialHeight / socket.ScaleFactor));

			Title = this.dialogView.Title;
			
			// Cleared after sizing so the view stretches with the window instead of keeping its
			// fixed size.
			this.dialogView.Width = double.NaN;
			this.dialogView.Height = double.NaN;

			// The minimum falls back to the desired size, for example MinWidth 0 with a desired
			// width of 500 at factor 1 gives a 500-pixel width request.
			var minWidth  = this.dialogView.MinWidth  != 0 && !double.IsNaN(this.dialogView.MinWidth)  ? this.dialogView.MinWidth  : this.dialogView.DesiredSize.Width;
			var minHeight = this.dialogView.MinHeight != 0 && !double.IsNaN(this.dialogView.MinHeight) ? this.dialogView.MinHeight : this.dialogView.DesiredSize.Height;

			socket.WidthRequest =  (int)(minWidth/socket.ScaleFactor);
			socket.HeightRequest = (int)(minHeight/socket.ScaleFactor);
			
			SetPosition(WindowPosition.Center);

			Resizable = this.dialogView.CanResize;
			Title = this.dialogView.Title;

			// Outside design mode the view's active state follows the window's "is-active"
			// property; in design mode it is always active.
			if (!global::Avalonia.Controls.Design.IsDesignMode)
			{
				this.dialogView.IsActive = IsActive;
				this.AddNotification("is-active", this.AvaloniaWindow_Notification);
			}
			else
			{
				this.dialogView.IsActive = true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.dialogView.ViewModel.OnCloseDialog -= this.Close;
				// GtkSharp's Dispose only drops the managed reference: the window is destroyed first, so the signals of
				// its closing (its socket's among them) find no native widget without its managed one.
				Destroy();
				this.socket?.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// The dialog result from the view model is ignored; the window simply closes.
		/// </summary>
		private void Close(System.Windows.Forms.DialogResult dialogResult)
		{
			this.Close();
		}

		private void AvaloniaWindow_Notification(object o, GLib.NotifyArgs args)
		{
			this.dialogView.IsActive = this.IsActive;
		}
	}
}
