/*
 * Loads the pen cursor from the theme assembly's embedded resources into the application's
 * resource dictionary under the CursorPen key. Any failure is ignored, so callers must cope with
 * the key being absent.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;

namespace Ixtelin.Theme
{
    public static class ThemeResourceManager
    {
        public static void TryToLoadNotStableResource()
        {
            LoadCursorPen();
        }

        static void LoadCursorPen()
        {
            // A missing resource or an unreadable cursor surfaces as an exception here and is
            // swallowed.
            try
            {
                StreamResourceInfo sri = Application.GetResourceStream(new Uri("pack://application:,,,/Ixtelin.Theme;component/Cursors/edit32.cur"));
                using (var stream = sri.Stream)
                {
                    var cur = new Cursor(stream);
                    Application.Current.Resources["CursorPen"] = cur;
                }
            }
            catch
            {
            }
        }
    }
}
