/*
 * Reduces a sequence of numbers to minimum, maximum, median, mean and standard deviation,
 * returning null for null or empty input.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class SummaryStatistics
{
    /// <summary>Takes an IEnumerable of Numeric Values, and calculates the Minimum, Maximum, Median, Mean and Standard Deviation values from it.</summary>
    public static Range2 Summarize(IEnumerable<double> source)
    {
        if (source == null)
            return null;
        List<double> values = source.ToList<double>();
        if (values.Count == 0)
            return null;
        // Sorting a local list leaves the caller's sequence unchanged and puts min and max at the
        // ends.
        values.Sort();
        // Each value weighs 1/n, so the variance divides by n rather than n−1: for [2,4], mean 3
        // and variance (1+1)/2 = 1, standard deviation 1.
        double weight = 1.0 / (double) values.Count;
        // Even counts take the upper middle value without averaging: [1,2,3,4] gives index 2,
        // median 3.
        double median = values[values.Count / 2];
        double min = values[0];
        double max = values[values.Count - 1];
        double mean = 0.0;
        foreach (double value in values)
            mean += weight * value;
        double variance = 0.0;
        foreach (double x in values)
        {
            double squared = Math.Pow(x - mean, 2.0);
            variance += weight * squared;
        }
        double stdDev = Math.Sqrt(variance);
        return new Range2(min, max, median, mean, stdDev);
    }
}
