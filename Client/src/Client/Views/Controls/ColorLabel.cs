/*
 * A Label that keeps its own text, colour and bold flag and rebuilds Pango markup from them
 * whenever one of them changes. The new Text and Markup hide the base members, so only calls
 * through a ColorLabel reference take this path. The constructors store text without rendering it
 * until Text, Bold or TextColor is set.
 */
using System;
using System.Drawing;
using Gtk;


namespace Client.Views.Controls;


public class ColorLabel : Label
{
    private string text;
    private string markup;
    private bool bold;
    private Color textColor = Color.White;
    
    public ColorLabel()
    {
        
    }

    public ColorLabel(string defaultValue)
    {
        text = defaultValue;
    }

    public ColorLabel(IntPtr raw) : base(raw)
    {
        text = base.Text;
    }

    public static string GenerateMarkup(string text, Color color, bool isBold = false)
    {
        // The text is escaped, so characters such as < or & are shown literally.
        string escaped = System.Security.SecurityElement.Escape(text ?? string.Empty);
        string newtext = (isBold) ? $"<b>{escaped}</b>" : escaped;
        // Example: text "a<b" with Color.FromArgb(255, 0, 0) and bold gives <span
        // color="#FF0000"><b>a&lt;b</b></span>.
        return $"<span color=\"{ColorTranslator.ToHtml(color)}\">{newtext}</span>";
    }

    public new string Text
    {
        get => text;
        set
        {
            text = value;
            Markup = GenerateMarkup(text, TextColor, Bold);
        }
    }

    public new string Markup
    {
        get => markup;
        set
        {
            markup = value;
            base.Markup = value;
        }
    }

    public bool Bold
    {
        get => bold;
        set
        {
            bold = value;
            Markup = GenerateMarkup(text, textColor, bold);
        }
    }

    public Color TextColor
    {
        get => textColor;
        set
        {
            textColor = value;
            Markup = GenerateMarkup(text, textColor, bold);
        }
    }
}
