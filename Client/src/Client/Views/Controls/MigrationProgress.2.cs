/*
 * A grid loaded from the builder that shows a text line and a progress bar. Value is a 0 to 100
 * percentage mapped onto the bar's fraction.
 */
using System;
using Client.Helpers;
using Gtk;

namespace Client.Views.Controls
{
    public class MigrationProgress : Grid
    {
        [Builder.Object]
        private readonly Label lblText;

        [Builder.Object]
        private readonly ProgressTracker progressTracker;

        [Builder.Object]
        private readonly ProgressBar progressBar;

        public string Text
        {
            get => this.lblText.Text;
            set => this.lblText.Text = value;
        }

        public int Value
        {
            get
            {
                // A hidden bar reads as 0 and ignores new values.
                if (!this.progressBar.Visible)
                {
                    return 0;
                }

                // The fraction is scaled to a percent; for example, 0.37 gives 37.
                return Convert.ToInt32(this.progressBar.Fraction * 100);
            }
            set
            {
                // Values above 100 are ignored. Accepted values are divided by 100, so 45 sets a
                // fraction of 0.45.
                if (this.progressBar.Visible && value <= 100)
                {
                    this.progressBar.Visible = false;
                    this.progressBar.Visible = true;
                    this.progressBar.Fraction = value / 100d;
                }
            }
        }

        public MigrationProgress() : this(BuilderHelper.CreateBuilder())
        {
        }

        private MigrationProgress(Builder builder) : base(builder.GetRawOwnedObject(nameof(MigrationProgress)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
    }
}
