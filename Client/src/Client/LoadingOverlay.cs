/*
 * Builds a semi-transparent black overlay with a centred text label above a spinning progress
 * indicator. Initialize creates the layer, configures both Core Image filters and the subviews,
 * then sets Hidden to false so the shown state is applied before the layout constraints are added.
 * After that, every Hidden assignment switches the whole effect together: layer masking, Core
 * Image filter use, the bloom background filter, the compositing filter on the spinner, and the
 * spinner animation. LabelValue simply forwards to the label text.
 */
using System;
using CoreGraphics;
using Foundation;
using CoreImage;
using AppKit;

namespace Client
{
	[Register("LoadingOverlay")]
	public class LoadingOverlay : NSView
	{
		/// <summary>
		/// Set on this view's layer as a background filter while the overlay is shown, so content
		/// behind it is rendered through the bloom.
		/// </summary>
		private readonly CIFilter bloomFilter = CIFilter.FromName("CIBloom");
		private readonly NSView loadingView = new NSView();
		/// <summary>
		/// Used as the spinner layer's only content filter while shown; cleared when hidden.
		/// </summary>
		private readonly CIFilter spriteFilter = CIFilter.FromName("CISourceAtopCompositing");
		private readonly NSTextField loadingLabel = new NSTextField();
		private readonly NSProgressIndicator progressIndicator = new NSProgressIndicator();

        #region Constructors
		public LoadingOverlay(CGRect frameRect) : base(frameRect)
        {
            Initialize();
        }

		public LoadingOverlay(IntPtr handle) : base(handle)
        {
            Initialize();
        }

		public LoadingOverlay(NSObjectFlag t) : base(t)
        {
            Initialize();
        }

		public LoadingOverlay(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public LoadingOverlay() : base()
        {
            Initialize();
        }
        #endregion

		/// <summary>
		/// The setter always writes the new value to the base property first, then derives every
		/// other setting from base.Hidden. Hiding swaps both filter lists for empty arrays and
		/// stops the spinner. Showing reinstates the filters and restarts the spinner.
		/// </summary>
		public override bool Hidden
		{
			get
			{
				return base.Hidden;
			}
			set
			{
				base.Hidden = value;

				if (Layer != null)
				{
					Layer.MasksToBounds = !base.Hidden;
				}
				LayerUsesCoreImageFilters = !base.Hidden;
				if (Layer != null)
				{
					Layer.NeedsDisplayOnBoundsChange = !base.Hidden;
				}
				// This line reads Layer without the null check used above; Initialize sets
				// WantsLayer before its Hidden assignment, so the layer exists by the time that
				// call arrives here.
				Layer.BackgroundFilters = base.Hidden ? new CIFilter[0] : new[] { bloomFilter };

				if (progressIndicator != null)
				{
					if (progressIndicator.Layer != null)
					{
						progressIndicator.Layer.MasksToBounds = !base.Hidden;
					}
				}

				progressIndicator.LayerUsesCoreImageFilters = !base.Hidden;

				if (progressIndicator != null)
				{
					if (progressIndicator.Layer != null)
					{
						progressIndicator.Layer.NeedsDisplayOnBoundsChange = !base.Hidden;
						progressIndicator.Layer.Filters = base.Hidden ? new CIFilter[0] : new[] { spriteFilter };
					}
				}

				if (base.Hidden)
				{
					progressIndicator.StopAnimation(this);
				}
				else
				{
					progressIndicator.StartAnimation(this);
				}

				// Forces a redraw so the filter and mask changes take effect straight away.
				NeedsDisplay = true;
			}
		}

		public string LabelValue
		{
			get
			{
				return loadingLabel.StringValue;
			}
			set
			{
				loadingLabel.StringValue = value;
			}
		}

		private void Initialize()
		{
			TranslatesAutoresizingMaskIntoConstraints = false;
			// The layer must exist before the next line sets its colour and before Hidden is set
			// later in this method, since that setter writes to the layer.
			WantsLayer = true;
			Layer.BackgroundColor = new CoreGraphics.CGColor(0, 0, 0);
			// The alpha of 0.6 applies to the whole view, including the label and spinner, over
			// the opaque black background.
			AlphaValue = 0.6f;

			bloomFilter.SetDefaults();
			// Bloom radius is set to 2 after the filter defaults are loaded.
			bloomFilter.SetValueForKey(NSNumber.FromFloat(2f), new NSString("inputRadius"));

			loadingView.TranslatesAutoresizingMaskIntoConstraints = false;

			loadingLabel.TranslatesAutoresizingMaskIntoConstraints = false;
			loadingLabel.TextColor = NSColor.ControlHighlight;
			loadingLabel.DrawsBackground = false;
			loadingLabel.Bordered = false;
			loadingLabel.Editable = false;
			loadingLabel.Selectable = false;
			loadingLabel.Alignment = NSTextAlignment.Center;
			loadingLabel.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);


			progressIndicator.TranslatesAutoresizingMaskIntoConstraints = false;
            progressIndicator.WantsLayer = true;
			progressIndicator.Style = NSProgressIndicatorStyle.Spinning;
			progressIndicator.Indeterminate = true;
			progressIndicator.ControlSize = NSControlSize.Regular;
			progressIndicator.ControlTint = NSControlTint.DefaultControlTint;
			progressIndicator.IsDisplayedWhenStopped = true;

			spriteFilter.SetDefaults();
			// Each key is set only when the filter lists it among its input keys, so a filter
			// without that parameter is left at its defaults.
			if (Array.IndexOf(spriteFilter.InputKeys, "inputOpacity") >= 0) spriteFilter.SetValueForKey(NSNumber.FromInt32(1), new NSString("inputOpacity"));
			if (Array.IndexOf(spriteFilter.InputKeys, "inputHue") >= 0) spriteFilter.SetValueForKey(NSNumber.FromInt32(1), new NSString("inputHue"));
			if (Array.IndexOf(spriteFilter.InputKeys, "inputVibrance") >= 0) spriteFilter.SetValueForKey(NSNumber.FromInt32(1), new NSString("inputVibrance"));

			AddSubview(loadingView);
			// Applies the shown state once all filters are configured, which also starts the
			// spinner.
			Hidden = false;
			// The container is centred vertically and stretched to the full width; its height
			// comes from the constant set below.
			AddConstraints(new[] {
				NSLayoutConstraint.Create(loadingView, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY, 1, 0),
				NSLayoutConstraint.Create(loadingView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(loadingView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0)
			});

			loadingView.AddSubview(loadingLabel);
			loadingView.AddSubview(progressIndicator);

			// Worked vertical layout inside the 90-point container: the label runs from 20 to 37
			// (height 17). The spinner starts 8 below it at 45 and ends at 77 (height 32), leaving
			// 13 points below. The label is inset 20 on each side.
			loadingView.AddConstraints(new[] {
				NSLayoutConstraint.Create(loadingView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 90),
				NSLayoutConstraint.Create(loadingLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, loadingView, NSLayoutAttribute.Left, 1, 20),
				NSLayoutConstraint.Create(loadingLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, loadingView, NSLayoutAttribute.Top, 1, 20),
				NSLayoutConstraint.Create(loadingLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, loadingView, NSLayoutAttribute.Right, 1, -20),
				NSLayoutConstraint.Create(progressIndicator, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, loadingView, NSLayoutAttribute.CenterX, 1, 0),
				NSLayoutConstraint.Create(progressIndicator, NSLayoutAttribute.Top, NSLayoutRelation.Equal, loadingLabel, NSLayoutAttribute.Bottom, 1, 8)
			});

			loadingLabel.AddConstraint(NSLayoutConstraint.Create(loadingLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 17));

			progressIndicator.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(progressIndicator, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 32),
				NSLayoutConstraint.Create(progressIndicator, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 32)
			});
		}
	}
}
