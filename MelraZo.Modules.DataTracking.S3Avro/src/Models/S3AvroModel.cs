/*
 * Defines Avro record classes and their enum types for tracking events: tweak changes, screenshot
 * and video capture settings, restores, plug events, sharing, and VR device and content
 * interactions. Each class implements Avro's ISpecificRecord. It holds a static schema parsed from
 * JSON when the type is first used, properties backed by private fields, and Get and Put methods
 * that map a zero-based field position onto those properties. An Avro specific writer reads a
 * record through Schema and Get, and a specific reader fills a new instance through Put. For that
 * reason, the case numbers in each switch must follow the order of fields in that class's schema.
 * Every record here starts with a Timestamp string that the schema allows to be null, and enum
 * fields use C# enums whose member order matches the symbols list in the schema.
 */
using Avro;
using Avro.Specific;
using System;

namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
	#region Enums
	/// <summary>
	/// The member order here is the order of the symbols list for TweaksActionTypes inside
	/// Tweaks._SCHEMA, so any reordering, insertion or rename has to be made in both places
	/// together. The first member, Import, is what an unset Tweaks.ActionType holds, because a C#
	/// enum field defaults to 0.
	/// </summary>
	public enum TweaksActionTypes
	{
		/// <summary>
		/// Import indicates user has import optimizing config, 
		/// Export indicates user has export optimizing config,
		/// CustomOptimized indicates that user has start optimizing, 
		/// Customized indicates that user has customized config, 
		/// RevertToWindowsDefault inidcates user has reverted optimizing config to windows default config, 
		/// RevertToIxtelinDefault indicates user has reverted optimizing config to MelraZo default config
		/// </summary>
		Import,
		Export,
		CustomOptimized,
		/// <summary>
		/// Sits at zero-based position 3, between CustomOptimized and RevertToWindowsDefault, both
		/// here and in the schema's symbols list.
		/// </summary>
		RecommendedOptimized,
		RevertToWindowsDefault,
		RevertToIxtelinDefault
	};
	/// <summary>
	/// Matches the FileType enum in ScreenshotSetting._SCHEMA, with symbols BMP, JPEG and PNG in
	/// that order. BMP is member 0, so a ScreenshotSetting whose FileType was never set is written
	/// as BMP.
	/// </summary>
	public enum ScreenshotFileTypes
	{
		/// <summary>
		/// The screenshot file type
		/// </summary>
		BMP,
		JPEG,
		PNG
	};
	/// <summary>
	/// Has the same two symbols, Changed then Init, as VideoSettingActionTypes, but the schemas
	/// give them separate Avro enum names, so the two C# types are not interchangeable. An unset
	/// ScreenshotSetting.ActionType holds Changed, member 0.
	/// </summary>
	public enum ScreenshotSettingActionTypes
	{
		/// <summary>
		/// Changed indicates user has changed screenshot capturing setting, Init indicates this is the first time get this data
		/// </summary>
		Changed,
		Init
	};
	/// <summary>
	/// Used only by VideoSetting.ActionType, whose schema lists Changed before Init. An unset value
	/// is Changed.
	/// </summary>
	public enum VideoSettingActionTypes
	{
		/// <summary>
		/// Changed indicates user has changed video capturing setting, Init indicates this is the first time get this data
		/// </summary>
		Changed,
		Init
	};
	/// <summary>
	/// Used by Restore.ActionType. The symbol order in Restore._SCHEMA is Auto, ManuallyViaMainUI,
	/// ManuallyViaSystray, ManuallyViaKeyboardShortcut, matching this declaration, and an unset
	/// value is Auto.
	/// </summary>
	public enum RestoreTypes
	{
		/// <summary>
		/// [Auto] Automatically because of a game exit,[ManuallyViaMainUI] Manually through the primary user interface of this software , 
    /// [ManuallyViaSystray] Manually through the systray , [ManuallyViaKeyboardShortcut] Manually through a keyboard shortcut
		/// </summary>
		Auto,
		ManuallyViaMainUI,
		ManuallyViaSystray,
		ManuallyViaKeyboardShortcut
	};
	public enum SharingNetworks
	{
		/// <summary>
		/// Facebook
		/// </summary>
		Facebook
	};
	/// <summary>
	/// Used by SimbaPlugEvent.ActionType, with symbols PlugIn then PlugOut. A new record that never
	/// sets ActionType carries PlugIn.
	/// </summary>
	public enum SimbaPlugEventActionTypes
	{
		/// <summary>
		/// The action(PlugIn/PlugOut)
		/// </summary>
		PlugIn,
		PlugOut
	};
	/// <summary>
	/// Used by Sharing.ContentType at field position 3 of that record. Screenshot is member 0 and
	/// therefore the value of an unset field.
	/// </summary>
	public enum SharingContentTypes
	{
		/// <summary>
		/// Screenshot indicates user share content is screenshot, Video means user share content is video
		/// </summary>
		Screenshot,
		Video
	};
	/// <summary>
	/// Used by Sharing.SocialNetwork at field position 4. The schema symbols are Facebook, YouTube
	/// and Twitter in this order, so YouTube is ordinal 1 on both sides.
	/// </summary>
	public enum SharingSocialNetworks
	{
		/// <summary>
		/// Sharing social network
		/// </summary>
		Facebook,
		YouTube,
		Twitter
	};
	/// <summary>
	/// Used by VRDevice.ActionType, with symbols Add then Delete. Add is the value of a field that
	/// was never assigned.
	/// </summary>
	public enum VRDeviceActionTypes
	{ 
		/// <summary>
		/// [Add] user add device, [Delete] user delete device
		/// </summary>
		Add,
		Delete
	}
	#endregion

	#region Model Classes
	/// <summary>
	/// Record with two fields, Timestamp at position 0 and ActionType at position 1. Get, Put and
	/// the schema JSON all use these positions.
	/// </summary>
	public class Tweaks : ISpecificRecord
	{
		/// <summary>
		/// Parsed once, when the class is first used, and shared by every instance. A malformed
		/// JSON string would surface as a TypeInitializationException on that first use. Timestamp
		/// is a union of string and null, while ActionType is a required enum with no null branch.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""Tweaks"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""ActionType"",""doc"":""Import indicates user has import optimizing config, Export indicates user has export optimizing config, CustomOptimized indicates that user has start optimizing, Customized indicates that user has customized config, RevertToWindowsDefault inidcates user has reverted optimizing config to windows default config, RevertToIxtelinDefault indicates user has reverted optimizing config to MelraZo default config"",""type"":{""type"":""enum"",""name"":""TweaksActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Import"",""Export"",""CustomOptimized"",""RecommendedOptimized"",""RevertToWindowsDefault"",""RevertToIxtelinDefault""]}}]}");
		private string _Timestamp;
		private MelraZo.Modules.DataTracking.S3Avro.Models.TweaksActionTypes _ActionType;
		/// <summary>
		/// Returns the shared static schema rather than a per-instance copy, so every Tweaks object
		/// reports the same Schema object to the Avro writer and reader.
		/// </summary>
		public virtual Schema Schema
		{
			get
			{
				return Tweaks._SCHEMA;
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
		public MelraZo.Modules.DataTracking.S3Avro.Models.TweaksActionTypes ActionType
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
		/// Maps a schema field position to the current property value, boxing the enum. For
		/// example, Get(1) returns ActionType, and Get(2) throws AvroRuntimeException with the
		/// message "Bad index 2 in Get()".
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
				case 0: return this.Timestamp;
				case 1: return this.ActionType;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Casts fieldValue to the field's exact type before storing it. A string at position 1
		/// raises InvalidCastException. A null at position 1 fails while unboxing, because the enum
		/// is a value type, whereas a null at position 0 is stored as is.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
				case 0: this.Timestamp = (System.String)fieldValue; break;
				case 1: this.ActionType = (MelraZo.Modules.DataTracking.S3Avro.Models.TweaksActionTypes)fieldValue; break;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
	/// <summary>
	/// Record with six fields in schema order: Timestamp, EnableScreenshot, Shortcut,
	/// SaveDirectory, FileType and ActionType, at positions 0 to 5.
	/// </summary>
	public class ScreenshotSetting : ISpecificRecord
	{
		/// <summary>
		/// EnableScreenshot is a plain Avro boolean with no null branch, while Shortcut and
		/// SaveDirectory are string-or-null unions. FileType and ActionType are required enums
		/// whose symbol lists match ScreenshotFileTypes and ScreenshotSettingActionTypes.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""ScreenshotSetting"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""EnableScreenshot"",""type"":""boolean""},{""name"":""Shortcut"",""doc"":""The shortcut use to capture screenshot"",""type"":[""string"",""null""]},{""name"":""SaveDirectory"",""doc"":""The directory to save screenshots"",""type"":[""string"",""null""]},{""name"":""FileType"",""doc"":""The screenshot file type"",""type"":{""type"":""enum"",""name"":""ScreenshotFileTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""BMP"",""JPEG"",""PNG""]}},{""name"":""ActionType"",""doc"":""Changed indicates user has changed screenshot capturing setting, Init indicates this is the first time get this data"",""type"":{""type"":""enum"",""name"":""ScreenshotSettingActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Changed"",""Init""]}}]}");
		private string _Timestamp;
		private bool _EnableScreenshot;
		private string _Shortcut;
		private string _SaveDirectory;
		private MelraZo.Modules.DataTracking.S3Avro.Models.ScreenshotFileTypes _FileType;
		private MelraZo.Modules.DataTracking.S3Avro.Models.ScreenshotSettingActionTypes _ActionType;
		public virtual Schema Schema
		{
			get
			{
				return ScreenshotSetting._SCHEMA;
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
		public bool EnableScreenshot
		{
			get
			{
				return this._EnableScreenshot;
			}
			set
			{
				this._EnableScreenshot = value;
			}
		}
		public string Shortcut
		{
			get
			{
				return this._Shortcut;
			}
			set
			{
				this._Shortcut = value;
			}
		}
		public string SaveDirectory
		{
			get
			{
				return this._SaveDirectory;
			}
			set
			{
				this._SaveDirectory = value;
			}
		}
		public MelraZo.Modules.DataTracking.S3Avro.Models.ScreenshotFileTypes FileType
		{
			get
			{
				return this._FileType;
			}
			set
			{
				this._FileType = value;
			}
		}
		public MelraZo.Modules.DataTracking.S3Avro.Models.ScreenshotSettingActionTypes ActionType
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
		/// Follows the schema order exactly. For example, Get(4) returns FileType and Get(5)
		/// returns ActionType, while any position outside 0 to 5 throws AvroRuntimeException.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
				case 0: return this.Timestamp;
				case 1: return this.EnableScreenshot;
				case 2: return this.Shortcut;
				case 3: return this.SaveDirectory;
				case 4: return this.FileType;
				case 5: return this.ActionType;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Put(1, true) sets EnableScreenshot, and Put(1, null) fails while unboxing because bool
		/// is a value type. Put(6, anything) throws AvroRuntimeException reading "Bad index 6 in
		/// Put()". Positions 2 and 3 accept null because they are strings.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
				case 0: this.Timestamp = (System.String)fieldValue; break;
				case 1: this.EnableScreenshot = (System.Boolean)fieldValue; break;
				case 2: this.Shortcut = (System.String)fieldValue; break;
				case 3: this.SaveDirectory = (System.String)fieldValue; break;
				case 4: this.FileType = (MelraZo.Modules.DataTracking.S3Avro.Models.ScreenshotFileTypes)fieldValue; break;
				case 5: this.ActionType = (MelraZo.Modules.DataTracking.S3Avro.Models.ScreenshotSettingActionTypes)fieldValue; break;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
	/// <summary>
	/// Record with eight fields at positions 0 to 7. Apart from EnableVideoCapture and ActionType,
	/// every field is a string-or-null union.
	/// </summary>
	public class VideoSetting : ISpecificRecord
	{
		/// <summary>
		/// AspectRatio, Quality and AudioDevice are free-form strings rather than enums, so the
		/// schema puts no limit on their text and allows null for each.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""VideoSetting"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""type"":[""string"",""null""]},{""name"":""EnableVideoCapture"",""type"":""boolean""},{""name"":""Shortcut"",""doc"":""The shortcut use to capture video"",""type"":[""string"",""null""]},{""name"":""SaveDirectory"",""doc"":""The directory to save videos"",""type"":[""string"",""null""]},{""name"":""AspectRatio"",""doc"":""The aspect ratio of video capturing"",""type"":[""string"",""null""]},{""name"":""Quality"",""doc"":""The quality of video caturing"",""type"":[""string"",""null""]},{""name"":""AudioDevice"",""doc"":""The audio device use to capture video"",""type"":[""string"",""null""]},{""name"":""ActionType"",""doc"":""Changed indicates user has changed video capturing setting, Init indicates this is the first time get this data"",""type"":{""type"":""enum"",""name"":""VideoSettingActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Changed"",""Init""]}}]}");
		private string _Timestamp;
		private bool _EnableVideoCapture;
		private string _Shortcut;
		private string _SaveDirectory;
		private string _AspectRatio;
		private string _Quality;
		private string _AudioDevice;
		private MelraZo.Modules.DataTracking.S3Avro.Models.VideoSettingActionTypes _ActionType;
		public virtual Schema Schema
		{
			get
			{
				return VideoSetting._SCHEMA;
			}
		}
		public string Timestamp
		{
			get
			{
				return _Timestamp;
			}
			set
			{
				_Timestamp = value;
			}
		}
		public bool EnableVideoCapture
		{
			get
			{
				return _EnableVideoCapture;
			}
			set
			{
				_EnableVideoCapture = value;
			}
		}
		public string Shortcut
		{
			get
			{
				return _Shortcut;
			}
			set
			{
				_Shortcut = value;
			}
		}
		public string SaveDirectory
		{
			get
			{
				return _SaveDirectory;
			}
			set
			{
				_SaveDirectory = value;
			}
		}
		public string AspectRatio
		{
			get
			{
				return _AspectRatio;
			}
			set
			{
				_AspectRatio = value;
			}
		}
		public string Quality
		{
			get
			{
				return _Quality;
			}
			set
			{
				_Quality = value;
			}
		}
		public string AudioDevice
		{
			get
			{
				return _AudioDevice;
			}
			set
			{
				_AudioDevice = value;
			}
		}
		public MelraZo.Modules.DataTracking.S3Avro.Models.VideoSettingActionTypes ActionType
		{
			get
			{
				return _ActionType;
			}
			set
			{
				_ActionType = value;
			}
		}
		/// <summary>
		/// Returns each property by its schema position. For example, Get(5) returns Quality and
		/// Get(7) returns the boxed ActionType, while Get(8) throws AvroRuntimeException.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
				case 0: return this.Timestamp;
				case 1: return this.EnableVideoCapture;
				case 2: return this.Shortcut;
				case 3: return this.SaveDirectory;
				case 4: return this.AspectRatio;
				case 5: return this.Quality;
				case 6: return this.AudioDevice;
				case 7: return this.ActionType;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Positions 1 and 7 hold value types, so a null there fails while unboxing. The other six
		/// positions accept null and store it directly, matching their nullable unions in the
		/// schema.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
				case 0: this.Timestamp = (System.String)fieldValue; break;
				case 1: this.EnableVideoCapture = (System.Boolean)fieldValue; break;
				case 2: this.Shortcut = (System.String)fieldValue; break;
				case 3: this.SaveDirectory = (System.String)fieldValue; break;
				case 4: this.AspectRatio = (System.String)fieldValue; break;
				case 5: this.Quality = (System.String)fieldValue; break;
				case 6: this.AudioDevice = (System.String)fieldValue; break;
				case 7: this.ActionType = (MelraZo.Modules.DataTracking.S3Avro.Models.VideoSettingActionTypes)fieldValue; break;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
	/// <summary>
	/// Record with four fields: Timestamp, GameName, GameEntryID and ActionType. The first three
	/// are nullable strings, and the last is a required RestoreTypes value.
	/// </summary>
	public class Restore : ISpecificRecord
	{
		/// <summary>
		/// GameEntryID has no doc text in the schema, but it is declared the same way as GameName,
		/// as a string-or-null union at position 2.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""Restore"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when restore"",""type"":[""string"",""null""]},{""name"":""GameName"",""doc"":""The game name are restored automatically"",""type"":[""string"",""null""]},{""name"":""GameEntryID"",""type"":[""string"",""null""]},{""name"":""ActionType"",""doc"":""[Auto] Automatically because of a game exit,[ManuallyViaMainUI] Manually through the primary user interface of this software ,  [ManuallyViaSystray] Manually through the systray , [ManuallyViaKeyboardShortcut] Manually through a keyboard shortcut"",""type"":{""type"":""enum"",""name"":""RestoreTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Auto"",""ManuallyViaMainUI"",""ManuallyViaSystray"",""ManuallyViaKeyboardShortcut""]}}]}");
		private string _Timestamp;
		private string _GameName;
		private string _GameEntryID;
		private MelraZo.Modules.DataTracking.S3Avro.Models.RestoreTypes _ActionType;
		public virtual Schema Schema
		{
			get
			{
				return Restore._SCHEMA;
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
		public MelraZo.Modules.DataTracking.S3Avro.Models.RestoreTypes ActionType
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
		/// Get(3) returns ActionType as a boxed RestoreTypes, and any index outside 0 to 3 throws
		/// AvroRuntimeException naming Get().
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
				case 0: return this.Timestamp;
				case 1: return this.GameName;
				case 2: return this.GameEntryID;
				case 3: return this.ActionType;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Position 3 needs a boxed RestoreTypes. Any other type at that position, including null,
		/// makes the cast fail instead of being stored.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
				case 0: this.Timestamp = (System.String)fieldValue; break;
				case 1: this.GameName = (System.String)fieldValue; break;
				case 2: this.GameEntryID = (System.String)fieldValue; break;
				case 3: this.ActionType = (MelraZo.Modules.DataTracking.S3Avro.Models.RestoreTypes)fieldValue; break;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
	/// <summary>
	/// Record with two fields, Timestamp at 0 and ActionType at 1, with the same layout as Tweaks
	/// but a different enum type.
	/// </summary>
	public class SimbaPlugEvent : ISpecificRecord
	{
		/// <summary>
		/// ActionType here is a required enum whose symbols are PlugIn and PlugOut, so the schema
		/// has no null branch for it.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""SimbaPlugEvent"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""doc"":""Time when got this data"",""type"":[""string"",""null""]},{""name"":""ActionType"",""doc"":""The action(PlugIn/PlugOut)"",""type"":{""type"":""enum"",""name"":""SimbaPlugEventActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""PlugIn"",""PlugOut""]}}]}");
		private string _Timestamp;
		private MelraZo.Modules.DataTracking.S3Avro.Models.SimbaPlugEventActionTypes _ActionType;
		public virtual Schema Schema
		{
			get
			{
				return SimbaPlugEvent._SCHEMA;
			}
		}
		public string Timestamp
		{
			get
			{
				return _Timestamp;
			}
			set
			{
				_Timestamp = value;
			}
		}
		public MelraZo.Modules.DataTracking.S3Avro.Models.SimbaPlugEventActionTypes ActionType
		{
			get
			{
				return _ActionType;
			}
			set
			{
				_ActionType = value;
			}
		}
		/// <summary>
		/// Get(0) returns the Timestamp string, which may be null, and Get(1) returns the boxed
		/// SimbaPlugEventActionTypes value.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
				case 0: return this.Timestamp;
				case 1: return this.ActionType;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Put(1, x) requires x to be a boxed SimbaPlugEventActionTypes. Positions other than 0 and
		/// 1 throw AvroRuntimeException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
				case 0: this.Timestamp = (System.String)fieldValue; break;
				case 1: this.ActionType = (MelraZo.Modules.DataTracking.S3Avro.Models.SimbaPlugEventActionTypes)fieldValue; break;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
	/// <summary>
	/// Record with five fields. It has three nullable strings at positions 0 to 2, then two
	/// required enums: ContentType at 3 and SocialNetwork at 4.
	/// </summary>
	public class Sharing : ISpecificRecord
	{
		/// <summary>
		/// The two enum fields carry separate Avro enum names, SharingContentTypes and
		/// SharingSocialNetworks, each with its own symbol list that matches the C# enum of the
		/// same name.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""Sharing"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when the screenshots/videos are shared"",""type"":[""string"",""null""]},{""name"":""GameName"",""doc"":""The game of video or screenshot"",""type"":[""string"",""null""]},{""name"":""GameEntryID"",""type"":[""string"",""null""]},{""name"":""ContentType"",""doc"":""Screenshot indicates user share content is screenshot, Video means user share content is video"",""type"":{""type"":""enum"",""name"":""SharingContentTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Screenshot"",""Video""]}},{""name"":""SocialNetwork"",""doc"":""Sharing social network"",""type"":{""type"":""enum"",""name"":""SharingSocialNetworks"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Facebook"",""YouTube"",""Twitter""]}}]}");
		private string _Timestamp;
		private string _GameName;
		private string _GameEntryID;
		private MelraZo.Modules.DataTracking.S3Avro.Models.SharingContentTypes _ContentType;
		private MelraZo.Modules.DataTracking.S3Avro.Models.SharingSocialNetworks _SocialNetwork;
		public virtual Schema Schema
		{
			get
			{
				return Sharing._SCHEMA;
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
		public MelraZo.Modules.DataTracking.S3Avro.Models.SharingContentTypes ContentType
		{
			get
			{
				return this._ContentType;
			}
			set
			{
				this._ContentType = value;
			}
		}
		public MelraZo.Modules.DataTracking.S3Avro.Models.SharingSocialNetworks SocialNetwork
		{
			get
			{
				return this._SocialNetwork;
			}
			set
			{
				this._SocialNetwork = value;
			}
		}
		/// <summary>
		/// For example, Get(3) returns ContentType and Get(4) returns SocialNetwork, while Get(5)
		/// throws AvroRuntimeException.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
				case 0: return this.Timestamp;
				case 1: return this.GameName;
				case 2: return this.GameEntryID;
				case 3: return this.ContentType;
				case 4: return this.SocialNetwork;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Positions 3 and 4 each require a boxed value of their own enum type. Passing a
		/// SharingContentTypes at position 4, for instance, fails the cast.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
				case 0: this.Timestamp = (System.String)fieldValue; break;
				case 1: this.GameName = (System.String)fieldValue; break;
				case 2: this.GameEntryID = (System.String)fieldValue; break;
				case 3: this.ContentType = (MelraZo.Modules.DataTracking.S3Avro.Models.SharingContentTypes)fieldValue; break;
				case 4: this.SocialNetwork = (MelraZo.Modules.DataTracking.S3Avro.Models.SharingSocialNetworks)fieldValue; break;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
	/// <summary>
	/// Record with three fields: Timestamp, DeviceName and an Add or Delete ActionType, at
	/// positions 0 to 2.
	/// </summary>
	public class VRDevice : ISpecificRecord
	{
		/// <summary>
		/// DeviceName is a string-or-null union, and ActionType is a required enum with symbols Add
		/// and Delete.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""VRDevice"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when user comment this vr content"",""type"":[""string"",""null""]},{""name"":""DeviceName"",""type"":[""string"",""null""]},{""name"":""ActionType"",""doc"":""[Add] user add device, [Delete] user delete device"",""type"":{""type"":""enum"",""name"":""VRDeviceActionTypes"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""symbols"":[""Add"",""Delete""]}}]}");
		private string _Timestamp;
		private string _DeviceName;
		private VRDeviceActionTypes _ActionType;
		public virtual Schema Schema
		{
			get
			{
				return VRDevice._SCHEMA;
			}
		}
		public string Timestamp
		{
			get
			{
				return _Timestamp;
			}
			set
			{
				_Timestamp = value;
			}
		}
		public string DeviceName
		{
			get
			{
				return _DeviceName;
			}
			set
			{
				_DeviceName = value;
			}
		}
		public MelraZo.Modules.DataTracking.S3Avro.Models.VRDeviceActionTypes ActionType
		{
			get
			{
				return _ActionType;
			}
			set
			{
				_ActionType = value;
			}
		}
		/// <summary>
		/// Get(2) returns the boxed VRDeviceActionTypes value, and Get(3) or a negative index
		/// throws AvroRuntimeException.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
				case 0: return this.Timestamp;
				case 1: return this.DeviceName;
				case 2: return this.ActionType;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Positions 0 and 1 accept null because they are strings. Position 2 needs a boxed
		/// VRDeviceActionTypes.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
				case 0: this.Timestamp = (System.String)fieldValue; break;
				case 1: this.DeviceName = (System.String)fieldValue; break;
				case 2: this.ActionType = (MelraZo.Modules.DataTracking.S3Avro.Models.VRDeviceActionTypes)fieldValue; break;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
	/// <summary>
	/// Record with four string-or-null fields and no enum or numeric field, so every position can
	/// hold null.
	/// </summary>
	public class VRGoToDetail : ISpecificRecord
	{
		/// <summary>
		/// The schema lists Timestamp, ProductName, PublisherName and DeveloperName in that order.
		/// This is the same order and layout as the first four fields of VRComment.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""VRGoToDetail"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when user go to vr content detail page"",""type"":[""string"",""null""]},{""name"":""ProductName"",""type"":[""string"",""null""]},{""name"":""PublisherName"",""type"":[""string"",""null""]},{""name"":""DeveloperName"",""type"":[""string"",""null""]}]}");
		private string _Timestamp;
		private string _ProductName;
		private string _PublisherName;
		private string _DeveloperName;
		public virtual Schema Schema
		{
			get
			{
				return VRGoToDetail._SCHEMA;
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
		public string ProductName
		{
			get
			{
				return this._ProductName;
			}
			set
			{
				this._ProductName = value;
			}
		}
		public string PublisherName
		{
			get
			{
				return this._PublisherName;
			}
			set
			{
				this._PublisherName = value;
			}
		}
		public string DeveloperName
		{
			get
			{
				return this._DeveloperName;
			}
			set
			{
				this._DeveloperName = value;
			}
		}
		/// <summary>
		/// Returns each string by position from 0 to 3, and throws AvroRuntimeException for any
		/// other index.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
				case 0: return this.Timestamp;
				case 1: return this.ProductName;
				case 2: return this.PublisherName;
				case 3: return this.DeveloperName;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		/// <summary>
		/// Every case casts to string, so null is stored as is, while a boxed number or enum at any
		/// position raises InvalidCastException.
		/// </summary>
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
				case 0: this.Timestamp = (System.String)fieldValue; break;
				case 1: this.ProductName = (System.String)fieldValue; break;
				case 2: this.PublisherName = (System.String)fieldValue; break;
				case 3: this.DeveloperName = (System.String)fieldValue; break;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
	/// <summary>
	/// Record with the four VRGoToDetail string fields at positions 0 to 3, plus a Grade at
	/// position 4.
	/// </summary>
	public class VRComment : ISpecificRecord
	{
		/// <summary>
		/// Grade is a required Avro double with no null branch. The schema doc gives a range of 0
		/// to 5, but neither the property nor Put checks that range.
		/// </summary>
		public static Schema _SCHEMA = Avro.Schema.Parse(@"{""type"":""record"",""name"":""VRComment"",""namespace"":""MelraZo.Modules.DataTracking.S3Avro.Models"",""fields"":[{""name"":""Timestamp"",""doc"":""Timestamp when user comment this vr content"",""type"":[""string"",""null""]},{""name"":""ProductName"",""type"":[""string"",""null""]},{""name"":""PublisherName"",""type"":[""string"",""null""]},{""name"":""DeveloperName"",""type"":[""string"",""null""]},{""name"":""Grade"",""doc"":""Game grade, 0 to 5"",""type"":""double""}]}");
		private string _Timestamp;
		private string _ProductName;
		private string _PublisherName;
		private string _DeveloperName;
		private double _Grade;
		public virtual Schema Schema
		{
			get
			{
				return VRComment._SCHEMA;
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
		public string ProductName
		{
			get
			{
				return this._ProductName;
			}
			set
			{
				this._ProductName = value;
			}
		}
		public string PublisherName
		{
			get
			{
				return this._PublisherName;
			}
			set
			{
				this._PublisherName = value;
			}
		}
		public string DeveloperName
		{
			get
			{
				return this._DeveloperName;
			}
			set
			{
				this._DeveloperName = value;
			}
		}
		public double Grade
		{
			get
			{
				return this._Grade;
			}
			set
			{
				this._Grade = value;
			}
		}
		/// <summary>
		/// Get(4) returns Grade as a boxed double, and Get(5) throws AvroRuntimeException.
		/// </summary>
		public virtual object Get(int fieldPos)
		{
			switch (fieldPos)
			{
				case 0: return this.Timestamp;
				case 1: return this.ProductName;
				case 2: return this.PublisherName;
				case 3: return this.DeveloperName;
				case 4: return this.Grade;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Get()");
			};
		}
		public virtual void Put(int fieldPos, object fieldValue)
		{
			switch (fieldPos)
			{
				case 0: this.Timestamp = (System.String)fieldValue; break;
				case 1: this.ProductName = (System.String)fieldValue; break;
				case 2: this.PublisherName = (System.String)fieldValue; break;
				case 3: this.DeveloperName = (System.String)fieldValue; break;
				// Unboxing requires an exact type match. Put(4, 4.5) stores 4.5, but Put(4, 4)
				// passes a boxed int and raises InvalidCastException, and a boxed float fails the
				// same way.
				case 4: this.Grade = (System.Double)fieldValue; break;
				default: throw new global::Avro.AvroRuntimeException("Bad index " + fieldPos + " in Put()");
			};
		}
	}
	#endregion
}
