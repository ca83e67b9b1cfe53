/*
 * Serializable set of integers for a window's size, position and split-view divider offset.
 */
using System;
using System.Runtime.InteropServices.JavaScript;

namespace Client.Objects;

[Serializable]
public class LayoutInfo
{
    public int WindowWidth { get; set; }
    public int WindowHeight { get; set; }
    public int SplitViewDividerX { get; set; }
    public int PositionX { get; set; }
    public int PositionY { get; set; }
}
