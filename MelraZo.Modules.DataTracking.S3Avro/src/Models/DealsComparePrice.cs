/*
 * Defines an Avro specific record for a user opening a game's price comparison. It holds only a
 * nullable timestamp and a nullable game name, reached by positions 0 and 1 through Get and Put.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// 比价
    /// Deals - Compare Price
    /// </summary>
	public class DealsComparePrice : ISpecificRecord
	{
		/// <summary>
		/// Both fields are unions with null, so an empty record with both fields unset is still
		/// valid for this schema.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsComparePrice"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when user click the game to switch to compare price page"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]}]}");
		private string _Timestamp;
		private string _GameName;
		/// <summary>
		/// Returns the shared static schema for every instance.
		/// </summary>
		public virtual Schema Schema
		{
			get
			{
				return DealsComparePrice._SCHEMA;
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
		/// <summary>
		/// The mapping is 0 Timestamp, 1 GameName. Any other index, such as 2, throws
		/// AvroRuntimeException.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Both positions cast to string, so null is accepted and anything else throws
		/// InvalidCastException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			case 1: this.GameName = (System.String)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
