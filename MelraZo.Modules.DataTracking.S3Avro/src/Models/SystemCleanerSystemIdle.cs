/*
 * Defines an Avro specific record for a scan or clean step of the system cleaner. It holds an
 * action enum and an integer duration. Both fields are non-nullable value types. Get and Put
 * expose them by schema position.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

	/// <summary>
	/// System Cleaner System Idle
	/// </summary>
	public class SystemCleanerSystemIdle : ISpecificRecord
	{
		/// <summary>
		/// This schema has no Timestamp field. Its doc gives Duration in seconds, as a 32-bit Avro
		/// int.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""SystemCleanerSystemIdle"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""ActionType"",""doc"":""What happened"",""type"":{""type"":""enum"",""name"":""SystemCleanerSystemIdleActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""StartScan"",""CompleteScan"",""StartClean"",""CompleteClean""]}},{""name"":""Duration"",""doc"":""The time cost to scan and clean, in seconds"",""type"":""int""}]}");
		private SystemCleanerSystemIdleActionTypes _ActionType;
		/// <summary>
		/// Starts at 0 until set. Nothing here checks that it is non-negative or that it matches
		/// ActionType.
		/// </summary>
		private int _Duration;
		/// <summary>
		/// Returns the shared static schema for every instance.
		/// </summary>
		public virtual Schema Schema
		{
			get
			{
				return SystemCleanerSystemIdle._SCHEMA;
			}
		}
		public SystemCleanerSystemIdleActionTypes ActionType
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
		public int Duration
		{
			get
			{
				return this._Duration;
			}
			set
			{
				this._Duration = value;
			}
		}
		/// <summary>
		/// The mapping is 0 ActionType, 1 Duration, both returned boxed. Any other index throws.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.ActionType;
			case 1: return this.Duration;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Neither position accepts null, because unboxing null fails. Put(1, 30) stores 30
		/// seconds, while Put(1, 30.0) throws InvalidCastException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.ActionType = (SystemCleanerSystemIdleActionTypes)fieldValue; break;
			case 1: this.Duration = (System.Int32)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
