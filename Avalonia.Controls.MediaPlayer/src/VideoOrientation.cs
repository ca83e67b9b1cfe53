/// <summary>
/// Orientation of a video track, numbered as libvlc_video_orient_t.
/// </summary>
internal enum VideoOrientation
{
    TopLeft, TopRight, BottomLeft, BottomRight, LeftTop, LeftBottom, RightTop, RightBottom
}
