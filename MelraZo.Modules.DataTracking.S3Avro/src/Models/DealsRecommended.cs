/*
 * Holds one Avro record about a game: a timestamp, a numeric id, a name and an action enum. Avro's
 * specific reader and writer use Schema to walk the fields and then call Get and Put with each
 * field's position. The case order in both switches must match the field order in _SCHEMA. If only
 * one switch is reordered, values swap between fields on write or on read.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Deals - Recommended games
    /// </summary>
	public class DealsRecommended : ISpecificRecord
	{
		/// <summary>
		/// GameId is a plain int and ActionType a non-nullable enum with three symbols. An instance
		/// with nothing set still writes GameId as 0 and ActionType at the enum's default value.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsRecommended"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""GameId"",""type"":""int""},{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""ActionType"",""type"":{""type"":""enum"",""name"":""DealsGameClickTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""DetailClicked"",""ImageOrVideoClicked"",""ComparePriceClicked""]}}]}");
		private string _Timestamp;
		private int _GameId;
		private string _GameName;
		private DealsGameClickTypes _ActionType;
		public virtual Schema Schema
		{
			get
			{
				return DealsRecommended._SCHEMA;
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
		public int GameId
		{
			get
			{
				return this._GameId;
			}
			set
			{
				this._GameId = value;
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
		public DealsGameClickTypes ActionType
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
			// The int is boxed on the way out. Put reverses this with an unboxing cast.
			case 1: return this.GameId;
			case 2: return this.GameName;
			case 3: return this.ActionType;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			// An unboxing cast needs a boxed Int32 exactly. A null, or a boxed long such as 5L,
			// throws instead of converting.
			case 1: this.GameId = (System.Int32)fieldValue; break;
			case 2: this.GameName = (System.String)fieldValue; break;
			// The value must unbox to DealsGameClickTypes. A null here throws, because this field
			// is not a union with null.
			case 3: this.ActionType = (MelraZo.Modules.DataTracking.S3Avro.Models.DealsGameClickTypes)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
