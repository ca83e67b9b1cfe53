/*
 * Hosts a stack of child views and animates them in and out, while drawing its own background, a
 * centred text label and an optional progress spinner when no child covers it. PushChildView,
 * PopChildView and ReplaceChildView change the stack at once but finish removal in animation
 * completion blocks. They share runningAnimations and isAnimating so DrawRect keeps painting
 * during any overlapping transition. Text layout goes through the textAttributes dictionary built
 * in Initialize, which every constructor calls before any other member can use it. Window and
 * superview moves are re-raised as events.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Foundation;
using AppKit;
using CoreGraphics;
using CoreAnimation;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Controls
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under the name RDMBaseView, so nibs
    /// can instantiate it through the handle or coder constructors.
    /// </summary>
    [Register("RDMBaseView")]
    public class RDMBaseView : BaseView
    {
        #region Variables

        /// <summary>
        /// Seconds per transition for every effect except None, which uses zero.
        /// </summary>
        private const float AnimationDuration = 0.3f;

        /// <summary>
        /// True while at least one transition is in flight, which lets DrawRect paint behind
        /// children that are sliding or fading.
        /// </summary>
        private bool isAnimating = false;
        /// <summary>
        /// Counts transitions started but not yet completed. Each completion decrements it and
        /// clears isAnimating only at zero, so with two overlapping pushes the first completion
        /// leaves 1 and isAnimating stays true.
        /// </summary>
        private int runningAnimations = 0;
        /// <summary>
        /// Created in Initialize; Release disposes it and sets it to null.
        /// </summary>
        private ProgressIndicatorDrawer progressIndicatorDrawer;
        private bool showProgressIndicator = false;
        /// <summary>
        /// Holds the font, colour, centred paragraph style and kerning used both to measure and to
        /// draw Text. TextColor edits it in place, so it must be mutable.
        /// </summary>
        private NSMutableDictionary textAttributes;
        private EventHandler didMoveToWindow;
        private EventHandler willMoveToSuperview;
        /// <summary>
        /// The top of the stack is the visible child. Views are pushed after AddSubview and popped
        /// before they leave the superview.
        /// </summary>
        private readonly Stack<NSView> childViews = new Stack<NSView>();

        private NSColor backgroundColour = NSColor.Clear;
        /// <summary>
        /// Holds the last measured text rectangle. It keeps its old value while Text is empty, and
        /// DrawRect overwrites its location before drawing.
        /// </summary>
        private CGRect textBoxRect = ObjectHelper.NSZeroRect;

        private NSString text = StringHelper.NSStringEmpty;
        #endregion

        #region Properties

        [Export("backgroundColour")]
        public virtual NSColor BackgroundColour
        {
            get
            {
                return backgroundColour;
            }
            set
            {
                // Null becomes clear, so DrawRect can read CGColor without a null check. Setting
                // the same colour again skips the redraw.
                if (value != backgroundColour)
                {
                    backgroundColour = value ?? NSColor.Clear;
                    NeedsDisplay = true;
                }
            }
        }

        /// <summary>
        /// Measures Text against the current frame width with the shared attributes and stores the
        /// result in textBoxRect. For empty or null text it returns the previous measurement
        /// unchanged, which is the initial rect if nothing was measured yet.
        /// </summary>
        public CGRect CalculatedTextBoxRect
        {
            get
            {
                if (Text != null)
                {
                    if (Text != StringHelper.NSStringEmpty)
                    {
                        textBoxRect = Text.BoundingRectWithSize(new CGSize(Frame.Width, 0), NSStringDrawingOptions.UsesLineFragmentOrigin, textAttributes);
                    }
                }
                return textBoxRect;
            }
        }

        /// <summary>
        /// Built fresh on each read from the current Text and textAttributes, so a TextColor change
        /// shows on the next draw.
        /// </summary>
        private NSAttributedString AttributedText
        {
            get
            {
                return new NSAttributedString((string)Text, textAttributes);
            }
        }

        public NSView ChildView
        {
            get
            {
                // An empty stack gives null rather than letting Peek throw.
                if (childViews.Any() == false)
                {
                    return null;
                }
                return childViews.Peek();
            }
        }

        private bool HasText
        {
            get
            {
                if (Text != null)
                {
                    return Text != StringHelper.NSStringEmpty;
                }
                return false;
            }
        }

        /// <summary>
        /// When true, which Initialize sets, DrawRect skips all painting while any subview exists
        /// and no transition runs.
        /// </summary>
        public bool PreventDrawingWithSubViews
        {
            get;
            set;
        }

        public bool ShowProgressIndicator
        {
            get
            {
                return showProgressIndicator;
            }
            set
            {
                if (value != showProgressIndicator)
                {
                    showProgressIndicator = value;
                    // Only starts or stops the drawer's own animation; DrawRect decides whether
                    // the spinner is drawn.
                    progressIndicatorDrawer.Animating = showProgressIndicator;
                }
            }
        }

        [Export("text")]
        public NSString Text
        {
            get
            {
                return text;
            }
            set
            {
                if (value != text)
                {
                    // Null is stored as the empty string, so the comparisons in HasText and
                    // DrawRect need no null case.
                    text = value ?? StringHelper.NSStringEmpty;
                    NeedsDisplay = true;
                }
            }
        }

        public NSColor TextColor
        {
            get
            {
                // Reads the colour back from textAttributes; gives null if the key holds something
                // other than an NSColor.
                return textAttributes.ObjectForKey(AppkitConstants.NSForegroundColorAttributeName) as NSColor;
            }
            set
            {
                // Mutates the shared dictionary, so later measuring and drawing use the new
                // colour.
                textAttributes.SetValueForKey(value, AppkitConstants.NSForegroundColorAttributeName);
                NeedsDisplay = true;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Handlers are combined in a lock-free retry loop. CompareExchange installs the new
        /// delegate only if no other thread changed the field meanwhile; otherwise the loop retries
        /// with the fresh value.
        /// </summary>
        public event EventHandler OnDidMoveToWindow
        {
            add
            {
                EventHandler handler = didMoveToWindow;
                EventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    EventHandler newHandler = (EventHandler)System.Delegate.Combine(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref didMoveToWindow, newHandler, oldHandler);
                }
                while (handler != oldHandler);
            }
            remove
            {
                EventHandler handler = didMoveToWindow;
                EventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    EventHandler newHandler = (EventHandler)System.Delegate.Remove(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref didMoveToWindow, newHandler, oldHandler);
                }
                while (handler != oldHandler);
            }
        }

        /// <summary>
        /// Uses the same lock-free add and remove pattern as OnDidMoveToWindow, over the
        /// willMoveToSuperview field.
        /// </summary>
        public event EventHandler OnWillMoveToSuperview
        {
            add
            {
                EventHandler handler = willMoveToSuperview;
                EventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    EventHandler newHandler = (EventHandler)System.Delegate.Combine(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref willMoveToSuperview, newHandler, oldHandler);
                }
                while (handler != oldHandler);
            }
            remove
            {
                EventHandler handler = willMoveToSuperview;
                EventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    EventHandler newHandler = (EventHandler)System.Delegate.Remove(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref willMoveToSuperview, newHandler, oldHandler);
                }
                while (handler != oldHandler);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Every constructor ends in Initialize, so textAttributes and the progress drawer exist
        /// however the view is created.
        /// </summary>
        public RDMBaseView(nint handle) : base(handle)
        {
            Initialize();
        }

        public RDMBaseView(CGRect frameRect) : base(frameRect)
        {
            Initialize();
        }

        public RDMBaseView()
        {
            Initialize();
        }

        public RDMBaseView(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a child without animation and without touching runningAnimations; the child fills
        /// Bounds at once.
        /// </summary>
        public void AddChildView(NSView childView)
        {
            AddSubview(childView);
            childViews.Push(childView);
            childView.Frame = Bounds;
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            // Once a child covers the view and PreventDrawingWithSubViews is set, painting is
            // skipped unless a transition is running. During a transition the background shows
            // around the moving child.
            if (Subviews.Length > 0)
            {
                if (PreventDrawingWithSubViews == true)
                {
                    if (isAnimating == false)
                    {
                        return;
                    }
                }
            }

            using (CGContext context = NSGraphicsContext.CurrentContext.GetCGContext())
            {
                // Fills only the dirty area; the text and spinner are painted over it below.
                context.SetFillColor(BackgroundColour.CGColor);
                context.FillRect(dirtyRect);
            }

            // For example, a text height of 22 gives a spinner allowance of 11 + 4 = 15. With a
            // bounds height of 200, the text origin is (200 - 22) / 2 - 15 = 74.
            var indicatorHeight = ShowProgressIndicator ? (int)(CalculatedTextBoxRect.Height / 2) + 4 : 0;
            nfloat heightOfText = (Bounds.Height - CalculatedTextBoxRect.Height) / 2 - indicatorHeight;

            if (Text != StringHelper.NSStringEmpty)
            {
                // Each CalculatedTextBoxRect read re-measures and overwrites textBoxRect, so the
                // location has to be set after the last read, right before drawing. For example, a
                // bounds width of 300 and a text width of 120 give X 90.
                nfloat drawLocationX = (Bounds.Width - CalculatedTextBoxRect.Width) / 2;
                textBoxRect.Location = new CGPoint(drawLocationX, heightOfText);
                AttributedText.DrawString(textBoxRect);
            }

            if (ShowProgressIndicator)
            {
                // The second argument is 20 when text is shown and 0 otherwise.
                progressIndicatorDrawer.Draw(0, Text != StringHelper.NSStringEmpty ? 20 : 0);
            }
        }

        /// <summary>
        /// Pops the top child at once, so ChildView already reports the one below. The child is
        /// removed from the superview only in the completion block, after it slides or fades out.
        /// With an empty stack, onCompletion runs immediately and nothing animates.
        /// </summary>
        public void PopChildView(RDMChildViewAnimationEffect effect, Action onCompletion)
        {
            if (childViews.Any() == true)
            {
                NSView childView = childViews.Pop();
                runningAnimations++;

                isAnimating = true;
                NSAnimationContext.RunAnimation(delegate (NSAnimationContext context)
                {
                    // None still goes through RunAnimation with zero duration, so the completion
                    // path, the counter and the removal work the same as for animated effects.
                    context.Duration = effect == RDMChildViewAnimationEffect.None ? 0.0f : AnimationDuration;
                    context.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.Default);
                    if (effect == RDMChildViewAnimationEffect.Fade)
                    {
                        ((NSView)childView.Animator).AlphaValue = 0.0f;
                    }
                    // The outgoing child moves to the effect's off-screen frame. For non-slide
                    // effects that frame is Bounds, so the child stays in place.
                    CGRect frame = GetAnimationFrame(childView, effect);
                    ((NSView)childView.Animator).Frame = frame;
                }, 
                delegate
                {
                    // The counter is decremented before the test, so only the last transition to
                    // finish clears isAnimating.
                    isAnimating = --runningAnimations > 0;
                    childView.RemoveFromSuperview();
                    if (onCompletion != null)
                    {
                        onCompletion();
                    }
                });
            }
            else
            {
                if (onCompletion != null)
                {
                    onCompletion();
                }
            }
        }

        /// <summary>
        /// Pushes and adds the child first, then places it at its start frame: off-screen for a
        /// slide, or Bounds with zero alpha for a fade. It then animates the child to Bounds or to
        /// full opacity, and onCompletion runs when the animation ends.
        /// </summary>
        public void PushChildView(NSView childView, RDMChildViewAnimationEffect effect, Action onCompletion)
        {
            // Counted before the animation starts, so an earlier completion cannot drop
            // isAnimating to false while this one runs.
            runningAnimations++;
            AddSubview(childView);
            childViews.Push(childView);

            if (effect == RDMChildViewAnimationEffect.Fade)
            {
                childView.AlphaValue = 0;
            }

            childView.Frame = GetAnimationFrame(childView, effect);
            isAnimating = true;
            NSAnimationContext.RunAnimation(delegate (NSAnimationContext context)
            {
                context.Duration = effect == RDMChildViewAnimationEffect.None ? 0.0f : AnimationDuration;
                context.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.Default);
                if (effect == RDMChildViewAnimationEffect.Fade)
                {
                    ((NSView)childView.Animator).AlphaValue = 1.0f;
                }
                else
                {
                    ((NSView)childView.Animator).Frame = Bounds;
                }
            },
            delegate
            {
                isAnimating = --runningAnimations > 0;
                if (onCompletion != null)
                {
                    onCompletion();
                }
            });
        }

        /// <summary>
        /// Drops the top child immediately, with no animation and no counter change. Does nothing
        /// on an empty stack.
        /// </summary>
        public void RemoveChildView()
        {
            if (childViews.Any() == true)
            {
                childViews.Pop().RemoveFromSuperview();
            }
        }

        public void ReplaceChildView(NSView childView, RDMChildViewAnimationEffect effect)
        {
            ReplaceChildView(childView, effect, null);
        }

        /// <summary>
        /// With an empty stack this is just a push. Otherwise the old child animates toward the
        /// frame of the reversed effect while the new one comes in as in PushChildView, both inside
        /// one animation context. The old child leaves the superview on completion.
        /// </summary>
        public void ReplaceChildView(NSView childView, RDMChildViewAnimationEffect effect, Action onCompletion)
        {
            if (childViews.Any() == false)
            {
                PushChildView(childView, effect, onCompletion);
                return;
            }

            // The old child is popped before the new one is pushed, so the stack depth stays the
            // same.
            NSView oldChildView = childViews.Pop();
            runningAnimations++;
            AddSubview(childView);
            childViews.Push(childView);

            if (effect == RDMChildViewAnimationEffect.Fade)
            {
                childView.AlphaValue = 0;
            }

            childView.Frame = GetAnimationFrame(childView, effect);
            isAnimating = true;
            NSAnimationContext.RunAnimation(delegate (NSAnimationContext context)
            {
                context.Duration = effect == RDMChildViewAnimationEffect.None ? 0.0f : AnimationDuration;
                context.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.Default);
                if (effect == RDMChildViewAnimationEffect.Fade)
                {
                    ((NSView)oldChildView.Animator).AlphaValue = 0.0f;
                }

                // The reversed effect applies only to the leaving view's frame. For Fade the
                // leaving view still gets a frame from GetAnimationFrame while its alpha drops to
                // zero.
                CGRect frame = GetAnimationFrame(oldChildView, effect.Reverse());
                ((NSView)oldChildView.Animator).Frame = frame;

                if (effect == RDMChildViewAnimationEffect.Fade)
                {
                    ((NSView)childView.Animator).AlphaValue = 1.0f;
                }
                else
                {
                    ((NSView)childView.Animator).Frame = Bounds;
                }
            },
            delegate
            {
                isAnimating = --runningAnimations > 0;
                oldChildView.RemoveFromSuperview();
                if (onCompletion != null)
                {
                    onCompletion();
                }
            });
        }

        /// <summary>
        /// Copies the delegate to a local, so a handler removed on another thread between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        public override void ViewDidMoveToWindow()
        {
            var handler = didMoveToWindow;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised before the move. newSuperview is not passed on; handlers receive EventArgs.Empty.
        /// </summary>
        public override void ViewWillMoveToSuperview(NSView newSuperview)
        {
            var handler = willMoveToSuperview;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Disposes the progress drawer only when the base release reports true. The null check
        /// keeps a second call from disposing it twice.
        /// </summary>
        public override bool Release()
        {
            if (base.Release() == false)
            {
                return false;
            }
            if (progressIndicatorDrawer != null)
            {
                progressIndicatorDrawer.Dispose();
                progressIndicatorDrawer = null;
            }
            return true;
        }

        /// <summary>
        /// Returns a frame the size of Bounds, offset for slide effects, and plain Bounds for any
        /// other effect. SlideTop and SlideBottom read Window, so they need the view to be in a
        /// window. For example, with Bounds at X 0 and width 300, SlideRight gives X 300 and
        /// SlideLeft gives X -300.
        /// </summary>
        private CGRect GetAnimationFrame(NSView view, RDMChildViewAnimationEffect effect)
        {
            CGRect frame = Bounds;
            switch (effect)
            {
                case RDMChildViewAnimationEffect.SlideTop:
                    // With Bounds at Y 0, a height of 200 and a top border thickness t, the child
                    // starts at Y 200 - t, just above the view.
                    frame.Y = Bounds.GetMaxY() - Window.ContentBorderThicknessForEdge(NSRectEdge.MaxYEdge);
                    break;
                case RDMChildViewAnimationEffect.SlideRight:
                    frame.X = Bounds.GetMaxX();
                    break;
                case RDMChildViewAnimationEffect.SlideBottom:
                    // With the same bounds, the child starts at Y -200 - t, a full height below
                    // the view.
                    frame.Y = Bounds.GetMinY() - Bounds.Height - Window.ContentBorderThicknessForEdge(NSRectEdge.MinYEdge);
                    break;
                case RDMChildViewAnimationEffect.SlideLeft:
                    frame.X = Bounds.GetMinX() - Bounds.Width;
                    break;
            }
            return frame;
        }

        private void Initialize()
        {
            // This default hides the label and spinner behind any child view.
            PreventDrawingWithSubViews = true;

            // Copied, so changing the alignment leaves the shared default style untouched.
            NSMutableParagraphStyle paragraphStyle = (NSMutableParagraphStyle)NSParagraphStyle.Default.MutableCopy();
            paragraphStyle.Alignment = NSTextAlignment.Center;
            // Objects and keys pair up by position, so both arrays must stay in the same order.
            // The mutable copy lets TextColor change the colour later.
            textAttributes = (NSMutableDictionary)NSDictionary.FromObjectsAndKeys(
                new NSObject[]{
                    FontHelper.GetFont("Helvetica Bold", 18), 
                    ColorConstants.RDMBaseViewText, 
                    paragraphStyle,
                    new NSNumber(0.95f)},
                new NSObject[]{
                    AppkitConstants.NSFontAttributeName,
                    AppkitConstants.NSForegroundColorAttributeName, 
                    AppkitConstants.NSParagraphStyleAttributeName,
                    AppkitConstants.NSKernAttributeName}).MutableCopy();

            // The drawer is given this view and the same colour as the text.
            progressIndicatorDrawer = new ProgressIndicatorDrawer(this);
            progressIndicatorDrawer.Color = ColorConstants.RDMBaseViewText;
        }
        #endregion
    }
}
