/*
 * Defines an Avro specific record for user feedback on a game. It holds a nullable timestamp, a
 * nullable game name and a feedback type enum. The schema is parsed once into a shared static. Get
 * and Put map positions 0 to 2 to the fields in schema order.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// 反馈
    /// Deals - Feedback
    /// </summary>
	public class DealsFeedback : ISpecificRecord
	{
		/// <summary>
		/// The enum field is named DealsFeedbackType rather than ActionType, and it has no null
		/// branch. The C# property uses the same name, so schema field and property stay aligned.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""DealsFeedback"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when user submit a feedback for game"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""DealsFeedbackType"",""type"":{""type"":""enum"",""name"":""DealsFeedbackTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Cover"",""Price""]}}]}");
		private string _Timestamp;
		private string _GameName;
		private DealsFeedbackTypes _DealsFeedbackType;
		/// <summary>
		/// Returns the shared static schema for every instance.
		/// </summary>
		public virtual Schema Schema
		{
			get
			{
				return DealsFeedback._SCHEMA;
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
		public DealsFeedbackTypes DealsFeedbackType
		{
			get
			{
				return this._DealsFeedbackType;
			}
			set
			{
				this._DealsFeedbackType = value;
			}
		}
		/// <summary>
		/// The mapping is 0 Timestamp, 1 GameName, 2 DealsFeedbackType, with the enum boxed.
		/// Indexes outside 0 to 2 throw.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			case 2: return this.DealsFeedbackType;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Position 2 needs a boxed DealsFeedbackTypes value. A null there fails on unboxing, while
		/// positions 0 and 1 accept null strings.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			case 1: this.GameName = (System.String)fieldValue; break;
			case 2: this.DealsFeedbackType = (DealsFeedbackTypes)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
