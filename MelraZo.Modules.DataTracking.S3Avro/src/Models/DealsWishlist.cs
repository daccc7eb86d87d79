/*
 * Holds one Avro record of a timestamp, a game name and an add-or-remove action, exposed by
 * position to Avro's specific reader and writer. Both strings may be null. ActionType may not be
 * null.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Deals - Wishlist
    /// </summary>
	public class DealsWishlist : ISpecificRecord
	{
		/// <summary>
		/// ActionType uses the DealsWishlistActionTypes enum with two symbols. The enum is defined
		/// inline in this schema.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsWishlist"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""ActionType"",""type"":{""type"":""enum"",""name"":""DealsWishlistActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Add"",""Remove""]}}]}");
		private string _Timestamp;
		private string _GameName;
		private DealsWishlistActionTypes _ActionType;
		public virtual Schema Schema
		{
			get
			{
				return DealsWishlist._SCHEMA;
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
		public DealsWishlistActionTypes ActionType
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
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			// Returns the boxed enum. Indices other than 0 to 2 throw AvroRuntimeException.
			case 2: return this.ActionType;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			case 1: this.GameName = (System.String)fieldValue; break;
			// A null or wrongly typed value throws here, since the enum field has no null branch.
			case 2: this.ActionType = (MelraZo.Modules.DataTracking.S3Avro.Models.DealsWishlistActionTypes)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
