/*
 * Treats an exception as network-caused when it, or its direct inner exception, is a WebException
 * or HttpRequestException.
 */
using System;
using System.Net;
using System.Net.Http;

namespace Ixtelin.GameCaster
{
    public static class StaticExtend
    {
        /// <summary>
        /// 判斷是否是網路不正常導致的錯誤
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static bool IsNetWorkError(this Exception ex)
        {
            // Only one level of InnerException is inspected.
            if (ex is WebException || ex.InnerException is WebException)
            {
                return true;
            }
            if (ex is HttpRequestException || ex.InnerException is HttpRequestException)
            {
                return true;
            }
            return false;


        }
    }
}
