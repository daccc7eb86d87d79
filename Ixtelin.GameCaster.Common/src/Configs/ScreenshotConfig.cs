/*
 * Holds the screenshot settings: a capture mode and an image type that starts as JPEG. Each setter
 * raises a property-change notification through the base class only when it receives a different
 * value. Equality between two configs is delegated to JsonHelper.PublicInstancePropertiesEqual,
 * and == and != use that after their same-reference and null checks.
 */
using System;
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Serializer;

namespace Ixtelin.GameCaster.Common.Configs
{
    public class ScreenshotConfig : ObservableObjectBase
    {
        public const string ModePropertyName = "Mode";

        private ScreenshotMode _Mode;

        public ScreenshotMode Mode
        {
            get { return _Mode; }
            set
            {
                // Returning early on an unchanged value means bound listeners get no notification
                // for a no-op assignment.
                if (_Mode == value) return;
                _Mode = value;
                RaisePropertyChanged(ModePropertyName);
            }
        }

        public const string ImageTypePropertyName = "ImageType";

        private ImageType _ImageType = ImageType.JPEG;

        public ImageType ImageType
        {
            get { return _ImageType; }
            set
            {
                if (_ImageType == value) return;
                _ImageType = value;
                RaisePropertyChanged(ImageTypePropertyName);
            }
        }
        
        public static bool operator ==(ScreenshotConfig m1, ScreenshotConfig m2)
        {
            if (ReferenceEquals(m1, m2))
            {
                return true;
            }
            // Two nulls already returned true above, so one null here means the configs differ.
            // The object casts avoid recursing into this operator.
            if (((object)m1 == null) || ((object)m2 == null))
            {
                return false;
            }

            return m1.Equals(m2);
        }

        public static bool operator !=(ScreenshotConfig m1, ScreenshotConfig m2)
        {
            return !(m1 == m2);
        }

        public override bool Equals(object obj)
        {
            // Any other type, including null, is unequal before the property-by-property
            // comparison runs.
            if (!(obj is ScreenshotConfig))
            {
                return false;
            }
            return JsonHelper.PublicInstancePropertiesEqual(this, (ScreenshotConfig)obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
