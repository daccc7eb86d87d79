/*
 * Holds one dialog request as plain properties, each reading and writing its own backing field
 * with no validation or change notification; Title and Content are the two members the Prism
 * INotification interface requires.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// Dialog request from page script. Url, size and Title describe the dialog; Result is set when
    /// it closes.
    /// </summary>
    public class JsDialogNotification : INotification
    {
        string _url;
        /// <summary>
        /// Stays null until some caller assigns it, since nothing in this class sets it.
        /// </summary>
        string _result;

        /// <summary>
        /// Width and Height default to 0 and accept any double, including zero or negative values.
        /// </summary>
        double _width;
        double _height;

        string _title;
        /// <summary>
        /// Typed as object, so callers must cast it back to whatever type they stored.
        /// </summary>
        object _content;

        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }

        public string Result
        {
            get
            {
                return _result;
            }
            set
            {
                _result = value;
            }
        }

        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public object Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }
    }
}
