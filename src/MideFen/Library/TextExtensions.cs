using System;
using System.Collections.Generic;

namespace MideFen.Library
{
    public static class TextExtensions
    {
        // Display value for a grid cell: "-" when the text is null, empty or only spaces.
        public static string CheckStringNull(this string value)
        {
            return string.IsNullOrWhiteSpace(value) ? "-" : value;
        }

        // Null becomes the given text (an empty string by default), so the value can be
        // concatenated safely.
        public static string CheckStringNulltoString(this string value, string nullValue = "")
        {
            return value ?? nullValue;
        }

        // Trimmed text, or an empty string for null.
        public static string TrimAndNullDisplayEmtry(this string value)
        {
            return value == null ? string.Empty : value.Trim();
        }
    }
}
