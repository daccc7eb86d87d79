/*
 * Holds a two-field Avro record, a timestamp and a Key string, and exposes both by position to
 * Avro's specific reader and writer.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Deals - Search
    /// </summary>
	public class DealsSearch : ISpecificRecord
	{
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsSearch"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""Key"",""type"":[""string"",""null""]}]}");
		private string _Timestamp;
		private string _Key;
		public virtual Schema Schema
		{
			get
			{
				return DealsSearch._SCHEMA;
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
		public string Key
		{
			get
			{
				return this._Key;
			}
			set
			{
				this._Key = value;
			}
		}
		/// <summary>
		/// Position 0 is Timestamp and position 1 is Key, as in _SCHEMA. Any other position throws
		/// AvroRuntimeException.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.Key;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Both casts accept null, matching the string-or-null unions in the schema.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			case 1: this.Key = (System.String)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
