using System.Globalization;
using Gtk;

namespace Client.Views.Controls;

/// <summary>
/// Text entry that accepts only digit insertions whose resulting number falls between Minimum and
/// Maximum, or can still reach Minimum as more digits are typed.
/// </summary>
public class NumericEntry : Entry
{
    private int minimum;
    private int maximum;
        
    public NumericEntry(int minimum, int maximum)
    {
        this.Text = "0";
        this.Visible = true;
        this.Sensitive = true;
        this.Alignment = 0.5f;
            
        this.minimum = minimum;
        // Assigned via the property so the entry width is sized to the maximum, e.g. 65535 gives 7
        // characters.
        this.Maximum = maximum;
    }
        
    public int Minimum
    {
        get => this.minimum;
        set => this.minimum = value;
    }
        
    public int Maximum
    {
        get => this.maximum;
        set
        {
            this.maximum = value;
            this.WidthChars = value.ToString().Length + 2;
        }
    }

    public int Value
    {
        get
        {
            // Text that does not parse as an invariant-culture integer reads as 0.
            if (int.TryParse(this.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
            {
                return value;
            }

            return 0;
        }
        set => this.Text = value.ToString();
    }

    protected override void OnTextInserted(string newText, ref int position)
    {
        // Non-numeric insertions such as letters or pasted text are dropped silently.
        if (!int.TryParse(newText, NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
        {
            return;
        }

        // Checks the number the text would become after insertion, e.g. inserting "5" at position
        // 1 of "12" tests 152.
        if (!int.TryParse(this.Text.Insert(position, newText), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
        {
            return;
        }
            
        // Inserts that would push the value past the maximum, or leave it below the minimum where
        // no further digit can raise it (negative, or the next digit would pass the maximum), are
        // rejected, leaving the text unchanged; a partial number such as 10 on the way to 1024 is
        // kept.
        if (value > this.maximum || value < this.minimum && (value < 0 || (long)value * 10 > this.maximum))
        {
            return;
        }
            
        base.OnTextInserted(newText, ref position);
    }
}
