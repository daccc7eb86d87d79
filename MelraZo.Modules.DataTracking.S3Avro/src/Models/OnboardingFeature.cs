/*
 * Captures what a user did with one onboarding feature as a two-field Avro specific record: the
 * feature name as a nullable string and an action enum with the symbols Open, GoThrough and Skip.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Onboarding - Feature
    /// </summary>
	public class OnboardingFeature : ISpecificRecord
	{
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""OnboardingFeature"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""FeatureName"",""type"":[""string"",""null""]},{""name"":""ActionType"",""type"":{""type"":""enum"",""name"":""OnboardingFeatureActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Open"",""GoThrough"",""Skip""]}}]}");
		private string _FeatureName;
		/// <summary>
		/// Holds the enum's zero value until it is set.
		/// </summary>
		private OnboardingFeatureActionTypes _ActionType;
		public virtual Schema Schema
		{
			get
			{
				return OnboardingFeature._SCHEMA;
			}
		}
		public string FeatureName
		{
			get
			{
				return this._FeatureName;
			}
			set
			{
				this._FeatureName = value;
			}
		}
		public OnboardingFeatureActionTypes ActionType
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
		/// <summary>
		/// Get(0) gives the name, Get(1) gives the boxed enum, and any other index throws.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.FeatureName;
			case 1: return this.ActionType;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Put(1, null) throws NullReferenceException while unboxing, whereas Put(0, null) simply
		/// clears the name.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.FeatureName = (System.String)fieldValue; break;
			case 1: this.ActionType = (MelraZo.Modules.DataTracking.S3Avro.Models.OnboardingFeatureActionTypes)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
