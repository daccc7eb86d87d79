/*
 * Holds the key-to-text table for one language and switches it on request, leaving the finding and
 * loading of the XML document to subclasses. SetLanguageTag must run on the thread that created
 * the object. It gets a document from GetLanguageDocument, rebuilds the table from the root's
 * child elements, stores the tag actually loaded and raises LanguageChanged. The indexer reads the
 * table and follows at most one ref link from one key to another. Keys are lowered to invariant
 * lower case when stored and when looked up, so lookups ignore case.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Xml.Linq;

namespace Ixtelin.Language
{
    /// <summary>
    /// Marks a table entry whose text comes from another key. Key holds that target key in the
    /// lower case that SetTexts gives it.
    /// </summary>
    internal class TextReference
    {
        private string _key;

        public TextReference(string key)
        {
            _key = key;
        }

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }
    }

    /// <summary>
    /// Language resource
    /// </summary>
    public abstract class LanguageResource : ILanguageResource
    {
        /// <summary>
        /// Create a instance
        /// </summary>
        public LanguageResource()
        {
            // The creating thread's dispatcher is captured so SetLanguageTag can refuse calls from
            // other threads.
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string this[string key]
        {
            get
            {
                var texts = _texts;
                // A null or empty key returns null instead of throwing.
                if (string.IsNullOrEmpty(key)) return null;

                // Lowering the key matches the lower-case keys SetTexts stores, so Title and TITLE
                // find the same entry.
                key = key.ToLowerInvariant();
                if (!texts.ContainsKey(key)) return null;

                object refObj = texts[key];
                // An entry is either a string or a TextReference. For an element with key ok and
                // ref yes, looking up ok returns the text stored under yes. A ref to a missing key
                // gives null, and a ref pointing at another ref throws, so only one hop is
                // allowed.
                var refReference = refObj as TextReference;
                if (refReference != null && !string.IsNullOrEmpty(refReference.Key))
                {
                    if (!texts.ContainsKey(refReference.Key)) return null;

                    refObj = texts[refReference.Key];
                    if (refObj is TextReference)
                        throw new Exception(
                            string.Format("Can not use reference chain, [key:{0}].", key));

                    return refObj as string;
                }

                return refObj as string;
            }
        }

        /// <summary>
        /// Get contains ietf language tag list
        /// </summary>
        /// <returns></returns>
        public abstract List<string> GetContainsLanguageTags();

        /// <summary>
        /// Check the resource contains ietf language tag
        /// </summary>
        /// <param name="ietfLanguageTag"></param>
        /// <returns></returns>
        public abstract bool IsContains(string ietfLanguageTag);

        /// <summary>
        /// Check the resource supported the ietf language tag
        /// </summary>
        /// <param name="ietfLanguageTag"></param>
        /// <returns></returns>
        public abstract bool IsSupported(string ietfLanguageTag);

        /// <summary>
        /// Get current language culture name
        /// </summary>
        public string CurrentLanguageTag
        {
            get { return _currentLanguageTag; }
        }

        /// <summary>
        /// Set ietf language tag
        /// </summary>
        /// <param name="ietfLanguageTag"></param>
        public void SetLanguageTag(string ietfLanguageTag)
        {
            // Only the creating thread may pass, which keeps the table rebuild and the event on
            // that thread.
            if (!_dispatcher.CheckAccess())
            {
                throw new Exception("Can only access in creator thread.");
            }

            string actualIetfTag;
            // actualIetfTag can differ from the request when the subclass substitutes another tag,
            // for example a different region of the same language.
            XDocument doc = GetLanguageDocument(ietfLanguageTag, out actualIetfTag);
            if (doc == null)
            {
                throw new Exception(
                    string.Format("Get language document failed, ietf={0}", ietfLanguageTag));
            }

            // The table is replaced before the tag is stored and the event fires, so
            // LanguageChanged handlers already read the new texts.
            SetTexts(doc);

            _currentLanguageTag = actualIetfTag;
            OnLanguageChanged(new LanguageChangedEventArgs(actualIetfTag));
        }

        /// <summary>
        /// Language changed event
        /// </summary>
        public event EventHandler<LanguageChangedEventArgs> LanguageChanged;

        /// <summary>
        /// Raises the language changed event
        /// </summary>
        protected virtual void OnLanguageChanged(LanguageChangedEventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            EventHandler<LanguageChangedEventArgs> handler = LanguageChanged;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Get language xml document
        /// </summary>
        /// <param name="ietfLanguageTag"></param>
        /// <param name="resultIetfLanguageTag"></param>
        /// <returns></returns>
        protected abstract XDocument GetLanguageDocument(string ietfLanguageTag, out string resultIetfLanguageTag);

        /// <summary>
        /// Set texts by xml document
        /// </summary>
        private void SetTexts(XDocument doc)
        {
            var titles = doc.Root.Elements();
            // Clearing first removes keys absent from the new document. If a later element throws,
            // the table is left partly filled.
            _texts.Clear();
            foreach (XElement titleElement in titles)
            {
                XAttribute keyAttr = titleElement.Attribute("key");
                if (keyAttr == null || string.IsNullOrEmpty(keyAttr.Value))
                {
                    throw new Exception(
                        string.Format("There has a sentence lacks key, sentence={0}", titleElement.Value));
                }

                XAttribute refAttr = titleElement.Attribute("ref");
                object text;
                if (refAttr != null && !string.IsNullOrEmpty(refAttr.Value))
                {
                    // When both are present, the ref attribute takes precedence over the element's
                    // text.
                    text = new TextReference(refAttr.Value.ToLowerInvariant());
                }
                else
                {
                    text = titleElement.Value;
                }

                // TryAdd keeps the first element for a key, so a later duplicate, even one
                // differing only in case, is ignored.
                _texts.TryAdd(keyAttr.Value.ToLowerInvariant(), text);
            }
        }

        private Dispatcher _dispatcher;
        /// <summary>
        /// Stays null until the first successful SetLanguageTag.
        /// </summary>
        private string _currentLanguageTag;
        /// <summary>
        /// Maps lower-case keys to either a string or a TextReference. It is created once and
        /// cleared on each language change.
        /// </summary>
        private ConcurrentDictionary<string, object> _texts = new ConcurrentDictionary<string, object>();
    }
}
