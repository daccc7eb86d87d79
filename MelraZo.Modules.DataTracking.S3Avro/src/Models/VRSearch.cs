/*
 * Avro specific record for a VR content search: a timestamp and the search key, both nullable
 * strings. The static parsed schema backs the Schema property, and Get and Put map position 0 to
 * Timestamp and position 1 to Key in schema order for the Avro specific reader and writer.
 */
using System;
using Avro;
using Avro.Specific;

namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public class VRSearch : ISpecificRecord
    {
        /// <summary>
        /// This is parsed once, when the type is first used. Both fields are unions of string and
        /// null, so either property may be null.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"VRSearch\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"fields\":[{\"name\":\"Timestamp\",\"doc\":\"Timestamp when user search vr content\",\"type\":[\"string\",\"null\"]},{\"name\":\"Key\",\"doc\":\"The user search key\",\"type\":[\"string\",\"null\"]}]}");
        private string _Timestamp;
        private string _Key;
        public virtual Schema Schema
        {
            get
            {
                return VRSearch._SCHEMA;
            }
        }
        /// <summary>
        /// Timestamp when user search vr content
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
        /// <summary>
        /// The user search key
        /// </summary>
        public string Key
        {
            get
            {
                return this._Key;
            }
            set
            {
                this._Key = value;
            }
        }
        /// <summary>
        /// Any position other than 0 or 1 throws AvroRuntimeException, for example Bad index 2 in
        /// Get().
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.Timestamp;
                case 1: return this.Key;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// The value is cast to string, so null clears the field and a value of another type throws
        /// InvalidCastException.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.Timestamp = (System.String)fieldValue; break;
                case 1: this.Key = (System.String)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
