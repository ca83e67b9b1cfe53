/*
 * Holds settings for an embedded session as plain property-backed fields and keeps one mouse
 * enter/exit tracking area sized to the view. AppKit calls UpdateTrackingAreas, which swaps the
 * old area for a new one.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using AppKit;
using CoreGraphics;
using Foundation;

using Daldevel.RemoteDesktopManager.Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[SuppressMessage("ReSharper", "ConvertIfStatementToReturnStatement")]
	[SuppressMessage("ReSharper", "CanBeReplacedWithTryCastAndCheckForNull")]
	public class EmbeddedWaykView : RDMBaseView
	{
		/// <summary>
		/// The area registered last, kept so the next UpdateTrackingAreas can remove it rather than
		/// stacking another.
		/// </summary>
		private NSTrackingArea area;

		private bool autoScale;
		private string host;
		private bool isShowing;
		private double scalingValue;

		public EmbeddedWaykView()
		{
		}

		public EmbeddedWaykView(NSCoder coder) : base(coder)
		{
		}

		public EmbeddedWaykView(IntPtr handle) : base(handle)
		{
		}

		public EmbeddedWaykView(CGRect frameRect) : base(frameRect)
		{
		}

		public bool AutoScale
		{
			get => autoScale;
			set => autoScale = value;
		}

		public string Host
		{
			get => host;
			private set => host = value;
		}

		public bool IsShowing
		{
			get => isShowing;
			set => isShowing = value;
		}

		public double ScalingValue
		{
			get => scalingValue;
			set => scalingValue = value;
		}

		/// <summary>
		/// Always true, and no setter exists.
		/// </summary>
		public bool ViewOnlyMode => true;

		public override void UpdateTrackingAreas()
		{
			// On the first call no area exists yet, so nothing is removed.
			if (area != null)
			{
				RemoveTrackingArea(area);
			}
			// Bounds are in this view's own coordinates, the system NSTrackingArea expects.
			var r = Bounds;
			var r1 = new CGRect(r.X, r.Y, r.Width, r.Height);
			// ActiveAlways delivers enter/exit events even when the window is not key. This view
			// receives them.
			area = new NSTrackingArea(r1, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways, this, null);
			AddTrackingArea(area);
		}
	}
}
