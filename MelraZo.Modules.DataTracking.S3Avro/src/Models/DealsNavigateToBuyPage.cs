/*
 * Holds one Avro record of four nullable strings and exposes it to Avro's specific reader and
 * writer, which reach the fields by position through Get and Put. Schema hands those callers the
 * parsed _SCHEMA. The case numbers in both switches must follow the field order in that schema, or
 * values land in the wrong field.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Deals - Navigate to buy page
    /// </summary>
	public class DealsNavigateToBuyPage : ISpecificRecord
	{
		/// <summary>
		/// Parsed once, when the class is first used. Every field is a union of string and null, so
		/// any property may stay null and the record still serializes.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsNavigateToBuyPage"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""Distributor"",""type"":[""string"",""null""]},{""name"":""Url"",""type"":[""string"",""null""]}]}");
		private string _Timestamp;
		private string _GameName;
		private string _Distributor;
		private string _Url;
		public virtual Schema Schema
		{
			get
			{
				return DealsNavigateToBuyPage._SCHEMA;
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
		public string Distributor
		{
			get
			{
				return this._Distributor;
			}
			set
			{
				this._Distributor = value;
			}
		}
		public string Url
		{
			get
			{
				return this._Url;
			}
			set
			{
				this._Url = value;
			}
		}
		/// <summary>
		/// Index 0 maps to Timestamp and index 3 to Url, in schema order. Any other index, negative
		/// ones included, throws AvroRuntimeException.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			case 2: return this.Distributor;
			case 3: return this.Url;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// A null value casts to string without error. A non-string value throws
		/// InvalidCastException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			case 1: this.GameName = (System.String)fieldValue; break;
			case 2: this.Distributor = (System.String)fieldValue; break;
			case 3: this.Url = (System.String)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
