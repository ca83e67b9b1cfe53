using System.Globalization;
using Gtk;

namespace Client.Views.Controls
{
    public class NumericEntry : Entry
    {
        private int minimum;
        private int maximum;

        public NumericEntry(int minimum, int maximum)
        {
            Text = "0";

            Visible = true;
            Sensitive = true;
            Alignment = 0.5f;

            this.minimum = minimum;
            Maximum = maximum;
        }
        
        public int Minimum { 
            get
            {
                return this.minimum;
            }
            set
            {
                this.minimum = value;
            } 
        }

        public int Maximum
        {
            get
            {
                return this.maximum;
            }
            set
            {
                this.maximum = value;

                // The width fits the digits of the maximum plus 2. For example, 65535 gives 7
                // characters and -5 gives 4.
                WidthChars = value.ToString().Length + 2;
            }
        }

        public int Value
        {
            get
            {
                // Text that is empty or not a number reads as 0.
                var succes = int.TryParse(Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value);
                return (!succes) ? 0 : value;
            }
            set
            {
                Text = value.ToString();
            }
        }

        /// <summary>
        /// Only insertions are checked. The inserted piece must parse as an integer, and the
        /// resulting text must stay within minimum..maximum, or be a partial number that a further
        /// digit can still raise to the minimum, as 10 on the way to 1024. For example, with "0"
        /// shown, typing "5" after it gives "05", which is 5.
        /// </summary>
        protected override void OnTextInserted(string new_text, ref int position)
        {
            var succes = int.TryParse(new_text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int _);
            if (!succes)
            {
                return;
            }
            if (!int.TryParse(Text.Insert(position, new_text), out int result))
            {
                return;
            }

            if(result > maximum || result < minimum && (result < 0 || (long)result * 10 > maximum))
            {
                return;
            }
            base.OnTextInserted(new_text, ref position);
        }
    }
}
