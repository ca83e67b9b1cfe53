/*
 * Toolbar above an embedded web view: back, forward, go, find, zoom, typing macro and login
 * auto-fill buttons, plus a URL entry with a favicon. The toolbar holds no page state of its own.
 * Button handlers forward to Controller, and SetControlStates reads Controller's capability flags
 * to enable or hide buttons. Policy or data-source settings can limit auto-fill to a window after
 * the toolbar is shown. A one-shot 60-second timer then sets autoLoginTimedOut, after which
 * OnFillLogin refuses to fill.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Qualifiers;
using Daldevel.RemoteDesktopManager.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Controls.WebBrowser;

public class WebBrowserToolbar : Box
{
	#region Private Fields

	[UI] private readonly Button butBack = null;
	[UI] private readonly Button butForward = null;
	[UI] private readonly Button butFillLogin = null;
	[UI] private readonly Button butTypingMacro = null;
	[UI] private readonly Button butFind = null;
	[UI] private readonly Button butGo = null;
	[UI] private readonly Entry txtUrl = null;
	[UI] private readonly Spinner spinner = null;
	[UI] private readonly Image imgZoom = null;
	[UI] private readonly SpinButton sbZoomPercent = null;
	[UI] private readonly Button butReset = null;
	/// <summary>
	/// Started in OnShown only when a delay policy or setting is on. Its tick ends the auto-fill
	/// window.
	/// </summary>
	private readonly System.Timers.Timer blockAutoFillTimer;
	private bool autoLoginTimedOut;

	#endregion

	#region Constructors

	public WebBrowserToolbar() : this(BuilderHelper.CreateBuilder())
	{
	}

	/// <summary>
	/// Autoconnect must run first so the [UI] fields are bound before anything else touches them.
	/// </summary>
	private WebBrowserToolbar(Builder builder) : base(builder.GetRawOwnedObject(nameof(WebBrowserToolbar)))
	{
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);
		ShowUrl = true;
		blockAutoFillTimer = new(60000);
		blockAutoFillTimer.Elapsed += BlockAutoFillTimerTick;
	}

	#endregion

	#region Public Properties

	public IWebBrowserToolbarController Controller { get; set; }

	public Connection CurrentConnection { get; set; }

	public bool ShowUrl { get; set; }

	public string Url
	{
		get => txtUrl.Text;
		set
		{
			txtUrl.Text = value;

			if (!string.IsNullOrEmpty(Url))
			{
				// Copies the text into a local so the background favicon lookup uses the value
				// from this assignment.
				string url = Url;
				Task.Run(() =>
				{
					ImageManager.GetFaviconAsync(url).ContinueWith(task =>
					{
						// The favicon task completes off the UI thread, so the widget update is
						// marshalled back through ThreadManager.Invoke.
						ThreadManager.Invoke(() =>
						{
							Favicon = task.Result;
						});
					});
				});
			}
			else
			{
				Favicon = null;
			}
		}
	}

	public Daldevel.Drawing.Image Favicon
	{
		get => (Daldevel.Drawing.Image)txtUrl.PrimaryIconPixbuf;
		set
		{
			if (value != null)
			{
				// Any favicon is scaled to 16x16 for the entry icon; a null value shows the
				// default web icon instead.
				txtUrl.PrimaryIconPixbuf = (Gdk.Pixbuf)Daldevel.Utils.ImageUtils.ResizeImage(value, 16, 16);
			}
			else
			{
				txtUrl.PrimaryIconPixbuf = (Gdk.Pixbuf)ImageResources.RibbonWebSmall;
			}
		}
	}

	public double Zoom
	{
		// The spin button holds a whole percent, so 125 reads as 1.25.
		get => sbZoomPercent.ValueAsInt / 100.0;
		set
		{
			// The cast truncates, so 1.259 becomes 125 percent.
			sbZoomPercent.Value = (int)(value * 100);
			SetControlStates();
		}
	}

	#endregion

	#region Public Methods

	public void Go()
	{
		butGo.Click();
	}

	public void Go(string url)
	{
		Url = url;
		butGo.Click();
	}

	public void StartProgressRoller()
	{
		spinner.Active = true;
	}

	public void StopProgressRoller()
	{
		spinner.Active = false;
	}

	public void SetControlStates()
	{
		// The property patterns are false when Controller is null, so these buttons are disabled
		// until a controller is set.
		butFillLogin.Sensitive = Controller is { SupportAutoFillLogin: true };
		butTypingMacro.Sensitive = Controller is { SupportTypingMacro: true };
		butBack.Sensitive = Controller is { CanGoBack: true };
		butForward.Sensitive = Controller is { CanGoForward: true };
		butFind.Visible = Controller is { CanFind: true };
		txtUrl.Visible = ShowUrl;
		butGo.Visible = ShowUrl;

		// At exactly 100 percent, reset is disabled and the neutral icon is shown. Above 100 shows
		// the zoom-in icon, and below shows zoom-out.
		if (sbZoomPercent.ValueAsInt == 100)
		{
			butReset.Sensitive = false;
			imgZoom.Pixbuf = (Gdk.Pixbuf)ImageResources.RibbonMagnifierZoomSmall;
		}
		else
		{
			butReset.Sensitive = true;
			imgZoom.Pixbuf = (Gdk.Pixbuf)((sbZoomPercent.ValueAsInt > 100)
				? ImageResources.RibbonMagnifierZoomInSmall
				: ImageResources.RibbonMagnifierZoomOutSmall);
		}
	}

	#endregion

	#region Private Methods

	private void BlockAutoFillTimerTick(object sender, EventArgs e)
	{
		// System.Timers.Timer repeats by default, so it is switched off here to make the timeout
		// fire once. The handler runs on a thread-pool thread and only sets a flag.
		blockAutoFillTimer.Enabled = false;
		blockAutoFillTimer.Stop();

		autoLoginTimedOut = true;
	}

	#endregion

	#region Event Handlers

	private void OnShown(object sender, EventArgs args)
	{
		if (PolicyManager.Policy.DisableWebsiteCredentialAutoFillAfterDelay ||
			ConnectionManager.DataSourceSettings.DisableWebsiteCredentialAutoFillAfterDelay)
		{
			blockAutoFillTimer.Start();
		}

		SetControlStates();
	}

	private void OnBack(object sender, EventArgs args)
	{
		Controller?.GoBack();
	}

	private void OnForward(object sender, EventArgs args)
	{
		Controller?.GoForward();
	}

	private void OnRefresh(object sender, EventArgs args)
	{
		Controller?.RefreshPage();
	}

	private void OnHome(object sender, EventArgs args)
	{
		Controller?.NavigateHome();
	}

	private void OnStop(object sender, EventArgs args)
	{
		Controller?.Stop();
	}

	private void OnFillLogin(object sender, EventArgs args)
	{
		if (Controller == null)
		{
			return;
		}

		// Entries from an external repository are refused before any timeout check.
		if (CurrentConnection != null && CurrentConnection.IsExternalRepository)
		{
			UIManager.ShowErrorMessage(MsgResources.AccessDeniedPleaseSelectTheEntrysVaultToProceed);
			return;
		}

		// Fill is also refused once the delay has passed or while ConnectionManager is not ready.
		if (autoLoginTimedOut || !ConnectionManager.IsReady)
		{
			UIManager.ShowErrorMessage(MsgResources.TheLoginAutoFillDelayHasPassedReconnectAndTryAgain);
			return;
		}

		Controller.FillAutoLogin(false, out _);
	}

	private void OnTypingMacro(object sender, EventArgs args)
	{
		Controller.ExecuteTypingMacro();
	}

	private void OnOpenCurrentUrlExternally(object sender, EventArgs args)
	{
		try
		{
			// Opens the URL with the desktop's default handler. Any failure is logged silently
			// rather than shown.
			System.Diagnostics.Process.Start("xdg-open", Url);
		}
		catch (Exception ex)
		{
			LogManager.LogSilentError(ex);
		}
	}

	private void OnFind(object sender, EventArgs args)
	{
		Controller?.Find();
	}

	private void OnGo(object sender, EventArgs args)
	{
		if (!Url.ToLower().Equals("about:blank") &&
			!Url.ToLower().StartsWith("http://") &&
			!Url.ToLower().StartsWith("https://"))
		{
			Url = $"https://{Url}";
		}

		Controller?.Navigate();
	}

	private void OnUrlFocus(object sender, FocusInEventArgs args)
	{
		// Select-all is deferred by 50 ms instead of running inside the focus handler. Returning
		// false removes the timeout, so it runs once.
		GLib.Timeout.Add(50, () =>
		{
			txtUrl.SelectRegion(0, -1);
			return false;
		});
	}

	private void OnZoomValueChange(object sender, EventArgs args)
	{
		// Converts the percent to a factor, so 150 is passed as 1.5.
		Controller.Zoom(sbZoomPercent.ValueAsInt / 100.0);
		SetControlStates();
	}

	private void OnResetZoom(object sender, EventArgs args)
	{
		// 100 is the value SetControlStates treats as unzoomed.
		sbZoomPercent.Value = 100;
	}

	#endregion
}
