/*
 * Formats dates as text for S3Avro data with a fixed en-US culture, and supplies the current UTC
 * time in that format.
 */
using System;
using System.Globalization;

namespace MelraZo.Modules.DataTracking.S3Avro
{
    public static class S3AvroFormater
    {
        private readonly static CultureInfo CultureInfo = new CultureInfo("en-US");

        public static string FormatDate(DateTime date) => date.ToString("yyyy-MM-ddTHH:mm:ssZ", S3AvroFormater.CultureInfo);

        internal static string GetUtcNow() => S3AvroFormater.FormatDate(DateTime.UtcNow);
    }
}
