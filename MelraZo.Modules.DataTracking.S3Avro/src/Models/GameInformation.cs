/*
 * Records one change to a game entry as an Avro specific record. It holds text details such as the
 * name, paths and launch parameters, plus four enum fields for group, distribution platform, the
 * action that happened and cover type. Get and Put move values by the positions of the schema's
 * fields array. The four enum casts in Put refer to enum types in this namespace whose names match
 * the enum names declared in the schema.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Game information
    /// </summary>
	public class GameInformation : ISpecificRecord
	{
		/// <summary>
		/// Each enum is defined inline at its first use together with its symbol list; the enum
		/// fields have no null branch, unlike the strings.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""GameInformation"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""GameEntryID"",""type"":[""string"",""null""]},{""name"":""Nickname"",""type"":[""string"",""null""]},{""name"":""LaunchExePath"",""type"":[""string"",""null""]},{""name"":""LaunchParameters"",""type"":[""string"",""null""]},{""name"":""WorkPath"",""type"":[""string"",""null""]},{""name"":""Group"",""type"":{""type"":""enum"",""name"":""GameGroups"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Normal"",""Favorite"",""Deleted""]}},{""name"":""DistributionPlatform"",""type"":{""type"":""enum"",""name"":""GameDistributionPlatforms"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Direct"",""Origin"",""Steam"",""GameFly"",""Playfire"",""BattleNet"",""Uplay"",""Unkown""]}},{""name"":""ActionType"",""type"":{""type"":""enum"",""name"":""GameInformationActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""AddToFavorite"",""RemoveFromFavorite"",""AddManually"",""AddManuallyFailed"",""Delete"",""Changed"",""Init""]}},{""name"":""CoverType"",""type"":{""type"":""enum"",""name"":""GameCoverTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""DefaultCover"",""CustomCover"",""Icon""]}},{""name"":""Description"",""type"":[""string"",""null""]}]}");
		/// <summary>
		/// Timestamp is kept as a string, not a DateTime, so its format is whatever the caller
		/// writes; nothing here parses or checks it.
		/// </summary>
		private string _Timestamp;
		private string _GameName;
		private string _GameEntryID;
		private string _Nickname;
		private string _LaunchExePath;
		private string _LaunchParameters;
		private string _WorkPath;
		/// <summary>
		/// The four enum fields hold each enum's zero value on a new instance, so a record never
		/// filled in still has a value in them.
		/// </summary>
		private GameGroups _Group;
		private GameDistributionPlatforms _DistributionPlatform;
		private GameInformationActionTypes _ActionType;
		private GameCoverTypes _CoverType;
		private string _Description;
		public virtual Schema Schema
		{
			get
			{
				return GameInformation._SCHEMA;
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
		public string GameEntryID
		{
			get
			{
				return this._GameEntryID;
			}
			set
			{
				this._GameEntryID = value;
			}
		}
		public string Nickname
		{
			get
			{
				return this._Nickname;
			}
			set
			{
				this._Nickname = value;
			}
		}
		public string LaunchExePath
		{
			get
			{
				return this._LaunchExePath;
			}
			set
			{
				this._LaunchExePath = value;
			}
		}
		public string LaunchParameters
		{
			get
			{
				return this._LaunchParameters;
			}
			set
			{
				this._LaunchParameters = value;
			}
		}
		public string WorkPath
		{
			get
			{
				return this._WorkPath;
			}
			set
			{
				this._WorkPath = value;
			}
		}
		public GameGroups Group
		{
			get
			{
				return this._Group;
			}
			set
			{
				this._Group = value;
			}
		}
		public GameDistributionPlatforms DistributionPlatform
		{
			get
			{
				return this._DistributionPlatform;
			}
			set
			{
				this._DistributionPlatform = value;
			}
		}
		public GameInformationActionTypes ActionType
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
		public GameCoverTypes CoverType
		{
			get
			{
				return this._CoverType;
			}
			set
			{
				this._CoverType = value;
			}
		}
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				this._Description = value;
			}
		}
		/// <summary>
		/// Positions 7 to 10 return the enum boxed as an object; the string positions may return
		/// null.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			case 2: return this.GameEntryID;
			case 3: return this.Nickname;
			case 4: return this.LaunchExePath;
			case 5: return this.LaunchParameters;
			case 6: return this.WorkPath;
			case 7: return this.Group;
			case 8: return this.DistributionPlatform;
			case 9: return this.ActionType;
			case 10: return this.CoverType;
			case 11: return this.Description;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Positions 7 to 10 unbox to the matching enum type, so fieldValue must be a boxed value
		/// of that enum. A null there throws NullReferenceException, and a string such as
		/// "Favorite" throws InvalidCastException rather than being parsed.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			case 1: this.GameName = (System.String)fieldValue; break;
			case 2: this.GameEntryID = (System.String)fieldValue; break;
			case 3: this.Nickname = (System.String)fieldValue; break;
			case 4: this.LaunchExePath = (System.String)fieldValue; break;
			case 5: this.LaunchParameters = (System.String)fieldValue; break;
			case 6: this.WorkPath = (System.String)fieldValue; break;
			case 7: this.Group = (MelraZo.Modules.DataTracking.S3Avro.Models.GameGroups)fieldValue; break;
			case 8: this.DistributionPlatform = (MelraZo.Modules.DataTracking.S3Avro.Models.GameDistributionPlatforms)fieldValue; break;
			case 9: this.ActionType = (MelraZo.Modules.DataTracking.S3Avro.Models.GameInformationActionTypes)fieldValue; break;
			case 10: this.CoverType = (MelraZo.Modules.DataTracking.S3Avro.Models.GameCoverTypes)fieldValue; break;
			case 11: this.Description = (System.String)fieldValue; break;
			// Index 12, or any other value outside 0 to 11, throws with a message naming the index
			// and Put().
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
