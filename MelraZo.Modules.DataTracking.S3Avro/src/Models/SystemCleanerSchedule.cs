/*
 * Records one step of a scheduled scan or clean, with its duration in seconds, as an Avro specific
 * record. Get and Put tie position 0 to the action and position 1 to the duration, in the same
 * order as the schema.
 */
using System;
using Avro;
using Avro.Specific;

namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public class SystemCleanerSchedule : ISpecificRecord
    {
        /// <summary>
        /// Four symbols with no cancel or stop entry, unlike SystemCleaner's six. Avro writes the
        /// index, so CompleteClean is 3 here but 5 in SystemCleaner.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""SystemCleanerSchedule"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""ActionType"",""doc"":""What happened"",""type"":{""type"":""enum"",""name"":""SystemCleanerScheduleActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""StartScan"",""CompleteScan"",""StartClean"",""CompleteClean""]}},{""name"":""Duration"",""doc"":""The time cost to scan and clean, in seconds"",""type"":""int""}]}");
        private SystemCleanerScheduleActionTypes _ActionType;
        private int _Duration;
        public virtual Schema Schema
        {
            get
            {
                return SystemCleanerSchedule._SCHEMA;
            }
        }
        public SystemCleanerScheduleActionTypes ActionType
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
                // Any position other than 0 or 1 throws AvroRuntimeException naming the index and
                // Get.
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.ActionType = (SystemCleanerScheduleActionTypes)fieldValue; break;
                // Duration must be a boxed int. Seconds are stored as whole numbers here, unlike
                // the double Duration in FPSRecord.
                case 1: this.Duration = (System.Int32)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
