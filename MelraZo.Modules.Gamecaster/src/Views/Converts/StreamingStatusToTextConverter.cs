/*
 * Turns a streaming status into localized text for display in a binding: each handled status maps
 * to a text key, and LanguageService.GetText looks up the text when Convert runs. The conversion
 * goes one way only.
 */
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.Toolkit.Language;
using System;
using System.Globalization;
using System.Windows.Data;

namespace MelraZo.Modules.Gamecaster.Views.Converts
{
    /// <summary>
    /// Holds no state, so one instance can serve any number of bindings.
    /// </summary>
    class StreamingStatusToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a StreamingStatus, or a status with no case below, is passed
            // through unchanged.
            if (value is StreamingStatus)
            {
                StreamingStatus s = (StreamingStatus)value;
                switch (s)
                {
                    // Connecting and Connected both show the "Connecting" text.
                    case StreamingStatus.Connecting:
                        return LanguageService.GetText("Connecting");

                    case StreamingStatus.Connected:
                        return LanguageService.GetText("Connecting");

                    case StreamingStatus.Live:
                        // Live and LiveStarting each have their own text.
                        return LanguageService.GetText("GameCaster_NowStreaming");

                    case StreamingStatus.LiveStarting:
                        return LanguageService.GetText("GameCaster_LiveStarting");

                    case StreamingStatus.Publishing:
                        return LanguageService.GetText("GameCaster_Publishing");

                    case StreamingStatus.Ready:
                        return LanguageService.GetText("Gamecaster_Ready");

                    case StreamingStatus.TestingBandwidth:
                        return LanguageService.GetText("Gamecaster_TestingBandwidth");
                }
            }
            return value;
        }

        /// <summary>
        /// Text cannot be turned back into a status, so a binding that writes back, such as a
        /// two-way one, throws here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
