/*
 * Captures the cleaner's settings as an Avro specific record of three fields: whether automatic
 * scanning is on, whether scheduled cleaning is on, and which cookies to leave alone. Get and Put
 * reach them by schema positions 0 to 2. Both booleans are plain values, while IgnoreCookies may
 * be null.
 */
using System;
using Avro;
using Avro.Specific;

namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public class SystemCleanerOptions : ISpecificRecord
    {
        /// <summary>
        /// IgnoreCookies is a single string in a union with null, not an array, so several cookies
        /// can only travel as one string. Neither boolean carries a default, so data missing them
        /// cannot be resolved against this schema.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""SystemCleanerOptions"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""AutoScanEnabled"",""doc"":""Auto scan enabled or not"",""type"":""boolean""},{""name"":""ScheduleCleanEnabled"",""doc"":""Schedule clean enabled or not"",""type"":""boolean""},{""name"":""IgnoreCookies"",""doc"":""The cookies should be ignore when clean"",""type"":[""string"",""null""]}]}");
        private bool _AutoScanEnabled;
        private bool _ScheduleCleanEnabled;
        /// <summary>
        /// Starts null, which the schema's null branch allows to be written as is.
        /// </summary>
        private string _IgnoreCookies;
        public virtual Schema Schema
        {
            get
            {
                return SystemCleanerOptions._SCHEMA;
            }
        }
        public bool AutoScanEnabled
        {
            get
            {
                return this._AutoScanEnabled;
            }
            set
            {
                this._AutoScanEnabled = value;
            }
        }
        public bool ScheduleCleanEnabled
        {
            get
            {
                return this._ScheduleCleanEnabled;
            }
            set
            {
                this._ScheduleCleanEnabled = value;
            }
        }
        public string IgnoreCookies
        {
            get
            {
                return this._IgnoreCookies;
            }
            set
            {
                this._IgnoreCookies = value;
            }
        }
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.AutoScanEnabled;
                case 1: return this.ScheduleCleanEnabled;
                case 2: return this.IgnoreCookies;
                // Positions outside 0 to 2 throw AvroRuntimeException.
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                // Unboxing requires a boxed bool; null or another type throws instead of
                // defaulting to false.
                case 0: this.AutoScanEnabled = (System.Boolean)fieldValue; break;
                case 1: this.ScheduleCleanEnabled = (System.Boolean)fieldValue; break;
                case 2: this.IgnoreCookies = (System.String)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
