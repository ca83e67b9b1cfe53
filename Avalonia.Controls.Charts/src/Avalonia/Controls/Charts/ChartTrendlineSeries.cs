/*
 * Fits a trend curve to a set of source points and samples it as evenly spaced points across the
 * data's X range, widened on both sides by Extend times that range. CalculateTrendlinePoints drops
 * non-finite coordinates and then dispatches on TrendlineType. Linear and polynomial fits use
 * least squares directly. Exponential, logarithmic and power fits log-transform the data and reuse
 * the linear regression, and moving average hands off to TrendlineMath. The fitting helpers return
 * neutral coefficients instead of throwing when too few usable pairs remain or the equations are
 * degenerate.
 */
namespace Avalonia.Controls.Charts;

public class ChartTrendlineSeries : CartesianSeries
{
    public static readonly StyledProperty<TrendlineType> TrendlineTypeProperty =
        AvaloniaProperty.Register<ChartTrendlineSeries, TrendlineType>(nameof(TrendlineType), TrendlineType.Linear);

    public static readonly StyledProperty<int> PolynomialOrderProperty =
        AvaloniaProperty.Register<ChartTrendlineSeries, int>(nameof(PolynomialOrder), 2);

    public static readonly StyledProperty<int> PeriodProperty =
        AvaloniaProperty.Register<ChartTrendlineSeries, int>(nameof(Period), 2);

    public static readonly StyledProperty<CartesianSeries?> SourceSeriesProperty =
        AvaloniaProperty.Register<ChartTrendlineSeries, CartesianSeries?>(nameof(SourceSeries));

    public static readonly StyledProperty<double> ExtendProperty =
        AvaloniaProperty.Register<ChartTrendlineSeries, double>(nameof(Extend), 0);

    static ChartTrendlineSeries()
    {
        // Any change to these five properties invalidates the visual, so the trendline is
        // recomputed and redrawn on the next render.
        AffectsRender<ChartTrendlineSeries>(
            TrendlineTypeProperty,
            PolynomialOrderProperty,
            PeriodProperty,
            SourceSeriesProperty,
            ExtendProperty);
    }

    /// <summary>
    /// With no source series the trendline assumes a continuous horizontal axis is fine; otherwise
    /// it follows whatever the source series allows.
    /// </summary>
    protected internal override bool SupportsContinuousHorizontalAxis =>
        SourceSeries?.SupportsContinuousHorizontalAxis ?? true;

    public TrendlineType TrendlineType
    {
        get => GetValue(TrendlineTypeProperty);
        set => SetValue(TrendlineTypeProperty, value);
    }

    public int PolynomialOrder
    {
        get => GetValue(PolynomialOrderProperty);
        set => SetValue(PolynomialOrderProperty, value);
    }

    public int Period
    {
        get => GetValue(PeriodProperty);
        set => SetValue(PeriodProperty, value);
    }

    public CartesianSeries? SourceSeries
    {
        get => GetValue(SourceSeriesProperty);
        set => SetValue(SourceSeriesProperty, value);
    }

    public double Extend
    {
        get => GetValue(ExtendProperty);
        set => SetValue(ExtendProperty, value);
    }

    /// <summary>
    /// Fits a line straight from a numeric ItemsSource list, using each item's index as X, and
    /// writes 50 samples into the caller's list. It returns false with the list emptied unless the
    /// type is Linear, no source series or category path is set, and the list's first item is
    /// numeric.
    /// </summary>
    private bool TryBuildIndexedLinearPoints(List<Point> points, out int count)
    {
        count = 0;
        points.Clear();

        if (TrendlineType != TrendlineType.Linear ||
            SourceSeries != null ||
            !string.IsNullOrEmpty(CategoryPath) ||
            ItemsSource is not System.Collections.IList list ||
            !ChartPointMath.HasNumericFirstItem(list))
        {
            return false;
        }

        double minX = double.PositiveInfinity;
        double maxX = double.NegativeInfinity;
        double sumX = 0;
        double sumY = 0;
        double sumXY = 0;
        double sumX2 = 0;

        // Items that are not numbers are skipped but keep their index slot, so [2, "x", 6] yields
        // (0,2) and (2,6) with count 2.
        for (int i = 0; i < list.Count; i++)
        {
            if (!ChartPointMath.TryGetNumber(list, i, out double yValue))
            {
                continue;
            }

            double x = i;
            sumX += x;
            sumY += yValue;
            sumXY += x * yValue;
            sumX2 += x * x;
            minX = Math.Min(minX, x);
            maxX = Math.Max(maxX, x);
            count++;
        }

        if (count < 2)
        {
            return false;
        }

        // The denominator n·Σx² − (Σx)² is near zero only when the X values have no spread; the
        // fallback is a flat line at the mean Y.
        double denominator = count * sumX2 - sumX * sumX;
        double slope;
        double intercept;
        if (Math.Abs(denominator) < 1e-10)
        {
            slope = 0;
            intercept = sumY / count;
        }
        else
        {
            // Example for (0,2),(2,6): n=2, Σx=2, Σy=8, Σxy=12, Σx²=4, denominator 8−4=4, slope
            // (24−16)/4=2, intercept (8−2·2)/2=2.
            slope = (count * sumXY - sumX * sumY) / denominator;
            intercept = (sumY - slope * sumX) / count;
        }

        double range = maxX - minX;
        double extendedMin = minX - range * Extend;
        double extendedMax = maxX + range * Extend;
        // 49 intervals give 50 samples that include both extended ends; with range 2 and Extend
        // 0.5 the samples run from −1 to 3.
        double step = (extendedMax - extendedMin) / 49;
        for (int i = 0; i < 50; i++)
        {
            double x = extendedMin + i * step;
            double yValue = slope * x + intercept;
            if (double.IsFinite(x) && double.IsFinite(yValue))
            {
                points.Add(new Point(x, yValue));
            }
        }

        return points.Count >= 2;
    }

    /// <summary>
    /// Returns the sampled trend curve for the given points, raising a pointCount below 2 to 2.
    /// Returns an empty list when fewer than two points with finite X and Y remain, except on the
    /// moving-average path.
    /// </summary>
    public List<Point> CalculateTrendlinePoints(List<Point> sourcePoints, int pointCount = 100)
    {
        // Always filter X so every branch (including MovingAverage) is isolated
        // from corrupted input.
        sourcePoints = sourcePoints.Where(p => double.IsFinite(p.X)).ToList();

        // Moving average runs before the Y filter, so points with non-finite Y, such as gap
        // markers, still reach TrendlineMath.MovingAverage with their positions.
        if (TrendlineType == TrendlineType.MovingAverage)
        {
            return TrendlineMath.MovingAverage(sourcePoints, Period);
        }

        // Filter out points with non-finite Y values (e.g. gap sentinels)
        // to prevent NaN propagation into trendline calculations.
        sourcePoints = sourcePoints.Where(p => double.IsFinite(p.Y)).ToList();

        if (sourcePoints.Count < 2)
        {
            return new List<Point>();
        }

        var xValues = sourcePoints.Select(p => p.X).ToArray();
        var yValues = sourcePoints.Select(p => p.Y).ToArray();

        double minX = xValues.Min();
        double maxX = xValues.Max();

        // Calculate extend amount based on data range
        double dataRange = maxX - minX;
        // Example: X from 10 to 20 with Extend 0.1 gives extendAmount 1, so sampling covers 9 to
        // 21. Extend 0 samples exactly the data span.
        double extendAmount = dataRange * Extend;

        // Extend both ends
        minX -= extendAmount;
        maxX += extendAmount;

        int requestedPoints = Math.Max(pointCount, 2);
        var result = new List<Point>(requestedPoints);
        // Dividing by count−1 puts the first sample at minX and the last at maxX; for 100 points
        // over a span of 12, step ≈ 0.1212.
        double step = (maxX - minX) / (requestedPoints - 1);

        switch (TrendlineType)
        {
            // Linear samples are added without the finiteness check the other branches apply.
            case TrendlineType.Linear:
                var (slope, intercept) = CalculateLinearRegression(xValues, yValues);
                for (int i = 0; i < requestedPoints; i++)
                {
                    double x = minX + i * step;
                    double y = slope * x + intercept;
                    result.Add(new Point(x, y));
                }
                break;

            case TrendlineType.Polynomial:
                // Coefficients come back lowest power first and are evaluated with
                // EvaluatePolynomial at each sample.
                var coefficients = CalculatePolynomialCoefficients(xValues, yValues, PolynomialOrder);
                for (int i = 0; i < requestedPoints; i++)
                {
                    double x = minX + i * step;
                    double y = EvaluatePolynomial(coefficients, x);
                    if (!double.IsNaN(y) && !double.IsInfinity(y))
                    {
                        result.Add(new Point(x, y));
                    }
                }
                break;

            case TrendlineType.Exponential:
                var (a, b) = CalculateExponentialRegression(xValues, yValues);
                for (int i = 0; i < requestedPoints; i++)
                {
                    double x = minX + i * step;
                    double y = a * Math.Exp(b * x);
                    if (!double.IsNaN(y) && !double.IsInfinity(y))
                    {
                        result.Add(new Point(x, y));
                    }
                }
                break;

            case TrendlineType.Logarithmic:
                var (a2, b2) = CalculateLogarithmicRegression(xValues, yValues);
                // ln(x) needs x > 0, so sampling starts at max(minX, 0.001) with its own step that
                // still ends at maxX. An extended range of −2..8 samples 0.001..8. If maxX is not
                // above 0.001, the x > 0 check drops the samples that fall at or below zero.
                double startX = Math.Max(minX, 0.001);
                double stepLog = (maxX - startX) / (requestedPoints - 1);
                for (int i = 0; i < requestedPoints; i++)
                {
                    double x = startX + i * stepLog;
                    if (x > 0)
                    {
                        double y = a2 + b2 * Math.Log(x);
                        if (!double.IsNaN(y) && !double.IsInfinity(y))
                        {
                            result.Add(new Point(x, y));
                        }
                    }
                }
                break;

            case TrendlineType.Power:
                var (a3, b3) = CalculatePowerRegression(xValues, yValues);
                // Power curves use the same positive-X start and step as the logarithmic case,
                // because x^b is evaluated for non-integer b.
                double startX2 = Math.Max(minX, 0.001);
                double stepPower = (maxX - startX2) / (requestedPoints - 1);
                for (int i = 0; i < requestedPoints; i++)
                {
                    double x = startX2 + i * stepPower;
                    if (x > 0)
                    {
                        double y = a3 * Math.Pow(x, b3);
                        if (!double.IsNaN(y) && !double.IsInfinity(y))
                        {
                            result.Add(new Point(x, y));
                        }
                    }
                }
                break;

            case TrendlineType.MovingAverage:
                result.AddRange(TrendlineMath.MovingAverage(sourcePoints, Period));
                break;
        }

        return result;
    }

    /// <summary>
    /// Ordinary least-squares line from closed-form sums. When all X are equal (say every x is 5),
    /// it returns slope 0 and the mean of Y instead of dividing by about zero.
    /// </summary>
    private static (double slope, double intercept) CalculateLinearRegression(double[] xValues, double[] yValues)
    {
        int n = xValues.Length;
        double sumX = xValues.Sum();
        double sumY = yValues.Sum();
        double sumXY = xValues.Zip(yValues, (x, y) => x * y).Sum();
        double sumX2 = xValues.Sum(x => x * x);

        double denominator = n * sumX2 - sumX * sumX;
        if (Math.Abs(denominator) < 1e-10)
        {
            return (0, yValues.Average());
        }

        double slope = (n * sumXY - sumX * sumY) / denominator;
        double intercept = (sumY - slope * sumX) / n;

        return (slope, intercept);
    }

    /// <summary>
    /// Solves the least-squares normal equations for coefficients c0..c_order, constant term first,
    /// by Gaussian elimination with partial pivoting. Order is clamped to n−1 so there are enough
    /// points, and to at least 1; order 3 with 3 points becomes 2.
    /// </summary>
    private static double[] CalculatePolynomialCoefficients(double[] xValues, double[] yValues, int order)
    {
        int n = xValues.Length;
        order = Math.Min(order, n - 1);
        if (order < 1) order = 1;

        // Create matrix for normal equations
        var matrix = new double[order + 1, order + 2];

        // Row i, column j holds Σx^(i+j) and the last column holds Σy·x^i. For order 1 this is
        // [[n, Σx | Σy], [Σx, Σx² | Σxy]].
        for (int i = 0; i <= order; i++)
        {
            for (int j = 0; j <= order; j++)
            {
                double sum = 0;
                for (int k = 0; k < n; k++)
                {
                    sum += Math.Pow(xValues[k], i + j);
                }
                matrix[i, j] = sum;
            }

            double sumY = 0;
            for (int k = 0; k < n; k++)
            {
                sumY += yValues[k] * Math.Pow(xValues[k], i);
            }
            matrix[i, order + 1] = sumY;
        }

        // Gaussian elimination
        for (int i = 0; i <= order; i++)
        {
            // Find pivot
            double maxEl = Math.Abs(matrix[i, i]);
            // The row with the largest absolute value in column i is swapped up to be the pivot,
            // which limits rounding error.
            int maxRow = i;
            for (int k = i + 1; k <= order; k++)
            {
                if (Math.Abs(matrix[k, i]) > maxEl)
                {
                    maxEl = Math.Abs(matrix[k, i]);
                    maxRow = k;
                }
            }

            // Check for zero pivot - use simpler fallback
            if (maxEl < 1e-12)
            {
                // A column with no usable pivot means a singular system, for example when all X
                // are equal. The linear fit is returned as [intercept, slope], the same
                // low-to-high order as the polynomial coefficients.
                var fallback = CalculateLinearRegression(xValues, yValues);
                return new[] { fallback.intercept, fallback.slope };
            }

            // Swap rows
            for (int k = i; k <= order + 1; k++)
            {
                double tmp = matrix[maxRow, k];
                matrix[maxRow, k] = matrix[i, k];
                matrix[i, k] = tmp;
            }

            // Eliminate
            for (int k = i + 1; k <= order; k++)
            {
                double c = matrix[k, i] / matrix[i, i];
                for (int j = i; j <= order + 1; j++)
                {
                    matrix[k, j] -= c * matrix[i, j];
                }
            }
        }

        // Back substitution
        var coefficients = new double[order + 1];
        // Back substitution runs from the last row up, since after elimination row i involves only
        // coefficients i and later.
        for (int i = order; i >= 0; i--)
        {
            coefficients[i] = matrix[i, order + 1];
            for (int j = i + 1; j <= order; j++)
            {
                coefficients[i] -= matrix[i, j] * coefficients[j];
            }

            // Check for near-zero diagonal
            if (Math.Abs(matrix[i, i]) < 1e-12)
            {
                // A near-zero diagonal or a non-finite result sets the coefficient to 0, so that
                // term drops out of the curve rather than poisoning every sample.
                coefficients[i] = 0;
            }
            else
            {
                coefficients[i] /= matrix[i, i];
            }

            // Final check for NaN- set to 0 if found
            if (double.IsNaN(coefficients[i]) || double.IsInfinity(coefficients[i]))
            {
                coefficients[i] = 0;
            }
        }

        return coefficients;
    }

    /// <summary>
    /// Horner's rule from the highest coefficient. For [1, 2, 3] at x=2: 3, then 3·2+2=8, then
    /// 8·2+1=17, which is 1+2x+3x². A non-finite result becomes 0.
    /// </summary>
    private static double EvaluatePolynomial(double[] coefficients, double x)
    {
        double result = 0;
        for (int i = coefficients.Length - 1; i >= 0; i--)
        {
            result = result * x + coefficients[i];
        }

        return double.IsNaN(result) || double.IsInfinity(result) ? 0 : result;
    }

    /// <summary>
    /// Returns <c>true</c> when both X and Y values of <paramref name="point"/> are finite.
    /// </summary>
    private static bool IsFinitePoint(Point point)
    {
        return double.IsFinite(point.X) && double.IsFinite(point.Y);
    }

    /// <summary>
    /// Fits y = a·e^(b·x) by regressing ln y on x, using only pairs with y &gt; 0; a = e^intercept
    /// and b = slope. Returns (1,0), a constant 1, when fewer than two positive-Y pairs remain.
    /// Example: (0,1),(1,e) gives ln y 0,1, so a=1 and b=1.
    /// </summary>
    private static (double a, double b) CalculateExponentialRegression(double[] xValues, double[] yValues)
    {
        // Filter out non-positive Y values for log transform
        var validPairs = xValues.Zip(yValues, (x, y) => (x, y)).Where(p => p.y > 0).ToArray();
        if (validPairs.Length < 2) return (1, 0);

        var x = validPairs.Select(p => p.x).ToArray();
        var logY = validPairs.Select(p => Math.Log(p.y)).ToArray();
        var (slope, intercept) = CalculateLinearRegression(x, logY);

        if (double.IsNaN(intercept) || double.IsInfinity(intercept)) return (1, 0);

        double a = Math.Exp(intercept);
        double b = slope;
        return (a, b);
    }

    /// <summary>
    /// Regresses y on ln x for pairs with x &gt; 0, so the intercept becomes a and the slope
    /// becomes b. Returns (0,0), a flat zero line, when fewer than two such pairs remain or the fit
    /// yields NaN.
    /// </summary>
    private static (double a, double b) CalculateLogarithmicRegression(double[] xValues, double[] yValues)
    {
        // y = a + b*ln(x)
        // Filter out non-positive X values
        var validPairs = xValues.Zip(yValues, (x, y) => (x, y)).Where(p => p.x > 0).ToArray();
        if (validPairs.Length < 2) return (0, 0);

        var x = validPairs.Select(p => Math.Log(p.x)).ToArray();
        var y = validPairs.Select(p => p.y).ToArray();
        var (slope, intercept) = CalculateLinearRegression(x, y);

        if (double.IsNaN(intercept) || double.IsNaN(slope)) return (0, 0);
        return (intercept, slope);
    }

    /// <summary>
    /// Regresses ln y on ln x using only pairs where both are positive; a = e^intercept and b =
    /// slope. Example: (1,2),(2,8) gives slope (2.079−0.693)/0.693 = 2 and intercept ln 2, so y =
    /// 2x².
    /// </summary>
    private static (double a, double b) CalculatePowerRegression(double[] xValues, double[] yValues)
    {
        // y = a * x^b  =>  ln(y) = ln(a) + b*ln(x)
        // Filter out non-positive X and Y values
        var validPairs = xValues.Zip(yValues, (x, y) => (x, y)).Where(p => p.x > 0 && p.y > 0).ToArray();
        if (validPairs.Length < 2) return (1, 0);

        var x = validPairs.Select(p => Math.Log(p.x)).ToArray();
        var y = validPairs.Select(p => Math.Log(p.y)).ToArray();
        var (slope, intercept) = CalculateLinearRegression(x, y);

        if (double.IsNaN(intercept) || double.IsInfinity(intercept)) return (1, 0);

        double a = Math.Exp(intercept);
        double b = slope;
        return (a, b);
    }
}
