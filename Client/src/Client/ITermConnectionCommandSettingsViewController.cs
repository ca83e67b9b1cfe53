/*
 * Builds a settings panel with two titled boxes. The first holds a labeled command field. The
 * second holds an arguments field above two rows, each pairing a check box with a value field.
 * LoadView calls FirstStackRow and SecondStackRow, which create the controls through the factory,
 * store them in the instance fields, place them by hand and return a stack view sized to its rows.
 * LoadView then wraps each stack in an NSBox with 10 points of padding, gives both boxes the
 * widest box's width and stacks them top to bottom in a BaseView that becomes View.
 */
using System;
using System.Linq;
using DaldevelExtensions;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

using Daldevel.Mac.Forms.CustomClass;
using Daldevel.Mac.Forms.Controls;
using Daldevel.Mac.Forms.Delegates;
using Daldevel.Mac.Forms.Models;
using Daldevel.Mac.Forms.Services;
using Daldevel.UIGrid;

namespace Client
{
    public class ITermConnectionCommandSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// These controls are assigned only when LoadView runs the two row builders, so they are
        /// null before the view is loaded.
        /// </summary>
        private NSTextField commandLabel;
        private NSView commandTextField;
        private NSTextField argumentsLabel;
        private NSView argumentsTextField;
        private NSView firstOptionCheckBox;
        private NSView firstOptionValueField;
        private NSView secondOptionCheckBox;
        private NSView secondOptionValueField;
        /// <summary>
        /// Built once per instance from two localized values and passed as the section to every
        /// CreateTextField call, so all six controls share it.
        /// </summary>
        private readonly string section = string.Format(Strings.Value("3f4b2eef4f81e3c8423023cf1e686b236"), Strings.Value("33d5198b3b07ad554ded1ecfe74e8c747"));
        
        public ITermConnectionCommandSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, null, null)
        {
        }

        /// <summary>
        /// Exposes the changeFont: selector to the Objective-C runtime with an empty body, so that
        /// action reaches this controller and changes nothing.
        /// </summary>
        [Export("changeFont:")]
        private void ChangeFont(NSObject sender)
        {
        }
        
        /// <summary>
        /// Returning true lets the controller take first responder status and so receive actions
        /// sent down the responder chain.
        /// </summary>
        public override bool AcceptsFirstResponder() 
        {
            return true;
        }

        /// <summary>
        /// The width and height collected here include each box's border and title, because they
        /// are read from the box frames after SetFrameFromContentFrame rather than from the bare
        /// rows.
        /// </summary>
        public override void LoadView() 
        {
            nfloat nLastStackHeight = 0;
            nfloat nLastStackWidth = 0;

            // Each row view is built and sized first, and the NSBox is then fitted around it, so a
            // box's size follows from its content.
            NSView firstStackRow = FirstStackRow();
            NSBox firstStack = new NSBox();
            firstStack.AddSubview(firstStackRow);
            firstStack.SetFrameFromContentFrame(firstStackRow.Frame);
            if (firstStack.Frame.Size.Width > nLastStackWidth)
                nLastStackWidth = firstStack.Frame.Size.Width;

            NSView secondStackRow = SecondStackRow();
            NSBox secondStack = new NSBox();
            secondStack.AddSubview(secondStackRow);
            secondStack.SetFrameFromContentFrame(secondStackRow.Frame);
            if (secondStack.Frame.Size.Width > nLastStackWidth)
                nLastStackWidth = secondStack.Frame.Size.Width;

            // Both boxes get the same width, the widest box plus 20, and 20 more height, which
            // leaves 10 points on every side for the row placed at (10, 10).
            firstStack.SetFrameSize(new CGSize(nLastStackWidth + 20, firstStack.Frame.Height + 20));
            firstStackRow.SetFrameOrigin(new CGPoint( 10f, 10f));
            nLastStackHeight += firstStack.Frame.Size.Height;
            
            secondStack.SetFrameSize(new CGSize(nLastStackWidth + 20, secondStack.Frame.Height + 20));
            secondStackRow.SetFrameOrigin(new CGPoint( 10f, 10f));
            nLastStackHeight += secondStack.Frame.Size.Height;
   
            // The root view adds another 20 to the summed box heights. For boxes 50 and 130 high,
            // v is 200 high.
            BaseView v = new BaseView(new CGRect(0,0,nLastStackWidth + 20,nLastStackHeight + 20));
            v.PreferredSize = v.Frame.Size;

            // Stacks are positioned from where they stop
            nfloat nOffsetY = 0;
            // The y values are taken down from v's top, so the first box sits at the top. In the
            // example, the first box lands at y = 200 - 0 - 50 = 150.
            firstStack.SetFrameOrigin(new CGPoint(0, v.Frame.Size.Height - nOffsetY - firstStack.Frame.Size.Height));
            nOffsetY += firstStack.Frame.Size.Height + 8;
            firstStack.Title = Strings.Value("1f971d4807dd3f64d371c44ecad3066c6");
            v.AddSubview(firstStack);
            
            // The offset now holds the first box's height plus an 8-point gap. The second box
            // lands at y = 200 - 58 - 130 = 12, so it keeps 12 points below it because of the
            // extra 20.
            secondStack.SetFrameOrigin(new CGPoint(0, v.Frame.Size.Height - nOffsetY - secondStack.Frame.Size.Height));
            nOffsetY += secondStack.Frame.Size.Height + 8;
            secondStack.Title = Strings.Value("392dc954c3c51d7159e5210a4fd6b1df8");
            v.AddSubview(secondStack);

            View = v;
        }

        NSView FirstStackRow()
        {
            NSView stack =new NSView();

            // Those need to be stored locally in the method
            nfloat nLastStackHeight = 0;
            nfloat nStackWidth = 0;
            nfloat nStackHeight = 0;
            nfloat nMaxColHeight = 0;
            nfloat nMaxRowHeight = 0;
            nfloat nLastColWidth = 0; 
            nfloat nColWidth; 

            // "Command:", Command Field
            commandLabel = MRULNUGTControlFactoryMac.CreateLabelLocalized(Strings.Value("3f18b17fb5c43a8985d7a08b20fac2f89"));
            // The command field is created as a String value under the shared section. The
            // "Command" key ties it to the setting it edits.
            commandTextField = MRULNUGTControlFactoryMac.CreateTextField(this, section, TypeCode.String, bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")),"Command", Strings.Value("3faf50d8a8b2d4b3b9a08cc65acb278ce"), Strings.Value("3f18b17fb5c43a8985d7a08b20fac2f89"), "", 8, 400);
            if (commandTextField.Frame.Size.Height > nMaxColHeight)
                nMaxColHeight = commandTextField.Frame.Size.Height;
            // nMaxRowHeight holds the widest label's width, not a height. It becomes the x at
            // which the field column starts.
            if (commandLabel.Frame.Size.Width > nMaxRowHeight)
                nMaxRowHeight = commandLabel.Frame.Size.Width;
            
            int isLeftSeparator = 1;
            nfloat horizontalMargin = 0;

            // Both counters start at the label width. The field's x is that width, and the row
            // width later counts the label once more.
            nColWidth = nMaxRowHeight;
            nLastColWidth = nMaxRowHeight; 
            nfloat y = nMaxColHeight / 2; // We want it in the middle of the stack 
            
            if (isLeftSeparator == 0)
            {
                horizontalMargin = 8;
                nColWidth += commandLabel.Frame.Size.Width;
            }
            // With y at half of the field's own height, this origin is (labelWidth, 0). For a
            // 70-wide label, the field starts at x = 70.
            commandTextField.SetFrameOrigin(new CGPoint(nColWidth + horizontalMargin, y - commandTextField.Frame.Size.Height/2));
            nLastColWidth += commandTextField.Frame.Size.Width;
            
            // The row width is label + field + label. For a 70-wide label and a 300-wide field,
            // that is 440 before the 22 added at the row frame.
            nLastColWidth += commandLabel.Frame.Size.Width;
            nLastColWidth += horizontalMargin;

            // This offset aligns the label's top with the field's top. For a 22-high field and a
            // 17-high label, the label sits at y = 5.
            nfloat centerLabel =  commandTextField.Frame.Size.Height - commandLabel.Frame.Size.Height;
            // The label's x is the field's x minus the label width, so the label ends exactly
            // where the field starts, at x = 0 in the example.
            commandLabel.SetFrameOrigin(new CGPoint(commandTextField.Frame.Location.X - commandLabel.Frame.Size.Width, centerLabel));

            nColWidth = commandTextField.Frame.Location.X + commandTextField.Frame.Size.Width;

            // The row is as tall as its tallest control and 22 points wider than the summed
            // widths. In the example, it is 462 by 22.
            NSView row = new NSView(new CGRect(0,0,nLastColWidth+22, nMaxColHeight));
            row.AddSubview(commandTextField);
            row.AddSubview(commandLabel);

            stack.AddSubview(row);

            if (row.Frame.Size.Width > nStackWidth)
                nStackWidth = row.Frame.Size.Width; 

            // Each row adds its height plus an 8-point gap. The 8 is taken back when the stack is
            // sized, so a single 22-high row gives a 22-high stack.
            nStackHeight += (row.Frame.Size.Height + 8);

            // Set Frame
            stack.SetFrameSize(new CGSize(nStackWidth, nStackHeight - 8)); // No margin at the bottom

            // Positionning the rows
            row.SetFrameOrigin(new CGPoint(0, stack.Frame.Size.Height - row.Frame.Size.Height - nLastStackHeight));
            // Rows are placed from the top of the stack downward. With one row, the origin is 22 -
            // 22 - 0 = 0.
            nLastStackHeight += row.Frame.Size.Height + 8;

            return stack;
        }

        NSView SecondStackRow()
        {
            NSView stack =new NSView();

            // Those need to be stored locally in the method
            nfloat nLastStackHeight = 0;
            nfloat nStackWidth = 0;
            nfloat nStackHeight = 0;
            nfloat nMaxColHeight = 0;
            nfloat nMaxRowHeight = 0;
            nfloat nLastColWidth = 0; 
            nfloat nColWidth; 

            // "Arguments:", Arguments Field
            argumentsLabel = MRULNUGTControlFactoryMac.CreateLabelLocalized(Strings.Value("3f5bb57d62f14a6192b90bb85f5c1e8b7"));
            // The arguments field is created like the command field, but with a different third
            // flag and different trailing numbers.
            argumentsTextField = MRULNUGTControlFactoryMac.CreateTextField(this, section, TypeCode.String, bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a0")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")),"Arguments", Strings.Value("3f977f1e97ce44e41a3547aafa3a9065e"), Strings.Value("3f5bb57d62f14a6192b90bb85f5c1e8b7"), "", 1, 0);
            if (argumentsTextField.Frame.Size.Height > nMaxColHeight)
                nMaxColHeight = argumentsTextField.Frame.Size.Height;
            if (argumentsLabel.Frame.Size.Width > nMaxRowHeight)
                nMaxRowHeight = argumentsLabel.Frame.Size.Width;

            // First option: check box and the value it enables
            nfloat nMaxColHeight1Second = 0;
            // The first option's check box is created with TypeCode.Boolean. Its value field below
            // uses TypeCode.Int32, and each pair tracks its own tallest height for its row.
            firstOptionCheckBox = MRULNUGTControlFactoryMac.CreateTextField(this, section, TypeCode.Boolean, bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")),"Host Key Checking", Strings.Value("3f4e032dd59464822ccec54dd2ad7bbe1"), Strings.Value("3f1e8839bfdd41cf1af2b8c481586d36c"), "", 1, 0);
            if (firstOptionCheckBox.Frame.Size.Height > nMaxColHeight1Second)
                nMaxColHeight1Second = firstOptionCheckBox.Frame.Size.Height;

            firstOptionValueField = MRULNUGTControlFactoryMac.CreateTextField(this, section, TypeCode.Int32, bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")),"Known Hosts File", Strings.Value("3f71ee36d1f9d4e7abb777458fb69faf8"), "", Strings.Value("3f4e032dd59464822ccec54dd2ad7bbe1"), 1, 0);
            if (firstOptionValueField.Frame.Size.Height > nMaxColHeight1Second)
                nMaxColHeight1Second = firstOptionValueField.Frame.Size.Height;

            // Second option: check box and the value it enables
            nfloat nMaxColHeight2Second = 0;
            secondOptionCheckBox = MRULNUGTControlFactoryMac.CreateTextField(this, section, TypeCode.Boolean, bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")),"Strict Host Key Checking", Strings.Value("3f4e032dd59464822ccec54dd2ad7bbe1"), Strings.Value("3f45bab88e1a5466280c3e957ceeed450"), "", 1, 0);
            if (secondOptionCheckBox.Frame.Size.Height > nMaxColHeight2Second)
                nMaxColHeight2Second = secondOptionCheckBox.Frame.Size.Height;

            secondOptionValueField = MRULNUGTControlFactoryMac.CreateTextField(this, section, TypeCode.Int32, bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a0")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")), bool.Parse(Strings.Value("3f228acff8a254877a76b88c96c6219a1")),"Global Known Hosts File", Strings.Value("35f52ba3f5b1446c3feb4b6fce8a32e3b"), "", Strings.Value("3f4e032dd59464822ccec54dd2ad7bbe1"), 1, 0);
            if (secondOptionValueField.Frame.Size.Height > nMaxColHeight2Second)
                nMaxColHeight2Second = secondOptionValueField.Frame.Size.Height;

            // Arguments row
            nfloat horizontalMargin = 0;

            // The arguments row starts its field at the arguments label width. The option rows
            // below reuse the same x, so their check boxes line up under the arguments field.
            nColWidth = nMaxRowHeight;
            nLastColWidth = nMaxRowHeight; 
            nfloat y = nMaxColHeight / 2; // We want it in the middle of the stack 

            argumentsTextField.SetFrameOrigin(new CGPoint(nColWidth + horizontalMargin, y - argumentsTextField.Frame.Size.Height/2));
            nLastColWidth += argumentsTextField.Frame.Size.Width;
            
            nLastColWidth += argumentsLabel.Frame.Size.Width;
            nLastColWidth += horizontalMargin;

            // Unlike the command row, this label is centered on the row's mid-height: y minus half
            // its own height.
            nfloat centerLabel =  y - argumentsLabel.Frame.Size.Height/2;
            argumentsLabel.SetFrameOrigin(new CGPoint(argumentsTextField.Frame.Location.X - argumentsLabel.Frame.Size.Width, centerLabel));

            nColWidth = argumentsTextField.Frame.Location.X + argumentsTextField.Frame.Size.Width;

            NSView row = new NSView(new CGRect(0,0,nLastColWidth+22, nMaxColHeight));
            row.AddSubview(argumentsTextField);
            row.AddSubview(argumentsLabel);
            stack.AddSubview(row);

            if (row.Frame.Size.Width > nStackWidth)
                nStackWidth = row.Frame.Size.Width; 

            // First option row
            horizontalMargin = 0;
            // Each option row restarts its width and x from the arguments label width. The
            // horizontal margin is 0 before the check box and 8 before the value field.
            nColWidth = nMaxRowHeight;
            nLastColWidth = nMaxRowHeight;
            nfloat y1Second = nMaxColHeight1Second / 2;

            // The check box is centered on its row's mid-height. The value field is then placed 8
            // points after the check box's right edge.
            firstOptionCheckBox.SetFrameOrigin(new CGPoint(nColWidth + horizontalMargin, y1Second - firstOptionCheckBox.Frame.Size.Height/2));
            nLastColWidth += firstOptionCheckBox.Frame.Size.Width;
            nLastColWidth += horizontalMargin;

            nColWidth = firstOptionCheckBox.Frame.Location.X + firstOptionCheckBox.Frame.Size.Width;
            horizontalMargin = 8;

            firstOptionValueField.SetFrameOrigin(new CGPoint(nColWidth + horizontalMargin, y1Second - firstOptionValueField.Frame.Size.Height/2));
            nLastColWidth += firstOptionValueField.Frame.Size.Width;
            nLastColWidth += horizontalMargin;

            // The row width is labelWidth + checkBoxWidth + valueWidth + 8, plus 22. Its height is
            // the taller of the pair.
            NSView row1Second = new NSView(new CGRect(0,0,nLastColWidth+22, nMaxColHeight1Second));
            row1Second.AddSubview(firstOptionCheckBox);
            row1Second.AddSubview(firstOptionValueField);
            stack.AddSubview(row1Second);

            if (row1Second.Frame.Size.Width > nStackWidth)
                nStackWidth = row1Second.Frame.Size.Width; 

            // Second option row
            horizontalMargin = 0;
            nColWidth = nMaxRowHeight;
            nLastColWidth = nMaxRowHeight;
            nfloat y2Second = nMaxColHeight2Second / 2;

            secondOptionCheckBox.SetFrameOrigin(new CGPoint(nColWidth + horizontalMargin, y2Second - secondOptionCheckBox.Frame.Size.Height/2));
            nLastColWidth += secondOptionCheckBox.Frame.Size.Width;
            nLastColWidth += horizontalMargin;

            nColWidth = secondOptionCheckBox.Frame.Location.X + secondOptionCheckBox.Frame.Size.Width;
            horizontalMargin = 8;

            secondOptionValueField.SetFrameOrigin(new CGPoint(nColWidth + horizontalMargin, y2Second - secondOptionValueField.Frame.Size.Height/2));
            nLastColWidth += secondOptionValueField.Frame.Size.Width;
            nLastColWidth += horizontalMargin;

            NSView row2Second = new NSView(new CGRect(0,0,nLastColWidth+22, nMaxColHeight2Second));
            row2Second.AddSubview(secondOptionCheckBox);
            row2Second.AddSubview(secondOptionValueField);
            stack.AddSubview(row2Second);

            if (row2Second.Frame.Size.Width > nStackWidth)
                nStackWidth = row2Second.Frame.Size.Width; 

            // Set Frame
            nStackHeight += (row.Frame.Size.Height + 8);
            nStackHeight += (row1Second.Frame.Size.Height + 8);
            nStackHeight += (row2Second.Frame.Size.Height + 8);

            // The height is the sum of the three row heights plus two 8-point gaps. For rows 22,
            // 20 and 20, the stack is 78 high and the rows land at y = 56, 28 and 0, from top to
            // bottom.
            stack.SetFrameSize(new CGSize(nStackWidth, nStackHeight - 8)); // No margin at the bottom

            // Positionning the rows
            row.SetFrameOrigin(new CGPoint(0, stack.Frame.Size.Height - row.Frame.Size.Height - nLastStackHeight));
            nLastStackHeight += row.Frame.Size.Height + 8;

            // Positionning the rows
            row1Second.SetFrameOrigin(new CGPoint(0, stack.Frame.Size.Height - row1Second.Frame.Size.Height - nLastStackHeight));
            nLastStackHeight += row1Second.Frame.Size.Height + 8;

            // Positionning the rows
            row2Second.SetFrameOrigin(new CGPoint(0, stack.Frame.Size.Height - row2Second.Frame.Size.Height - nLastStackHeight));
            nLastStackHeight += row2Second.Frame.Size.Height + 8;
   
            return stack;
        }

        /// <summary>
        /// Release reports false as soon as the base release fails. Otherwise it succeeds without
        /// releasing anything of its own.
        /// </summary>
        public override bool Release()
        {
            if(!base.Release())
              return false;
            
            return true;
        }
    }
}
