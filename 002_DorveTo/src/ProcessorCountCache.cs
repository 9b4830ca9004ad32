/*
 * Caches Environment.ProcessorCount and reads it again when the cache is unset or when 30000 ms of
 * tick count have passed since the last read.
 */
using System;

internal static class ProcessorCountCache
{
    private static volatile int processorCount;
    private static volatile int lastRefresh;

    internal static int GetProcessorCount()
    {
        int now = Environment.TickCount;
        if (processorCount == 0 || now - lastRefresh >= 30000)
        {
            processorCount = Environment.ProcessorCount;
            lastRefresh = now;
        }
        return processorCount;
    }
}
