/*
 * Progress panel loaded from a builder definition, with a text label and a progress bar exposed as
 * a Value from 0 to 100.
 */
using System;
using Client.Helpers;
using Gtk;

namespace Client.Views.Controls
{
    public class MigrationProgress : Grid
    {
        [Builder.Object] private readonly Label lblText;
        [Builder.Object] private readonly ProgressTracker progressTracker;
        [Builder.Object] private readonly ProgressBar progressBar;

        public string Text
        {
            get => lblText.Text;
            set => lblText.Text = value;
        }

        /// <summary>
        /// Value is the bar's Fraction scaled by 100. For example, setting 45 gives a Fraction of
        /// 0.45, and a Fraction of 0.456 reads back as 46. A hidden bar reads as 0 and ignores
        /// writes, and values above 100 are also ignored.
        /// </summary>
        public int Value
        {
            get
            {
                if (!progressBar.Visible) return 0;
                return Convert.ToInt32(progressBar.Fraction * 100);
            }
            set
            {
                if (!progressBar.Visible || value > 100) return;
                progressBar.Visible = false;
                progressBar.Visible = true;
                progressBar.Fraction = value / 100d;
            }
        }

        public MigrationProgress() : this(BuilderHelper.CreateBuilder(SourceFileCodeHelper.Path))
        {

        }

        private MigrationProgress(Builder builder) : base(builder.GetRawOwnedObject(nameof(MigrationProgress)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
    }
}
