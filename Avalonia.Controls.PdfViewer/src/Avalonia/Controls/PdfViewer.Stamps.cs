using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Automation;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;

namespace Avalonia.Controls;

public partial class PdfViewer
{
    // Drops the rendered bitmaps of every page outside the given range and
    // shows the placeholder background in their place.
    private void ReleaseOffscreenPages(int firstVisible, int lastVisible)
    {
        // Only pages whose image currently holds a Bitmap are released; pages inside the inclusive
        // range firstVisible..lastVisible keep theirs.
        for (int i = 0; i < thumbnailImages.Count; i++)
        {
            if (i >= firstVisible && i <= lastVisible) continue;
            if (thumbnailImages[i].Source is not Bitmap bitmap) continue;

            // Detach the bitmap from the image before disposing it, so no control still shows a
            // disposed bitmap.
            thumbnailImages[i].Source = null;
            // pageBorders may be shorter than thumbnailImages, so check the index before touching
            // the border.
            if (i < pageBorders.Count)
            {
                pageBorders[i].Child = null;
                pageBorders[i].Background = GetBrushResourceOrDefault(
                    "PdfPagePlaceholderBackground",
                    new SolidColorBrush(Color.FromRgb(238, 238, 238)));
            }
            // Forget the bitmap and its page offset before disposing, so no list or map keeps a
            // disposed object.
            thumbnailBitmaps.Remove(bitmap);
            pageOffsets.Remove(i);
            // Dispose last, after every reference to the bitmap has been dropped.
            bitmap.Dispose();
        }
    }

    // Highlights the selected stamp in the open list.
    private void UpdateSelectedStampItem()
    {
        if (stampList == null) return;
        var selected = ResolvedStampLabel;
        foreach (var child in stampList.Children)
        {
            if (child is not Button button) continue;
            // Identify rows by their label — the stamp name may localize.
            if (child.Tag is not string label) continue;
            if (label == selected) button.Classes.Add("selected");
            else button.Classes.Remove("selected");
        }
    }
    // Updates the date toggle's text with the current date.
    private void UpdateIncludeDateToggle()
    {
        if (includeDateToggle == null) return;
        includeDateToggle.Content = string.Format(Strings.IncludeDateFormat, StampDateText);
        AutomationProperties.SetName(includeDateToggle, Strings.IncludeDate);
    }

    private void BindStampControls(TemplateAppliedEventArgs e)
    {
        stampDropDown = e.NameScope.Find<DropDownButton>("PART_StampDropDown");
        stampListPanel = e.NameScope.Find<StackPanel>("PART_StampStyleBar");
        includeDateToggle = e.NameScope.Find<CheckBox>("PART_StampDateToggle");
        stampList = e.NameScope.Find<StackPanel>("PART_StampList");
        var flyout = stampDropDown?.Flyout;
        if (flyout != null) flyout.Opened += OnStampFlyoutOpened;
        RebuildStampControls();
    }

    private void RebuildStampControls()
    {
        // With neither list part in the template there is nothing to build or refresh.
        if (stampListPanel == null && stampList == null) return;
        // Clearing first unhooks the Click handlers on the old buttons, so a rebuild never leaves
        // duplicate subscriptions behind.
        ClearStampControls();
        UpdateIncludeDateToggle();
        var selectedStyle = StampStyle;
        // Null means the previews carry no date line.
        var includedDate = IncludeStampDate ? StampDateText : null;

        // Style chooser: each button is a proper toolbar toggle (Tag carries
        // the enum value) showing a miniature preview of its rendering.
        if (stampListPanel != null)
        {
            foreach (PdfStampStyle style in Enum.GetValues<PdfStampStyle>())
            {
                var preview = new PdfStampPreview();
                // All style previews share the same colour, text and size, so they differ only by
                // style.
                preview.Configure(style, DefaultStampColorFor("Approved"), "Abc", null, 7);
                var button = new ToggleButton
                {
                    Tag = style,
                    Classes = { "toolbar-toggle" },
                    Padding = new Thickness(6, 7),
                    IsChecked = style == selectedStyle,
                    Content = preview,
                };
                ToolTip.SetTip(button, GetStampStyleName(style, Strings));
                AutomationProperties.SetName(button, GetStampStyleName(style, Strings));
                button.Click += OnStampStyleToggleClick;
                stampListPanel.Children.Add(button);
            }
        }
        // The style bar may exist without the stamp list; the label rows need stampList.
        if (stampList == null) return;
        foreach (var label in StampLabels)
        {
            var preview = new PdfStampPreview();
            preview.Configure(
                selectedStyle,
                StampColor ?? DefaultStampColorFor(label),
                label, includedDate, 11);

            var button = new Button
            {
                Tag = label,
                Classes = { "stamp-item" },
                Padding = new Thickness(6, 4),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Content = preview,
            };
            AutomationProperties.SetName(button, label);
            button.Click += OnStampLabelClick;
            stampList.Children.Add(button);
        }
        // New rows start unmarked, so the selection highlight is applied after they are added.
        UpdateSelectedStampItem();
    }

    // Unsubscribes and clears the style toggles and the stamp rows.
    private void ClearStampControls()
    {
        if (stampListPanel != null)
        {
            foreach (var child in stampListPanel.Children)
            {
                if (child is ToggleButton button) button.Click -= OnStampStyleToggleClick;
            }
            stampListPanel.Children.Clear();
        }
        if (stampList != null)
        {
            foreach (var child in stampList.Children)
            {
                if (child is Button button) button.Click -= OnStampLabelClick;
            }
            stampList.Children.Clear();
        }
    }

    // The date text and the row selection are refreshed each time the list opens.
    private void OnStampFlyoutOpened(object sender, EventArgs e)
    {
        UpdateIncludeDateToggle();
        UpdateSelectedStampItem();
    }

    // Unsubscribes and clears the template parts when the template is
    // re-applied.
    private void UnbindStampControls()
    {
        // Unhook the flyout before the dropdown reference is dropped, or the handler could not be
        // removed later.
        var flyout = stampDropDown?.Flyout;
        if (flyout != null) flyout.Opened -= OnStampFlyoutOpened;
        // The template parts are cleared before their fields are nulled, because
        // ClearStampControls needs the fields.
        ClearStampControls();
        stampDropDown = null;
        stampListPanel = null;
        includeDateToggle = null;
        stampList = null;
    }

    // The armed stamp label; otherwise the label whose stamp name matches
    // the stored id.
    private string ResolvedStampLabel
    {
        get
        {
            if (selectedStampLabel != null) return selectedStampLabel;
            // Without an armed label, the row to highlight comes from the stamp name stored in
            // blockingMessage.
            var id = blockingMessage;
            if (id != null)
            {
                foreach (var label in StampLabels)
                {
                    if (StampNameForLabel(label) == id)
                        return label;
                }
            }
            // Null when nothing is armed and no label's stamp name matches, so no row is
            // highlighted.
            return null;
        }
    }

    public bool IsStampToolVisible
    {
        get => GetValue(IsStampToolVisibleProperty);
        set => SetValue(IsStampToolVisibleProperty, value);
    }

    public IReadOnlyList<string> StampLabels
    {
        get => GetValue(StampLabelsProperty);
        set => SetValue(StampLabelsProperty, value);
    }

    public PdfAnnotationColor? StampColor
    {
        get => GetValue(StampColorProperty);
        set => SetValue(StampColorProperty, value);
    }

    public PdfStampStyle StampStyle
    {
        get => GetValue(StampStyleProperty);
        set => SetValue(StampStyleProperty, value);
    }

    public bool IncludeStampDate
    {
        get => GetValue(IncludeStampDateProperty);
        set => SetValue(IncludeStampDateProperty, value);
    }

    public string StampDateFormat
    {
        get => GetValue(StampDateFormatProperty);
        set => SetValue(StampDateFormatProperty, value);
    }

    public string StampDateText => FormatStampDate(DateTime.Now);

    public string FormatStampDate(DateTime date)
    {
        string formatted;
        // A custom format that is blank falls back to the default format; one that is not a valid
        // format string throws FormatException and also falls back.
        try
        {
            // Invariant culture keeps the default format's English month name;
            // custom formats may name days or months, which the invariant
            // calendar spells in English.
            formatted = date.ToString(
                string.IsNullOrWhiteSpace(StampDateFormat)
                    ? DefaultStampDateFormat
                    : StampDateFormat,
                CultureInfo.InvariantCulture);
        }
        catch (FormatException)
        {
            formatted = date.ToString(DefaultStampDateFormat, CultureInfo.InvariantCulture);
        }

        // Stamp dates are written in capitals.
        return formatted.ToUpperInvariant();
    }
    // Whether a stamp label is armed.
    private bool HasStampLabelOverride => selectedStampLabel != null;

    // A display name that round-trips through the saved appearance name.
    public static string StampNameForLabel(string label) =>
        label.Replace(" ", string.Empty);

    // Green for approval states, blue for informational states, red for the rest.
    public static PdfAnnotationColor DefaultStampColorFor(string label) =>
        StampNameForLabel(label) switch
        {
            "Approved" or "Received" or "Reviewed" or "Completed" or "Paid"
                or "Final" or "ForPublicRelease" =>
                new PdfAnnotationColor(31, 122, 76, 255),
            "AsIs" or "Copy" or "Draft" or "ForComment" or "Experimental" or "Departmental" =>
                new PdfAnnotationColor(44, 98, 196, 255), // blue: informational states
            _ => new PdfAnnotationColor(179, 52, 44, 255), // rejected, void and the remaining states
        };

    // Localized style names for the dropdown tooltips and accessibility names.
    public static string StampStyleDisplayName(PdfStampStyle style) =>
        GetStampStyleName(style, PdfViewerStrings.Default);

    private static string GetStampStyleName(PdfStampStyle style, PdfViewerStrings strings) =>
        style switch
        {
            PdfStampStyle.Classic => strings.StampStyleClassic,
            PdfStampStyle.Flat => strings.StampStyleFlat,
            PdfStampStyle.Outline => strings.StampStyleOutline,
            PdfStampStyle.Legal => strings.StampStyleLegal,
            PdfStampStyle.Pill => strings.StampStylePill,
            _ => style.ToString(),
        };

    private void OnStampStyleToggleClick(object sender, RoutedEventArgs e)
    {
        if (sender is ToggleButton { Tag: PdfStampStyle style })
        {
            // Clicking the style that is already selected unchecks the ToggleButton, but setting
            // StampStyle to the same value makes no change.
            if (StampStyle != style)
            {
                StampStyle = style;
            }
            else
            {
                // Re-check the toggle that just unchecked itself.
                RebuildStampControls();
            }
        }
    }

    private void OnStampLabelClick(object sender, RoutedEventArgs e)
    {
        if (sender is Button { Tag: string label })
        {
            SelectStampLabel(label);
            // Picking a label closes the dropdown and hands focus back to the viewer.
            if (stampDropDown?.Flyout is Flyout flyout) flyout.Hide();
            PostFocus();
        }
    }

    private void SelectStampLabel(string label)
    {
        // Drop any other active tool first.
        ResetAllAnnotationTools();
        // State is reset before the new label is armed, so a reset cannot clear the label just
        // set.
        ResetAnnotationState();
        ClearSelection();
        // The private field is what ResolvedStampLabel and HasStampLabelOverride read; the public
        // property is set alongside it.
        selectedStampLabel = label;
        SelectedStampLabel = label;
        // Mark the dropdown as the active tool.
        if (stampDropDown != null && !stampDropDown.Classes.Contains("shape-active"))
            stampDropDown.Classes.Add("shape-active");
        // Refresh the highlight and the active tool only after the label is stored, since both
        // read it.
        UpdateSelectedStampItem();
        UpdateActiveTool();
    }

    private void ClearStampLabelSelection()
    {
        selectedStampLabel = null;
        SelectedStampLabel = null;
        // Removing the class has no effect when it is absent, so this is safe to call when nothing
        // is armed.
        stampDropDown?.Classes.Remove("shape-active");
        RemoveStampPreview();
        UpdateSelectedStampItem();
        UpdateActiveTool();
    }
}
