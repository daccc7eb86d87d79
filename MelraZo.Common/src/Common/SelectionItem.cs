/*
 * Two generic pairs that pair a value with a display string for selection lists. SelectionItem
 * holds a caller-supplied text as is. SelectionItemEx holds a language key instead and resolves it
 * through LanguageService into a bindable Text that raises a change notification. Calling
 * UpdateText again re-reads the text for the current key.
 */
using Microsoft.Practices.Prism.Mvvm;
using Ixtelin.Toolkit.Language;

namespace MelraZo.Common.Common
{  
    /// <summary>
    /// Represents an item in a selection list.
    /// </summary>
    public class SelectionItem<T>
    {
        private string _text;
        private T _value;

        public SelectionItem()
        {
        }

        public SelectionItem(T value, string text)
        {
            _text = text;
            _value = value;
        }

    
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }

        public T Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }       
    }

    public class SelectionItemEx<T> : BindableBase
    {
        private string _textKey;

        public const string TextPropertyName = "Text";
        private string _text;
        
        private T _value;

        public SelectionItemEx()
        {
        }

        /// <summary>
        /// Resolves the text immediately, so the item is ready to display once it is constructed.
        /// </summary>
        public SelectionItemEx(T value, string textKey)
            : this()
        {
            _value = value;
            _textKey = textKey;
            UpdateText();
        }

        public string TextKey
        {
            set
            {
                // Changing the key re-resolves Text at once.
                _textKey = value;
                UpdateText();
            }
            get
            {               
                return _textKey;
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }

            // Private so Text can only come from a key lookup. The equality check skips the
            // notification when the looked-up string is unchanged.
            private set
            {
                if (_text == value)
                {
                    return;
                }

                _text = value;
                OnPropertyChanged(TextPropertyName);
            }
        }

        public T Value
        {
            get
            {
                return _value;
            }
            // Unlike Text, changing Value raises no change notification.
            set
            {
                _value = value;
            }
        }


        public void UpdateText()
        {
            // A null or empty key clears Text instead of calling the lookup.
            if (!string.IsNullOrEmpty(_textKey))
            {
                Text = LanguageService.GetText(_textKey);
            }
            else
            {
                Text = string.Empty;
            }
        }       
    }
}
