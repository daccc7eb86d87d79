/*
 * Describes one game launch as an Avro specific record: the game name and entry id, start and end
 * times held as strings, and an enum for how the launch was started. Get and Put address the five
 * fields by schema positions 0 to 4.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Launch game
    /// </summary>
	public class LaunchGame : ISpecificRecord
	{
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""LaunchGame"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""GameName"",""type"":[""string"",""null""]},{""name"":""GameEntryID"",""type"":[""string"",""null""]},{""name"":""StartTime"",""type"":[""string"",""null""]},{""name"":""EndTime"",""type"":[""string"",""null""]},{""name"":""Mechanism"",""type"":{""type"":""enum"",""name"":""GameLaunchingMechanisms"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Software"",""SystrayMiniWindow"",""Externally""]}}]}");
		private string _GameName;
		private string _GameEntryID;
		/// <summary>
		/// Start and end are separate nullable strings, so a record can carry a start with a null
		/// end; nothing here compares or orders them.
		/// </summary>
		private string _StartTime;
		private string _EndTime;
		private GameLaunchingMechanisms _Mechanism;
		public virtual Schema Schema
		{
			get
			{
				return LaunchGame._SCHEMA;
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
		public string StartTime
		{
			get
			{
				return this._StartTime;
			}
			set
			{
				this._StartTime = value;
			}
		}
		public string EndTime
		{
			get
			{
				return this._EndTime;
			}
			set
			{
				this._EndTime = value;
			}
		}
		public GameLaunchingMechanisms Mechanism
		{
			get
			{
				return this._Mechanism;
			}
			set
			{
				this._Mechanism = value;
			}
		}
		/// <summary>
		/// Position 4 returns Mechanism boxed as an object; the other positions return strings that
		/// may be null.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.GameName;
			case 1: return this.GameEntryID;
			case 2: return this.StartTime;
			case 3: return this.EndTime;
			case 4: return this.Mechanism;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Position 4 unboxes to GameLaunchingMechanisms, so passing null or a string there throws.
		/// Positions 0 to 3 accept null strings, and Put(5, x) throws AvroRuntimeException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.GameName = (System.String)fieldValue; break;
			case 1: this.GameEntryID = (System.String)fieldValue; break;
			case 2: this.StartTime = (System.String)fieldValue; break;
			case 3: this.EndTime = (System.String)fieldValue; break;
			case 4: this.Mechanism = (MelraZo.Modules.DataTracking.S3Avro.Models.GameLaunchingMechanisms)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
