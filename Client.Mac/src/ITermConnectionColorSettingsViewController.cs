/*
 * Backs a settings page where a connection's terminal colours are edited. The constructor passes
 * the base class the descriptor, a string fetched by integer key from the lookup class A, and the
 * main bundle. The View property exposes the base view as its concrete type. The restore action
 * writes fixed values straight onto ConnectionModel.ITerm, so the page and the model share that
 * object.
 */
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Settings page for the per-connection terminal colour scheme.
	/// </summary>
	[Register("ITermConnectionColorSettingsViewController")]
	public class ITermConnectionColorSettingsViewController : BaseSettingsViewController
	{
		/// <summary>
		/// The base class receives the string stored under key 37279. The descriptor is passed
		/// through unchanged.
		/// </summary>
		public ITermConnectionColorSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37279), NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// This property hides the base View. The cast throws InvalidCastException if the loaded
		/// view is of another type, and a null view comes back as null.
		/// </summary>
		public ITermConnectionColorSettingsView View
		{
			get
			{
				// This is an explicit cast, not an "as" conversion, so a wrong view type fails
				// here rather than later.
				return (ITermConnectionColorSettingsView)base.View;
			}
		}

		/// <summary>
		/// Resets every custom colour to the built-in defaults. Several entries share one value, so
		/// keep them paired when changing any of them: foreground, cursor and normal white share
		/// one value; background, selected text and normal black share one; bold, cursor text and
		/// bright white share one.
		/// </summary>
		[Action("btnRestoreDefaults_Click:")]
		private void BtnRestoreDefaultsClick(NSObject sender)
		{
			// Every value is fetched from the same lookup by integer key. The method only writes
			// model properties and never touches View.
			base.ConnectionModel.ITerm.CustomColorForeground = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37024);
			base.ConnectionModel.ITerm.CustomColorBackground = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37039);
			base.ConnectionModel.ITerm.CustomColorBold = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37054);
			base.ConnectionModel.ITerm.CustomColorSelection = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37069);
			// The colours that share a value reuse the earlier key rather than copying another
			// property, so each key must be changed at every line where it appears.
			base.ConnectionModel.ITerm.CustomColorSelectedText = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37039);
			base.ConnectionModel.ITerm.CustomColorCursor = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37024);
			base.ConnectionModel.ITerm.CustomColorCursorText = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37054);
			base.ConnectionModel.ITerm.CustomColorNormalBlack = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37039);
			// Normal red through normal cyan use the keys 37084 to 37159, rising by 15 per colour.
			base.ConnectionModel.ITerm.CustomColorNormalRed = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37084);
			base.ConnectionModel.ITerm.CustomColorNormalGreen = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37099);
			base.ConnectionModel.ITerm.CustomColorNormalYellow = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37114);
			base.ConnectionModel.ITerm.CustomColorNormalBlue = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37129);
			base.ConnectionModel.ITerm.CustomColorNormalMagenta = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37144);
			base.ConnectionModel.ITerm.CustomColorNormalCyan = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37159);
			// Normal white takes no new key of its own and reuses 37024.
			base.ConnectionModel.ITerm.CustomColorNormalWhite = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37024);
			// Bright black through bright cyan continue the same step of 15, from 37174 to 37264.
			base.ConnectionModel.ITerm.CustomColorBrightBlack = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37174);
			base.ConnectionModel.ITerm.CustomColorBrightRed = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37189);
			base.ConnectionModel.ITerm.CustomColorBrightGreen = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37204);
			base.ConnectionModel.ITerm.CustomColorBrightYellow = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37219);
			base.ConnectionModel.ITerm.CustomColorBrightBlue = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37234);
			base.ConnectionModel.ITerm.CustomColorBrightMagenta = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37249);
			base.ConnectionModel.ITerm.CustomColorBrightCyan = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37264);
			// Bright white reuses 37054 instead of taking the next key in the sequence.
			base.ConnectionModel.ITerm.CustomColorBrightWhite = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(37054);
		}
	}
}
