/*
 * The characters that separate the parts of a URL query string.
 */
namespace MelraZo.Services.Account
{
    internal static class Constants
    {
        public const char CharQuestion = '?';
        public const char CharEqual = '=';
        public const char CharAnd = '&';
    }
}
