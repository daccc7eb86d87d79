/*
 * Records one event from the cleaner notification, such as showing it or starting a clean,
 * together with the seconds the clean took, as an Avro specific record. Get and Put map position 0
 * to the action and position 1 to the duration, matching the order of the two fields in the parsed
 * schema.
 */
using System;
using Avro;
using Avro.Specific;

namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public class SystemCleanerNotification : ISpecificRecord
    {
        /// <summary>
        /// Seven symbols, each written as its index: Show is 0 and OpenSystemCleaner is 6. This
        /// enum is separate from those in the other cleaner records even where symbols share names.
        /// StartClean, for example, is index 2 here but 3 in SystemCleaner.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""SystemCleanerNotification"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""ActionType"",""doc"":""What happened"",""type"":{""type"":""enum"",""name"":""SystemCleanerNotificationActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Show"",""Close"",""StartClean"",""CancelClean"",""CompleteClean"",""CustomClean"",""OpenSystemCleaner""]}},{""name"":""Duration"",""doc"":""The time cost to clean, in seconds"",""type"":""int""}]}");
        private SystemCleanerNotificationActionTypes _ActionType;
        private int _Duration;
        public virtual Schema Schema
        {
            get
            {
                return SystemCleanerNotification._SCHEMA;
            }
        }
        public SystemCleanerNotificationActionTypes ActionType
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
                // Any position other than 0 or 1 throws.
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.ActionType = (SystemCleanerNotificationActionTypes)fieldValue; break;
                // Requires a boxed int; null or any other numeric type throws on unboxing.
                case 1: this.Duration = (System.Int32)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
