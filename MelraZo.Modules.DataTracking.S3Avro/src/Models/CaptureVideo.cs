/*
 * Defines an Avro specific record for one video capture. It holds nullable start and end
 * timestamps plus the game name and game entry id. The schema is parsed once into a static. Get
 * and Put expose the four fields by schema position.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// 录制视频
    /// </summary>
	public class CaptureVideo : ISpecificRecord
	{
		/// <summary>
		/// Unlike the other event records, this one has no Timestamp field. Its time is split into
		/// StartTime and EndTime, and all four fields may be null.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""CaptureVideo"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""StartTime"",""doc"":""Timestamp when video capture start"",""type"":[""string"",""null""]},{""name"":""EndTime"",""doc"":""Timestamp when video capture end"",""type"":[""string"",""null""]},{""name"":""GameName"",""doc"":""The game name of video"",""type"":[""string"",""null""]},{""name"":""GameEntryID"",""type"":[""string"",""null""]}]}");
		/// <summary>
		/// Both times are kept as strings. Nothing in this class parses them or checks that EndTime
		/// is set or comes after StartTime.
		/// </summary>
		private string _StartTime;
		private string _EndTime;
		private string _GameName;
		private string _GameEntryID;
		/// <summary>
		/// Returns the shared static schema for every instance.
		/// </summary>
		public virtual Schema Schema
		{
			get
			{
				return CaptureVideo._SCHEMA;
			}
		}
		public string StartTime
		{
			get
			{
				return this._StartTime;
			}
			set
			{
				this._StartTime = value;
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
		/// <summary>
		/// The mapping is 0 StartTime, 1 EndTime, 2 GameName, 3 GameEntryID. Any position outside 0
		/// to 3 throws.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.StartTime;
			case 1: return this.EndTime;
			case 2: return this.GameName;
			case 3: return this.GameEntryID;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Each position casts to string, so null is stored as is and a non-string value throws
		/// InvalidCastException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.StartTime = (System.String)fieldValue; break;
			case 1: this.EndTime = (System.String)fieldValue; break;
			case 2: this.GameName = (System.String)fieldValue; break;
			case 3: this.GameEntryID = (System.String)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
