/*
 * Static helpers: a null check that throws ArgumentNullException carrying the given name, a test
 * for a non-empty string, and a comma join of values that applies no quoting or escaping.
 */
using System;

namespace TrackIt.Utility.Common
{
    /// <summary>
    /// Checks and formats plain values.
    /// </summary>
    public static class ValueUtility
    {
        public static void AssertNotNullObject(string name, object value)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }

        public static bool IsNotEmptyOrNullString(string value)
        {
            return !String.IsNullOrEmpty(value);
        }

        public static string GetValuesAsCSVString(params object[] values)
        {
            return String.Join(",", values);
        }
    }
}
