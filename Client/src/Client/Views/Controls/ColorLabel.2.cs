/*
 * Label that keeps its plain text, color and boldness, and rebuilds Pango markup from them
 * whenever any of the three changes. GenerateMarkup escapes the text, optionally wraps it in <b>,
 * and places the result in a span whose color is an HTML color string.
 */
using System.Drawing;
using Gtk;

namespace Client.Views.Controls;

public class ColorLabel : Label
{
    public ColorLabel()
    {
        
    }
    
    public ColorLabel(string defaultValue)
    {
        // Only the field is stored here; no markup is generated until Text, Bold or TextColor is
        // set.
        this.text = defaultValue;
    }

    public ColorLabel(nint raw) : base(raw)
    {
        // Adopts the native label's current text, so later color or bold changes keep it.
        this.text = base.Text;
    }

    public static string GenerateMarkup(string text, Color color, bool isBold = false)
    {
        // The text is escaped, so characters such as < or & are shown as they are.
        string escaped = System.Security.SecurityElement.Escape(text ?? string.Empty);
        string formattedText = isBold ? $"<b>{escaped}</b>" : escaped;
        return $"<span color=\"{ColorTranslator.ToHtml(color)}\">{formattedText}</span>";
    }
    
    public new string Text
    {
        get => this.text;
        set
        {
            this.text = value;
            this.Markup = GenerateMarkup(this.text, this.textColor, this.bold);
        }
    }

    public string Markup
    {
        get => this.markup;
        set
        {
            this.markup = value;
            // The value goes to the base label unchanged, so markup set here is not escaped.
            base.Markup = value;
        }
    }

    public bool Bold
    {
        get => this.bold;
        set
        {
            this.bold = value;
            this.Markup = GenerateMarkup(this.text, this.textColor, this.bold);
        }
    }

    public Color TextColor
    {
        get => textColor;
        set
        {
            this.textColor = value;
            this.Markup = GenerateMarkup(this.text, this.textColor, this.bold);
        }
    }


    private string text;
    private string markup;
    private bool bold = false;
    private Color textColor = Color.White;
}
