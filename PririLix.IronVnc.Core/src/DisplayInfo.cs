namespace PririLix.IronVnc.Core;

/// <summary>
/// One monitor's position/size, part of a display layout change. Independent of any
/// protocol library's own display-info type - the adapter maps to/from this shape at its
/// own boundary, so consumers never reference another library's types.
/// </summary>
public readonly record struct DisplayInfo(uint Id, int Width, int Height, double ScaleFactor);
