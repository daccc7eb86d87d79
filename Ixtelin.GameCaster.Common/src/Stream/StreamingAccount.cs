/*
 * Bindable record of a streaming account: display name, platform, platform-specific info and share
 * link. Each setter raises PropertyChanged under its own property name only on change. Equality,
 * through Equals and ==, looks at name, platform and share link; Info is never compared.
 */
using Ixtelin.GameCaster.Common.Models;

namespace Ixtelin.GameCaster.Common.Stream
{
    public class StreamingAccount : ObservableObjectBase
    {
        public const string NamePropertyName = "Name";
        string _Name;
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (_Name == value)
                {
                    return;
                }

                _Name = value;


                RaisePropertyChanged(NamePropertyName);
            }
        }

        public const string PlatformPropertyName = "Platform";
        StreamingPlatform _Platform;
        public StreamingPlatform Platform
        {
            get
            {
                return _Platform;
            }
            set
            {
                if (_Platform == value)
                {
                    return;
                }

                _Platform = value;


                RaisePropertyChanged(PlatformPropertyName);
            }
        }

        public const string InfoPropertyName = "Info";
        object _Info;
        public object Info
        {
            get
            {
                return _Info;
            }
            set
            {
                // Info is an object, so this check compares references, and a new but equal info
                // object still raises the event.
                if (_Info == value)
                {
                    return;
                }

                _Info = value;


                RaisePropertyChanged(InfoPropertyName);
            }
        }

        public const string ShareLinkPropertyName = "ShareLink";
        string _ShareLink;
        public string ShareLink
        {
            get
            {
                return _ShareLink;
            }
            set
            {
                if (_ShareLink == value)
                {
                    return;
                }

                _ShareLink = value;


                RaisePropertyChanged(ShareLinkPropertyName);
            }
        }

        public override bool Equals(object obj)
        {
            var model = obj as StreamingAccount;
            if (model == null)
            {
                // An obj that is not a StreamingAccount is serialized to JSON and read back as
                // one. Any object with matching Name, Platform and ShareLink members can therefore
                // compare equal; if the read-back yields null, the result is false.
                model = Serializer.JsonHelper.JsonDeserialize<StreamingAccount>(Serializer.JsonHelper.JsonSerialize(obj));
                if (model == null)
                    return false;
            }

            return model.Name == Name && model.Platform == Platform && model.ShareLink == ShareLink;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(StreamingAccount m1, StreamingAccount m2)
        {
            // Object casts keep the reference checks from calling this operator again; unlike
            // Equals, no JSON conversion happens here.
            if ((object)m1 == (object)m2)
                return true;
            if ((object)m1 == null || (object)m2 == null)
                return false;
            return m1.Name == m2.Name && m1.Platform == m2.Platform && m1.ShareLink == m2.ShareLink;
        }

        public static bool operator !=(StreamingAccount m1, StreamingAccount m2)
        {
            return !(m1 == m2);
        }
    }
}
