/*
 * Holds one Avro record of fourteen system readings: strings, ints, longs and doubles. Avro's
 * specific reader and writer reach those readings by position through Get and Put. Only the five
 * string fields are unions with null. The nine numeric fields are plain value types that write 0
 * when left unset. Positions 0 to 13 in both switches follow the field order in _SCHEMA exactly.
 * Adding, removing or reordering a schema field needs the same change in both switches.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Diagnose
    /// </summary>
	public class Diagnose : ISpecificRecord
	{
		/// <summary>
		/// The timestamp field here is named DiagnoseTimestamp rather than Timestamp. RAM and the
		/// four resolution values are Avro long, the two counts are int, and the two drive space
		/// values are double.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""Diagnose"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""DiagnoseTimestamp"",""type"":[""string"",""null""]},{""name"":""OperationSystemName"",""type"":[""string"",""null""]},{""name"":""OperationSystemVersion"",""type"":[""string"",""null""]},{""name"":""SystemRAM"",""type"":""long""},{""name"":""CPUName"",""type"":[""string"",""null""]},{""name"":""PhysicalCPUCount"",""type"":""int""},{""name"":""GraphicCardName"",""type"":[""string"",""null""]},{""name"":""GraphicCardCount"",""type"":""int""},{""name"":""PrimaryDisplayResolutionWidth"",""type"":""long""},{""name"":""PrimaryDisplayResolutionHeight"",""type"":""long""},{""name"":""MultiMonitorDesktopResolutionWidth"",""type"":""long""},{""name"":""MultiMonitorDesktopResolutionHeight"",""type"":""long""},{""name"":""FreeHardDriveSpace"",""type"":""double""},{""name"":""TotalHardDriveSpace"",""type"":""double""}]}");
		private string _DiagnoseTimestamp;
		private string _OperationSystemName;
		private string _OperationSystemVersion;
		private long _SystemRAM;
		private string _CPUName;
		private int _PhysicalCPUCount;
		private string _GraphicCardName;
		private int _GraphicCardCount;
		private long _PrimaryDisplayResolutionWidth;
		private long _PrimaryDisplayResolutionHeight;
		private long _MultiMonitorDesktopResolutionWidth;
		private long _MultiMonitorDesktopResolutionHeight;
		private double _FreeHardDriveSpace;
		private double _TotalHardDriveSpace;
		public virtual Schema Schema
		{
			get
			{
				return Diagnose._SCHEMA;
			}
		}
		public string DiagnoseTimestamp
		{
			get
			{
				return this._DiagnoseTimestamp;
			}
			set
			{
				this._DiagnoseTimestamp = value;
			}
		}
		public string OperationSystemName
		{
			get
			{
				return this._OperationSystemName;
			}
			set
			{
				this._OperationSystemName = value;
			}
		}
		public string OperationSystemVersion
		{
			get
			{
				return this._OperationSystemVersion;
			}
			set
			{
				this._OperationSystemVersion = value;
			}
		}
		public long SystemRAM
		{
			get
			{
				return this._SystemRAM;
			}
			set
			{
				this._SystemRAM = value;
			}
		}
		public string CPUName
		{
			get
			{
				return this._CPUName;
			}
			set
			{
				this._CPUName = value;
			}
		}
		public int PhysicalCPUCount
		{
			get
			{
				return this._PhysicalCPUCount;
			}
			set
			{
				this._PhysicalCPUCount = value;
			}
		}
		public string GraphicCardName
		{
			get
			{
				return this._GraphicCardName;
			}
			set
			{
				this._GraphicCardName = value;
			}
		}
		public int GraphicCardCount
		{
			get
			{
				return this._GraphicCardCount;
			}
			set
			{
				this._GraphicCardCount = value;
			}
		}
		public long PrimaryDisplayResolutionWidth
		{
			get
			{
				return this._PrimaryDisplayResolutionWidth;
			}
			set
			{
				this._PrimaryDisplayResolutionWidth = value;
			}
		}
		public long PrimaryDisplayResolutionHeight
		{
			get
			{
				return this._PrimaryDisplayResolutionHeight;
			}
			set
			{
				this._PrimaryDisplayResolutionHeight = value;
			}
		}
		public long MultiMonitorDesktopResolutionWidth
		{
			get
			{
				return this._MultiMonitorDesktopResolutionWidth;
			}
			set
			{
				this._MultiMonitorDesktopResolutionWidth = value;
			}
		}
		public long MultiMonitorDesktopResolutionHeight
		{
			get
			{
				return this._MultiMonitorDesktopResolutionHeight;
			}
			set
			{
				this._MultiMonitorDesktopResolutionHeight = value;
			}
		}
		public double FreeHardDriveSpace
		{
			get
			{
				return this._FreeHardDriveSpace;
			}
			set
			{
				this._FreeHardDriveSpace = value;
			}
		}
		public double TotalHardDriveSpace
		{
			get
			{
				return this._TotalHardDriveSpace;
			}
			set
			{
				this._TotalHardDriveSpace = value;
			}
		}
		/// <summary>
		/// Returns each field boxed as object. Longs come back as Int64, counts as Int32 and drive
		/// space as Double. Index 14 or any negative index throws AvroRuntimeException naming that
		/// index.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.DiagnoseTimestamp;
			case 1: return this.OperationSystemName;
			case 2: return this.OperationSystemVersion;
			case 3: return this.SystemRAM;
			case 4: return this.CPUName;
			case 5: return this.PhysicalCPUCount;
			case 6: return this.GraphicCardName;
			case 7: return this.GraphicCardCount;
			case 8: return this.PrimaryDisplayResolutionWidth;
			case 9: return this.PrimaryDisplayResolutionHeight;
			case 10: return this.MultiMonitorDesktopResolutionWidth;
			case 11: return this.MultiMonitorDesktopResolutionHeight;
			case 12: return this.FreeHardDriveSpace;
			case 13: return this.TotalHardDriveSpace;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Each cast must match the schema type exactly, because unboxing does not widen. For
		/// example, Put(3, 8589934592L) stores that value in SystemRAM, but Put(3, 8) with a boxed
		/// int throws InvalidCastException. A null is accepted only at positions 0, 1, 2, 4 and 6.
		/// At any other position a null throws.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.DiagnoseTimestamp = (System.String)fieldValue; break;
			case 1: this.OperationSystemName = (System.String)fieldValue; break;
			case 2: this.OperationSystemVersion = (System.String)fieldValue; break;
			case 3: this.SystemRAM = (System.Int64)fieldValue; break;
			case 4: this.CPUName = (System.String)fieldValue; break;
			case 5: this.PhysicalCPUCount = (System.Int32)fieldValue; break;
			case 6: this.GraphicCardName = (System.String)fieldValue; break;
			case 7: this.GraphicCardCount = (System.Int32)fieldValue; break;
			// Positions 8 to 11 hold the display sizes as longs, even though pixel counts fit in
			// an int. A boxed Int32 width therefore throws here.
			case 8: this.PrimaryDisplayResolutionWidth = (System.Int64)fieldValue; break;
			case 9: this.PrimaryDisplayResolutionHeight = (System.Int64)fieldValue; break;
			case 10: this.MultiMonitorDesktopResolutionWidth = (System.Int64)fieldValue; break;
			case 11: this.MultiMonitorDesktopResolutionHeight = (System.Int64)fieldValue; break;
			// Drive space arrives as a double. A boxed long such as 500L throws rather than
			// converting to 500.0.
			case 12: this.FreeHardDriveSpace = (System.Double)fieldValue; break;
			case 13: this.TotalHardDriveSpace = (System.Double)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
