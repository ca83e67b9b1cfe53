// Stand-in for macOS's AppKit views and controls: the members the macOS code calls. A view keeps its
// frame, subviews and settings in memory; nothing is drawn and no event arrives from a window server.
using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public class NSResponder : NSObject
	{
		public NSResponder() { }
		public NSResponder(IntPtr handle) : base(handle) { }
		public NSResponder(NativeHandle handle) : base(handle) { }
		public NSResponder(NSCoder coder) : base(coder) { }
		protected NSResponder(NSObjectFlag t) : base(t) { }
		public virtual NSMenu Menu { get; set; }
		public virtual bool AcceptsFirstResponder() => false;
		public virtual bool BecomeFirstResponder() => true;
		public virtual bool ResignFirstResponder() => true;
		public virtual bool PerformKeyEquivalent(NSEvent theEvent) => false;
		public virtual void MouseDown(NSEvent theEvent) { }
		public virtual void MouseUp(NSEvent theEvent) { }
		public virtual void MouseDragged(NSEvent theEvent) { }
		public virtual void MouseMoved(NSEvent theEvent) { }
		public virtual void MouseEntered(NSEvent theEvent) { }
		public virtual void MouseExited(NSEvent theEvent) { }
		public virtual void RightMouseDown(NSEvent theEvent) { }
		public virtual void RightMouseUp(NSEvent theEvent) { }
		public virtual void RightMouseDragged(NSEvent theEvent) { }
		public virtual void OtherMouseDown(NSEvent theEvent) { }
		public virtual void OtherMouseUp(NSEvent theEvent) { }
		public virtual void OtherMouseDragged(NSEvent theEvent) { }
		public virtual void ScrollWheel(NSEvent theEvent) { }
		public virtual void MagnifyWithEvent(NSEvent theEvent) { }
		public virtual void KeyDown(NSEvent theEvent) { }
		public virtual void KeyUp(NSEvent theEvent) { }
		public virtual void FlagsChanged(NSEvent theEvent) { }
		public virtual void CursorUpdate(NSEvent theEvent) { }
		public virtual void InterpretKeyEvents(NSEvent[] eventArray) { }
		public virtual void DoCommandBySelector(Selector selector) { }
		public virtual bool ValidateMenuItem(NSMenuItem item) => true;
	}

	public class NSView : NSResponder
	{
		readonly List<NSView> subviews = new();
		readonly List<NSLayoutConstraint> constraints = new();
		readonly List<NSTrackingArea> trackingAreas = new();
		CGRect frame;

		public NSView() { }
		public NSView(IntPtr handle) : base(handle) { }
		public NSView(NativeHandle handle) : base(handle) { }
		public NSView(NSCoder coder) : base(coder) { }
		protected NSView(NSObjectFlag t) : base(t) { }
		public NSView(CGRect frameRect) { frame = frameRect; }

		public virtual CGRect Frame { get => frame; set => frame = value; }
		public virtual void Print(NSObject sender) => NSPrintOperation.FromView(this).RunOperation();
		CGSize preferredSize;
		/// <summary>The size the view asks its window or dialog for; a change is announced.</summary>
		public virtual CGSize PreferredSize { get => preferredSize; set { preferredSize = value; PreferredSizeChanged?.Invoke(value); } }
		public event Action<CGSize> PreferredSizeChanged;
		public virtual bool InLiveResize => false;
		public virtual CGRect Bounds { get => new CGRect(CGPoint.Empty, Frame.Size); set { } }
		public NSView[] Subviews { get => subviews.ToArray(); set { subviews.Clear(); foreach (var v in value ?? Array.Empty<NSView>()) AddSubview(v); } }
		public NSView Superview { get; private set; }
		public virtual NSWindow Window => Superview?.Window ?? window;
		internal NSWindow window;
		public virtual bool CanDraw() => Window != null;
		public virtual void AddSubview(NSView aView) { if (aView == null) return; aView.RemoveFromSuperview(); subviews.Add(aView); aView.Superview = this; }
		public virtual void AddSubview(NSView aView, NSWindowOrderingMode place, NSView otherView) => AddSubview(aView);
		public virtual void RemoveFromSuperview() { Superview?.subviews.Remove(this); Superview = null; }
		public virtual void ReplaceSubviewWith(NSView oldView, NSView newView)
		{
			int i = subviews.IndexOf(oldView);
			if (i < 0) return;
			oldView.Superview = null;
			newView.RemoveFromSuperview();
			subviews[i] = newView;
			newView.Superview = this;
		}
		public virtual void SetFrameOrigin(CGPoint newOrigin) => Frame = new CGRect(newOrigin, Frame.Size);
		public virtual void SetFrameSize(CGSize newSize) => Frame = new CGRect(Frame.Location, newSize);
		public virtual NSViewResizingMask AutoresizingMask { get; set; }
		public virtual bool AutoresizesSubviews { get; set; } = true;
		public virtual bool TranslatesAutoresizingMaskIntoConstraints { get; set; } = true;
		public NSLayoutConstraint[] Constraints => constraints.ToArray();
		public virtual void AddConstraint(NSLayoutConstraint constraint) { if (constraint != null) constraints.Add(constraint); }
		public virtual void AddConstraints(params NSLayoutConstraint[] constraints) { foreach (var c in constraints ?? Array.Empty<NSLayoutConstraint>()) AddConstraint(c); }
		public virtual void RemoveConstraint(NSLayoutConstraint constraint) => constraints.Remove(constraint);
		public virtual void RemoveConstraints(NSLayoutConstraint[] constraints) { foreach (var c in constraints ?? Array.Empty<NSLayoutConstraint>()) this.constraints.Remove(c); }
		public NSLayoutXAxisAnchor LeadingAnchor => new NSLayoutXAxisAnchor(this, NSLayoutAttribute.Leading);
		public NSLayoutXAxisAnchor TrailingAnchor => new NSLayoutXAxisAnchor(this, NSLayoutAttribute.Trailing);
		public NSLayoutYAxisAnchor TopAnchor => new NSLayoutYAxisAnchor(this, NSLayoutAttribute.Top);
		public NSLayoutYAxisAnchor BottomAnchor => new NSLayoutYAxisAnchor(this, NSLayoutAttribute.Bottom);
		public NSLayoutDimension HeightAnchor => new NSLayoutDimension(this, NSLayoutAttribute.Height);
		public virtual CGSize IntrinsicContentSize => Frame.Size;
		public virtual CGSize FittingSize => Frame.Size;
		public virtual bool Hidden { get; set; }
		public virtual nfloat AlphaValue { get; set; } = 1;
		/// <summary>Changes through the animator apply at once: it is the view itself.</summary>
		public virtual dynamic Animator => this;
		public virtual CALayer Layer { get; set; }
		bool wantsLayer;
		/// <summary>A view that wants a layer gets its backing layer, as AppKit makes it.</summary>
		public virtual bool WantsLayer { get => wantsLayer; set { wantsLayer = value; if (value) Layer ??= new CALayer(); } }
		public virtual bool LayerUsesCoreImageFilters { get; set; }
		public virtual bool NeedsDisplay { get; set; }
		public virtual bool NeedsLayout { get; set; }
		public virtual nint Tag { get; set; }
		public virtual string Identifier { get; set; }
		public virtual string ToolTip { get; set; }
		public virtual bool IsFlipped => false;
		public virtual bool IsOpaque => false;
		public virtual NSAppearance Appearance { get; set; }
		public virtual NSAppearance EffectiveAppearance => Appearance ?? NSAppearance.CurrentAppearance;
		public virtual NSScrollView EnclosingScrollView => Superview as NSScrollView ?? Superview?.EnclosingScrollView;
		public virtual CGRect VisibleRect() => Bounds;
		public virtual void DrawRect(CGRect dirtyRect) { }
		public virtual void SetNeedsDisplayInRect(CGRect invalidRect) => NeedsDisplay = true;
		public virtual void Display() { }
		public virtual void DisplayIfNeeded() { }
		public virtual void Layout() { }
		public virtual void LayoutSubtreeIfNeeded() { }
		public virtual NSView HitTest(CGPoint aPoint) => Frame.Contains(aPoint) ? this : null;
		public virtual CGRect ConvertRectToView(CGRect aRect, NSView aView) => aRect;
		public virtual CGPoint ConvertPointToView(CGPoint aPoint, NSView aView) => aPoint;
		public virtual CGPoint ConvertPointFromView(CGPoint aPoint, NSView aView) => aPoint;
		public virtual bool IsMouseInRect(CGPoint aPoint, CGRect aRect) => aRect.Contains(aPoint);
		public virtual void ScrollPoint(CGPoint aPoint) { }
		public virtual bool ScrollRectToVisible(CGRect aRect) => true;
		public virtual void AddTrackingArea(NSTrackingArea trackingArea) { if (trackingArea != null) trackingAreas.Add(trackingArea); }
		/// <summary>Tracks mouse entry and exit over the rectangle for the owner; answers the tracking tag.</summary>
		public virtual nint AddTrackingRect(CGRect aRect, NSObject owner, IntPtr userData, bool assumeInside) { var area = new NSTrackingArea(aRect, NSTrackingAreaOptions.MouseEnteredAndExited, owner, null); AddTrackingArea(area); trackingRects[++lastTrackingTag] = area; return lastTrackingTag; }
		/// <summary>Removes the tracking rectangle that AddTrackingRect answered the tag for.</summary>
		public virtual void RemoveTrackingRect(nint tag) { if (trackingRects.Remove(tag, out var area)) RemoveTrackingArea(area); }
		readonly Dictionary<nint, NSTrackingArea> trackingRects = new();
		nint lastTrackingTag;
		public virtual void RemoveTrackingArea(NSTrackingArea trackingArea) => trackingAreas.Remove(trackingArea);
		public virtual NSTrackingArea[] TrackingAreas() => trackingAreas.ToArray();
		public virtual void UpdateTrackingAreas() { }
		public virtual void AddCursorRect(CGRect aRect, NSCursor cursor) { }
		public virtual void ResetCursorRects() { }
		public virtual void RegisterForDraggedTypes(string[] newTypes) { }
		public virtual void ViewDidMoveToWindow() { }
		public virtual void ViewWillMoveToWindow(NSWindow newWindow) { }
		public virtual void ViewWillMoveToSuperview(NSView newSuperview) { }
		public virtual void ViewWillStartLiveResize() { }
		public virtual void ViewDidEndLiveResize() { }
		public virtual void ViewDidChangeEffectiveAppearance() { }
		public virtual void ResizeSubviewsWithOldSize(CGSize oldSize) { }
		public virtual NSMenu MenuForEvent(NSEvent theEvent) => Menu;
		public virtual NSDragOperation DraggingEntered(NSDraggingInfo sender) => NSDragOperation.None;
		public virtual NSDragOperation DraggingUpdated(NSDraggingInfo sender) => NSDragOperation.None;
		public virtual void DraggingExited(NSDraggingInfo sender) { }
		public virtual bool PrepareForDragOperation(NSDraggingInfo sender) => false;
		public virtual bool PerformDragOperation(NSDraggingInfo sender) => false;
		public virtual void ConcludeDragOperation(NSDraggingInfo sender) { }
	}

	public class NSControl : NSView
	{
		public NSControl() { }
		public NSControl(IntPtr handle) : base(handle) { }
		public NSControl(NativeHandle handle) : base(handle) { }
		public NSControl(NSCoder coder) : base(coder) { }
		protected NSControl(NSObjectFlag t) : base(t) { }
		public NSControl(CGRect frameRect) : base(frameRect) { }
		public event EventHandler Activated;
		/// <summary>Runs the control's action as a click would: the Activated handlers, then Target's exported Action.</summary>
		public virtual bool PerformClick()
		{
			Activated?.Invoke(this, EventArgs.Empty);
			if (Action != null) (Target ?? this).PerformSelector(Action, this, 0);
			return true;
		}
		public virtual void PerformClick(NSObject sender) => PerformClick();
		public virtual NSCell Cell { get; set; }
		public virtual NSCell SelectedCell => Cell;
		public virtual bool Enabled { get; set; } = true;
		public virtual string StringValue { get => Value?.ToString() ?? ""; set => Value = value; }
		public virtual NSAttributedString AttributedStringValue { get => new NSAttributedString(StringValue); set => StringValue = value?.Value; }
		public virtual NSObject ObjectValue { get => new NSString(StringValue); set => StringValue = value?.ToString(); }
		public virtual int IntValue { get => int.TryParse(StringValue, out var v) ? v : (int)DoubleValue; set => Value = value; }
		public virtual double DoubleValue { get => double.TryParse(StringValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : 0; set => Value = value; }
		public virtual float FloatValue { get => (float)DoubleValue; set => DoubleValue = value; }
		object value;
		object Value { get => value; set => this.value = value is double d ? d.ToString(System.Globalization.CultureInfo.InvariantCulture) : value; }
		public virtual NSFont Font { get; set; }
		public virtual NSTextAlignment Alignment { get; set; }
		public virtual NSLineBreakMode LineBreakMode { get; set; }
		public virtual NSControlSize ControlSize { get; set; }
		public virtual NSFormatter Formatter { get; set; }
		public virtual bool UsesSingleLineMode { get; set; }
		public virtual bool Continuous { get; set; }
		public virtual bool RefusesFirstResponder { get; set; }
		public virtual Selector Action { get; set; }
		public virtual NSObject Target { get; set; }
		public virtual NSEventMask SendActionOn(NSEventType mask) => 0;
		public virtual void SizeToFit() { }
		public virtual NSText CurrentEditor => null;
	}

	public class NSButton : NSControl
	{
		public NSButton() { }
		public NSButton(IntPtr handle) : base(handle) { }
		public NSButton(NativeHandle handle) : base(handle) { }
		public NSButton(NSCoder coder) : base(coder) { }
		protected NSButton(NSObjectFlag t) : base(t) { }
		public virtual bool Transparent { get; set; }
		public NSButton(CGRect frameRect) : base(frameRect) { }
		public new NSButtonCell Cell { get => base.Cell as NSButtonCell ?? (NSButtonCell)(base.Cell = new NSButtonCell()); set => base.Cell = value; }
		public virtual string Title { get; set; } = "";
		public virtual NSAttributedString AttributedTitle { get; set; }
		public virtual NSImage Image { get; set; }
		public virtual NSImage AlternateImage { get; set; }
		public virtual NSCellImagePosition ImagePosition { get; set; }
		public virtual NSImageScale ImageScaling { get; set; }
		public virtual NSBezelStyle BezelStyle { get; set; }
		public virtual bool Bordered { get; set; } = true;
		public virtual NSCellStateValue State { get; set; }
		public virtual bool AllowsMixedState { get; set; }
		public virtual string KeyEquivalent { get; set; } = "";
		public virtual NSEventModifierMask KeyEquivalentModifierMask { get; set; }
		public virtual NSColor ContentTintColor { get; set; }
		public virtual void SetButtonType(NSButtonType aType) { }
		public static NSButton CreateButton(string title, Action action) { var b = new NSButton { Title = title }; b.Activated += (s, e) => action(); return b; }
		public static NSButton CreateButton(string title, NSImage image, Action action) { var b = CreateButton(title, action); b.Image = image; return b; }
		public static NSButton CreateButton(NSImage image, Action action) { var b = CreateButton(string.Empty, action); b.Image = image; return b; }
	}

	public class NSPopUpButton : NSButton
	{
		public NSPopUpButton() { }
		public NSPopUpButton(IntPtr handle) : base(handle) { }
		public NSPopUpButton(NativeHandle handle) : base(handle) { }
		public NSPopUpButton(NSCoder coder) : base(coder) { }
		protected NSPopUpButton(NSObjectFlag t) : base(t) { }
		public NSPopUpButton(CGRect buttonFrame, bool pullsDown) : base(buttonFrame) { PullsDown = pullsDown; }
		public override NSMenu Menu { get => base.Menu ??= new NSMenu(); set => base.Menu = value; }
		public new NSPopUpButtonCell Cell { get => base.Cell as NSPopUpButtonCell ?? (NSPopUpButtonCell)(base.Cell = new NSPopUpButtonCell()); set => base.Cell = value; }
		public virtual bool PullsDown { get; set; }
		public NSMenuItem[] Items() => Menu.Items;
		public virtual nint ItemCount => Menu.Count;
		public virtual nint IndexOfSelectedItem { get; private set; } = -1;
		public virtual NSMenuItem LastItem => Menu.Count > 0 ? Menu.ItemAt(Menu.Count - 1) : null;
		public virtual NSMenuItem SelectedItem => IndexOfSelectedItem >= 0 && IndexOfSelectedItem < Menu.Count ? Menu.ItemAt(IndexOfSelectedItem) : null;
		public virtual string TitleOfSelectedItem => SelectedItem?.Title;
		public virtual nint SelectedTag => SelectedItem?.Tag ?? -1;
		public virtual void AddItem(string title) => Menu.AddItem(new NSMenuItem(title));
		public virtual void AddItems(string[] itemTitles) { foreach (var t in itemTitles) AddItem(t); }
		public virtual void InsertItem(string title, nint index) => Menu.InsertItem(new NSMenuItem(title), index);
		public virtual void RemoveItem(nint index) => Menu.RemoveItemAt(index);
		public virtual void RemoveItem(string title) { var i = IndexOfItem(title); if (i >= 0) Menu.RemoveItemAt(i); }
		public virtual void RemoveAllItems() { Menu.RemoveAllItems(); IndexOfSelectedItem = -1; }
		public virtual NSMenuItem ItemAtIndex(nint index) => Menu.ItemAt(index);
		public virtual nint IndexOfItem(string title) => Menu.IndexOf(title);
		public virtual nint IndexOfItem(NSMenuItem item) => Menu.IndexOf(item);
		public virtual nint IndexOfItemWithTag(nint tag) => Array.FindIndex(Menu.Items, i => i.Tag == tag);
		public virtual void SelectItem(nint index) => IndexOfSelectedItem = index;
		public virtual void SelectItem(NSMenuItem item) => IndexOfSelectedItem = Menu.IndexOf(item);
		public virtual void SelectItem(string title) => IndexOfSelectedItem = Menu.IndexOf(title);
		public virtual bool SelectItemWithTag(nint tag) { IndexOfSelectedItem = IndexOfItemWithTag(tag); return IndexOfSelectedItem >= 0; }
		public virtual void SelectCell(NSCell cell) { }
	}

	public class NSTextField : NSControl
	{
		public NSTextField() { }
		public NSTextField(IntPtr handle) : base(handle) { }
		public NSTextField(NativeHandle handle) : base(handle) { }
		public NSTextField(NSCoder coder) : base(coder) { }
		protected NSTextField(NSObjectFlag t) : base(t) { }
		public NSTextField(CGRect frameRect) : base(frameRect) { }
		public event EventHandler Changed;
		public event EventHandler EditingEnded;
		public new NSTextFieldCell Cell { get => base.Cell as NSTextFieldCell ?? (NSTextFieldCell)(base.Cell = this is NSSecureTextField ? new NSSecureTextFieldCell() : new NSTextFieldCell()); set => base.Cell = value; }
		public virtual bool Editable { get; set; } = true;
		public virtual bool Selectable { get; set; } = true;
		public virtual bool Bordered { get; set; }
		public virtual bool Bezeled { get; set; }
		public virtual NSTextFieldBezelStyle BezelStyle { get; set; }
		public virtual bool DrawsBackground { get; set; }
		public virtual NSColor BackgroundColor { get; set; }
		public virtual NSColor TextColor { get; set; }
		public virtual string PlaceholderString { get; set; }
		public virtual NSFocusRingType FocusRingType { get; set; }
		public virtual bool HorizontalContentSizeConstraintActive { get; set; }
		public virtual bool VerticalContentSizeConstraintActive { get; set; }
		public virtual INSTextFieldDelegate Delegate { get; set; }
		public virtual NSObject WeakDelegate { get; set; }
		public virtual void SelectText(NSObject sender) { }
		public static NSTextField CreateLabel(string stringValue) => new NSTextField { StringValue = stringValue, Editable = false, Selectable = false, Bordered = false, DrawsBackground = false };
		public static NSTextField CreateTextField(string stringValue) => new NSTextField { StringValue = stringValue };
	}

	public class NSSecureTextField : NSTextField
	{
		public NSSecureTextField() { }
		public NSSecureTextField(IntPtr handle) : base(handle) { }
		public NSSecureTextField(NativeHandle handle) : base(handle) { }
		public NSSecureTextField(NSCoder coder) : base(coder) { }
		protected NSSecureTextField(NSObjectFlag t) : base(t) { }
		public NSSecureTextField(CGRect frameRect) : base(frameRect) { }
	}

	public class NSSearchField : NSTextField
	{
		public NSSearchField() { }
		public NSSearchField(IntPtr handle) : base(handle) { }
		public NSSearchField(NativeHandle handle) : base(handle) { }
		public NSSearchField(NSCoder coder) : base(coder) { }
		protected NSSearchField(NSObjectFlag t) : base(t) { }
		public NSSearchField(CGRect frameRect) : base(frameRect) { }
		public new NSSearchFieldCell Cell { get => base.Cell as NSSearchFieldCell ?? (NSSearchFieldCell)(base.Cell = new NSSearchFieldCell()); set => base.Cell = value; }
		public new INSSearchFieldDelegate Delegate { get; set; }
	}

	public class NSTokenField : NSTextField
	{
		public NSTokenField() { }
		public NSTokenField(IntPtr handle) : base(handle) { }
		public NSTokenField(NativeHandle handle) : base(handle) { }
		public NSTokenField(NSCoder coder) : base(coder) { }
		protected NSTokenField(NSObjectFlag t) : base(t) { }
	}

	public class NSComboBox : NSTextField
	{
		readonly List<NSObject> values = new();
		public NSComboBox() { }
		public NSComboBox(IntPtr handle) : base(handle) { }
		public NSComboBox(NativeHandle handle) : base(handle) { }
		public NSComboBox(NSCoder coder) : base(coder) { }
		protected NSComboBox(NSObjectFlag t) : base(t) { }
		public event EventHandler WillPopUp;
		public NSComboBox(CGRect frameRect) : base(frameRect) { }
		public event EventHandler SelectionChanged;
		public virtual nint Count => values.Count;
		public virtual nint SelectedIndex { get; private set; } = -1;
		public virtual NSObject SelectedValue => SelectedIndex >= 0 && SelectedIndex < values.Count ? values[(int)SelectedIndex] : null;
		public virtual NSObject[] Values => values.ToArray();
		public virtual void Add(NSObject[] items) => values.AddRange(items);
		public virtual void Add(NSObject item) => values.Add(item);
		public virtual void RemoveAll() { values.Clear(); SelectedIndex = -1; }
		public virtual void SelectItem(nint index) { SelectedIndex = index; StringValue = SelectedValue?.ToString(); }
		public virtual bool Completes { get; set; }
	}

	public class NSSegmentedControl : NSControl
	{
		readonly Dictionary<nint, (string label, NSImage image, bool selected, bool enabled, nfloat width)> segments = new();
		public NSSegmentedControl() { }
		public NSSegmentedControl(CGRect frameRect) : base(frameRect) { }
		public NSSegmentedControl(IntPtr handle) : base(handle) { }
		public NSSegmentedControl(NativeHandle handle) : base(handle) { }
		public NSSegmentedControl(NSCoder coder) : base(coder) { }
		protected NSSegmentedControl(NSObjectFlag t) : base(t) { }
		(string label, NSImage image, bool selected, bool enabled, nfloat width) Segment(nint i) => segments.TryGetValue(i, out var s) ? s : (null, null, false, true, 0);
		public virtual nint SegmentCount { get; set; }
		public virtual NSSegmentStyle SegmentStyle { get; set; }
		public virtual NSSegmentSwitchTracking TrackingMode { get; set; }
		public virtual nint SelectedSegment { get; set; } = -1;
		public virtual void SetLabel(string label, nint segment) => segments[segment] = Segment(segment) with { label = label };
		public virtual string GetLabel(nint segment) => Segment(segment).label;
		public virtual void SetImage(NSImage image, nint segment) => segments[segment] = Segment(segment) with { image = image };
		public virtual NSImage GetImage(nint segment) => Segment(segment).image;
		public virtual void SetWidth(nfloat width, nint segment) => segments[segment] = Segment(segment) with { width = width };
		public virtual void SetSelected(bool selected, nint segment) { segments[segment] = Segment(segment) with { selected = selected }; if (selected) SelectedSegment = segment; }
		public virtual void SetEnabled(bool enabled, nint segment) => segments[segment] = Segment(segment) with { enabled = enabled };
		public virtual bool IsEnabled(nint segment) => Segment(segment).enabled;
		readonly Dictionary<nint, NSMenu> menus = new();
		public virtual void SetMenu(NSMenu menu, nint segment) => menus[segment] = menu;
		public virtual NSMenu GetMenu(nint segment) => menus.TryGetValue(segment, out var menu) ? menu : null;
	}

	public class NSSlider : NSControl
	{
		public NSSlider() { }
		public NSSlider(IntPtr handle) : base(handle) { }
		public NSSlider(NativeHandle handle) : base(handle) { }
		public NSSlider(NSCoder coder) : base(coder) { }
		protected NSSlider(NSObjectFlag t) : base(t) { }
		public virtual double MinValue { get; set; }
		public virtual double MaxValue { get; set; } = 1;
	}

	public class NSStepper : NSControl
	{
		public NSStepper() { }
		public NSStepper(IntPtr handle) : base(handle) { }
		public NSStepper(NativeHandle handle) : base(handle) { }
		public NSStepper(NSCoder coder) : base(coder) { }
		protected NSStepper(NSObjectFlag t) : base(t) { }
		public virtual double MinValue { get; set; }
		public virtual double MaxValue { get; set; } = 59;
		public virtual double Increment { get; set; } = 1;
	}

	public class NSDatePicker : NSControl
	{
		public NSDatePicker() { }
		public NSDatePicker(IntPtr handle) : base(handle) { }
		public NSDatePicker(NativeHandle handle) : base(handle) { }
		public NSDatePicker(NSCoder coder) : base(coder) { }
		protected NSDatePicker(NSObjectFlag t) : base(t) { }
		public virtual NSDate DateValue { get; set; } = NSDate.Now;
		public virtual NSDate MinDate { get; set; }
		public virtual NSDate MaxDate { get; set; }
		public virtual NSDatePickerElementFlags DatePickerElements { get; set; }
		public virtual bool Bezeled { get; set; }
		public virtual bool Bordered { get; set; }
		public virtual bool DrawsBackground { get; set; }
	}

	public class NSDatePickerValidatorEventArgs : EventArgs
	{
		public NSDatePickerValidatorEventArgs(NSDate proposedDateValue, double proposedTimeInterval) { ProposedDateValue = proposedDateValue; ProposedTimeInterval = proposedTimeInterval; }
		public NSDate ProposedDateValue { get; set; }
		public double ProposedTimeInterval { get; set; }
	}

	public class NSColorWell : NSControl
	{
		public NSColorWell() { }
		public NSColorWell(CGRect frameRect) : base(frameRect) { }
		public NSColorWell(IntPtr handle) : base(handle) { }
		public NSColorWell(NativeHandle handle) : base(handle) { }
		public NSColorWell(NSCoder coder) : base(coder) { }
		protected NSColorWell(NSObjectFlag t) : base(t) { }
		public virtual NSColor Color { get; set; }
	}

	public class NSMatrix : NSControl
	{
		public NSMatrix() { }
		public NSMatrix(IntPtr handle) : base(handle) { }
		public NSMatrix(NativeHandle handle) : base(handle) { }
		public NSMatrix(NSCoder coder) : base(coder) { }
		protected NSMatrix(NSObjectFlag t) : base(t) { }
		public virtual NSCell[] Cells { get; set; } = Array.Empty<NSCell>();
		public virtual nint SelectedRow { get; set; }
		public virtual nint SelectedTag => SelectedRow >= 0 && SelectedRow < Cells.Length ? Cells[SelectedRow].Tag : -1;
		public virtual bool SelectCellWithTag(nint tag)
		{
			var index = Array.FindIndex(Cells, c => c.Tag == tag);
			if (index >= 0) SelectedRow = index;
			return index >= 0;
		}
	}

	public class NSImageView : NSControl
	{
		public NSImageView() { }
		public NSImageView(IntPtr handle) : base(handle) { }
		public NSImageView(NativeHandle handle) : base(handle) { }
		public NSImageView(NSCoder coder) : base(coder) { }
		protected NSImageView(NSObjectFlag t) : base(t) { }
		public NSImageView(CGRect frameRect) : base(frameRect) { }
		public virtual NSImage Image { get; set; }
		public virtual NSImageScale ImageScaling { get; set; }
		public virtual NSImageAlignment ImageAlignment { get; set; }
		public virtual NSImageFrameStyle ImageFrameStyle { get; set; }
		public virtual bool Editable { get; set; }
		public virtual bool Animates { get; set; }
		public virtual NSColor ContentTintColor { get; set; }
		public override NSObject ObjectValue { get => Image; set => Image = value as NSImage; }
		public static NSImageView FromImage(NSImage image) => new NSImageView { Image = image };
	}

	public class NSBox : NSView
	{
		public NSBox() { }
		public NSBox(IntPtr handle) : base(handle) { }
		public NSBox(NativeHandle handle) : base(handle) { }
		public NSBox(NSCoder coder) : base(coder) { }
		protected NSBox(NSObjectFlag t) : base(t) { }
		public NSBox(CGRect frameRect) : base(frameRect) { }
		NSView contentView;
		public virtual NSView ContentView { get => contentView ??= Subviews.FirstOrDefault() ?? new NSView(); set { contentView?.RemoveFromSuperview(); contentView = value; if (value != null) AddSubview(value); } }
		public virtual string Title { get; set; } = "";
		public virtual NSFont TitleFont { get; set; }
		public virtual NSObject TitleCell { get; } = new NSTextFieldCell();
		public virtual NSTitlePosition TitlePosition { get; set; }
		public virtual NSBoxType BoxType { get; set; }
		public virtual NSBorderType BorderType { get; set; }
		public virtual NSColor BorderColor { get; set; }
		public virtual NSColor FillColor { get; set; }
		public virtual nfloat BorderWidth { get; set; }
		public virtual nfloat CornerRadius { get; set; }
		public virtual CGSize ContentViewMargins { get; set; }
		public virtual bool Transparent { get; set; }
		public virtual void SetFrameFromContentFrame(CGRect contentFrame) => Frame = contentFrame;
		public virtual void SizeToFit() { }
	}

	public class NSTabViewItemEventArgs : EventArgs
	{
		public NSTabViewItemEventArgs(NSTabViewItem item) { Item = item; }
		public NSTabViewItem Item { get; set; }
	}

	public class NSTabView : NSView
	{
		readonly List<NSTabViewItem> items = new();
		public NSTabView() { }
		public NSTabView(IntPtr handle) : base(handle) { }
		public NSTabView(NativeHandle handle) : base(handle) { }
		public NSTabView(NSCoder coder) : base(coder) { }
		protected NSTabView(NSObjectFlag t) : base(t) { }
		public NSTabView(CGRect frameRect) : base(frameRect) { }
		public event EventHandler<NSTabViewItemEventArgs> DidSelect;
		public event EventHandler<NSTabViewItemEventArgs> WillSelect;
		public virtual NSTabViewItem[] Items { get => items.ToArray(); set { items.Clear(); foreach (var i in value) Add(i); } }
		public virtual nint Count => items.Count;
		public virtual NSTabViewItem Selected { get; private set; }
		public virtual NSTabViewType TabViewType { get; set; }
		public virtual NSTabViewBorderType BorderType { get; set; }
		public virtual bool DrawsBackground { get; set; }
		public virtual INSTabViewDelegate Delegate { get; set; }
		public virtual void Add(NSTabViewItem tabViewItem) => Insert(tabViewItem, items.Count);
		public virtual void Insert(NSTabViewItem tabViewItem, nint index) { tabViewItem.TabView = this; items.Insert((int)index, tabViewItem); Selected ??= tabViewItem; }
		public virtual void Remove(NSTabViewItem tabViewItem) { items.Remove(tabViewItem); if (Selected == tabViewItem) Selected = items.FirstOrDefault(); }
		public virtual NSTabViewItem Item(nint index) => items[(int)index];
		public virtual nint IndexOf(NSTabViewItem tabViewItem) => items.IndexOf(tabViewItem);
		public virtual nint IndexOf(NSObject identifier) => items.FindIndex(i => Equals(i.Identifier, identifier));
		public virtual void Select(NSTabViewItem tabViewItem)
		{
			if (tabViewItem == null || !items.Contains(tabViewItem)) return;
			WillSelect?.Invoke(this, new NSTabViewItemEventArgs(tabViewItem));
			Selected = tabViewItem;
			DidSelect?.Invoke(this, new NSTabViewItemEventArgs(tabViewItem));
		}
		public virtual void SelectAt(nint index) => Select(index >= 0 && index < items.Count ? items[(int)index] : null);
		public virtual void Select(NSObject identifier) => SelectAt(IndexOf(identifier));
		public virtual void SelectNext(NSObject sender) => SelectAt(items.IndexOf(Selected) + 1);
		public virtual void SelectPrevious(NSObject sender) => SelectAt(items.IndexOf(Selected) - 1);
	}

	public class NSTabViewItem : NSObject
	{
		public NSTabViewItem() { }
		public NSTabViewItem(IntPtr handle) : base(handle) { }
		public NSTabViewItem(NativeHandle handle) : base(handle) { }
		public NSTabViewItem(NSCoder coder) : base(coder) { }
		protected NSTabViewItem(NSObjectFlag t) : base(t) { }
		public NSTabViewItem(NSObject identifier) { Identifier = identifier; }
		public virtual NSObject Identifier { get; set; }
		public virtual string Label { get; set; } = "";
		public virtual string ToolTip { get; set; }
		public virtual NSImage Image { get; set; }
		NSView view;
		public virtual NSView View { get => view ??= new NSView(); set => view = value; }
		public virtual NSViewController ViewController { get; set; }
		public virtual NSTabView TabView { get; internal set; }
		public virtual NSTabState TabState => TabView?.Selected == this ? NSTabState.Selected : NSTabState.Background;
	}

	public class NSSplitView : NSView
	{
		readonly List<NSView> arranged = new();
		public NSSplitView() { }
		public NSSplitView(IntPtr handle) : base(handle) { }
		public NSSplitView(NativeHandle handle) : base(handle) { }
		public NSSplitView(NSCoder coder) : base(coder) { }
		protected NSSplitView(NSObjectFlag t) : base(t) { }
		public NSSplitView(CGRect frameRect) : base(frameRect) { }
		public virtual INSSplitViewDelegate Delegate { get; set; }
		public virtual bool IsVertical { get; set; }
		public virtual NSSplitViewDividerStyle DividerStyle { get; set; }
		public virtual nfloat DividerThickness => 1;
		public virtual nfloat MinPositionOfDivider(nint dividerIndex) => 0;
		public virtual NSColor DividerColor => NSColor.Separator;
		public virtual string AutosaveName { get; set; }
		public virtual NSView[] ArrangedSubviews => arranged.ToArray();
		public override void AddSubview(NSView aView) { base.AddSubview(aView); if (aView != null && !arranged.Contains(aView)) arranged.Add(aView); }
		public virtual void AddArrangedSubview(NSView view) => AddSubview(view);
		public virtual void InsertArrangedSubview(NSView view, nint index) { base.AddSubview(view); arranged.Remove(view); arranged.Insert((int)index, view); }
		public virtual void RemoveArrangedSubview(NSView view) => arranged.Remove(view);
		public virtual void SetPositionOfDivider(nfloat position, nint dividerIndex) { }
		public virtual bool IsSubviewCollapsed(NSView subview) => subview?.Hidden ?? false;
		public virtual void AdjustSubviews() { }
		public virtual void DrawDivider(CGRect rect) { }
	}

	public class NSScrollView : NSView
	{
		public NSScrollView() { }
		public NSScrollView(IntPtr handle) : base(handle) { }
		public NSScrollView(NativeHandle handle) : base(handle) { }
		public NSScrollView(NSCoder coder) : base(coder) { }
		protected NSScrollView(NSObjectFlag t) : base(t) { }
		public NSScrollView(CGRect frameRect) : base(frameRect) { }
		NSClipView contentView;
		public virtual NSClipView ContentView { get => contentView ??= new NSClipView(); set => contentView = value; }
		public virtual NSView DocumentView { get => ContentView.DocumentView; set => ContentView.DocumentView = value; }
		public virtual CGRect DocumentVisibleRect => ContentView.DocumentVisibleRect();
		public virtual bool HasVerticalScroller { get; set; }
		public virtual bool HasHorizontalScroller { get; set; }
		public virtual bool AutohidesScrollers { get; set; }
		public virtual bool HasHorizontalRuler { get; set; }
		public virtual NSScroller VerticalScroller { get; set; }
		public virtual NSScroller HorizontalScroller { get; set; }
		public virtual NSScrollerStyle ScrollerStyle { get; set; }
		public virtual NSBorderType BorderType { get; set; }
		public virtual bool DrawsBackground { get; set; }
		public virtual NSColor BackgroundColor { get; set; }
		public virtual bool AllowsMagnification { get; set; }
		public virtual nfloat Magnification { get; set; } = 1;
		public virtual nfloat MinMagnification { get; set; } = 1;
		public virtual nfloat MaxMagnification { get; set; } = 1;
		public virtual CGSize ContentSize => Frame.Size;
		public virtual void ReflectScrolledClipView(NSClipView cView) { }
		public virtual void ScrollToTop(bool animated) { }
	}

	public class NSClipView : NSView
	{
		public NSClipView() { }
		public NSClipView(IntPtr handle) : base(handle) { }
		public NSClipView(NativeHandle handle) : base(handle) { }
		public NSClipView(NSCoder coder) : base(coder) { }
		protected NSClipView(NSObjectFlag t) : base(t) { }
		public NSClipView(CGRect frameRect) : base(frameRect) { }
		NSView documentView;
		public virtual NSView DocumentView { get => documentView; set { documentView?.RemoveFromSuperview(); documentView = value; if (value != null) AddSubview(value); } }
		public virtual CGRect DocumentRect => documentView?.Frame ?? CGRect.Empty;
		public virtual CGRect DocumentVisibleRect() => Bounds;
		public virtual bool DrawsBackground { get; set; }
		public virtual NSColor BackgroundColor { get; set; }
		public virtual CGRect ConstrainBoundsRect(CGRect proposedBounds) => proposedBounds;
		public virtual void ScrollToPoint(CGPoint newOrigin) { }
	}

	public class NSScroller : NSControl
	{
		public NSScroller() { }
		public NSScroller(IntPtr handle) : base(handle) { }
		public NSScroller(NativeHandle handle) : base(handle) { }
		public NSScroller(NSCoder coder) : base(coder) { }
		protected NSScroller(NSObjectFlag t) : base(t) { }
		public NSScroller(CGRect frameRect) : base(frameRect) { }
		public virtual nfloat KnobProportion { get; set; }
		public virtual NSScrollerStyle ScrollerStyle { get; set; }
		public virtual NSScrollerPart HitPart { get; set; }
		public static nfloat GetScrollerWidth(NSControlSize controlSize, NSScrollerStyle scrollerStyle) => 15;
	}

	public class NSProgressIndicator : NSView
	{
		public NSProgressIndicator() { }
		public NSProgressIndicator(IntPtr handle) : base(handle) { }
		public NSProgressIndicator(NativeHandle handle) : base(handle) { }
		public NSProgressIndicator(NSCoder coder) : base(coder) { }
		protected NSProgressIndicator(NSObjectFlag t) : base(t) { }
		public NSProgressIndicator(CGRect frameRect) : base(frameRect) { }
		public virtual NSProgressIndicatorStyle Style { get; set; }
		public virtual NSControlSize ControlSize { get; set; }
		public virtual NSControlTint ControlTint { get; set; }
		public virtual bool Indeterminate { get; set; } = true;
		public virtual bool IsDisplayedWhenStopped { get; set; }
		public virtual double DoubleValue { get; set; }
		public virtual double MinValue { get; set; }
		public virtual double MaxValue { get; set; } = 100;
		public virtual bool Animating { get; private set; }
		public virtual void StartAnimation(NSObject sender) => Animating = true;
		public virtual void StopAnimation(NSObject sender) => Animating = false;
	}

	public class NSText : NSView
	{
		public NSText() { }
		public NSText(IntPtr handle) : base(handle) { }
		public NSText(NativeHandle handle) : base(handle) { }
		public NSText(NSCoder coder) : base(coder) { }
		protected NSText(NSObjectFlag t) : base(t) { }
		public NSText(CGRect frameRect) : base(frameRect) { }
		public virtual string Value { get; set; } = "";
		public virtual bool Editable { get; set; } = true;
		public virtual bool Selectable { get; set; } = true;
		public virtual bool RichText { get; set; }
		public virtual NSFont Font { get; set; }
		public virtual NSColor TextColor { get; set; }
		public virtual NSColor BackgroundColor { get; set; }
		public virtual bool DrawsBackground { get; set; }
		public virtual NSTextAlignment Alignment { get; set; }
		public virtual bool HorizontallyResizable { get; set; }
		public virtual bool VerticallyResizable { get; set; }
		public virtual CGSize MaxSize { get; set; }
		public virtual CGSize MinSize { get; set; }
		public virtual NSRange SelectedRange { get; set; }
		/// <summary>Raised by user edits only; none arrive here.</summary>
#pragma warning disable CS0067
		public event EventHandler TextDidChange;
#pragma warning restore CS0067
		public virtual void SelectAll(NSObject sender) => SelectedRange = new NSRange(0, Value.Length);
		public virtual void ScrollRangeToVisible(NSRange range) { }
		public virtual void Replace(NSRange range, string aString)
		{
			int start = (int)Math.Min(range.Location, Value.Length), len = (int)Math.Min(range.Length, Value.Length - start);
			Value = Value.Remove(start, len).Insert(start, aString ?? "");
		}
	}

	public class NSTextView : NSText
	{
		public NSTextView() { }
		public NSTextView(IntPtr handle) : base(handle) { }
		public NSTextView(NativeHandle handle) : base(handle) { }
		public NSTextView(NSCoder coder) : base(coder) { }
		protected NSTextView(NSObjectFlag t) : base(t) { }
		public NSTextView(CGRect frameRect) : base(frameRect) { }
		public NSTextView(CGRect frameRect, NSTextContainer container) : base(frameRect) { TextContainer = container; }
		NSTextStorage storage;
		public virtual string String { get => Value; set => Value = value; }
		public virtual NSTextStorage TextStorage => storage ??= new NSTextStorage(this);
		public virtual NSTextContainer TextContainer { get; set; } = new NSTextContainer();
		public virtual CGSize TextContainerInset { get; set; }
		public virtual INSTextViewDelegate Delegate { get; set; }
		public virtual NSObject WeakDelegate { get; set; }
		public virtual bool AutomaticQuoteSubstitutionEnabled { get; set; }
		public virtual bool AutomaticDashSubstitutionEnabled { get; set; }
		public virtual NSDictionary TypingAttributes { get; set; }
		public virtual NSParagraphStyle DefaultParagraphStyle { get; set; }
		public virtual void InsertText(NSObject insertString) => Replace(SelectedRange, insertString?.ToString());
		public virtual bool ShouldChangeTextInRange(NSRange affectedCharRange, string replacementString) => Editable;
		public virtual void PerformFindPanelAction(NSObject sender) { }
		/// <summary>Inserts the general pasteboard's text, without its styles, when the view is editable.</summary>
		public virtual void PasteAsPlainText(NSObject sender)
		{
			if (Editable)
				InsertText(new NSString(NSPasteboard.GeneralPasteboard.GetStringForType(NSPasteboard.NSPasteboardTypeString) ?? ""));
		}
		public static NSScrollView CreateScrollableTextView() => new NSScrollView { DocumentView = new NSTextView(), HasVerticalScroller = true };
	}

	public class NSOpenGLView : NSView
	{
		public NSOpenGLView() { }
		public NSOpenGLView(IntPtr handle) : base(handle) { }
		public NSOpenGLView(NativeHandle handle) : base(handle) { }
		public NSOpenGLView(NSCoder coder) : base(coder) { }
		protected NSOpenGLView(NSObjectFlag t) : base(t) { }
		public NSOpenGLView(CGRect frameRect) : base(frameRect) { }
		public NSOpenGLView(CGRect frameRect, NSOpenGLPixelFormat format) : base(frameRect) { }
		public virtual NSOpenGLContext OpenGLContext { get; set; }
		public virtual void PrepareOpenGL() { }
		public virtual void Update() { }
	}

	/// <summary>No GL context exists here.</summary>
	public class NSOpenGLContext : NSObject
	{
		public virtual void MakeCurrentContext() { }
		public virtual void Update() { }
	}

	public class NSOpenGLPixelFormat : NSObject
	{
		public NSOpenGLPixelFormat(params object[] attribs) { }
	}

	/// <summary>A print job for a view. There is no print system here: running it prints nothing and answers false.</summary>
	public class NSPrintOperation : NSObject
	{
		NSPrintOperation(NSView view) { View = view; }
		public virtual NSView View { get; }
		public static NSPrintOperation FromView(NSView view) => new(view);
		public virtual bool RunOperation() => false;
		public virtual void RunOperationModal(NSWindow docWindow, NSObject del, Selector didRunSelector, IntPtr contextInfo) { }
	}
}
