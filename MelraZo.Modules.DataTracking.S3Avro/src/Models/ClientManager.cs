/*
 * Defines an Avro specific record for a platform or game install action. It holds a nullable
 * timestamp, a nullable name and an action enum. The schema is parsed once into a shared static.
 * Get and Put map positions 0 to 2 to the fields in schema order.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// 安装平台/游戏
    /// </summary>
	public class ClientManager : ISpecificRecord
	{
		/// <summary>
		/// Name has no separate platform-or-game flag, so one string covers both kinds. ActionType
		/// has no null branch.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""ClientManager"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when do this operation"",""type"":[""string"",""null""]},{""name"":""Name"",""doc"":""platform or game name"",""type"":[""string"",""null""]},{""name"":""ActionType"",""doc"":""[Install] install a platform or game, [Cancel] Install canceled"",""type"":{""type"":""enum"",""name"":""ClientManagerActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Install"",""Cancel""]}}]}");
		private string _Timestamp;
		private string _Name;
		private ClientManagerActionTypes _ActionType;
		/// <summary>
		/// Returns the shared static schema for every instance.
		/// </summary>
		public virtual Schema Schema
		{
			get
			{
				return ClientManager._SCHEMA;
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
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				this._Name = value;
			}
		}
		public ClientManagerActionTypes ActionType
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
		/// The mapping is 0 Timestamp, 1 Name, 2 ActionType, with the enum boxed. Indexes outside 0
		/// to 2 throw.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.Name;
			case 2: return this.ActionType;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Position 2 must receive a boxed ClientManagerActionTypes value. A null there fails on
		/// unboxing, while positions 0 and 1 accept null.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			case 1: this.Name = (System.String)fieldValue; break;
			case 2: this.ActionType = (ClientManagerActionTypes)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
