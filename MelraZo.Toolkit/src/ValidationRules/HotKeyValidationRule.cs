using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;

namespace MelraZo.Toolkit.ValidationRules
{
    /// <summary>
    /// Checks a hotkey typed into a HotkeyTextBox with every check the modules registered: a check
    /// gets the hotkey value and the rule's Tag (which setting the box edits) and answers whether
    /// the hotkey may be used, else the message to show. The first refusal wins.
    /// </summary>
    public class HotKeyValidationRule : ValidationRule
    {
        private static readonly List<Func<object, string, Tuple<bool, string>>> _funcs = new List<Func<object, string, Tuple<bool, string>>>();

        public string Tag { get; set; }

        public static void AddFunc(Func<object, string, Tuple<bool, string>> func)
        {
            lock (_funcs)
            {
                if (!_funcs.Contains(func))
                {
                    _funcs.Add(func);
                }
            }
        }

        public static void RemoveFunc(Func<object, string, Tuple<bool, string>> func)
        {
            lock (_funcs)
            {
                _funcs.Remove(func);
            }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            Func<object, string, Tuple<bool, string>>[] funcs;
            lock (_funcs)
            {
                funcs = _funcs.ToArray();
            }

            foreach (var func in funcs)
            {
                var result = func(value, Tag);
                if (result != null && !result.Item1)
                {
                    return new ValidationResult(false, result.Item2);
                }
            }
            return ValidationResult.ValidResult;
        }
    }
}
