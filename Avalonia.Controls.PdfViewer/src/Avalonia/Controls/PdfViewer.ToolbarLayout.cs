using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Controls;
using Avalonia.Layout;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        /// <summary>
        /// Recomputes <see cref="IsMobileLayout"/> from the toolbar width
        /// (automatic mode only) and updates the narrow layout afterwards.</summary>
        private void UpdateLayoutMode()
        {
            bool newMobile;
            switch (ToolbarLayoutMode)
            {
                case PdfToolbarLayoutMode.Mobile:
                    newMobile = true;
                    break;
                case PdfToolbarLayoutMode.Desktop:
                    newMobile = false;
                    break;
                default:
                    double width = Bounds.Width;
                    // A width of 0 means the toolbar has not been measured yet. It does not force
                    // mobile here, so the current layout is kept until a real width arrives.
                    if (ForceMobileLayout || (width > 0 && width < 500))
                    {
                        // Narrow toolbar: mobile layout regardless of
                        // overflow state.
                        newMobile = true;
                    }
                    else if (IsMobileLayout)
                    {
                        // Already mobile: switch to desktop only once the
                        // toolbar has grown by more than 80 beyond the
                        // width recorded at the switch.
                        newMobile = LastDesktopWidth <= 0
                                    || width <= LastDesktopWidth + 80;
                    }
                    else
                    {
                        // Currently desktop: switch to mobile only when
                        // tools overflow while at most two buttons remain
                        // visible in the toolbar.
                        OverflowToolbarPanel? panel = centerToolbar;
                        // Only the desktop arrangement counts. In scroll mode children scroll
                        // rather than overflow, so overflow there must not trigger a switch.
                        bool overflowing = panel != null
                                           && !panel.IsScrollMode
                                           && panel.OverflowedChildren.Count > 0
                                           && panel.VisibleButtonCount <= 2;
                        if (overflowing)
                        {
                            // This width is the hysteresis baseline. If tools overflow at 620, the
                            // layout returns to desktop only once the width exceeds 700.
                            LastDesktopWidth = width;
                        }

                        newMobile = overflowing;
                    }
                    break;
            }
            // Assign only on change so an unchanged mode raises no property-change notification.
            if (IsMobileLayout != newMobile)
            {
                IsMobileLayout = newMobile;
            }
            // This runs even when the mode is unchanged, so the narrow layout always follows the
            // latest width.
            UpdateNarrowLayout();
        }

        /// <summary>
        /// Moves the center toolbar between the mobile host and the desktop
        /// host for the current <see cref="IsMobileLayout"/> value and
        /// toggles its scroll mode.
        /// </summary>
        private void UpdateOverflowHost()
        {
            if (centerToolbar == null || DesktopToolbarHost == null || mobileToolbarHost == null)
            {
                return;
            }

            bool mobile = IsMobileLayout;
            // Scroll mode follows the layout: scrolling on mobile, overflow into the menu on
            // desktop.
            centerToolbar.IsScrollMode = mobile;
            PlaceToolsForLayout(mobile);

            Panel target = mobile ? mobileToolbarHost : DesktopToolbarHost;
            // A control can have only one parent. It is detached from its current host before
            // being added, and this happens only when the host actually changes.
            if (centerToolbar.Parent != target)
            {
                (centerToolbar.Parent as Panel)?.Children.Remove(centerToolbar);
                target.Children.Add(centerToolbar);
            }

            // The hints depend on IsMobileLayout and the new host's extent, so they are recomputed
            // after the move.
            UpdateScrollHints();
        }

        /// <summary>
        /// Moves the format separator and the annotation, color and extra
        /// drop-downs between the pinned host (mobile) and the center
        /// toolbar in front of the more-options drop-down (desktop).
        /// </summary>
        private void PlaceToolsForLayout(bool mobile)
        {
            if (centerToolbar == null || MobilePinnedHost == null)
            {
                return;
            }

            Control?[] pinned = new Control?[]
            {
                formatSeparator,
                AnnotationDropDown,
                ColorDropDown,
                ExtraDropDown
            };

            // Always remove first so the move is idempotent in both directions.
            foreach (Control? c in pinned)
            {
                (c?.Parent as Panel)?.Children.Remove(c!);
            }

            if (mobile)
            {
                foreach (Control? c in pinned)
                {
                    if (c != null)
                    {
                        MobilePinnedHost.Children.Add(c);
                    }
                }
                // On mobile the separator is shown only while an annotation tool is visible.
                // Desktop sets it visible unconditionally below.
                UpdateSeparatorVisibility();
            }
            else
            {
                // Desktop: show the separator again and insert the tools
                // before the more-options drop-down.
                if (formatSeparator != null)
                {
                    formatSeparator.IsVisible = true;
                }

                int insertIndex = MoreOptionsDropDown != null
                    ? centerToolbar.Children.IndexOf(MoreOptionsDropDown)
                    : -1;

                // Without a more-options drop-down in the toolbar, the tools are appended at the
                // end.
                if (insertIndex < 0)
                {
                    insertIndex = centerToolbar.Children.Count;
                }

                foreach (Control? c in pinned)
                {
                    if (c != null)
                    {
                        centerToolbar.Children.Insert(insertIndex, c);
                        // Advancing the index keeps the tools in their array order rather than
                        // reversing them.
                        insertIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// In the mobile layout the format separator is only shown while at
        /// least one annotation tool is visible.
        /// </summary>
        private void UpdateSeparatorVisibility()
        {
            // In the desktop layout the separator stays visible. Skipping here keeps tool
            // visibility from hiding it.
            if (formatSeparator == null || !IsMobileLayout)
            {
                return;
            }

            formatSeparator.IsVisible = IsHighlightToolVisible || IsUnderlineToolVisible
                                         || IsSquigglyToolVisible || IsStrikethroughToolVisible
                                         || IsDrawToolVisible || IsTextToolVisible
                                         || IsShapeToolVisible || IsStampToolVisible
                                         || IsNoteToolVisible || IsLinkToolVisible
                                         || IsRedactToolVisible;
        }

        /// <summary>
        /// Refreshes the left/right hints of the mobile toolbar when it scrolls.
        /// </summary>
        private void OnMobileToolbarScrollChanged(object? sender, ScrollChangedEventArgs e)
        {
            UpdateScrollHints();
        }

        /// <summary>
        /// Computes whether the hints apply: the mobile layout with a scrollable
        /// content (extent width greater than the viewport width).
        /// </summary>
        private void UpdateScrollHints()
        {
            if (mobileToolbarScroll == null)
            {
                return;
            }

            double offset = mobileToolbarScroll.Offset.X;
            double viewport = mobileToolbarScroll.Viewport.Width;
            double extent = mobileToolbarScroll.Extent.Width;
            // The 1-pixel margin absorbs layout rounding. Content only a fraction wider than the
            // viewport shows no hints.
            bool overflowing = IsMobileLayout && extent > viewport + 1;

            if (mobileScrollLeftHint != null)
            {
                // The left hint appears once the content has scrolled more than 1 pixel from the
                // start.
                mobileScrollLeftHint.IsVisible = overflowing && offset > 1;
            }
            if (mobileScrollRightHint != null)
            {
                // With extent 300 and viewport 200, the maximum offset is 100. The right hint
                // hides from an offset of 99 onward.
                mobileScrollRightHint.IsVisible = overflowing && offset < extent - viewport - 1;
            }
        }

        /// <summary>
        /// Re-evaluates the layout mode and, while the more-options flyout
        /// is open, rebuilds its menu.
        /// </summary>
        private void OnMoreOptionsOpened(object? sender, EventArgs e)
        {
            UpdateLayoutMode();

            // The menu is rebuilt only while the flyout is actually open. A closed flyout keeps
            // its stale contents until the next open.
            if (((DropDownButton?)MoreOptionsDropDown)?.Flyout is PopupFlyoutBase popupFlyout
                && popupFlyout.IsOpen)
            {
                RebuildOverflowMenu();
            }
        }

        /// <summary>
        /// Rebuilds the overflow menu.
        /// </summary>
        private void OnOverflowChanged(object? sender, EventArgs e)
        {
            RebuildOverflowMenu();
        }

        /// <summary>
        /// Rebuilds the flyout menu contents from the visible buttons that
        /// currently overflow the toolbar. Handlers of the previous menu
        /// items are detached first.
        /// </summary>
        private void RebuildOverflowMenu()
        {
            if (centerToolbar == null || OverflowMenuPanel == null)
            {
                return;
            }

            // Detach before clearing so the discarded proxies stop mirroring and forwarding to the
            // toolbar buttons.
            DetachProxyHandlers();
            OverflowMenuPanel.Children.Clear();

            List<Control> overflowed = new();
            // Hidden buttons are left out, so the menu mirrors only what the user could otherwise
            // reach.
            foreach (Control c in centerToolbar.OverflowedChildren)
            {
                if (c.IsVisible)
                {
                    overflowed.Add(c);
                }
            }

            OverflowToolbarPanel.TrimBorderSeparators(overflowed);
            foreach (Control original in overflowed)
            {
                Control? clone = CreateFlyoutProxy(original);
                if (clone != null)
                {
                    OverflowMenuPanel.Children.Add(clone);
                }
            }
        }

        /// <summary>
        /// Drops the subscriptions of the previous flyout menu items.
        /// </summary>
        private void DetachProxyHandlers()
        {
            foreach (Action detach in DetachHandlers)
            {
                try
                {
                    detach();
                }
                catch
                {
                    // Ignore failures and continue with the rest.
                }
            }
            // The list is emptied even if some detach calls threw, so no handler runs twice on the
            // next rebuild.
            DetachHandlers.Clear();
        }

        /// <summary>
        /// Produce a flyout-menu 'duplicate' of a toolbar button that
        /// shares the same IsChecked state and forwards its Click/changed
        /// signals back to the source. The flyout clones are rebuilt
        /// from whatever the OverflowToolbarPanel surfaced as currently
        /// in overflow, so any handlers captured here only need to
        /// outlive the cycle they were created in. Returning null for
        /// unhandled types keeps the menu resilient to future toolbar
        /// additions.
        /// </summary>
        private Control? CreateFlyoutProxy(Control original)
        {
            if (original is Border orig
                && orig.Classes != null
                && orig.Classes.Contains("toolbar-separator"))
            {
                // Separators become thin flyout rules with a fallback colour when the resource is
                // missing.
                return new Border
                {
                    Height = 1,
                    Margin = new Avalonia.Thickness(6, 4),
                    Background = GetBrushResourceOrDefault("PdfFlyoutSeparatorColor",
                        new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.FromRgb(229, 231, 235)))
                };
            }

            var (iconGeometry, iconForeground) = GetIconAndBrush(original);
            // A non-string tooltip gives an empty label, while the icon is still shown.
            string label = ToolTip.GetTip(original) as string ?? string.Empty;

            // Toggles and plain buttons use this content. Drop-downs build their own with the
            // drop-down flag set.
            Control? displayContent = CreateMenuItem(iconGeometry, iconForeground, label, false);

            if (original is ToggleButton origToggle)
            {
                var proxy = new ToggleButton
                {
                    Content = displayContent
                };
                proxy.Classes.Add("flyout-menu-toggle");
                // Initial state is copied once. Later changes flow through onOrigChanged.
                proxy.IsChecked = origToggle.IsChecked;
                proxy.IsEnabled = origToggle.IsEnabled;

                EventHandler<RoutedEventArgs> onClick = (_, _) =>
                {
                    // The original's IsChecked change comes back through onOrigChanged. The
                    // equality check there stops it from being written to the proxy again.
                    origToggle.IsChecked = proxy.IsChecked;
                    HideDropDownFlyout();
                };
                proxy.Click += onClick;

                EventHandler<AvaloniaPropertyChangedEventArgs> onOrigChanged = (_, ev) =>
                {
                    if (ev.Property == ToggleButton.IsCheckedProperty)
                    {
                        bool? isChecked = ev.NewValue as bool?;
                        if (proxy.IsChecked != isChecked)
                        {
                            proxy.IsChecked = isChecked;
                        }
                    }
                    else if (ev.Property == InputElement.IsEnabledProperty)
                    {
                        // A null new value is treated as enabled.
                        bool enabled = (bool)(ev.NewValue ?? true);
                        if (proxy.IsEnabled != enabled)
                        {
                            proxy.IsEnabled = enabled;
                        }
                    }
                };
                origToggle.PropertyChanged += onOrigChanged;
                // Every subscription made here is undone on the next rebuild, so proxies of a
                // discarded menu do not keep the originals referenced.
                DetachHandlers.Add(() =>
                {
                    proxy.Click -= onClick;
                    origToggle.PropertyChanged -= onOrigChanged;
                });

                return proxy;
            }

            // DropDownButton and ToggleButton both derive from Button. Their branches must stay
            // ahead of the Button check, or they would get plain button proxies.
            if (original is DropDownButton origDropdown)
            {
                var proxy = new ToggleButton
                {
                    Content = CreateMenuItem(iconGeometry, iconForeground, label, true)
                };
                proxy.Classes.Add("flyout-menu-toggle");
                proxy.HorizontalContentAlignment = Avalonia.Layout.HorizontalAlignment.Stretch;
                // A drop-down's checked look comes from its class list, not from an IsChecked
                // property, so the proxy tracks Classes changes.
                proxy.IsChecked = HasActiveClass(origDropdown);
                proxy.IsEnabled = origDropdown.IsEnabled;

                EventHandler<RoutedEventArgs> onClick = (_, _) =>
                {
                    // Refresh the toggle state before the flyout opens.
                    proxy.IsChecked = HasActiveClass(origDropdown);
                    if (origDropdown.Flyout is PopupFlyoutBase flyout)
                    {
                        // The drop-down's own flyout opens anchored to the proxy, because the
                        // original sits hidden in overflow.
                        ShowFlyoutAt(flyout, proxy);
                    }
                };
                proxy.Click += onClick;

                EventHandler<AvaloniaPropertyChangedEventArgs> onOrigChanged = (_, ev) =>
                {
                    if (ev.Property == InputElement.IsEnabledProperty)
                    {
                        bool enabled = (bool)(ev.NewValue ?? true);
                        if (proxy.IsEnabled != enabled)
                        {
                            proxy.IsEnabled = enabled;
                        }
                    }
                };

                NotifyCollectionChangedEventHandler onClassesChanged = (_, _) =>
                {
                    bool isChecked = HasActiveClass(origDropdown);
                    if (proxy.IsChecked != isChecked)
                    {
                        proxy.IsChecked = isChecked;
                    }
                };

                origDropdown.PropertyChanged += onOrigChanged;
                origDropdown.Classes.CollectionChanged += onClassesChanged;
                DetachHandlers.Add(() =>
                {
                    proxy.Click -= onClick;
                    origDropdown.PropertyChanged -= onOrigChanged;
                    origDropdown.Classes.CollectionChanged -= onClassesChanged;
                });

                return proxy;
            }

            if (original is Button origButton)
            {
                var proxy = new Button
                {
                    Content = displayContent
                };
                proxy.Classes.Add("flyout-menu-button");
                proxy.IsEnabled = origButton.IsEnabled;

                EventHandler<RoutedEventArgs> onClick = (_, _) =>
                {
                    // The overflow flyout closes before the click is forwarded, so the forwarded
                    // action runs with the menu closed.
                    HideDropDownFlyout();
                    // Raising Click on the original runs its existing handlers, with no separate
                    // command path.
                    origButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                };
                proxy.Click += onClick;

                EventHandler<AvaloniaPropertyChangedEventArgs> onOrigChanged = (_, ev) =>
                {
                    if (ev.Property == InputElement.IsEnabledProperty)
                    {
                        bool enabled = (bool)(ev.NewValue ?? true);
                        if (proxy.IsEnabled != enabled)
                        {
                            proxy.IsEnabled = enabled;
                        }
                    }
                };
                origButton.PropertyChanged += onOrigChanged;
                DetachHandlers.Add(() =>
                {
                    proxy.Click -= onClick;
                    origButton.PropertyChanged -= onOrigChanged;
                });

                return proxy;
            }

            // Unhandled control types simply get no menu entry.
            return null;
        }

    }
}
