/*
 * Holds one snapshot of a user profile as an Avro specific record. Text details are nullable
 * strings, the age is an int, and there are enums for gender and for an action with the symbols
 * Changed and Init. Get and Put move the twelve fields by schema position, which follows the order
 * of the fields array in the parsed schema.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Profile
    /// </summary>
	public class Profile : ISpecificRecord
	{
		/// <summary>
		/// Age is the only int field and has no null branch. Gender is an enum with just the
		/// symbols Male and Female, also without null. Every other field is a string-or-null union.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""Profile"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""NickName"",""type"":[""string"",""null""]},{""name"":""FirstName"",""type"":[""string"",""null""]},{""name"":""LastName"",""type"":[""string"",""null""]},{""name"":""AboutMe"",""type"":[""string"",""null""]},{""name"":""Age"",""type"":""int""},{""name"":""BirthDay"",""type"":[""string"",""null""]},{""name"":""City"",""type"":[""string"",""null""]},{""name"":""Country"",""type"":[""string"",""null""]},{""name"":""Gender"",""type"":{""type"":""enum"",""name"":""Genders"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Male"",""Female""]}},{""name"":""Language"",""type"":[""string"",""null""]},{""name"":""ActionType"",""type"":{""type"":""enum"",""name"":""ProfileActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Changed"",""Init""]}}]}");
		private string _Timestamp;
		private string _NickName;
		private string _FirstName;
		private string _LastName;
		private string _AboutMe;
		/// <summary>
		/// Stored independently of BirthDay; nothing here derives one from the other, so the two
		/// can disagree, and a new instance reports age 0.
		/// </summary>
		private int _Age;
		/// <summary>
		/// Kept as a string, so its format is set by whoever fills the record.
		/// </summary>
		private string _BirthDay;
		private string _City;
		private string _Country;
		private Genders _Gender;
		private string _Language;
		private ProfileActionTypes _ActionType;
		public virtual Schema Schema
		{
			get
			{
				return Profile._SCHEMA;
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
		public string NickName
		{
			get
			{
				return this._NickName;
			}
			set
			{
				this._NickName = value;
			}
		}
		public string FirstName
		{
			get
			{
				return this._FirstName;
			}
			set
			{
				this._FirstName = value;
			}
		}
		public string LastName
		{
			get
			{
				return this._LastName;
			}
			set
			{
				this._LastName = value;
			}
		}
		public string AboutMe
		{
			get
			{
				return this._AboutMe;
			}
			set
			{
				this._AboutMe = value;
			}
		}
		public int Age
		{
			get
			{
				return this._Age;
			}
			set
			{
				this._Age = value;
			}
		}
		public string BirthDay
		{
			get
			{
				return this._BirthDay;
			}
			set
			{
				this._BirthDay = value;
			}
		}
		public string City
		{
			get
			{
				return this._City;
			}
			set
			{
				this._City = value;
			}
		}
		public string Country
		{
			get
			{
				return this._Country;
			}
			set
			{
				this._Country = value;
			}
		}
		public Genders Gender
		{
			get
			{
				return this._Gender;
			}
			set
			{
				this._Gender = value;
			}
		}
		public string Language
		{
			get
			{
				return this._Language;
			}
			set
			{
				this._Language = value;
			}
		}
		public ProfileActionTypes ActionType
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
		/// Position 5 returns Age boxed as an int, and positions 9 and 11 return boxed enums; the
		/// rest are strings that may be null.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.NickName;
			case 2: return this.FirstName;
			case 3: return this.LastName;
			case 4: return this.AboutMe;
			case 5: return this.Age;
			case 6: return this.BirthDay;
			case 7: return this.City;
			case 8: return this.Country;
			case 9: return this.Gender;
			case 10: return this.Language;
			case 11: return this.ActionType;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Positions 5, 9 and 11 unbox. Put(5, 30) stores 30, but Put(5, 30L) throws
		/// InvalidCastException because a boxed long is not a boxed int. A null at any of those
		/// three positions throws NullReferenceException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			case 1: this.NickName = (System.String)fieldValue; break;
			case 2: this.FirstName = (System.String)fieldValue; break;
			case 3: this.LastName = (System.String)fieldValue; break;
			case 4: this.AboutMe = (System.String)fieldValue; break;
			case 5: this.Age = (System.Int32)fieldValue; break;
			case 6: this.BirthDay = (System.String)fieldValue; break;
			case 7: this.City = (System.String)fieldValue; break;
			case 8: this.Country = (System.String)fieldValue; break;
			case 9: this.Gender = (MelraZo.Modules.DataTracking.S3Avro.Models.Genders)fieldValue; break;
			case 10: this.Language = (System.String)fieldValue; break;
			case 11: this.ActionType = (MelraZo.Modules.DataTracking.S3Avro.Models.ProfileActionTypes)fieldValue; break;
			// Any index outside 0 to 11 throws before a field is assigned.
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
