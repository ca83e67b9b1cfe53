/*
 * Shows a report's HTML result in a WebView inside an embedded container, with print, refresh and
 * save-as-HTML actions. A frame-load delegate sets the container's IsProcessing to true when a
 * provisional load starts and back to false when the load finishes, counting only loads the
 * IsSameWebFrameOrChild check relates to the main frame. A policy delegate turns link clicks to
 * SessionUrl or SessionUrlOpen hosts into data source and connection selections in the main form
 * and blocks those navigations. The report and its first result come from the constructor, and
 * refresh replaces the result using the previous parameters.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedReportViewerViewController")]
	public class EmbeddedReportViewerViewController : BaseEmbeddedViewController
	{
		private class ReportViewerWebFrameLoadDelegate : WebFrameLoadDelegate
		{
			/// <summary>
			/// Kept so the delegate can reach the parent's EmbeddedContainer on each load event.
			/// </summary>
			private readonly EmbeddedReportViewerViewController _parent;

			public ReportViewerWebFrameLoadDelegate(EmbeddedReportViewerViewController webViewController)
			{
				_parent = webViewController;
			}

			public override void FinishedLoad(WebView sender, WebFrame forFrame)
			{
				if (sender.MainFrame.IsSameWebFrameOrChild(forFrame) && _parent.EmbeddedContainer != null)
				{
					_parent.EmbeddedContainer.IsProcessing = false;
				}
			}

			public override void StartedProvisionalLoad(WebView sender, WebFrame forFrame)
			{
				if (sender.MainFrame.IsSameWebFrameOrChild(forFrame))
				{
					if (_parent.EmbeddedContainer != null)
					{
						_parent.EmbeddedContainer.IsProcessing = true;
					}
				}
			}
		}

		[Outlet]
		private WebView webView { get; set; }

		public EmbeddedReportViewerViewController(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// _report stays fixed for the controller's life, while _result is replaced on every
		/// refresh.
		/// </summary>
		readonly ReportDescriptor _report;
		ReportResult _result;
		public EmbeddedReportViewerViewController(ReportDescriptor report, ReportResult result) : base(nameof(EmbeddedReportViewerViewController))
		{
			_report = report;
			_result = result;
		}

		[Action("butPrintClick:")]
		private void butPrintClick(Foundation.NSObject sender)
		{
			DialogHelper.ShowPrintWebViewPanel(webView.MainFrame.FrameView, View.Window);
		}

		[Action("butRefreshClick:")]
		private void butRefreshClick(Foundation.NSObject sender)
		{
			// The new result is stored even when the page below is not reloaded.
			_result = _report.Refresh(_result.Parameters);

			// The page is only reloaded when a document is already loaded and the new result has
			// content.
			if ((webView.MainFrameDocument != null))
			{
				if (_result.Content != null)
				{
					webView.MainFrame.LoadHtmlString(_result.Content, null);
				}
			}
		}

		[Action("butSaveClick:")]
		private void butSaveClick(Foundation.NSObject sender)
		{
			DialogHelper.ShowSavePanel(new[] { Tools.FILTER_HTML }, string.Empty, true, true,
				path =>
				{
					// Saves the bytes the frame's data source holds, decoded as UTF-8, not a fresh
					// run of the report.
					var content = new NSString(webView.MainFrame.DataSource.Data, NSStringEncoding.UTF8).ToString();
					System.IO.File.WriteAllText(path, content);
				}, true);
		}

		private new void ReleaseDesignerOutlets()
		{
			if (webView != null)
			{
				webView.Dispose();
				webView = null;
			}
		}

		public new EmbeddedReportViewerView View
		{
			get
			{
				return (EmbeddedReportViewerView)base.View;
			}
		}

		public override void AwakeFromNib()
		{
			// Delegates are attached before the first load so its processing state and link
			// handling apply.
			webView.FrameLoadDelegate = new ReportViewerWebFrameLoadDelegate(this);
			webView.PolicyDelegate = new LinkHandlerPolicyHandler();

			// Close does not return on its own, so a null report stops here before the
			// dereference below.
			if (_report == null)
			{
				Close();
				return;
			}

			// The report title is used for both the controller text and the container's standard
			// title.
			Text = _report.Title;
			EmbeddedContainer.StandardTitle = _report.Title;

			var result = _result.Content;

			webView.MainFrame.LoadHtmlString(result, null);

			base.AwakeFromNib();
		}

		private class LinkHandlerPolicyHandler : WebPolicyDelegate
		{
			public override void DecidePolicyForNavigation(WebView webView, NSDictionary actionInformation, NSUrlRequest request, WebFrame frame, NSObject decisionToken)
			{
				NSNumber actionIndicatorNumber = (NSNumber)actionInformation.ValueForKey(WebActionNavigationTypeKey);
				int actionIndicatorInt = actionIndicatorNumber.Int32Value;

				// A navigation type of 0 is a link click in WebKit, so only clicked links are
				// treated as commands.
				if (actionIndicatorInt == 0)
				{
					var url = new Uri(request.Url.ToString());
					LinkClick(url);
					if (url.Host == "SessionUrl" || url.Host == "SessionUrlOpen")
					{
						// A command link is handled by LinkClick and never followed.
						WebView.DecideIgnore(decisionToken);
						return;
					}
				}
				// Every other navigation is allowed to continue; link clicks handled as commands
				// are not followed.
				WebView.DecideUse(decisionToken);
			}

			/// <summary>
			/// For the query "?Connect=abc", Split('=') gives ["?Connect", "abc"], and the leading
			/// '?' is trimmed to give "Connect". A query with no '=' gives an empty string.
			/// </summary>
			private string ExtractCommandType(Uri url)
			{
				var parts = url.Query.Split('=');
				if (!ArrayUtils.IsNullOrEmpty(parts) && parts.Length >= 2)
				{
					return parts[0].Trim('?');
				}

				return string.Empty;
			}

			/// <summary>
			/// For "?Connect=abc" this returns "abc". For "?a=b=c" it returns only "b", since parts
			/// after the second are ignored.
			/// </summary>
			private string ExtractCommand(Uri url)
			{
				if (url == null)
				{
					return string.Empty;
				}

				var parts = url.Query.Split('=');
				if (!ArrayUtils.IsNullOrEmpty(parts) && parts.Length >= 2)
				{
					return parts[1];
				}

				return string.Empty;
			}

			private void LinkClick(Uri url)
			{
				string commandType = string.Empty;
				string command = string.Empty;
				string parameters = string.Empty;

				// SessionUrl links carry their command type and value in the query.
				if (url.Host == "SessionUrl")
				{
					commandType = ExtractCommandType(url);
					command = ExtractCommand(url);
				}

				if (url.Host == "SessionUrlOpen")
				{
					// SessionUrlOpen links always mean Connect, and ProtocolHandlerManager
					// supplies the session and data source values.
					commandType = "Connect";
					command = ProtocolHandlerManager.ExtractSessionUrlOpenParameter(url);
					parameters = ProtocolHandlerManager.ExtractDataSourceUrlOpenParameter(url);
				}

				// Nothing happens unless both a command type and a command were found.
				if ((commandType == string.Empty || command == string.Empty))
				{
					return;
				}

				if (url.Host == "SessionUrl")
				{
					if (commandType == "Connect")
					{
						// We can use SelectConnection instead of ConnectConnections because it is already refreshing the IUConnectToolButtons
						UIManager.FrmMain.SelectConnection(EngineCurrencyManager.DataSourceEngine.FindConnection(command));
					}
				}

				if (url.Host == "SessionUrlOpen")
				{
					// Select a data source (if needed) then the connection
					UIManager.FrmMain.SelectDataSource(new System.Guid(parameters));
					UIManager.FrmMain.SelectConnection(EngineCurrencyManager.DataSourceEngine.FindConnection(command));	// We can use SelectConnection instead of ConnectConnections because it is already refreshing the IUConnectToolButtons
				}
			}
		}
	}
}
