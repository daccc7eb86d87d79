/*
 * Holds one frame-rate summary for a game session as an Avro specific record. The parsed schema in
 * _SCHEMA lists twelve fields. Get and Put map each field's zero-based position in that list to
 * one property, so the schema's field order, the switch cases and the property types must all stay
 * in step. Avro writers read values through Get, and readers fill an instance through Put. The
 * properties themselves are plain storage with no checks.
 */
using System;
using Avro;
using Avro.Specific;

namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public class FPSRecord : ISpecificRecord
    {
        /// <summary>
        /// Parsed once, when the class is first used, and a parse error surfaces as a type
        /// initialization failure. The six string fields are unions with null, so they may be left
        /// null, and the four double fields must hold a number. BoostEnabled carries a default of
        /// false, which Avro schema resolution fills in when it reads data written without that
        /// field.
        /// </summary>
        public static Schema _SCHEMA = Schema.Parse(@"{""type"":""record"",""name"":""FPSRecord"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""GameName"",""doc"":""The game produce this fps record"",""type"":[""string"",""null""]},{""name"":""GameEntryID"",""doc"":""Game entry id get from GMS service"",""type"":[""string"",""null""]},{""name"":""MaxFPS"",""doc"":""The max FPS during game running"",""type"":""double""},{""name"":""MinFPS"",""doc"":""The min FPS during game running"",""type"":""double""},{""name"":""AvgFPS"",""doc"":""The average FPS during game running"",""type"":""double""},{""name"":""EndTime"",""doc"":""Game end time"",""type"":[""string"",""null""]},{""name"":""Duration"",""doc"":""The time length of game duration, in seconds"",""type"":""double""},{""name"":""CPUInfo"",""doc"":""Local machine CPU information"",""type"":[""string"",""null""]},{""name"":""GPUInfo"",""doc"":""Local machine GPU information"",""type"":[""string"",""null""]},{""name"":""RAMInfo"",""doc"":""Local machine RAM information"",""type"":[""string"",""null""]},{""name"":""OSInfo"",""doc"":""Local machine OS information"",""type"":[""string"",""null""]},{""name"":""BoostEnabled"",""doc"":""Indicate boost is enabled"",""default"":false,""type"":""boolean""}]}");
        /// <summary>
        /// String fields start null, and the schema's null branch lets them be written that way.
        /// </summary>
        private string _GameName;
        private string _GameEntryID;
        /// <summary>
        /// Doubles start at 0 on a new instance, so an unset frame rate or duration is written as 0
        /// rather than left out.
        /// </summary>
        private double _MaxFPS;
        private double _MinFPS;
        private double _AvgFPS;
        private string _EndTime;
        private double _Duration;
        private string _CPUInfo;
        private string _GPUInfo;
        private string _RAMInfo;
        private string _OSInfo;
        private bool _BoostEnabled;
        /// <summary>
        /// Returns the shared static schema, so every instance reports the same one. Any override
        /// must still match the positions used in Get and Put.
        /// </summary>
        public virtual Schema Schema
        {
            get
            {
                return FPSRecord._SCHEMA;
            }
        }
        public string GameName
        {
            get
            {
                return this._GameName;
            }
            set
            {
                this._GameName = value;
            }
        }
        public string GameEntryID
        {
            get
            {
                return this._GameEntryID;
            }
            set
            {
                this._GameEntryID = value;
            }
        }
        public double MaxFPS
        {
            get
            {
                return this._MaxFPS;
            }
            set
            {
                this._MaxFPS = value;
            }
        }
        public double MinFPS
        {
            get
            {
                return this._MinFPS;
            }
            set
            {
                this._MinFPS = value;
            }
        }
        public double AvgFPS
        {
            get
            {
                return this._AvgFPS;
            }
            set
            {
                this._AvgFPS = value;
            }
        }
        public string EndTime
        {
            get
            {
                return this._EndTime;
            }
            set
            {
                this._EndTime = value;
            }
        }
        public double Duration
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
        public string CPUInfo
        {
            get
            {
                return this._CPUInfo;
            }
            set
            {
                this._CPUInfo = value;
            }
        }
        public string GPUInfo
        {
            get
            {
                return this._GPUInfo;
            }
            set
            {
                this._GPUInfo = value;
            }
        }
        public string RAMInfo
        {
            get
            {
                return this._RAMInfo;
            }
            set
            {
                this._RAMInfo = value;
            }
        }
        public string OSInfo
        {
            get
            {
                return this._OSInfo;
            }
            set
            {
                this._OSInfo = value;
            }
        }
        public bool BoostEnabled
        {
            get
            {
                return this._BoostEnabled;
            }
            set
            {
                this._BoostEnabled = value;
            }
        }
        /// <summary>
        /// Called with positions 0 to 11 in schema order. Numeric and boolean fields come back
        /// boxed; for example, Get(2) returns MaxFPS as a boxed double. Any other position, such as
        /// 12 or -1, throws AvroRuntimeException.
        /// </summary>
        public virtual object Get(int fieldPos)
        {
            switch (fieldPos)
            {
                case 0: return this.GameName;
                case 1: return this.GameEntryID;
                case 2: return this.MaxFPS;
                case 3: return this.MinFPS;
                case 4: return this.AvgFPS;
                case 5: return this.EndTime;
                case 6: return this.Duration;
                case 7: return this.CPUInfo;
                case 8: return this.GPUInfo;
                case 9: return this.RAMInfo;
                case 10: return this.OSInfo;
                case 11: return this.BoostEnabled;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
            }
        }
        /// <summary>
        /// Inverse of Get. Each case unboxes with an exact cast, so the value must be the boxed
        /// type the schema implies: a boxed int for MaxFPS throws InvalidCastException rather than
        /// converting. Strings may be null, because casting null to String succeeds.
        /// </summary>
        public virtual void Put(int fieldPos, object fieldValue)
        {
            switch (fieldPos)
            {
                case 0: this.GameName = (System.String)fieldValue; break;
                case 1: this.GameEntryID = (System.String)fieldValue; break;
                case 2: this.MaxFPS = (System.Double)fieldValue; break;
                case 3: this.MinFPS = (System.Double)fieldValue; break;
                case 4: this.AvgFPS = (System.Double)fieldValue; break;
                case 5: this.EndTime = (System.String)fieldValue; break;
                case 6: this.Duration = (System.Double)fieldValue; break;
                case 7: this.CPUInfo = (System.String)fieldValue; break;
                case 8: this.GPUInfo = (System.String)fieldValue; break;
                case 9: this.RAMInfo = (System.String)fieldValue; break;
                case 10: this.OSInfo = (System.String)fieldValue; break;
                // Unboxing null to bool or double throws NullReferenceException, so the boolean
                // and double positions never accept null.
                case 11: this.BoostEnabled = (System.Boolean)fieldValue; break;
                default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
            }
        }
    }
}
