/*
 * Defines an exception type for account SDK errors whose text carries a fixed prefix, plus a
 * helper that finds such an exception anywhere in an inner-exception chain.
 */
using System;

namespace MelraZo.Interfaces.Account
{
    public class AccountSDKException : Exception
    {
        public AccountSDKException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Wraps another exception with an empty message of its own.
        /// </summary>
        public AccountSDKException(Exception innerException)
            : base(String.Empty, innerException)
        {
        }

        public AccountSDKException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Walks InnerException links from ex and stops at the first AccountSDKException; a null ex
        /// or a chain without one gives false.
        /// </summary>
        public static bool IsContainsSDKException(Exception ex)
        {
            bool contains = false;
            Exception exception = ex;
            while (exception != null)
            {
                if (exception is AccountSDKException)
                {
                    contains = true;
                    break;
                }
                exception = exception.InnerException;
            }
            return contains;
        }

        public override string ToString()
        {
            return String.Format("SDKException.\r\n{0}", base.ToString());
        }

        /// <summary>
        /// Adds the same prefix and line break as ToString to the base message.
        /// </summary>
        public override string Message
        {
            get
            {
                return String.Format("SDKException.\r\n{0}", base.Message);
            }
        }
    }
}
