// Plain stand-in for the outside renderer ChartDirector (class Chart), written from this tree's callers (the chart
// controls of 005/006/007): the transparent colour, the licence call and array slicing.
namespace ChartDirector
{
    using System;

    public static class Chart
    {
        /// <summary>The colour value that draws nothing (alpha byte 0xff).</summary>
        public const int Transparent = unchecked((int)0xff000000);

        /// <summary>
        /// The renderer's licence call. The stand-in has no licence to grant: it refuses every code (returns false)
        /// and nothing in it depends on a licence.
        /// </summary>
        public static bool setLicenseCode(string licenseCode)
        {
            return false;
        }

        /// <summary>
        /// A new array of the same element type holding len elements of data from index start on; the part of the
        /// range that lies outside data is left out (a start below 0 counts from 0).
        /// </summary>
        public static Array arraySlice(Array data, int start, int len)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            int from = Math.Max(0, start);
            int to = Math.Min(data.Length, start + Math.Max(0, len));
            int count = Math.Max(0, to - from);
            Array slice = Array.CreateInstance(data.GetType().GetElementType(), count);
            Array.Copy(data, from, slice, 0, count);
            return slice;
        }
    }
}
