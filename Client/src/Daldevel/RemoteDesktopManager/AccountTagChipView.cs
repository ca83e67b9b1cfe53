/*
 * Draws a small rounded label showing a fixed text, with one background and text colour pair for
 * light appearance and another for dark. Its size is the text measured in an 11-point system font
 * plus padding, reported through IntrinsicContentSize for Auto Layout. DrawRect picks the pair
 * that matches the current appearance, and an appearance change forces a redraw so the other pair
 * is used.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    internal sealed class AccountTagChipView : NSView
    {
        private const float FontSize = 11;
        private const float HorizontalPadding = 8;
        private const float VerticalPadding = 3;
        private const float CornerRadius = 4;

        private readonly string text;
        private readonly NSColor lightBackColor;
        private readonly NSColor darkBackColor;
        private readonly NSColor lightForeColor;
        private readonly NSColor darkForeColor;

        internal AccountTagChipView(string text, NSColor lightBack, NSColor darkBack, NSColor lightFore, NSColor darkFore) : base(CGRect.Empty)
        {
            this.text = text;
            this.lightBackColor = lightBack;
            this.darkBackColor = darkBack;
            this.lightForeColor = lightFore;
            this.darkForeColor = darkFore;

            WantsLayer = true;
            // Turned off so Auto Layout sizes the chip from IntrinsicContentSize instead of the
            // empty frame passed to the base constructor.
            TranslatesAutoresizingMaskIntoConstraints = false;
        }

        public override CGSize IntrinsicContentSize
        {
            get
            {
                NSFont font = NSFont.SystemFontOfSize(FontSize);
                var attrs = NSDictionary.FromObjectAndKey(font, NSStringAttributeKey.Font);
                CGSize textSize = new NSString(text).StringSize(attrs);
                // Padding is added on both sides, so text measuring 40 by 14 yields a chip of 56
                // by 20.
                return new CGSize(textSize.Width + HorizontalPadding * 2, textSize.Height + VerticalPadding * 2);
            }
        }

        /// <summary>
        /// Any appearance whose name contains "Dark", in any letter case, selects the dark colours.
        /// </summary>
        private bool IsDark => EffectiveAppearance.Name.Contains("Dark", StringComparison.OrdinalIgnoreCase);

        public override void DrawRect(CGRect dirtyRect)
        {
            NSColor backColor = IsDark ? darkBackColor : lightBackColor;
            NSColor foreColor = IsDark ? darkForeColor : lightForeColor;

            NSBezierPath path = NSBezierPath.FromRoundedRect(Bounds, CornerRadius, CornerRadius);
            backColor.SetFill();
            path.Fill();

            NSFont font = NSFont.SystemFontOfSize(FontSize);
            var attrs = new NSDictionary(NSStringAttributeKey.Font, font, NSStringAttributeKey.ForegroundColor, foreColor);
            CGSize textSize = new NSString(text).StringSize(attrs);
            // Centres the measured text in the bounds; bounds smaller than the text give a
            // negative origin, so the text spills out evenly on both sides.
            CGRect textRect = new CGRect(
                (Bounds.Width - textSize.Width) / 2,
                (Bounds.Height - textSize.Height) / 2,
                textSize.Width,
                textSize.Height);
            new NSString(text).DrawInRect(textRect, attrs);
        }

        public override void ViewDidChangeEffectiveAppearance()
        {
            base.ViewDidChangeEffectiveAppearance();
            // Colours are chosen only while drawing, so a redraw is needed to switch palettes.
            NeedsDisplay = true;
        }
    }
}
