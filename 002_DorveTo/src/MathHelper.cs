/*
 * Integer helpers: linear rescaling from one integer range to another, and a lookup that turns a
 * usage page and usage code into an index from 0 to 10, or -1.
 */
using System;

internal sealed class MathHelper
{
  public static int Interpolate(int value, int fromMin, int fromMax, int toMin, int toMax)
  {
    if (fromMin >= fromMax || toMin >= toMax)
    {
      throw new ArgumentOutOfRangeException();
    }

    // The value is first clamped to the source bounds. For example, value 5 mapped from 0..10 into
    // 0..100 gives 5*100/10+0 = 50. The product is held in a long, and the division truncates.
    value = CombinatoricsHelper.Clamp(value, fromMin, fromMax);
    int toRange = toMax - toMin;
    long scaled = (long)(value - fromMin) * toRange;
    return (int)(scaled / (fromMax - fromMin) + toMin);
  }

  public static int MapUsageToIndex(UsagePage page, int usage)
  {
    switch (page)
    {
      case UsagePage.GenericDesktop:
        // Codes 48 to 56 become 0 to 8, except that 53 takes index 3, which moves 51 and 52 to 4
        // and 5. Any other code breaks out and returns -1.
        switch ((GenericDesktopUsage)(ushort)usage)
        {
          case (GenericDesktopUsage)48:
            return 0;
          case (GenericDesktopUsage)49:
            return 1;
          case (GenericDesktopUsage)50:
            return 2;
          case (GenericDesktopUsage)53:
            return 3;
          case (GenericDesktopUsage)51:
            return 4;
          case (GenericDesktopUsage)52:
            return 5;
          case (GenericDesktopUsage)54:
            return 6;
          case (GenericDesktopUsage)55:
            return 7;
          case (GenericDesktopUsage)56:
            return 8;
        }
        break;
      case UsagePage.Simulation:
        switch ((SimulationUsage)(ushort)usage)
        {
          case (SimulationUsage)186:
            return 9;
          case (SimulationUsage)187:
            return 10;
        }
        break;
    }

    return -1;
  }
}
