/*
 * Wraps a JSON parse failure in a FormatException that carries the raw content and the original
 * cause.
 */
using System;

namespace RestrictionsChannel.Commons
{
    public static class ExceptionFactory
    {
        public static FormatException CreateJsonFormatError(Exception innerEx, string content) {
            return new FormatException($"Json data format invalid, content: {content}", innerEx);
        }
    }
}
