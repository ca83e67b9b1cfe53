using System;
using System.IO;
using System.Linq;
using Client;
using Foundation;
using WebKit;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The downloads of the embedded browsers: each WebKit download is listed as a status item (the
	/// download window binds to "Downloads"); a finished file is moved from its temporary path to the
	/// user's Downloads folder under the name the server suggested.
	/// </summary>
	public class DownloadManager : NSObject, IWKDownloadDelegate
	{
		private static readonly Lazy<DownloadManager> sharedManager = new Lazy<DownloadManager>(() => new DownloadManager());

		private BaseDownloadStatusItem[] downloads = Array.Empty<BaseDownloadStatusItem>();
		private DownloadWindowController windowController;
		private WKWebView downloadWebView;

		public static DownloadManager SharedManager => sharedManager.Value;

		[Export("Downloads")]
		public BaseDownloadStatusItem[] Downloads
		{
			get => downloads;
			private set
			{
				WillChangeValue("Downloads");
				downloads = value;
				DidChangeValue("Downloads");
			}
		}

		public void StartDownload(NSUrl url, bool showWindow) => StartDownload(new NSUrlRequest(url), showWindow);

		/// <summary>
		/// Downloads a request outside any page, through a web view kept for that purpose.
		/// </summary>
		public void StartDownload(NSUrlRequest request, bool showWindow)
		{
			downloadWebView ??= new WKWebView();
			downloadWebView.StartDownload(request, download => download.Delegate = this);

			if (showWindow)
			{
				ShowDownloadWindow();
			}
		}

		[Export("download:decideDestinationUsingResponse:suggestedFilename:completionHandler:")]
		public void DecideDestination(WKDownload download, NSUrlResponse response, string suggestedFilename, Action<NSUrl> completionHandler)
		{
			var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.tmp");
			completionHandler(NSUrl.FromFilename(path));
			AddDownload(download, suggestedFilename, path);
		}

		[Export("download:didFailWithError:resumeData:")]
		public void DidFail(WKDownload download, NSError error, NSData resumeData) => Fail(download, error, resumeData);

		[Export("downloadDidFinish:")]
		public void DidFinish(WKDownload download) => Finish(download);

		public void AddDownload(WKDownload download, string suggestedFileName, string temporaryFilePath)
		{
			var item = new WKDownloadStatusItem(download, suggestedFileName, temporaryFilePath);
			ThreadManager.Invoke(() => Downloads = Downloads.Append(item).ToArray(), false, false);
		}

		public void Fail(WKDownload download, NSError error, NSData resumeData)
		{
			Find(download)?.Failed(error?.LocalizedDescription, resumeData);
		}

		public void Finish(WKDownload download)
		{
			var item = Find(download);

			if (item == null)
			{
				return;
			}

			var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
			Directory.CreateDirectory(folder);
			var name = Path.GetFileName(item.FileName);
			var target = Path.Combine(folder, string.IsNullOrEmpty(name) ? Path.GetFileName(item.TemporaryFilePath) : name);

			// An existing file keeps its name; the new one gets a number, as Finder does.
			for (int i = 2; File.Exists(target); i++)
			{
				target = Path.Combine(folder, $"{Path.GetFileNameWithoutExtension(name)} ({i}){Path.GetExtension(name)}");
			}

			if (File.Exists(item.TemporaryFilePath))
			{
				File.Move(item.TemporaryFilePath, target);
			}

			item.Finished(target);
		}

		/// <summary>
		/// Removed items that are still running are cancelled first.
		/// </summary>
		public void RemoveDownloads(BaseDownloadStatusItem[] items)
		{
			if (items == null || items.Length == 0)
			{
				return;
			}

			foreach (var item in items.Where(i => i.IsDownloading))
			{
				item.Cancel();
			}

			foreach (var item in items)
			{
				item.Release();
			}

			Downloads = Downloads.Except(items).ToArray();
		}

		public void ShowDownloadWindow(ConnectionEngine engine = null)
		{
			windowController ??= new DownloadWindowController();

			if (engine != null)
			{
				windowController.LoadEngine(engine);
			}

			windowController.ShowWindow(this);
		}

		private WKDownloadStatusItem Find(WKDownload download) => Downloads.OfType<WKDownloadStatusItem>().FirstOrDefault(i => i.Download == download);
	}
}
