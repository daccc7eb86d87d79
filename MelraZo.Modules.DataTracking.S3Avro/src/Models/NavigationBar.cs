/*
 * Logs a move between navigation pages as an Avro specific record holding a timestamp string, the
 * first- and second-level page names, and an action enum. Get and Put address the four fields by
 * schema position.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Navigation bar
    /// </summary>
	public class NavigationBar : ISpecificRecord
	{
		/// <summary>
		/// The action enum declares a single symbol, CurrentPageChanged, so any action value
		/// written against this schema must be that symbol.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""NavigationBar"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""FirstLevelPage"",""type"":[""string"",""null""]},{""name"":""SecondLevelPage"",""type"":[""string"",""null""]},{""name"":""ActionType"",""type"":{""type"":""enum"",""name"":""NavigationBarActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""CurrentPageChanged""]}}]}");
		private string _Timestamp;
		private string _FirstLevelPage;
		/// <summary>
		/// Can be left null, because its schema type includes null.
		/// </summary>
		private string _SecondLevelPage;
		private NavigationBarActionTypes _ActionType;
		public virtual Schema Schema
		{
			get
			{
				return NavigationBar._SCHEMA;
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
		public string FirstLevelPage
		{
			get
			{
				return this._FirstLevelPage;
			}
			set
			{
				this._FirstLevelPage = value;
			}
		}
		public string SecondLevelPage
		{
			get
			{
				return this._SecondLevelPage;
			}
			set
			{
				this._SecondLevelPage = value;
			}
		}
		public NavigationBarActionTypes ActionType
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
			case 1: return this.FirstLevelPage;
			case 2: return this.SecondLevelPage;
			case 3: return this.ActionType;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Position 3 needs a boxed NavigationBarActionTypes; null or any other type makes the cast
		/// throw, and indices outside 0 to 3 throw AvroRuntimeException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			case 1: this.FirstLevelPage = (System.String)fieldValue; break;
			case 2: this.SecondLevelPage = (System.String)fieldValue; break;
			case 3: this.ActionType = (MelraZo.Modules.DataTracking.S3Avro.Models.NavigationBarActionTypes)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
