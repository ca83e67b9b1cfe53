/*
 * Runs the custom image picker as a modal window seeded with the caller's current image, then
 * reports a name and byte pair back through a callback. After an OK response, the picked info is
 * turned into one of three shapes: empty name with null bytes for the default image, empty name
 * with bytes for raw or rendered image data, or a name with null bytes for a named image.
 * Cancelling, an OK with no info, or an exception while running the window hands back the values
 * the caller passed in. The window is disposed afterwards in every case.
 */
using Business = Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
namespace Client.Helpers;

using System;
using Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Managers;
using Windows.ImageManagement;

public static class ImageSelectionHelper
{
    public static void ShowImageSelection(
        ConnectionEngine engine,
        string currentImageName,
        byte[] currentImageBytes,
        bool isConnection,
        Action<string, byte[]> onImageSelected)
    {
        // These locals are captured by the lambdas below, so the cancel, empty-result and error
        // paths can return the caller's own values.
        var oldImageName = currentImageName;
        var oldImageBytes = currentImageBytes;

        // The window is built with null and empty arguments, and its starting state comes from the
        // three properties set next.
        SelectCustomImageWindow window = new SelectCustomImageWindow(engine, null, null, string.Empty, string.Empty);

        window.IsConnection = isConnection;
        window.InitialImageName = currentImageName;
        window.InitialImageBytes = currentImageBytes;

        try
        {
            var result = window.Run();
            // Run returns an int, so it is compared against the cast Ok response; any other
            // response counts as a cancel.
            if (result == (int)Gtk.ResponseType.Ok)
            {
                var info = window.CurrentImageInfo;

                if (info != null)
                {
                    string selectedImageName = null;
                    byte[] selectedImageBytes = null;

                    // The checks run in priority order: default, then original bytes, then image
                    // name, then rendered image. If none matches, both values stay null and are
                    // passed that way.
                    if (info.IsDefault)
                    {
                        selectedImageName = string.Empty;
                        selectedImageBytes = null;
                    }
                    else if (info.OriginalByteArray != null)
                    {
                        selectedImageBytes = info.OriginalByteArray;
                        selectedImageName = string.Empty;
                    }
                    else if (!string.IsNullOrEmpty(info.ImageName))
                    {
                        selectedImageName = info.ImageName;
                        selectedImageBytes = null;
                    }
                    else if (info.Image != null)
                    {
                        // ReSharper disable once AssignNullToNotNullAttribute
                        selectedImageBytes = ImageManager.GetImageBytes(info.Image);
                        selectedImageName = string.Empty;
                    }

                    // The callback is posted through UIService, and its own try/catch only logs an
                    // exception, so a failing callback never reaches the outer catch below.
                    UIService.Invoke(() =>
                    {
                        try
                        {
                            onImageSelected?.Invoke(selectedImageName, selectedImageBytes);
                        }
                        catch (Exception e2)
                        {
                            LogManager.LogDebugErrorWithoutErrorHandling(e2);
                        }
                    });
                }
                else
                {
                    UIService.Invoke(() =>
                    {
                        try
                        {
                            onImageSelected?.Invoke(oldImageName, oldImageBytes);
                        }
                        catch (Exception e1)
                        {
                            LogManager.LogDebugErrorWithoutErrorHandling(e1);
                        }
                    });
                }
            }
            else
            {
                UIService.Invoke(() =>
                {
                    try
                    {
                        onImageSelected?.Invoke(oldImageName, oldImageBytes);
                    }
                    catch (Exception e2)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(e2);
                    }
                });
            }
        }
        catch (Exception ex)
        {
            // The error is logged and shown to the user, and then the caller still gets its
            // original values back.
            LogManager.LogDebugErrorWithoutErrorHandling(ex);
            UIManager.ShowErrorMessage($"Error showing image selector: {ex.Message}");
            UIService.Invoke(() =>
            {
                try
                {
                    onImageSelected?.Invoke(oldImageName, oldImageBytes);
                }
                catch (Exception e3)
                {
                    LogManager.LogDebugErrorWithoutErrorHandling(e3);
                }
            });
        }
        finally
        {
            // Disposal has its own catch, so a failure while disposing is logged and does not
            // replace the result already sent.
            try
            {
                window.Dispose();
            }
            catch (Exception e4)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(e4);
            }
        }
    }
}
