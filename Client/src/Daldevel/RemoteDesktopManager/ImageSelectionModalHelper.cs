using System;
using System.Linq;
using AppKit;
using Foundation;
using System.Reflection;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Helper class for displaying the image selection modal
    /// </summary>
    public static class ImageSelectionModalHelper
    {
        /// <summary>
        /// Custom popover proxy that can be passed to RDMImagePicker to handle modal closing
        /// </summary>
        private class CustomPopoverProxy : NSPopover
        {
            /// <summary>
            /// Stands in for the picker's popover. Close runs the callback instead of closing any
            /// popover, and this is what ends the modal session.
            /// </summary>
            private readonly Action onClose;
            
            public CustomPopoverProxy(Action onClose)
            {
                this.onClose = onClose;
            }
            
            public override void Close()
            {
                onClose?.Invoke();
            }
        }
        /// <summary>
        /// Shows the image selection modal (file picker or image picker) and calls back on UI thread when complete
        /// </summary>
        /// <param name="engine">Connection engine instance</param>
        /// <param name="currentImageName">Current image name</param>
        /// <param name="currentImageBytes">Current image bytes</param>
        /// <param name="isConnection">Is this for a connection or credential entry</param>
        /// <param name="onImageSelected">Callback to execute on UI thread when image is selected or modal closes</param>
        public static void ShowImageSelection(
            Managers.ConnectionEngine engine,
            string currentImageName,
            byte[] currentImageBytes,
            bool isConnection,
            Action<string, byte[]> onImageSelected,
            bool showSystemImageCategories = false)
        {
            // Create the image picker
            var imagePicker = new RDMImagePicker(new CoreGraphics.CGRect(0, 0, 64, 64));

            // Load the images from the engine
            imagePicker.LoadEngine(engine);

            // Set mode based on whether it's a connection or credential entry
            imagePicker.IsConnection = isConnection;
            // Mode and IsConnection are both set from the same flag. The controller below is built
            // with this same mode.
            imagePicker.Mode = isConnection ? RDMImagePickerMode.Connection : RDMImagePickerMode.Credential;
            imagePicker.ShowSystemImageCategories = showSystemImageCategories;

            // Result fields are cleared first, because the result checks after the modal decide
            // success only by whether these are non-empty. Stale current values would otherwise
            // look like a selection.
            imagePicker.ImageName = string.Empty; // Start fresh
            imagePicker.ImageData = null;

            imagePicker.CustomImageID = string.Empty; // Start fresh

            // Create the selection controller
            var selectionController = new ImageSelectionController(engine, imagePicker, imagePicker.Mode);
            selectionController.IsConnection = isConnection;

            // Create and show the modal window
            var modalWindow = new NSWindow(
                new CoreGraphics.CGRect(0, 0, 600, 370),
                NSWindowStyle.Titled | NSWindowStyle.Closable,
                NSBackingStore.Buffered,
                false)
            {
                Title = Properties.UIResources.lblSelectImage,
                Level = NSWindowLevel.ModalPanel,
                ReleasedWhenClosed = false
            };

            // Get the view from the controller
            var viewObj = selectionController.ValueForKey(new NSString("view"));
            if (viewObj is NSView selectionView)
            {
                modalWindow.ContentView = selectionView;

                // Adjust window size to match view
                var contentRect = new CoreGraphics.CGRect(0, 0, selectionView.Frame.Width, selectionView.Frame.Height);
                var windowFrame = modalWindow.FrameRectFor(contentRect);
                modalWindow.SetFrame(windowFrame, false);
            }

            // Center the window on screen
            modalWindow.Center();
            modalWindow.MakeKeyAndOrderFront(null);

            // Track if modal has been closed to prevent stopping the modal twice
            bool modalClosed = false;

            // Setup custom popover proxy to handle modal closing
            var customPopover = new CustomPopoverProxy(() =>
            {
                if (!modalClosed)
                {
                    modalClosed = true;
                    // Stop the modal session so RunModalForWindow exits
                    try
                    {
                        NSApplication.SharedApplication.StopModal();
                        // Closing the window here also raises WillClose. The flag is already set,
                        // so that handler does nothing.
                        modalWindow?.Close();
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(ex);
                    }
                }
            });

            // Setup window close delegate to ensure modal stops even if window is closed via other means
            EventHandler windowWillCloseHandler = null;
            windowWillCloseHandler = (sender, e) =>
            {
                if (!modalClosed)
                {
                    modalClosed = true;
                    // Stop the modal session
                    try
                    {
                        NSApplication.SharedApplication.StopModal();
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebugErrorWithoutErrorHandling(ex);
                    }
                }
            };

            modalWindow.WillClose += windowWillCloseHandler;

            // Replace the popover with our custom one via reflection before showing
            try
            {
                // The property is looked up by name. If it does not exist, nothing is replaced and
                // the picker's own Close cannot end the modal, so only closing the window does.
                var popoverProperty = typeof(RDMImagePicker).GetProperty("Popover");
                popoverProperty?.SetValue(imagePicker, customPopover);
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);
            }

            // Use RunModalForWindow which properly processes mouse events
            try
            {
                // Blocks here until StopModal is called. Everything below runs after the window is
                // gone.
                NSApplication.SharedApplication.RunModalForWindow(modalWindow);
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);
            }

            // Modal has closed - check for results
            // Check if an image was selected (either as data, file path, or custom DB image)
            bool hasImageData = imagePicker?.ImageData != null && imagePicker.ImageData.Length > 0;
            bool hasImageName = !string.IsNullOrEmpty(imagePicker?.ImageName);
            bool hasCustomImageID = !string.IsNullOrEmpty(imagePicker?.CustomImageID);
            bool hasResult = hasImageData || hasImageName || hasCustomImageID;

            if (hasResult)
            {
                // Process the selected image immediately on current thread
                try
                {
                    string selectedImageName = imagePicker?.ImageName;
                    byte[] selectedImageBytes = null;

                    // Precedence is raw bytes, then name, then custom image ID, then the
                    // controller's bytes. Whenever bytes are returned, the name is blanked so the
                    // caller stores only one of them.
                    if (hasImageData)
                    {
                        // Direct image bytes (from file browser)
                        selectedImageBytes = imagePicker.ImageData.ToArray();
                        selectedImageName = string.Empty;
                    }
                    else if (hasImageName)
                    {
                        // Image from file path - pass path as-is, let caller handle normalization
                    }
                    else if (hasCustomImageID)
                    {
                        // Custom image from database
                        try
                        {
                            var customImage = CustomImageManager.Images
                                .FirstOrDefault(img => img.ID.ToString() == imagePicker.CustomImageID);
                            if (customImage?.CustomImage?.Image != null)
                            {
                                selectedImageBytes = customImage.CustomImage.Image;
                                selectedImageName = string.Empty;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogDebugErrorWithoutErrorHandling(ex);
                        }
                    }
                    else if (selectionController.SelectedImage != null)
                    {
                        // From ImageSelectionController
                        selectedImageBytes = selectionController.SelectedImage;
                        selectedImageName = string.Empty;
                    }

                    // Call callback on UI thread to persist the selection
                    Kernel.UIService.Invoke(() =>
                    {
                        try
                        {
                            onImageSelected?.Invoke(selectedImageName, selectedImageBytes);
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogDebugErrorWithoutErrorHandling(ex);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogManager.LogDebugErrorWithoutErrorHandling(ex);
                }
            }

            // Cleanup - detach window handler BEFORE closing to prevent double-triggering
            try
            {
                if (modalWindow != null)
                {
                    // Detached before disposal so the window does not call back into captured
                    // state once cleanup begins.
                    modalWindow.WillClose -= windowWillCloseHandler;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);
            }

            try
            {
                selectionController?.Dispose();
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);
            }

            try
            {
                // Detach the custom popover before disposing
                if (imagePicker != null)
                {
                    // Resetting the property to null keeps the picker from holding the proxy while
                    // it is disposed.
                    var popoverProperty = typeof(RDMImagePicker).GetProperty("Popover");
                    popoverProperty?.SetValue(imagePicker, null);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);
            }

            try
            {
                imagePicker?.Dispose();
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);
            }

            try
            {
                modalWindow?.Dispose();
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);
            }
        }
    }
}
