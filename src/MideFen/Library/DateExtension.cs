using System;
using System.Collections.Generic;
using System.Globalization;

namespace MideFen.Library
{
    // Thai output uses th-TH (Buddhist-era years, Thai month names); everything else en-US.
    // The nullable forms return an empty string for a missing date.
    public static class DateExtension
    {
        private static readonly CultureInfo ThaiCulture = CultureInfo.GetCultureInfo("th-TH");
        private static readonly CultureInfo EnglishCulture = CultureInfo.GetCultureInfo("en-US");

        // Parses exactly the given Gregorian format; null or blank text gives null, any other
        // text that does not match throws FormatException.
        public static DateTime? ConvertStringToDateTime(this string value, string format)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            return DateTime.ParseExact(value.Trim(), format, CultureInfo.InvariantCulture);
        }

        // language "TH" (any case) formats in Thai, any other value in English.
        public static string ConvertDateTimeToString(this DateTime value, string format, string language)
        {
            return value.ToString(format, GetCulture(language));
        }

        public static string ConvertDateTimeToString(this DateTime? value, string format, string language)
        {
            return value.HasValue ? value.Value.ConvertDateTimeToString(format, language) : string.Empty;
        }

        public static string ConvertDateTimeToThaiString(this DateTime value, string format)
        {
            return value.ToString(format, ThaiCulture);
        }

        public static string ConvertDateTimeToThaiString(this DateTime? value, string format)
        {
            return value.HasValue ? value.Value.ConvertDateTimeToThaiString(format) : string.Empty;
        }

        public static string ConvertDateTimeToStringEn(this DateTime value, string format)
        {
            return value.ToString(format, EnglishCulture);
        }

        public static string ConvertDateTimeToStringEn(this DateTime? value, string format)
        {
            return value.HasValue ? value.Value.ConvertDateTimeToStringEn(format) : string.Empty;
        }

        // Gregorian formatting for back-office display.
        public static string ConvertDateTimeToStringFormatDateTime(this DateTime value, string format)
        {
            return value.ToString(format, EnglishCulture);
        }

        public static string ConvertDateTimeToStringFormatDateTime(this DateTime? value, string format)
        {
            return value.HasValue ? value.Value.ConvertDateTimeToStringFormatDateTime(format) : string.Empty;
        }

        // "yyyy-MM-dd", the form ConvertStringToDateTime reads back; empty when there is no date.
        public static string ConvertDateToStringFormatDateDefaultEmtryString(this DateTime? value)
        {
            return value.HasValue ? value.Value.ToString("yyyy-MM-dd", EnglishCulture) : string.Empty;
        }

        private static CultureInfo GetCulture(string language)
        {
            return string.Equals(language, "TH", StringComparison.OrdinalIgnoreCase) ? ThaiCulture : EnglishCulture;
        }
    }
}
