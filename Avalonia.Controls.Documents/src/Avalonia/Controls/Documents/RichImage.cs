using Avalonia.Controls.Documents.Imaging;

namespace Avalonia.Controls.Documents
{
    /// <summary>
    /// An image among the text of a paragraph.
    /// </summary>
    public class RichImage : RichInline
    {
        /// <summary>
        /// Defines the <see cref="Source"/> property.
        /// </summary>
        public static readonly StyledProperty<RichImageSource?> SourceProperty =
            AvaloniaProperty.Register<RichImage, RichImageSource?>(nameof(Source));

        /// <summary>
        /// Defines the <see cref="Width"/> property; NaN follows the image.
        /// </summary>
        public static readonly StyledProperty<double> WidthProperty =
            AvaloniaProperty.Register<RichImage, double>(nameof(Width), double.NaN);

        /// <summary>
        /// Defines the <see cref="Height"/> property; NaN follows the image.
        /// </summary>
        public static readonly StyledProperty<double> HeightProperty =
            AvaloniaProperty.Register<RichImage, double>(nameof(Height), double.NaN);

        /// <summary>
        /// Defines the <see cref="AltText"/> property.
        /// </summary>
        public static readonly StyledProperty<string?> AltTextProperty =
            AvaloniaProperty.Register<RichImage, string?>(nameof(AltText));

        public RichImageSource? Source
        {
            get => GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public double Width
        {
            get => GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        public double Height
        {
            get => GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        public string? AltText
        {
            get => GetValue(AltTextProperty);
            set => SetValue(AltTextProperty, value);
        }
    }
}
