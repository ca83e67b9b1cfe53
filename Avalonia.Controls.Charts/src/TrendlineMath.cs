using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;

/// <summary>
/// Provides static methods to calculate trendline points for various trendline types:
/// Linear, Logarithmic, Exponential, Power, Polynomial, and MovingAverage.
/// </summary>
internal static class TrendlineMath
{
    /// <summary>
    /// Shared tolerance for singular sums, the smallest sample step and the lowest allowed X for
    /// log-based curves.
    /// </summary>
    private const double Epsilon = 1e-10;

    /// <summary>
    /// Calculates linear trendline points using least squares regression with forecast.
    /// </summary>
    public static List<Point> FitLinear(List<Point> points, double forwardForecast, double backwardForecast)
    {
        // Filter out invalid points (NaN, Infinity)
        points = FilterValidPoints(points);
        
        // Need at least two points to calculate
        if (points.Count < 2)
            return new List<Point>();

        // Only two or four points are returned, because a straight line needs no extra samples.
        int n = points.Count;
        double sumX = 0, sumY = 0, sumXY = 0, sumXX = 0;
        double min = double.MaxValue;
        double max = double.MinValue;

        // Calculate sums for least squares
        foreach (var p in points)
        {
            sumX += p.X;
            sumY += p.Y;
            sumXY += p.X * p.Y;
            sumXX += p.X * p.X;

            if (p.X < min) min = p.X;
            if (p.X > max) max = p.X;
        }

        // Calculate linear regression parameters:
        // a = slope, b = intercept
        double denominator = n * sumXX - sumX * sumX;
        // Zero when all X values are equal, such as a vertical column of points, where no slope
        // exists.
        if (Math.Abs(denominator) < Epsilon)
            return new List<Point>(); // Avoid division by zero

        // For (0,1),(1,3),(2,5): n=3, sumX=3, sumY=9, sumXY=13, sumXX=5, giving a=(39-27)/(15-9)=2
        // and b=(9-6)/3=1.
        double a = (n * sumXY - sumX * sumY) / denominator;
        double b = (sumY - a * sumX) / n;

        var regressionPoints = new List<Point>();

        // Apply backward forecast if specified
        if (backwardForecast > 0)
        {
            // The line is extended at its own slope, so the forecast ends lie on the fitted line.
            double minFore = min - backwardForecast;
            regressionPoints.Add(new Point(minFore, a * minFore + b));
        }

        // Add main trendline points
        regressionPoints.Add(new Point(min, a * min + b));
        regressionPoints.Add(new Point(max, a * max + b));

        // Apply forward forecast if specified
        if (forwardForecast > 0)
        {
            double maxFore = max + forwardForecast;
            regressionPoints.Add(new Point(maxFore, a * maxFore + b));
        }

        return regressionPoints;
    }

    /// <summary>
    /// Calculates logarithmic trendline points (fit = a + b * ln(x)) with forecast.
    /// </summary>
    public static List<Point> FitLogarithmic(List<Point> points, double forwardForecast = 0, double backwardForecast = 0)
    {
        // Filter out invalid points (NaN, Infinity)
        points = FilterValidPoints(points);
        
        var validPoints = new List<Point>();
        double sumX = 0, sumY = 0, sumXY = 0, sumXX = 0;
        double minX = double.MaxValue, maxX = double.MinValue;
        
        // Calculate sums for least squares (only for x > 0)
        foreach (var p in points)
        {
            // ln(x) is undefined for x at or below zero, so such points are skipped instead of
            // failing the whole fit.
            if (p.X <= 0) continue;
            
            validPoints.Add(p);
            
            double logX = Math.Log(p.X);
            sumX += logX;
            sumY += p.Y;
            sumXY += logX * p.Y;
            sumXX += logX * logX;
            
            if (p.X < minX) minX = p.X;
            if (p.X > maxX) maxX = p.X;
        }
        
        if (validPoints.Count < 2)
            return new List<Point>();
        
        // Calculate regression parameters for fit = a + b * ln(x)
        int n = validPoints.Count;
        // Same normal equations as the linear fit, with ln(x) taking the place of x.
        double denominator = n * sumXX - sumX * sumX;
        if (Math.Abs(denominator) < Epsilon)
            return new List<Point>(); // Avoid division by zero
        
        double b = (n * sumXY - sumX * sumY) / denominator;
        double a = (sumY - b * sumX) / n;
        
        var regressionPoints = new List<Point>();
        
        // Apply forecast to min and max
        minX -= backwardForecast;
        maxX += forwardForecast;
        
        // Make sure minX stays within allowed range (> 0)
        if (minX <= 0) minX = Epsilon;
        
        // Generate points for the regression line
        // Use more points for a smoother curve
        double interval = (maxX - minX) / 100;
        // Guards against a zero step when all X are equal, which would otherwise loop forever.
        if (interval <= Epsilon) interval = 1;
        
        // The half-step slack makes sure the last point reaches maxX despite floating-point drift;
        // about 101 points result.
        for (double x = minX; x <= maxX + interval * 0.5; x += interval)
        {
            double y = a + b * Math.Log(x);
            regressionPoints.Add(new Point(x, y));
        }
        
        return regressionPoints;
    }

    /// <summary>
    /// Calculates exponential trendline points (y = a * Math.Exp(b * x)) with forecast.
    /// </summary>
    public static List<Point> FitExponential(List<Point> points, double forwardForecast = 0, double backwardForecast = 0)
    {
        // Filter out invalid points (NaN, Infinity)
        points = FilterValidPoints(points);
        
        var validPoints = new List<Point>();
        double sumX = 0, sumY = 0, sumXY = 0, sumXX = 0;
        double min = double.MaxValue, max = double.MinValue;
        
        // Calculate sums for least squares (only for y > 0)
        foreach (var p in points)
        {
            // Only positive Y can be logged, so a series that crosses zero is fitted on its
            // positive part only.
            if (p.Y <= 0) continue;
            
            validPoints.Add(p);
            
            double logY = Math.Log(p.Y);
            sumX += p.X;
            sumY += logY;
            sumXY += p.X * logY;
            sumXX += p.X * p.X;
            
            if (p.X < min) min = p.X;
            if (p.X > max) max = p.X;
        }
        
        if (validPoints.Count < 2)
            return new List<Point>();
        
        // Calculate regression parameters for ln(y) = ln(a) + b*x
        int n = validPoints.Count;
        double denominator = n * sumXX - sumX * sumX;
        if (Math.Abs(denominator) < Epsilon)
            return new List<Point>(); // Avoid division by zero
        
        // This fits ln(y), so least squares error is minimised in log space, not on y itself.
        double b = (n * sumXY - sumX * sumY) / denominator;
        double logA = (sumY - b * sumX) / n;
        double a = Math.Exp(logA);
        
        var regressionPoints = new List<Point>();
        
        // Apply forecast to min and max
        min -= backwardForecast;
        max += forwardForecast;
        
        // Generate points for the regression line
        // Use more points for a smoother curve
        double interval = (max - min) / 100;
        if (interval <= Epsilon) interval = 1;
        
        for (double x = min; x <= max + interval * 0.5; x += interval)
        {
            double y = a * Math.Exp(b * x);
            regressionPoints.Add(new Point(x, y));
        }
        
        return regressionPoints;
    }
    
    /// <summary>
    /// Calculates power trendline points (y = a * x^b) with forecast.
    /// </summary>
    public static List<Point> FitPower(List<Point> points, double forwardForecast = 0, double backwardForecast = 0)
    {
        // Filter out invalid points (NaN, Infinity)
        points = FilterValidPoints(points);
        
        var validPoints = new List<Point>();
        double sumX = 0, sumY = 0, sumXY = 0, sumXX = 0;
        double min = double.MaxValue, max = double.MinValue;
        
        // Calculate sums for least squares (only for x,y > 0)
        foreach (var p in points)
        {
            // Both coordinates are logged here, so either one at or below zero drops the point.
            if (p.X <= 0 || p.Y <= 0) continue;
            
            validPoints.Add(p);
            
            double logX = Math.Log(p.X);
            double logY = Math.Log(p.Y);
            
            // For least squares fit of log(y) = log(a) + b*log(x)
            sumX += logX;
            sumY += logY;
            sumXY += logX * logY;
            sumXX += logX * logX;
            
            if (p.X < min) min = p.X;
            if (p.X > max) max = p.X;
        }
        
        if (validPoints.Count < 2)
            return new List<Point>();
        
        // Calculate regression parameters
        int n = validPoints.Count;
        double denominator = n * sumXX - sumX * sumX;
        if (Math.Abs(denominator) < Epsilon)
            return new List<Point>(); // Avoid division by zero
        
        double b = (n * sumXY - sumX * sumY) / denominator;
        double logA = (sumY - b * sumX) / n;
        double a = Math.Exp(logA);
        
        var regressionPoints = new List<Point>();
        
        // Apply forecast to min and max
        min -= backwardForecast;
        max += forwardForecast;
        
        // Make sure min stays within allowed range (> 0)
        if (min <= 0) min = Epsilon;
        
        // Generate points for the regression line
        // Use more points for a smoother curve
        double interval = (max - min) / 100;
        if (interval <= Epsilon) interval = 1;
        
        for (double x = min; x <= max + interval * 0.5; x += interval)
        {
            double y = a * Math.Pow(x, b);
            regressionPoints.Add(new Point(x, y));
        }
        
        return regressionPoints;
    }
    
    /// <summary>
    /// Calculates polynomial trendline points with specified order and forecast.
    /// </summary>
    public static List<Point> FitPolynomial(List<Point> points, int order, double forwardForecast = 0, double backwardForecast = 0)
    {
        // Filter out invalid points (NaN, Infinity)
        points = FilterValidPoints(points);
        
        if (points.Count < 2)
            return new List<Point>();
        
        // Ensure order is valid
        order = Math.Clamp(order, 1, points.Count - 1);
        
        // -- Least squares polynomial regression via normal equations --
        int numTerms = order + 1;
        // The normal matrix needs power sums from x^0 up to x^(2*order).
        int numSums = 2 * order + 1;
        
        // Matrix for normal equations and result vector
        var matrix = new double[numTerms, numTerms];
        var vector = new double[numTerms];
        
        // Accumulate sums
        var sums = new double[numSums];
        var sumsY = new double[numTerms];
        double min = double.MaxValue;
        double max = double.MinValue;
        
        foreach (var p in points)
        {
            double pow = 1;
            // pow runs through x^0, x^1, and so on, so sums[i] accumulates x^i and sumsY[i]
            // accumulates y*x^i.
            for (int i = 0; i < numSums; i++)
            {
                sums[i] += pow;
                if (i <= order)
                    sumsY[i] += p.Y * pow;
                    
                pow *= p.X;
            }
            
            if (p.X < min) min = p.X;
            if (p.X > max) max = p.X;
        }
        
        for (int i = 0; i < numTerms; i++)
        {
            for (int j = 0; j < numTerms; j++)
            {
                // Entry (i,j) is the sum of x^(i+j), giving the usual symmetric normal-equation
                // matrix.
                matrix[i, j] = sums[i + j];
            }
            vector[i] = sumsY[i];
        }
        
        // Solve the linear system
        var solution = SolveMatrix(matrix, vector);
        // Null when pivoting finds no usable pivot, for example when there are too few distinct X
        // values for the order.
        if (solution == null)
            return new List<Point>(); // Matrix is singular or other error
        
        // Generate points for the regression curve
        var regressionPoints = new List<Point>();
        
        // Apply forecast to min and max
        min -= backwardForecast;
        max += forwardForecast;
        
        // Use more points for a smooth curve
        double interval = (max - min) / 100;
        if (interval <= Epsilon) interval = 1;
        
        for (double x = min; x <= max + interval * 0.5; x += interval)
        {
            double y = 0;
            for (int i = 0; i < numTerms; i++)
            {
                // solution[i] is the coefficient of x^i, lowest power first.
                y += solution[i] * Math.Pow(x, i);
            }
            
            regressionPoints.Add(new Point(x, y));
        }
        
        return regressionPoints;
    }
    
    /// <summary>
    /// Calculates moving average trendline points with specified period.
    /// </summary>
    public static List<Point> MovingAverage(List<Point> points, int period)
    {
        // A period of 0 or 1 would not smooth anything, so it yields no points.
        if (period < 2)
            return new List<Point>();
            
        // Filter out invalid points (NaN, Infinity) and sort them by X
        points = points.Where(p => double.IsFinite(p.X))
                       .OrderBy(p => p.X)
                       .ToList();
                       
        // Counts all finite-X points, so gaps in Y can still leave no complete window.
        if (points.Count < period)
            return new List<Point>();
            
        var regressionPoints = new List<Point>();
        
        // Properly handle moving average - create a sliding window calculation
        var queue = new Queue<double>(period);
        double sum = 0;
        
        foreach (var p in points)
        {
            // If we hit an invalid Y value, break the line
            if (!double.IsFinite(p.Y))
            {
                // At most one NaN is added per run of invalid values, and never at the start.
                if (regressionPoints.Count > 0 && double.IsFinite(regressionPoints.Last().Y))
                {
                    // Add a NaN point to break the line between series in the rendering code
                    regressionPoints.Add(new Point(p.X, double.NaN));
                }
                // Clear our sliding window and continue
                queue.Clear();
                // The window restarts after a gap, so no average spans it; period more valid
                // values are needed again.
                sum = 0;
                continue;
            }
            
            // Add new value to the sliding window
            queue.Enqueue(p.Y);
            sum += p.Y;
            
            // If window is over-full, remove oldest value
            if (queue.Count > period)
            {
                sum -= queue.Dequeue();
            }
            
            // If window is complete, add the average point
            if (queue.Count == period)
            {
                // Each average is placed at the X of the newest value in the window, so it trails
                // the data.
                regressionPoints.Add(new Point(p.X, sum / period));
            }
        }
        
        return regressionPoints;
    }
    
    /// <summary>
    /// Solves a system of linear equations using Gaussian elimination.
    /// </summary>
    private static double[] SolveMatrix(double[,] matrix, double[] vector)
    {
        int n = vector.Length;
        
        // Gaussian elimination
        for (int k = 0; k < n; k++)
        {
            // Find pivot
            double max = Math.Abs(matrix[k, k]);
            int jmax = k;
            
            for (int j = k + 1; j < n; j++)
            {
                if (Math.Abs(matrix[j, k]) > max)
                {
                    max = Math.Abs(matrix[j, k]);
                    jmax = j;
                }
            }
            
            // Every candidate pivot is near zero, so the system has no unique solution.
            if (max < Epsilon)
                return null; // Matrix is singular
            
            // Swap rows if needed
            for (int j = k; j < n; j++)
            {
                (matrix[jmax, j], matrix[k, j]) = (matrix[k, j], matrix[jmax, j]);
            }
            
            (vector[jmax], vector[k]) = (vector[k], vector[jmax]);
            
            // Eliminate below pivot
            for (int i = k + 1; i < n; i++)
            {
                // The pivot is non-zero here because of the singularity check above.
                double factor = -matrix[i, k] / matrix[k, k];
                
                for (int j = k; j < n; j++)
                {
                    // The eliminated entry is set to exactly zero instead of computed, which
                    // avoids leftover rounding values.
                    if (k == j)
                        matrix[i, j] = 0;
                    else
                        matrix[i, j] += factor * matrix[k, j];
                }
                
                vector[i] += factor * vector[k];
            }
        }
        
        // Back-substitution
        var result = new double[n];
        for (int i = n - 1; i >= 0; i--)
        {
            double sum = 0;
            for (int j = i + 1; j < n; j++)
            {
                sum += matrix[i, j] * result[j];
            }
            
            // Diagonal entries are non-zero because each one passed the pivot check.
            result[i] = (vector[i] - sum) / matrix[i, i];
        }
        
        return result;
    }
    
    /// <summary>
    /// Filters out points with invalid coordinates (NaN, Infinity)
    /// </summary>
    private static List<Point> FilterValidPoints(List<Point> points)
    {
        // If we have only valid points, return them as is
        bool allValid = true;
        for (int i = 0; i < points.Count; i++)
        {
            var p = points[i];
            if (!double.IsFinite(p.X) || !double.IsFinite(p.Y))
            {
                allValid = false;
                break;
            }
        }
        
        // Returns the caller's own list unchanged, avoiding a copy in the common case.
        if (allValid)
            return points;
            
        // Otherwise filter out invalid points
        return points.Where(p => double.IsFinite(p.X) && double.IsFinite(p.Y)).ToList();
    }
}
