/*
 * Defines an Avro specific record that captures the boost settings. It holds a timestamp, a flag,
 * three hotkey strings, a mode enum, three string lists and an action enum. The schema is parsed
 * once into a shared static. Get and Put expose the fields by schema position to the Avro
 * serializer. The three lists are held by reference, so whoever supplies them shares them with the
 * record until it is written.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using System.Collections.Generic;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Boost Setting
    /// </summary>
	public class BoostSetting : ISpecificRecord
	{
		/// <summary>
		/// The arrays at positions 6, 7 and 8 have no null branch of their own, while each item in
		/// them is a union of string and null. Hotkeys are stored as plain nullable strings; their
		/// format is not defined here.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""BoostSetting"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""doc"":""Time when get this data"",""type"":[""string"",""null""]},{""name"":""AutomaticBoost"",""type"":""boolean""},{""name"":""BoostHotkey"",""doc"":""The hotkey use to boost"",""type"":[""string"",""null""]},{""name"":""RestoreHotkey"",""doc"":""The hotkey use to restore"",""type"":[""string"",""null""]},{""name"":""ExitGameDesktopHotkey"",""doc"":""The hotkey use to exit game desktop"",""type"":[""string"",""null""]},{""name"":""BoostMode"",""doc"":""The boost mode"",""type"":{""type"":""enum"",""name"":""BoostModes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Recommend"",""Custom""]}},{""name"":""BoostProcesses"",""type"":{""type"":""array"",""items"":[""string"",""null""]}},{""name"":""BoostServices"",""type"":{""type"":""array"",""items"":[""string"",""null""]}},{""name"":""OtherSettings"",""type"":{""type"":""array"",""items"":[""string"",""null""]}},{""name"":""ActionType"",""doc"":""[Changed] indicate user has changed boost setting, [Init] indicate this is the first time get this data"",""type"":{""type"":""enum"",""name"":""BoostSettingActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Changed"",""Init""]}}]}");
		private string _Timestamp;
		private bool _AutomaticBoost;
		private string _BoostHotkey;
		private string _RestoreHotkey;
		private string _ExitGameDesktopHotkey;
		private BoostModes _BoostMode;
		/// <summary>
		/// These three fields hold whatever list instance was assigned. They start as null until a
		/// setter or Put gives them one.
		/// </summary>
		private IList<string> _BoostProcesses;
		private IList<string> _BoostServices;
		private IList<string> _OtherSettings;
		private BoostSettingActionTypes _ActionType;
		/// <summary>
		/// Returns the shared static schema for every instance.
		/// </summary>
		public virtual Schema Schema
		{
			get
			{
				return BoostSetting._SCHEMA;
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
		public bool AutomaticBoost
		{
			get
			{
				return this._AutomaticBoost;
			}
			set
			{
				this._AutomaticBoost = value;
			}
		}
		public string BoostHotkey
		{
			get
			{
				return this._BoostHotkey;
			}
			set
			{
				this._BoostHotkey = value;
			}
		}
		public string RestoreHotkey
		{
			get
			{
				return this._RestoreHotkey;
			}
			set
			{
				this._RestoreHotkey = value;
			}
		}
		public string ExitGameDesktopHotkey
		{
			get
			{
				return this._ExitGameDesktopHotkey;
			}
			set
			{
				this._ExitGameDesktopHotkey = value;
			}
		}
		public BoostModes BoostMode
		{
			get
			{
				return this._BoostMode;
			}
			set
			{
				this._BoostMode = value;
			}
		}
		/// <summary>
		/// The getter returns the stored list itself, not a copy. A caller adding to it changes
		/// what a later Get(6) hands to the serializer. The same holds for BoostServices and
		/// OtherSettings.
		/// </summary>
		public IList<string> BoostProcesses
		{
			get
			{
				return this._BoostProcesses;
			}
			set
			{
				this._BoostProcesses = value;
			}
		}
		public IList<string> BoostServices
		{
			get
			{
				return this._BoostServices;
			}
			set
			{
				this._BoostServices = value;
			}
		}
		public IList<string> OtherSettings
		{
			get
			{
				return this._OtherSettings;
			}
			set
			{
				this._OtherSettings = value;
			}
		}
		public BoostSettingActionTypes ActionType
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
		/// The mapping is 0 Timestamp, 1 AutomaticBoost, 2 to 4 the hotkeys, 5 BoostMode, 6 to 8
		/// the lists and 9 ActionType. The lists are returned as the same references that are
		/// stored. Positions outside 0 to 9 throw.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.AutomaticBoost;
			case 2: return this.BoostHotkey;
			case 3: return this.RestoreHotkey;
			case 4: return this.ExitGameDesktopHotkey;
			case 5: return this.BoostMode;
			case 6: return this.BoostProcesses;
			case 7: return this.BoostServices;
			case 8: return this.OtherSettings;
			case 9: return this.ActionType;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// The list cases cast to IList&lt;string&gt;, so a List&lt;object&gt; throws
		/// InvalidCastException even if it holds only strings. A List&lt;string&gt; or string[]
		/// passes and is stored without copying. Put(1, null) or Put(5, null) fails on unboxing.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			case 1: this.AutomaticBoost = (System.Boolean)fieldValue; break;
			case 2: this.BoostHotkey = (System.String)fieldValue; break;
			case 3: this.RestoreHotkey = (System.String)fieldValue; break;
			case 4: this.ExitGameDesktopHotkey = (System.String)fieldValue; break;
			case 5: this.BoostMode = (BoostModes)fieldValue; break;
			case 6: this.BoostProcesses = (IList<System.String>)fieldValue; break;
			case 7: this.BoostServices = (IList<System.String>)fieldValue; break;
			case 8: this.OtherSettings = (IList<System.String>)fieldValue; break;
			case 9: this.ActionType = (BoostSettingActionTypes)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
