/*
 * Avro specific record for a window state event: a nullable string timestamp plus two required
 * enums, the action taken and the UI it came from. Both enums are declared inline in the schema.
 * Their symbols line up with the WindowActionTypes and UITypes C# enums. The static parsed schema
 * backs the Schema property, and Get and Put exchange the three fields by position in schema
 * order.
 */
using System;
using Avro;
using Avro.Specific;

namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public class Window : ISpecificRecord
    {
        /// <summary>
        /// ActionType and UIType are plain enums, not unions with null, so they always carry a
        /// value. An instance that never had them set writes the first members, Maximum and MainUI,
        /// because those are the enum defaults.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"Window\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"fields\":[{\"name\":\"Timestamp\",\"doc\":\"Time when get this data\",\"type\":[\"string\",\"null\"]},{\"name\":\"ActionType\",\"doc\":\"[Maximum] user set window to max size state, [Minmum] user set window to min size state, [Normal] user set window size to normal,[Hide] user hide window, [Show] open window\",\"type\":{\"type\":\"enum\",\"name\":\"WindowActionTypes\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"symbols\":[\"Maximum\",\"Minmum\",\"Normal\",\"Hide\",\"Show\"]}},{\"name\":\"UIType\",\"type\":{\"type\":\"enum\",\"name\":\"UITypes\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"symbols\":[\"MainUI\",\"SystrayMiniWindow\",\"Systray\",\"SystemCleanerNotification\",\"Auto\"]}}]}");
        private string _Timestamp;
        private WindowActionTypes _ActionType;
        private UITypes _UIType;
        public virtual Schema Schema
        {
            get
            {
                return Window._SCHEMA;
            }
        }
        /// <summary>
        /// Time when get this data
        /// </summary>
        public string Timestamp
        {
            get
            {
                return this._Timestamp;
            }
            set
            {
                this._Timestamp = value;
            }
        }
        public WindowActionTypes ActionType
        {
            get
            {
                return this._ActionType;
            }
            set
            {
                this._ActionType = value;
            }
        }
        public UITypes UIType
        {
            get
            {
                return this._UIType;
            }
            set
            {
                this._UIType = value;
            }
        }
        /// <summary>
        /// Positions are 0 Timestamp, 1 ActionType and 2 UIType. The enum fields are returned boxed
        /// as their C# enum types, and any other position throws AvroRuntimeException.
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.Timestamp;
                case 1: return this.ActionType;
                case 2: return this.UIType;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// Positions match Get. Timestamp accepts null, but passing null for either enum position
        /// throws NullReferenceException, because the unboxing cast cannot yield a null enum.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.Timestamp = (System.String)fieldValue; break;
                case 1: this.ActionType = (MelraZo.Modules.DataTracking.S3Avro.Models.WindowActionTypes)fieldValue; break;
                case 2: this.UIType = (MelraZo.Modules.DataTracking.S3Avro.Models.UITypes)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
