// Stand-in for the parameter classes of Ixtelin.GoogleAnalytics.Core (the maker's analytics library, not
// shipped). Each group yields the Measurement Protocol fields it stands for; written from its callers in
// MelraZo.GoogleAnalytics, MelraZo.CrashReporter and Ixtelin.Evnelia.InstallStats.
using System.Collections.Generic;
using System.Linq;

namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public enum HitType
    {
        Event,
        Exception,
        Timing
    }

    public enum BooleanFlag
    {
        True = 1
    }

    public abstract class ParametersBase
    {
        protected internal abstract IEnumerable<KeyValuePair<string, string>> GetFields();

        protected static KeyValuePair<string, string> Field(string name, object value)
        {
            return new KeyValuePair<string, string>(name, value == null ? null : value.ToString());
        }
    }

    public class GeneralParameters : ParametersBase
    {
        public GeneralParameters(string trackingID) { TrackingID = trackingID; }

        public string TrackingID { get; private set; }

        protected internal override IEnumerable<KeyValuePair<string, string>> GetFields()
        {
            yield return Field("v", 1);
            yield return Field("tid", TrackingID);
        }
    }

    public class UserParameters : ParametersBase
    {
        public UserParameters(string clientID) { ClientID = clientID; }

        public string ClientID { get; private set; }

        protected internal override IEnumerable<KeyValuePair<string, string>> GetFields()
        {
            yield return Field("cid", ClientID);
        }
    }

    public class HitParameters : ParametersBase
    {
        public HitParameters(HitType hitType) { HitType = hitType; }

        public HitType HitType { get; private set; }

        protected internal override IEnumerable<KeyValuePair<string, string>> GetFields()
        {
            yield return Field("t", HitType.ToString().ToLowerInvariant());
        }
    }

    public class AppTrackingParameters : ParametersBase
    {
        public string ApplicationName { get; set; }
        public string ApplicationVersion { get; set; }

        protected internal override IEnumerable<KeyValuePair<string, string>> GetFields()
        {
            yield return Field("an", ApplicationName);
            yield return Field("av", ApplicationVersion);
        }
    }

    public class SystemInfoParameters : ParametersBase
    {
        public string UserLanguage { get; set; }
        public string ScreenResolution { get; set; }

        protected internal override IEnumerable<KeyValuePair<string, string>> GetFields()
        {
            yield return Field("ul", UserLanguage);
            yield return Field("sr", ScreenResolution);
        }
    }

    public class EventTrackingParameters : ParametersBase
    {
        public EventTrackingParameters(string category, string action)
        {
            Category = category;
            Action = action;
        }

        public string Category { get; private set; }
        public string Action { get; private set; }
        public string Label { get; set; }
        public long? Value { get; set; }

        protected internal override IEnumerable<KeyValuePair<string, string>> GetFields()
        {
            yield return Field("ec", Category);
            yield return Field("ea", Action);
            yield return Field("el", Label);
            yield return Field("ev", Value);
        }
    }

    public class CustomDimensionParameters : ParametersBase
    {
        private readonly IDictionary<byte, string> _dimensions;

        public CustomDimensionParameters(IDictionary<byte, string> dimensions) { _dimensions = dimensions; }

        protected internal override IEnumerable<KeyValuePair<string, string>> GetFields()
        {
            return _dimensions.OrderBy(d => d.Key).Select(d => Field("cd" + d.Key, d.Value));
        }
    }

    public class ExceptionsParameters : ParametersBase
    {
        public string Description { get; set; }
        public BooleanFlag IsFatal { get; set; }

        protected internal override IEnumerable<KeyValuePair<string, string>> GetFields()
        {
            yield return Field("exd", Description);
            yield return Field("exf", (int)IsFatal);
        }
    }

    public class TimingParameters : ParametersBase
    {
        public TimingParameters(string category, string variable, long time)
        {
            Category = category;
            Variable = variable;
            Time = time;
        }

        public string Category { get; private set; }
        public string Variable { get; private set; }
        public long Time { get; private set; }
        public string UserTimingLabel { get; set; }

        protected internal override IEnumerable<KeyValuePair<string, string>> GetFields()
        {
            yield return Field("utc", Category);
            yield return Field("utv", Variable);
            yield return Field("utt", Time);
            yield return Field("utl", UserTimingLabel);
        }
    }
}
