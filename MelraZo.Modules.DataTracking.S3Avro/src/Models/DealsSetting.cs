/*
 * Holds one Avro record of a timestamp, a two-symbol action enum and a boolean flag, exposed by
 * position to Avro's specific reader and writer. Only Timestamp may be null. The other two fields
 * are value types with no null branch in _SCHEMA.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Deals - Setting
    /// </summary>
	public class DealsSetting : ISpecificRecord
	{
		/// <summary>
		/// IsEnableWishlistNotification is a plain boolean, so a new instance writes false unless
		/// it is set.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsSetting"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""ActionType"",""type"":{""type"":""enum"",""name"":""DealsSettingActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Changed"",""Init""]}},{""name"":""IsEnableWishlistNotification"",""type"":""boolean""}]}");
		private string _Timestamp;
		private DealsSettingActionTypes _ActionType;
		private bool _IsEnableWishlistNotification;
		public virtual Schema Schema
		{
			get
			{
				return DealsSetting._SCHEMA;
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
		public DealsSettingActionTypes ActionType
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
		public bool IsEnableWishlistNotification
		{
			get
			{
				return this._IsEnableWishlistNotification;
			}
			set
			{
				this._IsEnableWishlistNotification = value;
			}
		}
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.ActionType;
			// The bool is boxed here. Put unboxes it again.
			case 2: return this.IsEnableWishlistNotification;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			// The value must unbox to DealsSettingActionTypes. A null throws.
			case 1: this.ActionType = (MelraZo.Modules.DataTracking.S3Avro.Models.DealsSettingActionTypes)fieldValue; break;
			// Unboxing to Boolean throws on null, unlike the Timestamp case above.
			case 2: this.IsEnableWishlistNotification = (System.Boolean)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
