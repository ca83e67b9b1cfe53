/*
 * Arranges an ordered list of cells in one horizontal row backed by an NSView, using Auto Layout
 * constraints. Cells are added first; Load then clears the row view's constraints and rebuilds
 * them. The rebuilt constraints give the row a fixed height (zero when hidden) and a minimum
 * width. They chain each cell left to right after the previous one, aligned to the row's top.
 * Visible toggles the view's Hidden flag, adjusts the height constraint that Load created, and
 * raises VisibilityChanged.
 */
using System;
using System.Collections.Generic;

using AppKit;

namespace Daldevel.UIGrid
{
    public class UIRow
    {
        readonly List<UICell> cells = new List<UICell>();

        public UIRow(float height)
        {
            Height = height;
            NativeRow = new NSView();
            NativeRow.TranslatesAutoresizingMaskIntoConstraints = false;
        }

        internal event EventHandler VisibilityChanged;

        public float Height { get; }

        public NSView NativeRow { get; private set; }

        public bool Visible 
        {
            get { return !NativeRow.Hidden; }
            set 
            {
                NativeRow.Hidden = !value;

                // HeightConstraint stays null until Load runs, so setting Visible earlier only
                // hides the view; Load later reads Visible to pick the height.
                if (HeightConstraint != null)
                {
                    HeightConstraint.Constant = Visible ? Height : 0;
                }

                VisibilityChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal NSLayoutConstraint BottomConstraint { get; set; }

        internal NSLayoutConstraint HeightConstraint { get; set; }

        public void AddCell(UICell cell)
        {
            cells.Add(cell);
        }

        public void AddCells(params UICell [] cells)
        {
            this.cells.AddRange(cells);
        }

        /// <summary>
        /// Sums cell widths only, without padding; for example, widths 40 and 60 give 100.
        /// </summary>
        internal float GetMinimumWidth()
        {
            float result = 0;

            foreach (var cell in cells)
            {
                result += cell.Width;
            }

            return result;
        }

        internal NSView Load() 
        {
            var current = NativeRow;

            // Clears constraints from any earlier Load so that calling it again does not pile up
            // duplicates on the row view.
            current.RemoveConstraints(current.Constraints);

            HeightConstraint = NSLayoutConstraint.Create(current, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, Visible ? Height : 0);

            float minimumWidth = GetMinimumWidth();

            current.AddConstraints(
                NSLayoutConstraint.Create(current, NSLayoutAttribute.Width, NSLayoutRelation.GreaterThanOrEqual, 1, minimumWidth),
                HeightConstraint
            );

            NSView previous = current;
            UICell previousCell = null;
            // The first cell anchors to the row's left edge; after each cell this switches to
            // Right so the next cell follows the previous cell's right edge.
            NSLayoutAttribute layout = NSLayoutAttribute.Left;
            bool foundFlexible = false;

            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];

                cell.Reinitialize();

                var view = cell.NativeView;

                current.AddSubview(view);

                // A flexible cell gets no width constraint, so its width comes from the constraint
                // added after the loop.
                if (cell.Flexible)
                {
                    if (foundFlexible)
                    {
                        throw new Exception("A single UIRow cannot contain more than 1 flexible cell");
                    }
                    else
                    {
                        foundFlexible = true;
                    }
                }
                else
                {
                    view.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, cell.Width));
                }

                view.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, cell.Height));

                // The gap combines both neighbours' padding: a previous RightPadding of 4 and a
                // LeftPadding of 6 give 10.
                float leftPadding = cell.LeftPadding + (previousCell == null ? 0 : previousCell.RightPadding);

                current.AddConstraints(
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, previous, layout, 1, leftPadding),
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, current, NSLayoutAttribute.Top, 1, cell.TopPadding)
                );

                previous = view;
                previousCell = cell;
                layout = NSLayoutAttribute.Right;
            }

            // Reaching here means at least one cell was processed, so previousCell is the last
            // cell and not null.
            if (foundFlexible)
            {
                // Pins the last cell's right edge inside the row by its right padding, so the
                // flexible cell takes up the remaining width.
                current.AddConstraint(
                    NSLayoutConstraint.Create(previous, NSLayoutAttribute.Right, NSLayoutRelation.Equal, current, NSLayoutAttribute.Right, 1, -previousCell.RightPadding)
                );
            }

            return current;
        }
    }
}
