/*
 * Avro specific record for a VR install request: a timestamp, the requesting application, and the
 * product, publisher and developer names. All five are nullable strings. The parsed schema is kept
 * in a static field and returned by the Schema property. Get and Put map positions 0 to 4 to the
 * properties in schema field order, which is how the Avro specific reader and writer fill and read
 * the record. The timestamp is held as a string, not a DateTime, so its format is whatever the
 * caller puts in.
 */
using System;
using Avro;
using Avro.Specific;

namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public class VRInstallation : ISpecificRecord
    {
        /// <summary>
        /// This is parsed once, when the type is first used. Each field is a union of string and
        /// null, so any property may be left null and still be written.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse("{\"type\":\"record\",\"name\":\"VRInstallation\",\"namespace\":\"MelraZo.Modules.DataTracking.S3Avro.Models\",\"fields\":[{\"name\":\"Timestamp\",\"doc\":\"Timestamp when user request install\",\"type\":[\"string\",\"null\"]},{\"name\":\"Application\",\"doc\":\"The application user use to request install\",\"type\":[\"string\",\"null\"]},{\"name\":\"ProductName\",\"type\":[\"string\",\"null\"]},{\"name\":\"PublisherName\",\"type\":[\"string\",\"null\"]},{\"name\":\"DeveloperName\",\"type\":[\"string\",\"null\"]}]}");
        private string _Timestamp;
        private string _Application;
        private string _ProductName;
        private string _PublisherName;
        private string _DeveloperName;
        public virtual Schema Schema
        {
            get
            {
                return VRInstallation._SCHEMA;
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
        /// Positions follow the schema's field order: 0 Timestamp, 1 Application, 2 ProductName, 3
        /// PublisherName, 4 DeveloperName. Reordering schema fields without updating both switches
        /// would swap values.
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
                // For example, fieldPos 5 or -1 throws AvroRuntimeException with the message Bad
                // index 5 in Get().
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// Each position casts the boxed value to string, so null passes and clears the field,
        /// while a value of any other type throws InvalidCastException. Positions match Get.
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
