/*
 * Holds one snapshot of fourteen overlay shortcut-key settings as an Avro specific record, so
 * Avro's specific readers and writers can move its values by field position. Each setting sits in
 * a private string field behind a plain property. Get and Put reach the same fields by numeric
 * index, and those indices follow the order of the fields array in the parsed schema. Every field
 * is declared as a union of string and null, so any key may be left unset.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	using System;
	using Avro;
	using Avro.Specific;

    /// <summary>
    /// Game caster - Shortcut key config
    /// </summary>
	public class GameCasterShortcutKeyConfig : ISpecificRecord
	{
		/// <summary>
		/// Parsed once when the type is initialized and shared by every instance through the Schema
		/// property; if the JSON failed to parse, the first use of the class would throw a
		/// TypeInitializationException wrapping the parse error. The order of the fields array here
		/// fixes the positions 0 to 13 used by Get and Put, so adding or reordering a field means
		/// editing the JSON and both switches together.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""GameCasterShortcutKeyConfig"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""ShowHideOverlayInGameShortcutKey"",""type"":[""string"",""null""]},{""name"":""ClickableNonClickableOverlayShortcutKey"",""type"":[""string"",""null""]},{""name"":""TakeScreenshotShortcutKey"",""type"":[""string"",""null""]},{""name"":""StartStopVideoRecordingShortcutKey"",""type"":[""string"",""null""]},{""name"":""MuteUnmuteSpeakerAudioShortcutKey"",""type"":[""string"",""null""]},{""name"":""ShowHideAnnotationsShortcutKey"",""type"":[""string"",""null""]},{""name"":""PushToTalkShortcutKey"",""type"":[""string"",""null""]},{""name"":""MuteUnmuteMicrophoneShortcutKey"",""type"":[""string"",""null""]},{""name"":""StartStopStreamingShortcutKey"",""type"":[""string"",""null""]},{""name"":""ShowHideWebcamShortcutKey"",""type"":[""string"",""null""]},{""name"":""ShowHideBRBScreenShortcutKey"",""type"":[""string"",""null""]},{""name"":""ShowHideChatShortcutKey"",""type"":[""string"",""null""]},{""name"":""PlayTwitchCommercialShortcutKey"",""type"":[""string"",""null""]},{""name"":""ShowHideFPSShortcutKey"",""type"":[""string"",""null""]}]}");
		/// <summary>
		/// Backing fields start as null on a new instance, which matches the null branch of each
		/// field's union.
		/// </summary>
		private string _ShowHideOverlayInGameShortcutKey;
		private string _ClickableNonClickableOverlayShortcutKey;
		private string _TakeScreenshotShortcutKey;
		private string _StartStopVideoRecordingShortcutKey;
		private string _MuteUnmuteSpeakerAudioShortcutKey;
		private string _ShowHideAnnotationsShortcutKey;
		private string _PushToTalkShortcutKey;
		private string _MuteUnmuteMicrophoneShortcutKey;
		private string _StartStopStreamingShortcutKey;
		private string _ShowHideWebcamShortcutKey;
		private string _ShowHideBRBScreenShortcutKey;
		private string _ShowHideChatShortcutKey;
		private string _PlayTwitchCommercialShortcutKey;
		private string _ShowHideFPSShortcutKey;
		/// <summary>
		/// Returns the shared static schema rather than a per-instance copy, so every instance
		/// reports the same object.
		/// </summary>
		public virtual Schema Schema
		{
			get
			{
				return GameCasterShortcutKeyConfig._SCHEMA;
			}
		}
		public string ShowHideOverlayInGameShortcutKey
		{
			get
			{
				return this._ShowHideOverlayInGameShortcutKey;
			}
			set
			{
				this._ShowHideOverlayInGameShortcutKey = value;
			}
		}
		public string ClickableNonClickableOverlayShortcutKey
		{
			get
			{
				return this._ClickableNonClickableOverlayShortcutKey;
			}
			set
			{
				this._ClickableNonClickableOverlayShortcutKey = value;
			}
		}
		public string TakeScreenshotShortcutKey
		{
			get
			{
				return this._TakeScreenshotShortcutKey;
			}
			set
			{
				this._TakeScreenshotShortcutKey = value;
			}
		}
		public string StartStopVideoRecordingShortcutKey
		{
			get
			{
				return this._StartStopVideoRecordingShortcutKey;
			}
			set
			{
				this._StartStopVideoRecordingShortcutKey = value;
			}
		}
		public string MuteUnmuteSpeakerAudioShortcutKey
		{
			get
			{
				return this._MuteUnmuteSpeakerAudioShortcutKey;
			}
			set
			{
				this._MuteUnmuteSpeakerAudioShortcutKey = value;
			}
		}
		public string ShowHideAnnotationsShortcutKey
		{
			get
			{
				return this._ShowHideAnnotationsShortcutKey;
			}
			set
			{
				this._ShowHideAnnotationsShortcutKey = value;
			}
		}
		public string PushToTalkShortcutKey
		{
			get
			{
				return this._PushToTalkShortcutKey;
			}
			set
			{
				this._PushToTalkShortcutKey = value;
			}
		}
		public string MuteUnmuteMicrophoneShortcutKey
		{
			get
			{
				return this._MuteUnmuteMicrophoneShortcutKey;
			}
			set
			{
				this._MuteUnmuteMicrophoneShortcutKey = value;
			}
		}
		/// <summary>
		/// This key also appears as position 0 of GameCasterStreamConfig; the two records keep
		/// separate copies, so setting one does not change the other.
		/// </summary>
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
		public string ShowHideWebcamShortcutKey
		{
			get
			{
				return this._ShowHideWebcamShortcutKey;
			}
			set
			{
				this._ShowHideWebcamShortcutKey = value;
			}
		}
		public string ShowHideBRBScreenShortcutKey
		{
			get
			{
				return this._ShowHideBRBScreenShortcutKey;
			}
			set
			{
				this._ShowHideBRBScreenShortcutKey = value;
			}
		}
		public string ShowHideChatShortcutKey
		{
			get
			{
				return this._ShowHideChatShortcutKey;
			}
			set
			{
				this._ShowHideChatShortcutKey = value;
			}
		}
		public string PlayTwitchCommercialShortcutKey
		{
			get
			{
				return this._PlayTwitchCommercialShortcutKey;
			}
			set
			{
				this._PlayTwitchCommercialShortcutKey = value;
			}
		}
		public string ShowHideFPSShortcutKey
		{
			get
			{
				return this._ShowHideFPSShortcutKey;
			}
			set
			{
				this._ShowHideFPSShortcutKey = value;
			}
		}
		/// <summary>
		/// Maps a schema position to its property: for example Get(10) returns
		/// ShowHideBRBScreenShortcutKey and Get(13) returns ShowHideFPSShortcutKey. Any position
		/// outside 0 to 13, including negative ones, reaches the default branch.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
			case 0: return this.ShowHideOverlayInGameShortcutKey;
			case 1: return this.ClickableNonClickableOverlayShortcutKey;
			case 2: return this.TakeScreenshotShortcutKey;
			case 3: return this.StartStopVideoRecordingShortcutKey;
			case 4: return this.MuteUnmuteSpeakerAudioShortcutKey;
			case 5: return this.ShowHideAnnotationsShortcutKey;
			case 6: return this.PushToTalkShortcutKey;
			case 7: return this.MuteUnmuteMicrophoneShortcutKey;
			case 8: return this.StartStopStreamingShortcutKey;
			case 9: return this.ShowHideWebcamShortcutKey;
			case 10: return this.ShowHideBRBScreenShortcutKey;
			case 11: return this.ShowHideChatShortcutKey;
			case 12: return this.PlayTwitchCommercialShortcutKey;
			case 13: return this.ShowHideFPSShortcutKey;
			// For fieldPos 14 the exception message reads "Bad index 14 in Get()".
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Stores a value by schema position, the mirror of Get, so Put(i, Get(i)) leaves the
		/// record unchanged for every valid i. Each case casts to string: a null value is stored as
		/// null, while a non-string value such as a boxed int makes the cast throw
		/// InvalidCastException before the field is touched.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
			case 0: this.ShowHideOverlayInGameShortcutKey = (System.String)fieldValue; break;
			case 1: this.ClickableNonClickableOverlayShortcutKey = (System.String)fieldValue; break;
			case 2: this.TakeScreenshotShortcutKey = (System.String)fieldValue; break;
			case 3: this.StartStopVideoRecordingShortcutKey = (System.String)fieldValue; break;
			case 4: this.MuteUnmuteSpeakerAudioShortcutKey = (System.String)fieldValue; break;
			case 5: this.ShowHideAnnotationsShortcutKey = (System.String)fieldValue; break;
			case 6: this.PushToTalkShortcutKey = (System.String)fieldValue; break;
			case 7: this.MuteUnmuteMicrophoneShortcutKey = (System.String)fieldValue; break;
			case 8: this.StartStopStreamingShortcutKey = (System.String)fieldValue; break;
			case 9: this.ShowHideWebcamShortcutKey = (System.String)fieldValue; break;
			case 10: this.ShowHideBRBScreenShortcutKey = (System.String)fieldValue; break;
			case 11: this.ShowHideChatShortcutKey = (System.String)fieldValue; break;
			case 12: this.PlayTwitchCommercialShortcutKey = (System.String)fieldValue; break;
			case 13: this.ShowHideFPSShortcutKey = (System.String)fieldValue; break;
			// An index outside 0 to 13 throws without assigning any field.
			default: throw new AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
}
