/*
 * Declares immutable value records that pair chart values with their source data item, plus
 * histogram bins holding bounds and a count.
 */
namespace Avalonia.Controls.Charts;

public readonly record struct HiloDataPoint(object Category, double High, double Low, object DataItem);
public readonly record struct PolarDataPointWithItem(Avalonia.Point Point, object DataItem);
public readonly record struct HistogramBin(double BinStart, double BinEnd, int Count);
public readonly record struct RadarValueWithItem(double Value, object DataItem);
