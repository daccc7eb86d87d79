// Stand-in for Ixtelin.Toolkit.Language.Text of the maker's Ixtelin.Toolkit library: attached
// properties that put the text of a language key into a TextBlock or ContentControl.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Ixtelin.Toolkit.Language
{
    public static class Text
    {
        // The elements with a Key, so that a language change can put the new texts in.
        private static readonly List<WeakReference<DependencyObject>> _keyedElements = new List<WeakReference<DependencyObject>>();

        /// <summary>
        /// The language key whose text the element shows.
        /// </summary>
        public static readonly DependencyProperty KeyProperty = DependencyProperty.RegisterAttached(
            "Key", typeof(string), typeof(Text), new PropertyMetadata(null, OnTextChanged));

        /// <summary>
        /// The value put in place of "{0}" in the text; an Inline (e.g. a bound Run) is put into a
        /// TextBlock as it is.
        /// </summary>
        public static readonly DependencyProperty Parameter0Property = DependencyProperty.RegisterAttached(
            "Parameter0", typeof(object), typeof(Text), new PropertyMetadata(null, OnTextChanged));

        public static string GetKey(DependencyObject obj)
        {
            return (string)obj.GetValue(KeyProperty);
        }

        public static void SetKey(DependencyObject obj, string value)
        {
            obj.SetValue(KeyProperty, value);
        }

        public static object GetParameter0(DependencyObject obj)
        {
            return obj.GetValue(Parameter0Property);
        }

        public static void SetParameter0(DependencyObject obj, object value)
        {
            obj.SetValue(Parameter0Property, value);
        }

        /// <summary>
        /// Puts the current language's texts into the element and every element below it.
        /// </summary>
        public static void UpdateTree(UIElement element)
        {
            UpdateTreeInner(element);
        }

        private static void UpdateTreeInner(DependencyObject obj)
        {
            Apply(obj);
            foreach (object child in LogicalTreeHelper.GetChildren(obj))
            {
                var childObj = child as DependencyObject;
                if (childObj != null)
                {
                    UpdateTreeInner(childObj);
                }
            }
        }

        private static void OnTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == KeyProperty && e.OldValue == null)
            {
                lock (_keyedElements)
                {
                    _keyedElements.Add(new WeakReference<DependencyObject>(obj));
                }
            }
            Apply(obj);
        }

        /// <summary>
        /// Puts the texts of the new language into every element with a Key; called by
        /// LanguageService when the language changes.
        /// </summary>
        internal static void OnLanguageChanged()
        {
            var elements = new List<DependencyObject>();
            lock (_keyedElements)
            {
                _keyedElements.RemoveAll(p =>
                {
                    DependencyObject obj;
                    if (!p.TryGetTarget(out obj)) return true;
                    elements.Add(obj);
                    return false;
                });
            }

            foreach (var obj in elements)
            {
                if (obj.CheckAccess())
                {
                    Apply(obj);
                }
                else
                {
                    var target = obj;
                    obj.Dispatcher.BeginInvoke(new Action(() => Apply(target)));
                }
            }
        }

        private static void Apply(DependencyObject obj)
        {
            string key = GetKey(obj);
            if (string.IsNullOrEmpty(key) || !LanguageService.IsInitialized
                || string.IsNullOrEmpty(LanguageService.Resource.CurrentLanguageTag))
            {
                return;
            }

            string text = LanguageService.GetText(key);
            object parameter = GetParameter0(obj);
            var textBlock = obj as TextBlock;
            if (textBlock != null)
            {
                var inline = parameter as Inline;
                int index = text.IndexOf("{0}");
                if (inline != null && index >= 0)
                {
                    textBlock.Inlines.Clear();
                    textBlock.Inlines.Add(new Run(text.Substring(0, index)));
                    textBlock.Inlines.Add(inline);
                    textBlock.Inlines.Add(new Run(text.Substring(index + 3)));
                }
                else
                {
                    textBlock.Text = parameter != null ? string.Format(text, parameter) : text;
                }
                return;
            }

            var contentControl = obj as ContentControl;
            if (contentControl != null)
            {
                contentControl.Content = parameter != null ? string.Format(text, parameter) : text;
            }
        }
    }
}
