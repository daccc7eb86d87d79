/*
 * Holds one tracking event for the capture module as an Avro specific record, so the Apache Avro
 * specific reader and writer can move it to and from binary form. The writer reads the Schema
 * property, then calls Get with each field position from 0 to 7 in the order of the schema's
 * fields list. The reader calls Put with the same positions as it decodes. The parsed schema, the
 * backing fields and both switch statements must therefore list the same eight fields in the same
 * order.
 */
using Avro;
using Avro.Specific;

namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    /// <summary>
    /// Each instance is one event, and only the first five fields may be null, because only those
    /// are declared in the schema as a union of string and null.
    /// </summary>
    public class GameCaster : ISpecificRecord
    {
        #region Member Variables
        private string _Timestamp;
        private string _SessionID;
        private string _GameName;
        private string _GameEntryID;
        private string _ExternalDevice;
        /// <summary>
        /// Declared as a plain Avro boolean with no null branch, so it always carries true or
        /// false, and an instance that never set it sends false.
        /// </summary>
        private bool _IsWinonaExsit;
        /// <summary>
        /// This is not a union with null, so a symbol is written even for actions the schema doc
        /// says this field does not cover; the encoded value is the symbol's index in the schema's
        /// list.
        /// </summary>
        private StreamingServiceTypes _ServiceType;
        private GameCasterActionTypes _ActionType;
        #endregion

        #region Definitions
        /// <summary>
        /// Parsed once when the type is initialized and shared by every instance; a malformed
        /// string would surface as a TypeInitializationException the first time the class is used.
        /// </summary>
        public static global::Avro.Schema _SCHEMA = global::Avro.Schema.Parse("{\"type\":\"record\",\"name\":\"GameCaster\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"fields\":[{\"name\":\"Timestamp\",\"doc\":\"Time when got this data\",\"type\":[\"string\",\"null\"]},{\"name\":\"SessionID\",\"doc\":\"The unique Id when streaming or recording\",\"type\":[\"string\",\"null\"]},{\"name\":\"GameName\",\"doc\":\"Game Name\",\"type\":[\"string\",\"null\"]},{\"name\":\"GameEntryID\",\"type\":[\"string\",\"null\"]},{\"name\":\"ExternalDevice\",\"doc\":\"The name of external device use to get video, this field only available when ActionType is StartRecording or StartStreaming\",\"type\":[\"string\",\"null\"]},{\"name\":\"IsWinonaExsit\",\"type\":\"boolean\"},{\"name\":\"ServiceType\",\"doc\":\"The service type of this streaming, this field only available when ActionType is StartStreaming\",\"type\":{\"type\":\"enum\",\"name\":\"StreamingServiceTypes\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"symbols\":[\"Twitch\",\"Youtube\",\"Azubu\",\"IxtelinTV\",\"Hitbox\",\"CustomRTMP\"]}},{\"name\":\"ActionType\",\"doc\":\"The operation types of GameCaster module\",\"type\":{\"type\":\"enum\",\"name\":\"GameCasterActionTypes\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"symbols\":[\"StartRecording\",\"StopRecording\",\"StartStreaming\",\"StopStreaming\",\"CaptureImage\"]}}]}");
        public virtual global::Avro.Schema Schema
        {
            get
            {
                return GameCaster._SCHEMA;
            }
        }
        #endregion

        #region Properties
        public string Timestamp
        {
            get
            {
                return _Timestamp;
            }
            set
            {
                _Timestamp = value;
            }
        }
        public string SessionID
        {
            get
            {
                return _SessionID;
            }
            set
            {
                _SessionID = value;
            }
        }
        public string GameName
        {
            get
            {
                return _GameName;
            }
            set
            {
                _GameName = value;
            }
        }
        public string GameEntryID
        {
            get
            {
                return _GameEntryID;
            }
            set
            {
                _GameEntryID = value;
            }
        }
        public string ExternalDevice
        {
            get
            {
                return _ExternalDevice;
            }
            set
            {
                _ExternalDevice = value;
            }
        }
        public bool IsWinonaExsit
        {
            get
            {
                return _IsWinonaExsit;
            }
            set
            {
                _IsWinonaExsit = value;
            }
        }
        public StreamingServiceTypes ServiceType
        {
            get
            {
                return _ServiceType;
            }
            set
            {
                _ServiceType = value;
            }
        }
        public GameCasterActionTypes ActionType
        {
            get
            {
                return _ActionType;
            }
            set
            {
                _ActionType = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Value-type fields come back boxed, so position 5 yields a boxed bool and positions 6 and
        /// 7 boxed enums, while string positions may return null.
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.Timestamp;
                case 1: return this.SessionID;
                case 2: return this.GameName;
                case 3: return this.GameEntryID;
                case 4: return this.ExternalDevice;
                case 5: return this.IsWinonaExsit;
                case 6: return this.ServiceType;
                case 7: return this.ActionType;
                // Any position outside 0 to 7, such as 8 or -1, ends here, and the message carries
                // the index, for example "Bad index 8 in Get()".
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            };
        }

        /// <summary>
        /// Each case casts the object straight to the property's type, so null is accepted at
        /// string positions 0 to 4 but throws when unboxed at positions 5 to 7, and a value of any
        /// other type throws InvalidCastException.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.Timestamp = (System.String)fieldValue; break;
                case 1: this.SessionID = (System.String)fieldValue; break;
                case 2: this.GameName = (System.String)fieldValue; break;
                case 3: this.GameEntryID = (System.String)fieldValue; break;
                case 4: this.ExternalDevice = (System.String)fieldValue; break;
                case 5: this.IsWinonaExsit = (System.Boolean)fieldValue; break;
                case 6: this.ServiceType = (StreamingServiceTypes)fieldValue; break;
                case 7: this.ActionType = (GameCasterActionTypes)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            };
        }
        #endregion
    }
}
