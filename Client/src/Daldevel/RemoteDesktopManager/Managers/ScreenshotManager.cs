/*
 * Captures an image of the current connection's embedded view and sends it either to the general
 * pasteboard or to a JPEG file the user picks. TakeConnectionScreenshot serves both paths. It
 * resolves the embedded view to a controller that can produce a thumbnail, asks for one at the
 * host view's size, and wraps the result in an NSImage that the caller then disposes. ToFile
 * builds a default file name and folder, shows the save panel, encodes the image at the configured
 * quality, and can open the saved file afterwards.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ScreenshotManager
    {
        public static NSImage TakeConnectionScreenshot()
        {
            IEmbeddedView view = EmbeddedViewManager.CurrentEmbeddedView;
            if (view == null)
                return null;

            // Accepts a view that implements the recording interface itself, or a web browser
            // pager whose page controller is the WebKit page controller; any other view yields no
            // screenshot.
            Client.IWebMRecordingViewController viewController = view switch
            {
                Client.IWebMRecordingViewController vc => vc,
                // This one is for JIT
                EmbeddedWebBrowserPagerViewController { EmbeddedWebBrowserPageViewController: EmbeddedWebKitBrowserPageViewController webView } => webView,
                _ => null
            };

            if (viewController == null)
                return null;

            // Fallback size, used when the host view is missing or its frame has no positive width
            // and height.
            int width = 3840;
            int height = 2160;

            var hostView = view.View;
            if (hostView is { Frame.Width: > 0, Frame.Height: > 0 })
            {
                // Fractional frame sizes are rounded up, so a view 1280.5 wide asks for a
                // thumbnail 1281 wide.
                width = (int)Math.Ceiling(hostView.Frame.Width);
                height = (int)Math.Ceiling(hostView.Frame.Height);
            }

            var thumbnail = viewController.GetThumbnailInfo(width, height);
            if (thumbnail?.Image == null)
                return null;

            CGImage cgImage = thumbnail.Image.ToImage();
            if (cgImage == null)
                return null;

            var nsImage = new NSImage(cgImage, new CGSize(cgImage.Width, cgImage.Height));
            // The NSImage is built from the CGImage before this handle is disposed; the returned
            // NSImage belongs to the caller.
            cgImage.Dispose();

            return nsImage;
        }

        public static void ToClipboard()
        {
            NSImage screenshot = TakeConnectionScreenshot();
            if (screenshot == null)
                return;

            UIService.Invoke(() =>
            {
                var pasteboard = NSPasteboard.GeneralPasteboard;
                pasteboard.ClearContents();
                pasteboard.WriteObjects([screenshot]);
            });

            screenshot.Dispose();
        }

        public static void ToFile(bool open = false)
        {
            NSImage screenshot = TakeConnectionScreenshot();
            if (screenshot == null)
                return;

            Connection connection = EmbeddedViewManager.CurrentConnection;
            string defaultName = connection?.Name ?? "Screenshot";
            // Appends the local time in the sortable "s" format, then passes the whole name
            // through ReplaceInvalidChars before the .jpg extension is added.
            defaultName = $"{defaultName} - {DateTime.Now:s}";
            defaultName = FileManager.ReplaceInvalidChars(defaultName);
            defaultName += ".jpg";

            string defaultPath = GetDefaultDirectory();
            string selectedFilePath = DialogHelper.ShowSavePanel(FilterConsts.JPG_FILTER, defaultName, true, true, defaultPath);

            // A cancelled panel gives null or empty, and the image is disposed here because the
            // try/finally below is never reached.
            if (string.IsNullOrEmpty(selectedFilePath))
            {
                screenshot.Dispose();
                return;
            }

            try
            {
                SaveAsJpeg(screenshot, selectedFilePath, OptionManager.Options.ScreenshotJpegQuality);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                UIManager.ShowErrorMessage(ex.Message);
                // The finally block still disposes the image before this return, and the open step
                // is skipped after a failed save.
                return;
            }
            finally
            {
                screenshot.Dispose();
            }

            if (open)
            {
                try
                {
                    ProcessManager.Start(selectedFilePath, "", true, false, 0, true);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    UIManager.ShowErrorMessage(MsgResources.UnableToOpenTheImageCheckYourLogsForMoreInformation);
                }
            }
        }

        private static string GetDefaultDirectory()
        {
            // Folder order: the configured screenshot folder if it exists, then the user's
            // Desktop, then the home directory, and last the root directory separator.
            if (!string.IsNullOrEmpty(OptionManager.Options.DefaultScreenShotFolder) &&
                System.IO.Directory.Exists(OptionManager.Options.DefaultScreenShotFolder))
            {
                return OptionManager.Options.DefaultScreenShotFolder;
            }

            NSUrl desktopUrl = NSFileManager.DefaultManager.GetUrl(NSSearchPathDirectory.DesktopDirectory, NSSearchPathDomain.User, null, false, out _);
            if (desktopUrl != null && !string.IsNullOrEmpty(desktopUrl.Path))
            {
                return desktopUrl.Path;
            }

            NSUrl userUrl = NSFileManager.DefaultManager.GetUrl(NSSearchPathDirectory.UserDirectory, NSSearchPathDomain.User, null, false, out _);
            return userUrl?.Path ?? System.IO.Path.DirectorySeparatorChar.ToString();
        }

        private static void SaveAsJpeg(NSImage image, string filePath, int quality)
        {
            var cgImage = image.CGImage;
            
            if (cgImage == null)
                throw new InvalidOperationException("Unable to create an image for the screenshot.");

            var rep = new NSBitmapImageRep(cgImage);

            // Quality is a percentage, so 85 becomes a compression factor of 0.85.
            double compressionFactor = quality / 100.0;
            var compressionProperty = NSDictionary.FromObjectAndKey(
                NSNumber.FromDouble(compressionFactor),
                new NSString("NSImageCompressionFactor"));

            var jpegData = rep.RepresentationUsingTypeProperties(NSBitmapImageFileType.Jpeg, compressionProperty);
            
            if (jpegData == null)
            {
                rep.Dispose();
                throw new InvalidOperationException("Unable to encode the screenshot as JPEG.");
            }

            // The save is not atomic. A failure raises an exception that the caller reports to the user.
            bool success = jpegData.Save(filePath, false, out NSError error);
            // On both the failure path and the success path, the JPEG data and the bitmap rep are
            // disposed before leaving.
            if (!success)
            {
                jpegData.Dispose();
                rep.Dispose();
                throw new System.IO.IOException($"Failed to save screenshot: {error?.LocalizedDescription}");
            }

            jpegData.Dispose();
            rep.Dispose();
        }
    }
}
