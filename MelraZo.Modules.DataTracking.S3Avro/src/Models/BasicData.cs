/*
 * Defines an Avro specific record that captures a snapshot of basic environment and setting data.
 * It holds five nullable strings, three booleans and an action enum. The schema is parsed once
 * into a shared static. Serialization goes through Get and Put by position, so the switch cases
 * must follow the schema's field order. Apart from the casts in Put, no value is checked or
 * transformed on the way in or out.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

	/// <summary>
	/// 启动和开机自启动状态数据
	/// </summary>
	public class BasicData : ISpecificRecord
	{
		/// <summary>
		/// Field order is five nullable string unions at positions 0 to 4, then booleans at 5 to 7,
		/// then the enum at 8. A parse failure here surfaces as a TypeInitializationException on
		/// first use of the class.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""BasicData"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when get this data"",""type"":[""string"",""null""]},{""name"":""CortexVersion"",""type"":[""string"",""null""]},{""name"":""OperationSystemName"",""doc"":""Operation system name, such as  'Windows 8.1 Enterprise 64Bit"",""type"":[""string"",""null""]},{""name"":""OperationSystemVersion"",""doc"":""Operation system version, such as  'Microsoft Windows NT 6.3.9600.0"",""type"":[""string"",""null""]},{""name"":""MacAddress"",""doc"":""The mac address of this marchine"",""type"":[""string"",""null""]},{""name"":""StartWithWindows"",""type"":""boolean""},{""name"":""MinmumToSystemTrayWhenStartWithWindows"",""type"":""boolean""},{""name"":""EnableSound"",""doc"":""Whether play sound effect"",""type"":""boolean""},{""name"":""ActionType"",""doc"":""Changed indicate user has changed basic setting, Init indicate this is the first time get this data"",""type"":{""type"":""enum"",""name"":""BasicDataActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Changed"",""Init""]}}]}");
		/// <summary>
		/// The string fields start as null, which their null branch allows. The booleans start as
		/// false until they are set.
		/// </summary>
		private string _Timestamp;
		private string _CortexVersion;
		private string _OperationSystemName;
		private string _OperationSystemVersion;
		/// <summary>
		/// Stored as given: no format or content of the address is checked anywhere in this class.
		/// </summary>
		private string _MacAddress;
		private bool _StartWithWindows;
		private bool _MinmumToSystemTrayWhenStartWithWindows;
		private bool _EnableSound;
		private BasicDataActionTypes _ActionType;
		/// <summary>
		/// All instances share the one parsed schema.
		/// </summary>
		public virtual Schema Schema
		{
			get
			{
				return BasicData._SCHEMA;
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
		public string CortexVersion
		{
			get
			{
				return this._CortexVersion;
			}
			set
			{
				this._CortexVersion = value;
			}
		}
		public string OperationSystemName
		{
			get
			{
				return this._OperationSystemName;
			}
			set
			{
				this._OperationSystemName = value;
			}
		}
		public string OperationSystemVersion
		{
			get
			{
				return this._OperationSystemVersion;
			}
			set
			{
				this._OperationSystemVersion = value;
			}
		}
		public string MacAddress
		{
			get
			{
				return this._MacAddress;
			}
			set
			{
				this._MacAddress = value;
			}
		}
		public bool StartWithWindows
		{
			get
			{
				return this._StartWithWindows;
			}
			set
			{
				this._StartWithWindows = value;
			}
		}
		public bool MinmumToSystemTrayWhenStartWithWindows
		{
			get
			{
				return this._MinmumToSystemTrayWhenStartWithWindows;
			}
			set
			{
				this._MinmumToSystemTrayWhenStartWithWindows = value;
			}
		}
		public bool EnableSound
		{
			get
			{
				return this._EnableSound;
			}
			set
			{
				this._EnableSound = value;
			}
		}
		public BasicDataActionTypes ActionType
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
		/// Returns strings as they are and the booleans and enum boxed. Positions 0 to 4 are the
		/// strings, 5 to 7 the booleans and 8 is ActionType. Any position outside 0 to 8 throws an
		/// AvroRuntimeException naming the bad index.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.CortexVersion;
			case 2: return this.OperationSystemName;
			case 3: return this.OperationSystemVersion;
			case 4: return this.MacAddress;
			case 5: return this.StartWithWindows;
			case 6: return this.MinmumToSystemTrayWhenStartWithWindows;
			case 7: return this.EnableSound;
			case 8: return this.ActionType;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Casts must match exactly. For example, Put(5, "true") throws InvalidCastException
		/// because a string is not a boxed bool. Put(7, null) fails on unboxing. Null is accepted
		/// only for positions 0 to 4.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			case 1: this.CortexVersion = (System.String)fieldValue; break;
			case 2: this.OperationSystemName = (System.String)fieldValue; break;
			case 3: this.OperationSystemVersion = (System.String)fieldValue; break;
			case 4: this.MacAddress = (System.String)fieldValue; break;
			case 5: this.StartWithWindows = (System.Boolean)fieldValue; break;
			case 6: this.MinmumToSystemTrayWhenStartWithWindows = (System.Boolean)fieldValue; break;
			case 7: this.EnableSound = (System.Boolean)fieldValue; break;
			case 8: this.ActionType = (BasicDataActionTypes)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
