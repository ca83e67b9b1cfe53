/*
 * Implements IAvaloniaWindow for a view model, in either of two ways. ShowDialog builds a new
 * modal AvaloniaDialog on each call and disposes it once it returns. Show keeps at most one
 * AvaloniaWindow, bringing it forward when it already exists. Deleting that window disposes it and
 * clears the field, so the next Show builds a fresh window.
 */
using System;
using System.Windows.Forms;
using Avalonia.Controls;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.Interfaces;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;

namespace Client.Windows
{
	public class AvaloniaWindowHandler<TViewModel> : IAvaloniaWindow<TViewModel>
		where TViewModel : BaseDialogViewModel
	{
		private TViewModel viewModel;
		
		private AvaloniaWindow<TViewModel> avaloniaWindow = null;
		private bool isDisposed = false;
	
		public AvaloniaWindowHandler(TViewModel viewModel)
		{
			this.viewModel = viewModel;
		}
		
		public TViewModel ViewModel => this.viewModel;

		/// <summary>
		/// Does nothing when no window is open.
		/// </summary>
		public void Close()
		{
			this.avaloniaWindow?.Close();
		}

		public DialogResult ShowDialog()
		{
			using (var dialog = new AvaloniaDialog<TViewModel>(this.viewModel))
			{
				return dialog.ShowDialog();
			}
		}
		
		public void Show()
		{
			if (this.avaloniaWindow == null)
			{
				this.avaloniaWindow = new AvaloniaWindow<TViewModel>(this.viewModel);
				this.avaloniaWindow.DeleteEvent += this.OnDeleteAvaloniaWindow;
				this.avaloniaWindow.ShowAll();
			}
			else
			{
				this.avaloniaWindow.Present();
			}
		}
		
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The isDisposed flag makes repeated calls harmless; only the open window, if any, is
		/// disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (this.isDisposed)
			{
				return;
			}

			if (disposing)
			{
				this.avaloniaWindow?.Dispose();
			}

			this.isDisposed = true;
		}

		/// <summary>
		/// Unhooks, disposes and forgets the window, so Present is never called on a closed one.
		/// </summary>
		private void OnDeleteAvaloniaWindow(object o, Gtk.DeleteEventArgs args)
		{
			this.avaloniaWindow.DeleteEvent -= this.OnDeleteAvaloniaWindow;
			this.avaloniaWindow.Dispose();
			this.avaloniaWindow = null;
		}
	}
}
