using System;

namespace EvnoMex
{
    // Numeric helpers on one-dimensional arrays
    public static class Math1D
    {
        // n values starting at x0; x1 is the step when isStep is true, else the last value
        public static double[] Linspace(double x0, double x1, int n, bool isStep)
        {
            double dx = isStep ? x1 : (n > 1 ? (x1 - x0) / (n - 1) : 0);
            double[] x = new double[n];
            for (int k = 0; k < n; k++) x[k] = x0 + k * dx;
            return x;
        }

        // new array with each value of x times the factor
        public static double[] MultFactor(double[] x, double factor)
        {
            double[] y = new double[x.Length];
            for (int k = 0; k < x.Length; k++) y[k] = x[k] * factor;
            return y;
        }
    }
}
