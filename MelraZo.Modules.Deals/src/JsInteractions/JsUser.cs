using System;
using MelraZo.Interfaces.Account.Model;

namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// Wraps a User for the page's script; every getter except Source throws while Source is null.
    /// </summary>
    public class JsUser
    {
        private User _source;

        /// <summary>
        /// Initialize a new instance of the JsUser class.
        /// </summary>
        public JsUser()
        {
        }

        /// <summary>
        /// Gets or sets the internal user.
        /// </summary>
        public User Source
        {
            // Source may be null; the ID, Token and Account getters throw
            // JsUserSourceIsEmptyException until it is set.
            get { return _source; }
            set { _source = value; }
        }

        /// <summary>
        /// Gets user id.
        /// </summary>
        public string ID
        {
            // Throws JsUserSourceIsEmptyException rather than a NullReferenceException when no
            // user is set.
            get { CheckSource(); return _source.ID; }
        }

        /// <summary>
        /// Gets user web token.
        /// </summary>
        public string Token
        {
            get { CheckSource(); return _source.Token; }
        }

        /// <summary>
        /// Gets account username.
        /// </summary>
        public string Account
        {
            get { CheckSource(); return _source.Account; }
        }

        /// <summary>
        /// Asserts that the internal user has some life.
        /// </summary>
        private void CheckSource()
        {
            // The only guard for the ID, Token and Account getters.
            if (_source == null)
                throw new JsUserSourceIsEmptyException();
        }
    }

    /// <summary>
    /// Throws when internal user is empty.
    /// </summary>
    public class JsUserSourceIsEmptyException : Exception
    {
        /// <summary>
        /// Gets the exception message.
        /// </summary>
        public override string Message
        {
            // Fixed text, so every instance carries the same message.
            get { return "User source is empty."; }
        }

        /// <summary>
        /// Initialize a new instance of the JsUserSourceIsEmptyException class.
        /// </summary>
        public JsUserSourceIsEmptyException()
            : base()
        { }
    }
}
