// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the base of its views,
// written from the front end's hosts (AvaloniaView, AvaloniaDialogViewController, the dialog windows).
using System;
using Avalonia;
using Avalonia.Controls;

namespace Daldevel.CynoNor
{
    /// <summary>
    /// An Avalonia view hosted in a native view or window; it tells its host how the window around it should look.
    /// </summary>
    public class BaseAvaloniaView : UserControl, IDialogView
    {
        public static readonly StyledProperty<SizeToContent> SizeToContentProperty =
            AvaloniaProperty.Register<BaseAvaloniaView, SizeToContent>(nameof(SizeToContent));

        public SizeToContent SizeToContent
        {
            get => GetValue(SizeToContentProperty);
            set => SetValue(SizeToContentProperty, value);
        }

        public string Title { get; set; }

        public bool CanResize { get; set; } = true;

        public bool CloseButtonVisible { get; set; } = true;

        public bool MaximizeButtonVisible { get; set; } = true;

        public bool MinimizeButtonVisible { get; set; } = true;

        /// <summary>True when the view is styled like the operating system instead of the Fluent theme.</summary>
        public bool WithOsStyles { get; set; }

        /// <summary>Whether the native window holding the view is the key window.</summary>
        public bool IsActive { get; set; }

        /// <summary>The size the view asks of its host, in Avalonia units.</summary>
        public Size DesiredViewSize { get; set; }

        /// <summary>Raised after each measure with the size the content asks for.</summary>
        public event EventHandler<ContentMeasuredEventArgs> ContentMeasured;

        protected override Size MeasureOverride(Size availableSize)
        {
            var size = base.MeasureOverride(availableSize);
            ContentMeasured?.Invoke(this, new ContentMeasuredEventArgs(size));
            return size;
        }
    }

    /// <summary>What a view shown as a dialog tells the window around it.</summary>
    public interface IDialogView
    {
        string Title { get; }

        bool CanResize { get; }

        bool MaximizeButtonVisible { get; }

        bool MinimizeButtonVisible { get; }
    }

    /// <summary>The size a view measured for its content, when its host sizes itself to it.</summary>
    public class ContentMeasuredEventArgs : EventArgs
    {
        public ContentMeasuredEventArgs(Size measuredSize)
        {
            MeasuredSize = measuredSize;
        }

        public Size MeasuredSize { get; }
    }

    /// <summary>
    /// A view bound to a view model of a known type (its DataContext).
    /// </summary>
    public class BaseAvaloniaView<TViewModel> : BaseAvaloniaView where TViewModel : class
    {
        public TViewModel ViewModel => DataContext as TViewModel;
    }
}
