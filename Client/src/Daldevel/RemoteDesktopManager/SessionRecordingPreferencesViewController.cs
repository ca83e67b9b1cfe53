/*
 * Builds the session-recording preferences pane. Frame rate and video quality each get a number
 * field and a stepper bound to the same model key, and a pop-up sets the recording screen size.
 * Two read-only labels are bound to this controller's own fileSize and qualityRating strings.
 * Observers registered at the end of LoadView keep those strings current: a quality change sets
 * the rating text and then the size estimate, while frame-rate and screen-size changes recompute
 * only the size.
 */
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	public class SessionRecordingPreferencesViewController : BasePreferencesViewController
	{
		/// <summary>
		/// Backing value for the estimated-size label; the exported property raises change
		/// notifications so the bound label redraws whenever FileSizeChanged assigns it.
		/// </summary>
		private string fileSize;

		[Export("fileSize")]
		private string FileSize
		{ 
			get
			{
				return fileSize;
			}
			set
			{
				WillChangeValue("fileSize");
				fileSize = value;
				DidChangeValue("fileSize");
			}
		}
		/// <summary>
		/// Backing value for the rating text beside the quality controls, set only by
		/// VideoqualityChanged.
		/// </summary>
		private string qualityRating;

		[Export("qualityRating")]
		private string QualityRating
		{
			get
			{
				return qualityRating;
			}
			set
			{
				WillChangeValue("qualityRating");
				qualityRating = value;
				DidChangeValue("qualityRating");
			}
		}
		public SessionRecordingPreferencesViewController(ConnectionEngine engine) : base(engine)
		{
		}

		public override NSImage Icon
		{
			get
			{
				return (NSImage.ImageNamed(AppkitConstants.NSImageNamePreferencesGeneral));
			}
		}

		public override void LoadView()
		{
			base.LoadView();

			UIGrid.UIGrid uiGrid = new UIGrid.UIGrid(Class.Name);
			UIBox gridBox = uiGrid.CreateBox(false);

			// Any stored quality outside 1 to 10 is reset to 5 before the controls bind, so they
			// start on a value in range; for example 0 or 12 becomes 5, and 7 stays 7.
			Model.VideoQuality = (Model.VideoQuality < 1 || Model.VideoQuality > 10) ? 5 : Model.VideoQuality;

			UINumFieldCell frameRateField = new UINumFieldCell(200, 1, 5);
			// The field and the stepper bind to the same key path, so changing either one updates
			// the other through the model.
			frameRateField.NativeTextField.Bind("value", this, "self.model.frameRate", null);

			UIStepperCell frameRateStepper = new UIStepperCell(1, 5);
			frameRateStepper.NativeStepper.Bind("value", this, "self.model.frameRate", null);

			UILabelCell fpsLabel = new UILabelCell(UIResources.lblFPS, 200, false);
			fpsLabel.NativeLabel.Alignment = NSTextAlignment.Left;

			gridBox.CreateStandardRow(new UICell[]
			{
				new UILabelCell(UIResources.lblFramerate, 200, true),
				frameRateField,
				frameRateStepper,
				fpsLabel
			});

			UINumFieldCell qualityField = new UINumFieldCell(200, 1, 10);
			qualityField.NativeTextField.Bind("value", this, "self.model.videoQuality", null);

			UIStepperCell qualityStepper = new UIStepperCell(1, 10);
			qualityStepper.NativeStepper.Bind("value", this, "self.model.videoQuality", null);

			UILabelCell videoQualityRatedLabel = new UILabelCell(string.Empty, false);
			// Bound to this controller's qualityRating rather than to the model.
			videoQualityRatedLabel.NativeLabel.Bind("value", this, "self.qualityRating", null);
			videoQualityRatedLabel.NativeLabel.Alignment = NSTextAlignment.Left;

			gridBox.CreateStandardRow(new UICell[]
			{
				new UILabelCell(UIResources.lblVideoQuality, 200, true),
				qualityField,
				qualityStepper,
				videoQualityRatedLabel
			});

			UIPopUpButtonCell recordingScreenSize = new UIPopUpButtonCell(250);
			recordingScreenSize.NativeButton.Bind("content", this, "self.model.availableLimitedScreenSizes", null);
			recordingScreenSize.NativeButton.Bind("contentValues", this, "self.model.availableLimitedScreenSizes.text", null);
			recordingScreenSize.NativeButton.Bind("selectedObject", this, "self.model.selectedScreenSize", null);

			gridBox.CreateStandardRow(new UICell[]
			{
				new UILabelCell(UIResources.lblScreenSizingMode, 200, true),
				recordingScreenSize
			});

			UILabelCell fileSizeLabel = new UILabelCell(string.Empty, 200, false);
			fileSizeLabel.NativeLabel.Bind("value", this, "self.fileSize", null);
			fileSizeLabel.NativeLabel.Alignment = NSTextAlignment.Left;

			gridBox.CreateStandardRow(new UICell[]
			{
				new UISpaceCell(200),
				fileSizeLabel
			});

			uiGrid.EmbedUnder(View, null, null);

			// Initial runs each handler once at registration, so the rating and size labels are
			// filled before any edit. The screen-size observer uses New, so it fires only on later
			// changes.
			ObservingHandler.StartObserving(this, "self.model.videoQuality", NSKeyValueObservingOptions.Initial, VideoqualityChanged);
			ObservingHandler.StartObserving(this, "self.model.frameRate", NSKeyValueObservingOptions.Initial, FileSizeChanged);
			ObservingHandler.StartObserving(this, "self.model.selectedScreenSize", NSKeyValueObservingOptions.New, FileSizeChanged);
		}

		protected override void Initialize()
		{
			this.Title = UIResources.gbSessionRecording;
			base.Initialize();
		}

		/// <summary>
		/// Turns the option's recording resolution into width and height, derives a bit rate from
		/// those plus the option's frame rate and quality, passes it with 60 to CalculateFileSize,
		/// and formats the result into the label text.
		/// </summary>
		private void FileSizeChanged()
		{
			(int screenWidth, int screenHeight) = RecorderManager.GetRecordingResolution(Model.Option.SessionRecordingResolution);
			
			this.FileSize = string.Format(UIResources.lblCalculatedFileSize, SessionRecordingManager.CalculateFileSize(SessionRecordingManager.CalculateRecordingBitRate(screenWidth, screenHeight, Model.Option.FrameRate, Model.Option.VideoQuality), 60));
		}

		private void VideoqualityChanged()
		{
			// Exactly 5 rates medium, anything above 5 rates high, and everything below 5 falls to
			// low; for example 3 gives low and 8 gives high.
			switch(Model.VideoQuality)
			{
				case 5:
					this.QualityRating = UIResources.lblQualityIndicatorMedium;
					break;
				case var quality when quality > 5:
					this.QualityRating = UIResources.lblQualityIndicatorHigh;
					break;
				default:
					this.QualityRating = UIResources.lblQualityIndicatorLow;
					break;
			}

			// Quality also feeds the bit rate, so the size estimate is refreshed after the rating.
			FileSizeChanged();
		}
	}
}
