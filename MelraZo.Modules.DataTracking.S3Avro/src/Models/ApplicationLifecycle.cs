/*
 * Defines an Avro specific record for one application start or quit event. It holds a nullable
 * string timestamp, an action enum, a boolean flag and a UI type enum. The static schema is parsed
 * once, when the type is first used. The Avro reader and writer reach the data only through Get
 * and Put by field position, so those positions must stay in the schema's field order.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

	/// <summary>
	/// 启动和退出Cortex
    /// Application Lifecycle
	/// </summary>
	public class ApplicationLifecycle : ISpecificRecord
	{
		/// <summary>
		/// Parsed during type initialization, so a malformed JSON string here would make the first
		/// use of the class throw a TypeInitializationException. Only Timestamp is a union with
		/// null; the other three fields have no null branch.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""ApplicationLifecycle"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""doc"":""Time when get this data"",""type"":[""string"",""null""]},{""name"":""ActionType"",""doc"":""[Startup] this application is start, [Quit] user quit application"",""type"":{""type"":""enum"",""name"":""ApplicationLifecycleActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Startup"",""Quit""]}},{""name"":""IsProVersion"",""doc"":""Is pro version"",""type"":""boolean""},{""name"":""UIType"",""type"":{""type"":""enum"",""name"":""UITypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""MainUI"",""SystrayMiniWindow"",""Systray"",""SystemCleanerNotification"",""Auto""]}}]}");
		private string _Timestamp;
		private ApplicationLifecycleActionTypes _ActionType;
		private bool _IsProVersion;
		private UITypes _UIType;
		/// <summary>
		/// Returns the shared static instance, so every record of this type reports the same schema
		/// object.
		/// </summary>
		public virtual Schema Schema
		{
			get
			{
				return ApplicationLifecycle._SCHEMA;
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
		public ApplicationLifecycleActionTypes ActionType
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
		public bool IsProVersion
		{
			get
			{
				return this._IsProVersion;
			}
			set
			{
				this._IsProVersion = value;
			}
		}
		public UITypes UIType
		{
			get
			{
				return this._UIType;
			}
			set
			{
				this._UIType = value;
			}
		}
		/// <summary>
		/// Position 0 is Timestamp, 1 is ActionType, 2 is IsProVersion and 3 is UIType, in the
		/// schema's field order. Value-typed fields come back boxed. Any other position, such as 4
		/// or -1, throws.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.Timestamp;
			case 1: return this.ActionType;
			case 2: return this.IsProVersion;
			case 3: return this.UIType;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Each value is cast to its field's type, so a wrong type throws InvalidCastException.
		/// Only position 0 accepts null; a null for positions 1 to 3 fails when it is unboxed.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.Timestamp = (System.String)fieldValue; break;
			case 1: this.ActionType = (ApplicationLifecycleActionTypes)fieldValue; break;
			case 2: this.IsProVersion = (System.Boolean)fieldValue; break;
			case 3: this.UIType = (UITypes)fieldValue; break;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
