using System;

namespace EvnoMex
{
    // Numeric helpers on single values
    public static class Math0D
    {
        // value at x on the straight line through (x1, y1) and (x2, y2)
        public static double Interpolate(double x, double x1, double y1, double x2, double y2)
        {
            return y1 + (x - x1) * (y2 - y1) / (x2 - x1);
        }
    }
}
