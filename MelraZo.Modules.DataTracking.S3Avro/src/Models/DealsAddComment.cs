/*
 * Defines an Avro specific record for a user adding a comment to a game. It holds a nullable
 * timestamp, a nullable game name and a double grade. Get and Put expose the fields to the Avro
 * serializer by schema position.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// 添加评论
    /// Deals - Add Comment
    /// </summary>
	public class DealsAddComment : ISpecificRecord
	{
		/// <summary>
		/// The schema doc gives Grade a range of 0 to 5, but nothing in this class enforces it, so
		/// any double, including NaN, is stored and written.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsAddComment"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when user add a comment to a game"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""Grade"",""doc"":""Game grade, 0 to 5"",""type"":""double""}]}");
		private string _Timestamp;
		private string _GameName;
		private double _Grade;
		/// <summary>
		/// Returns the shared static schema for every instance.
		/// </summary>
		public virtual Schema Schema
		{
			get
			{
				return DealsAddComment._SCHEMA;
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
		public double Grade
		{
			get
			{
				return this._Grade;
			}
			set
			{
				this._Grade = value;
			}
		}
		/// <summary>
		/// The mapping is 0 Timestamp, 1 GameName, 2 Grade, with Grade boxed as a double. Other
		/// indexes throw.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			case 2: return this.Grade;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Grade must arrive as a boxed double. Put(2, 4.0) works, but Put(2, 4) throws
		/// InvalidCastException because a boxed int does not unbox to double.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			case 1: this.GameName = (System.String)fieldValue; break;
			case 2: this.Grade = (System.Double)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
