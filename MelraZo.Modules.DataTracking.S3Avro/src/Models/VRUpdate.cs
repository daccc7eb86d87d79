/*
 * Avro specific record for a VR update event. It has the same five nullable string fields, in the
 * same order, as VRInstallation, but its own record name and static schema. The Schema property
 * returns that static schema. Get and Put map positions 0 to 4 to Timestamp, Application,
 * ProductName, PublisherName and DeveloperName, which lets the Avro specific reader and writer
 * fill and read the record. The timestamp is held as a string, so its format is set by whoever
 * fills it.
 */
using System;
using Avro;
using Avro.Specific;

namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public class VRUpdate : ISpecificRecord
    {
        /// <summary>
        /// This is parsed once, when the type is first used. Its fields and field docs match
        /// VRInstallation field for field; only the record name differs.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"VRUpdate\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"fields\":[{\"name\":\"Timestamp\",\"doc\":\"Timestamp when user request install\",\"type\":[\"string\",\"null\"]},{\"name\":\"Application\",\"doc\":\"The application user use to request install\",\"type\":[\"string\",\"null\"]},{\"name\":\"ProductName\",\"type\":[\"string\",\"null\"]},{\"name\":\"PublisherName\",\"type\":[\"string\",\"null\"]},{\"name\":\"DeveloperName\",\"type\":[\"string\",\"null\"]}]}");
        private string _Timestamp;
        private string _Application;
        private string _ProductName;
        private string _PublisherName;
        private string _DeveloperName;
        public virtual Schema Schema
        {
            get
            {
                return VRUpdate._SCHEMA;
            }
        }
        /// <summary>
        /// Timestamp when user request install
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
        /// The application user use to request install
        /// </summary>
        public string Application
        {
            get
            {
                return this._Application;
            }
            set
            {
                this._Application = value;
            }
        }
        public string ProductName
        {
            get
            {
                return this._ProductName;
            }
            set
            {
                this._ProductName = value;
            }
        }
        public string PublisherName
        {
            get
            {
                return this._PublisherName;
            }
            set
            {
                this._PublisherName = value;
            }
        }
        public string DeveloperName
        {
            get
            {
                return this._DeveloperName;
            }
            set
            {
                this._DeveloperName = value;
            }
        }
        /// <summary>
        /// Position order must match the schema's field order. For example, position 3 returns
        /// PublisherName, and any position outside 0 to 4 throws AvroRuntimeException.
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.Timestamp;
                case 1: return this.Application;
                case 2: return this.ProductName;
                case 3: return this.PublisherName;
                case 4: return this.DeveloperName;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// Each value is cast to string, so null clears the field and a value of another type
        /// throws InvalidCastException. Positions match Get.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.Timestamp = (System.String)fieldValue; break;
                case 1: this.Application = (System.String)fieldValue; break;
                case 2: this.ProductName = (System.String)fieldValue; break;
                case 3: this.PublisherName = (System.String)fieldValue; break;
                case 4: this.DeveloperName = (System.String)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
