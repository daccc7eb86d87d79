/*
 * Defines an Avro specific record for one screenshot event. It holds three nullable strings: a
 * timestamp, a game name and a game entry id. The record is read and filled through Get and Put by
 * position, in schema order.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// 截屏
    /// </summary>
	public class CaptureScreenshot : ISpecificRecord
	{
		/// <summary>
		/// All three fields are unions with null, so any of them may be left unset and still be
		/// written.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""CaptureScreenshot"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when screenshot is created"",""type"":[""string"",""null""]},{""name"":""GameName"",""doc"":""The game name of screenshot"",""type"":[""string"",""null""]},{""name"":""GameEntryID"",""type"":[""string"",""null""]}]}");
		private string _Timestamp;
		private string _GameName;
		private string _GameEntryID;
		/// <summary>
		/// Returns the shared static schema for every instance.
		/// </summary>
		public virtual Schema Schema
		{
			get
			{
				return CaptureScreenshot._SCHEMA;
			}
		}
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
		/// The mapping is 0 Timestamp, 1 GameName, 2 GameEntryID. Any other index throws
		/// AvroRuntimeException.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			case 2: return this.GameEntryID;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Every position takes a string or null. A non-string value, such as a boxed int, throws
		/// InvalidCastException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			case 1: this.GameName = (System.String)fieldValue; break;
			case 2: this.GameEntryID = (System.String)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
