/*
 * Defines an Avro specific record for one boost event. It holds two nullable game identifiers, a
 * timestamp, two integer counts and an enum saying how the boost was triggered. The schema is
 * parsed once into a shared static. The Avro writer and reader walk the fields through Get and Put
 * in schema order.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// 游戏加速
    /// Boost
    /// </summary>
	public class Boost : ISpecificRecord
	{
		/// <summary>
		/// SuspendedProcessCount and FreedRAM are Avro int, so they must fit in a 32-bit signed
		/// value. The schema doc gives FreedRAM in megabytes. Timestamp, GameName and GameEntryID
		/// may be null; the two counts and ActionType may not.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""Boost"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when boost"",""type"":[""string"",""null""]},{""name"":""GameName"",""doc"":""The game name are boosted automatically"",""type"":[""string"",""null""]},{""name"":""GameEntryID"",""type"":[""string"",""null""]},{""name"":""SuspendedProcessCount"",""doc"":""Suspended process count"",""type"":""int""},{""name"":""FreedRAM"",""doc"":""The MB of RAM freed"",""type"":""int""},{""name"":""ActionType"",""doc"":""[AutoViaMainUI] Automatically because of a game launched via this software’s primary interface, [AutoViaExternally] Automatically because of a game launched externally ,[ManuallyViaMainUI] Manually through the primary user interface of this software ,  [ManuallyViaSystray] Manually through the systray , [ManuallyViaKeyboardShortcut] Manually through a keyboard shortcut"",""type"":{""type"":""enum"",""name"":""BoostTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""AutoViaMainUI"",""AutoViaExternally"",""ManuallyViaMainUI"",""ManuallyViaSystray"",""ManuallyViaKeyboardShortcut""]}}]}");
		private string _Timestamp;
		private string _GameName;
		private string _GameEntryID;
		/// <summary>
		/// Starts at 0 until set. Nothing here rejects negative values.
		/// </summary>
		private int _SuspendedProcessCount;
		private int _FreedRAM;
		private BoostTypes _ActionType;
		/// <summary>
		/// Returns the shared static schema for every instance.
		/// </summary>
		public virtual Schema Schema
		{
			get
			{
				return Boost._SCHEMA;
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
		public int SuspendedProcessCount
		{
			get
			{
				return this._SuspendedProcessCount;
			}
			set
			{
				this._SuspendedProcessCount = value;
			}
		}
		public int FreedRAM
		{
			get
			{
				return this._FreedRAM;
			}
			set
			{
				this._FreedRAM = value;
			}
		}
		public BoostTypes ActionType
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
		/// The mapping is 0 Timestamp, 1 GameName, 2 GameEntryID, 3 SuspendedProcessCount, 4
		/// FreedRAM, 5 ActionType. The ints and the enum are returned boxed. Positions outside 0 to
		/// 5 throw.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.GameName;
			case 2: return this.GameEntryID;
			case 3: return this.SuspendedProcessCount;
			case 4: return this.FreedRAM;
			case 5: return this.ActionType;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Unboxing needs the exact type. Put(4, 512) works, but Put(4, 512L) throws
		/// InvalidCastException because a boxed long does not unbox to int. Null is accepted only
		/// at positions 0 to 2.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			case 1: this.GameName = (System.String)fieldValue; break;
			case 2: this.GameEntryID = (System.String)fieldValue; break;
			case 3: this.SuspendedProcessCount = (System.Int32)fieldValue; break;
			case 4: this.FreedRAM = (System.Int32)fieldValue; break;
			case 5: this.ActionType = (BoostTypes)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
