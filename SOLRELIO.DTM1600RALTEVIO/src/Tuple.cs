using System;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Static factory class returning instances of <c>Tuple</c>.
    /// </summary>
    public static class Tuple
    {
        /// <summary>
        /// Creates a new tuple with the specified values. 
        /// </summary>
        /// <typeparam name="T1">The type of the first value.</typeparam>
        /// <typeparam name="T2">The type of the second value.</typeparam>
        /// <param name="first">The first value.</param>
        /// <param name="second">The second value.</param>
        /// <returns>A new Tuple containing the specified values.</returns>
        public static Tuple<T1, T2> New<T1, T2>(T1 first, T2 second)
        {
            // Wraps construction so the type arguments are inferred from the two values, e.g.
            // New(1, "a") yields a Tuple<int, string>.
            return new Tuple<T1, T2>(first, second);
        }
    }

}
