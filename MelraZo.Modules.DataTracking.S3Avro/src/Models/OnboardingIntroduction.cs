/*
 * Marks the closing of the onboarding introduction as an Avro specific record with one enum field,
 * so only position 0 is valid for Get and Put.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Onboarding - Introduction
    /// </summary>
	public class OnboardingIntroduction : ISpecificRecord
	{
		/// <summary>
		/// The enum has one symbol, Close, and no null branch, so each written record carries that
		/// value.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""OnboardingIntroduction"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""ActionType"",""type"":{""type"":""enum"",""name"":""OnboardingIntroductionActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Close""]}}]}");
		private OnboardingIntroductionActionTypes _ActionType;
		public virtual Schema Schema
		{
			get
			{
				return OnboardingIntroduction._SCHEMA;
			}
		}
		public OnboardingIntroductionActionTypes ActionType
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
			case 0: return this.ActionType;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Put(0, v) requires a boxed OnboardingIntroductionActionTypes; Put(1, v) throws
		/// AvroRuntimeException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.ActionType = (MelraZo.Modules.DataTracking.S3Avro.Models.OnboardingIntroductionActionTypes)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
