/*
 * Argument checks that return quietly when a value passes and throw otherwise:
 * ArgumentNullException for null, ArgumentException for an empty string or collection, and
 * KeyNotFoundException for a missing dictionary key. The string and collection checks call
 * ArgumentNotNull first, so null is reported as null rather than as empty, and the multi-key check
 * reuses the single-key one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SOLRELIO.Util
{
    /// <summary>
    /// Guard.cs
    /// </summary>
    public static class Guard
    {
        public static void ArgumentNotNull(object argumentValue, string argumentName)
        {
            if (argumentValue == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        public static void ArgumentNotNullOrEmptyString(string argumentValue, string argumentName)
        {
            // Checking null first keeps the Length read below from throwing
            // NullReferenceException.
            ArgumentNotNull(argumentValue, argumentName);
            // Only zero length counts as empty, so a string of spaces passes.
            if (argumentValue.Length == 0)
            {
                // The argument name goes in as the message, not as the parameter name.
                throw new ArgumentException(argumentName);
            }
        }

        /// <summary>
        /// Same checks as ArgumentNotNullOrEmptyString.
        /// </summary>
        public static void StringNotNullOrEmpty(string argumentValue, string argumentName)
        {
            ArgumentNotNull(argumentValue, argumentName);
            if (argumentValue.Length == 0)
            {
                throw new ArgumentException(argumentName);
            }
        }

        public static void CollectionNotNullOrEmpty(ICollection argumentValue, string argumentName)
        {
            ArgumentNotNull(argumentValue, argumentName);
            // Only a Count of zero fails, so a collection holding only nulls passes.
            if (argumentValue.Count == 0)
            {
                throw new ArgumentException(argumentName);
            }
        }

        /// <summary>
        /// A null dictionary throws NullReferenceException, and the message has no space before
        /// "Is".
        /// </summary>
        public static void ExpectedKeyPresentInDictionary(IDictionary argumentValue, string argumentName, object expectedKey)
        {
            if (!argumentValue.Contains(expectedKey))
            {
                throw new KeyNotFoundException("The key " + expectedKey.ToString() + "Is not present in " + argumentName + " dictionary");
            }
        }

        /// <summary>
        /// Stops at the first missing key and reports only that key.
        /// </summary>
        public static void ExpectedKeysPresentInDictionary(IDictionary argumentValue, string argumentName, params object[] expectedKeys)
        {
            // An empty key list checks nothing and returns.
            foreach (object expectedKey in expectedKeys)
            {
                ExpectedKeyPresentInDictionary(argumentValue, argumentName, expectedKey);
            }
        }
    }
}
