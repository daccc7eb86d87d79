/*
 * Carries the overlay's streaming settings as an Avro specific record with ten fields of mixed
 * kinds: nullable strings for text settings, booleans for switches and ints for the frame rate and
 * delay. Get and Put read and write them by the positions of the schema's fields array, which is
 * parsed once and shared by every instance.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Game caster - Stream config
    /// </summary>
	public class GameCasterStreamConfig : ISpecificRecord
	{
		/// <summary>
		/// Only the string fields are unions with null; the boolean and int fields have no null
		/// branch, so they always carry a value, which on a new instance is false or 0.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""GameCasterStreamConfig"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""StartStopStreamingShortcutKey"",""type"":[""string"",""null""]},{""name"":""IsSaveCopyToPC"",""type"":""boolean""},{""name"":""IsAutomaticStreamSetting"",""type"":""boolean""},{""name"":""StreamingVideoResolution"",""type"":[""string"",""null""]},{""name"":""StreamingVideoFPS"",""type"":""int""},{""name"":""StreamingCodec"",""type"":[""string"",""null""]},{""name"":""IsStreamDelay"",""type"":""boolean""},{""name"":""StreamDelaySeconds"",""type"":""int""},{""name"":""ChatWindowColors"",""type"":[""string"",""null""]},{""name"":""IsRemoveWatermark"",""type"":""boolean""}]}");
		private string _StartStopStreamingShortcutKey;
		private bool _IsSaveCopyToPC;
		private bool _IsAutomaticStreamSetting;
		private string _StreamingVideoResolution;
		/// <summary>
		/// A plain int with no range check: 0, negative or very large frame rates are stored as
		/// given.
		/// </summary>
		private int _StreamingVideoFPS;
		private string _StreamingCodec;
		private bool _IsStreamDelay;
		/// <summary>
		/// Kept separately from IsStreamDelay; neither setter reads the other, so a delay count can
		/// be stored while the switch is false.
		/// </summary>
		private int _StreamDelaySeconds;
		private string _ChatWindowColors;
		private bool _IsRemoveWatermark;
		public virtual Schema Schema
		{
			get
			{
				return GameCasterStreamConfig._SCHEMA;
			}
		}
		public string StartStopStreamingShortcutKey
		{
			get
			{
				return this._StartStopStreamingShortcutKey;
			}
			set
			{
				this._StartStopStreamingShortcutKey = value;
			}
		}
		public bool IsSaveCopyToPC
		{
			get
			{
				return this._IsSaveCopyToPC;
			}
			set
			{
				this._IsSaveCopyToPC = value;
			}
		}
		public bool IsAutomaticStreamSetting
		{
			get
			{
				return this._IsAutomaticStreamSetting;
			}
			set
			{
				this._IsAutomaticStreamSetting = value;
			}
		}
		public string StreamingVideoResolution
		{
			get
			{
				return this._StreamingVideoResolution;
			}
			set
			{
				this._StreamingVideoResolution = value;
			}
		}
		public int StreamingVideoFPS
		{
			get
			{
				return this._StreamingVideoFPS;
			}
			set
			{
				this._StreamingVideoFPS = value;
			}
		}
		public string StreamingCodec
		{
			get
			{
				return this._StreamingCodec;
			}
			set
			{
				this._StreamingCodec = value;
			}
		}
		public bool IsStreamDelay
		{
			get
			{
				return this._IsStreamDelay;
			}
			set
			{
				this._IsStreamDelay = value;
			}
		}
		public int StreamDelaySeconds
		{
			get
			{
				return this._StreamDelaySeconds;
			}
			set
			{
				this._StreamDelaySeconds = value;
			}
		}
		public string ChatWindowColors
		{
			get
			{
				return this._ChatWindowColors;
			}
			set
			{
				this._ChatWindowColors = value;
			}
		}
		public bool IsRemoveWatermark
		{
			get
			{
				return this._IsRemoveWatermark;
			}
			set
			{
				this._IsRemoveWatermark = value;
			}
		}
		/// <summary>
		/// Value-type fields come back boxed: Get(4) returns the int in StreamingVideoFPS as an
		/// object, and Get(6) returns a boxed bool.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.StartStopStreamingShortcutKey;
			case 1: return this.IsSaveCopyToPC;
			case 2: return this.IsAutomaticStreamSetting;
			case 3: return this.StreamingVideoResolution;
			case 4: return this.StreamingVideoFPS;
			case 5: return this.StreamingCodec;
			case 6: return this.IsStreamDelay;
			case 7: return this.StreamDelaySeconds;
			case 8: return this.ChatWindowColors;
			case 9: return this.IsRemoveWatermark;
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// The value-type cases unbox: Put(4, 60) stores 60, Put(4, "60") throws
		/// InvalidCastException, and Put(1, null) throws NullReferenceException because null cannot
		/// be unboxed to bool. The string cases accept null.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.StartStopStreamingShortcutKey = (System.String)fieldValue; break;
			case 1: this.IsSaveCopyToPC = (System.Boolean)fieldValue; break;
			case 2: this.IsAutomaticStreamSetting = (System.Boolean)fieldValue; break;
			case 3: this.StreamingVideoResolution = (System.String)fieldValue; break;
			case 4: this.StreamingVideoFPS = (System.Int32)fieldValue; break;
			case 5: this.StreamingCodec = (System.String)fieldValue; break;
			case 6: this.IsStreamDelay = (System.Boolean)fieldValue; break;
			case 7: this.StreamDelaySeconds = (System.Int32)fieldValue; break;
			case 8: this.ChatWindowColors = (System.String)fieldValue; break;
			case 9: this.IsRemoveWatermark = (System.Boolean)fieldValue; break;
			// Positions above 9 or below 0 throw, leaving every field as it was.
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
