/*
 * Records one system-cleaner event, an action and how long it took, as an Avro specific record.
 * The schema embeds an enum of six actions and an int duration. Get and Put expose them at
 * positions 0 and 1 for the Avro writer and reader.
 */
using System;
using Avro;
using Avro.Specific;

namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public class SystemCleaner : ISpecificRecord
    {
        /// <summary>
        /// Avro writes an enum as the zero-based index of its symbol in this list, so StartClean
        /// goes out as 3 and CompleteClean as 5. Reordering or inserting symbols changes what
        /// earlier data decodes to.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""SystemCleaner"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""ActionType"",""doc"":""What happened"",""type"":{""type"":""enum"",""name"":""SystemCleanerActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""StartScan"",""CancelScan"",""CompleteScan"",""StartClean"",""StopClean"",""CompleteClean""]}},{""name"":""Duration"",""doc"":""The time cost to scan and clean, in seconds"",""type"":""int""}]}");
        private SystemCleanerActionTypes _ActionType;
        private int _Duration;
        public virtual Schema Schema
        {
            get
            {
                return SystemCleaner._SCHEMA;
            }
        }
        public SystemCleanerActionTypes ActionType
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
        public int Duration
        {
            get
            {
                return this._Duration;
            }
            set
            {
                this._Duration = value;
            }
        }
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.ActionType;
                case 1: return this.Duration;
                // Only positions 0 and 1 exist; any other index throws AvroRuntimeException naming
                // the index and Get.
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.ActionType = (SystemCleanerActionTypes)fieldValue; break;
                // Duration must arrive as a boxed int, since a boxed long or double throws
                // InvalidCastException. Seconds beyond the int range cannot be stored.
                case 1: this.Duration = (System.Int32)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
