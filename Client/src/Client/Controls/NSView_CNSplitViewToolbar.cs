
using AppKit;
using Foundation;
using System.Collections.Generic;

namespace Client.Controls
{
    public static class NSView_CNSplitViewToolbar
    {
        static Dictionary<NSView, RDMToolbarItemAlign> _AlignmentDictionary = new Dictionary<NSView, RDMToolbarItemAlign>();

        static Dictionary<NSView, NSNumber> _ItemWidthDictionary = new Dictionary<NSView, NSNumber>();

        public static void SetToolbarItemAlignment(this NSView view, RDMToolbarItemAlign alignment)
        {
            _AlignmentDictionary[view] = alignment;
        }

        public static RDMToolbarItemAlign GetToolbarItemAlignment(this NSView view)
        {
            if (_AlignmentDictionary.ContainsKey(view))
            {
                return _AlignmentDictionary[view];
            }

            return RDMToolbarItemAlign.Left;
        }

        public static void SetToolbarItemWidth(this NSView view, float width)
        {
            _ItemWidthDictionary[view] = width;
        }

        public static float GetToolbarItemWidth(this NSView view)
        {
            if (_ItemWidthDictionary.ContainsKey(view))
            {
                return _ItemWidthDictionary[view].FloatValue;
            }

            return 0;
        }
    }
}
