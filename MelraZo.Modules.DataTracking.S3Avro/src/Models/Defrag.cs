/*
 * Holds a two-field Avro record, a nullable timestamp and a required action enum, readable and
 * writable by position through Get and Put.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Defrag
    /// </summary>
	public class Defrag : ISpecificRecord
	{
		/// <summary>
		/// DefragType is an enum with two symbols. The enum is declared inline, so this schema
		/// carries its own definition of DefragActionTypes.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""Defrag"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""DefragType"",""type"":{""type"":""enum"",""name"":""DefragActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""PerformDefrag"",""AddedCustomFolder""]}}]}");
		private string _Timestamp;
		private DefragActionTypes _DefragType;
		public virtual Schema Schema
		{
			get
			{
				return Defrag._SCHEMA;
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
		public DefragActionTypes DefragType
		{
			get
			{
				return this._DefragType;
			}
			set
			{
				this._DefragType = value;
			}
		}
		/// <summary>
		/// Position 0 returns Timestamp and 1 returns DefragType. Any other position throws
		/// AvroRuntimeException.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.DefragType;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			// The cast needs a value that unboxes to DefragActionTypes. A null throws.
			case 1: this.DefragType = (MelraZo.Modules.DataTracking.S3Avro.Models.DefragActionTypes)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
