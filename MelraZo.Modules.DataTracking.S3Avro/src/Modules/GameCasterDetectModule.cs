/*
 * Buffers game-capture telemetry in memory and later writes it to Avro files. Capture, recording
 * and streaming calls each append a GameCaster record to one shared action list. Configuration
 * setters and plug events append to their own lists. Each Start call stores a new GUID in a slot
 * for its mode, and the matching Stop call reads that slot and empties it, so a stop record
 * carries the session ID of the start it closes. SerializeAvroDataToFileAync writes every
 * non-empty list to its own file in the module directory, and Clear empties the lists for the next
 * batch.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

using MelraZo.Common.Logging;
using System.IO;
using Ixtelin.GameCaster.Common.Stream;
using MelraZo.Modules.DataTracking.S3Avro.Models;

namespace MelraZo.Modules.DataTracking.S3Avro.Modules
{
  /// <summary>
  /// Directory and dcsService are not declared here; both come from BaseDetectModule and are used
  /// only by serialization.
  /// </summary>
  internal class GameCasterDetectModule : MelraZo.Modules.DataTracking.S3Avro.Modules.BaseDetectModule, MelraZo.Modules.DataTracking.S3Avro.Interfaces.IGameCasterDetectModule, MelraZo.Modules.DataTracking.S3Avro.Interfaces.IDetectModule
  {
    /// <summary>
    /// These are the Avro output file names, one for each record list below.
    /// </summary>
    private const string GameCasterAvroDataFileName = "GameCaster.avro";
    private const string GameCasterBasicConfigAvroFileName = "GameCasterBasicConfig.avro";
    private const string GameCasterStreamConfigAvroFileName = "GameCasterStreamConfig.avro";
    private const string GameCasterCaptureConfigAvroFileName = "GameCasterCaptureConfig.avro";
    private const string GameCasterDevicesConfigAvroFileName = "GameCasterDevicesConfig.avro";
    private const string GameCasterFPSConfigAvroFileName = "GameCasterFPSConfig.avro";
    private const string GameCasterShortcutKeysAvroFileName = "GameCasterShortcutKeysConfig.avro";
    private const string GameCasterSimbaConfigAvroFileName = "GameCasterSimbaConfig.avro";
    private const string SimbaPlugEventAvroFileName = "SimbaPlugEvent.avro";
    /// <summary>
    /// Holds capture, recording and streaming records together in call order; ActionType is what
    /// tells them apart.
    /// </summary>
    private IList<GameCaster> _actions = new List<GameCaster>();
    /// <summary>
    /// Config lists are append-only: repeated setter calls add entries rather than replace one, so
    /// a batch holds every config passed in since the last Clear.
    /// </summary>
    private List<GameCasterBasicConfig> _basicConfigs = new List<GameCasterBasicConfig>();
    private List<GameCasterStreamConfig> _streamConfigs = new List<GameCasterStreamConfig>();
    private List<GameCasterCaptureConfig> _captureConfigs = new List<GameCasterCaptureConfig>();
    private List<GameCasterDevicesConfig> _devicesConfigs = new List<GameCasterDevicesConfig>();
    private List<GameCasterFPSConfig> _fpsConfigs = new List<GameCasterFPSConfig>();
    private List<GameCasterShortcutKeyConfig> _shortcutKeyConfigs = new List<GameCasterShortcutKeyConfig>();
    private List<GameCasterSimbaConfig> _simbaConfigs = new List<GameCasterSimbaConfig>();
    private List<SimbaPlugEvent> _simbaPlugEvents = new List<SimbaPlugEvent>();
    private object _syncObj = new object();
    /// <summary>
    /// A null slot means no open session for that mode. Start fills the slot and Stop empties it.
    /// </summary>
    private string _lastRecordingGuid;
    private string _lastStreamingGuid;
    private string lastGameName;

    /// <summary>
    /// Each list is written with the shared S3AvroService.Metas metadata. Empty lists are skipped
    /// and produce no file; for example, if only SetFPSConfig was called, only
    /// GameCasterFPSConfig.avro is written. The writes are awaited one after another in this fixed
    /// order, and there is no catch here, so an exception from one write skips every later file.
    /// </summary>
    public override async Task SerializeAvroDataToFileAync()
    {
      if (this._actions.Count > 0)
      {
        string filePath = Path.Combine(this.Directory, "GameCaster.avro");
        await this.dcsService.SerializeAvroDataToFileAync<GameCaster>(this._actions, S3AvroService.Metas, filePath);
      }
      if (this._basicConfigs.Count > 0)
      {
        string filePath = Path.Combine(this.Directory, "GameCasterBasicConfig.avro");
        await this.dcsService.SerializeAvroDataToFileAync<GameCasterBasicConfig>(this._basicConfigs, S3AvroService.Metas, filePath);
      }
      if (this._streamConfigs.Count > 0)
      {
        string filePath = Path.Combine(this.Directory, "GameCasterStreamConfig.avro");
        await this.dcsService.SerializeAvroDataToFileAync<GameCasterStreamConfig>(this._streamConfigs, S3AvroService.Metas, filePath);
      }
      if (this._captureConfigs.Count > 0)
      {
        string filePath = Path.Combine(this.Directory, "GameCasterCaptureConfig.avro");
        await this.dcsService.SerializeAvroDataToFileAync<GameCasterCaptureConfig>(this._captureConfigs, S3AvroService.Metas, filePath);
      }
      if (this._devicesConfigs.Count > 0)
      {
        string filePath = Path.Combine(this.Directory, "GameCasterDevicesConfig.avro");
        await this.dcsService.SerializeAvroDataToFileAync<GameCasterDevicesConfig>(this._devicesConfigs, S3AvroService.Metas, filePath);
      }
      if (this._fpsConfigs.Count > 0)
      {
        string filePath = Path.Combine(this.Directory, "GameCasterFPSConfig.avro");
        await this.dcsService.SerializeAvroDataToFileAync<GameCasterFPSConfig>(this._fpsConfigs, S3AvroService.Metas, filePath);
      }
      if (this._shortcutKeyConfigs.Count > 0)
      {
        string filePath = Path.Combine(this.Directory, "GameCasterShortcutKeysConfig.avro");
        await this.dcsService.SerializeAvroDataToFileAync<GameCasterShortcutKeyConfig>(this._shortcutKeyConfigs, S3AvroService.Metas, filePath);
      }
      if (this._simbaConfigs.Count > 0)
      {
        string filePath = Path.Combine(this.Directory, "GameCasterSimbaConfig.avro");
        await this.dcsService.SerializeAvroDataToFileAync<GameCasterSimbaConfig>(this._simbaConfigs, S3AvroService.Metas, filePath);
      }
      if (this._simbaPlugEvents.Count > 0)
      {
        string filePath = Path.Combine(this.Directory, "SimbaPlugEvent.avro");
        await this.dcsService.SerializeAvroDataToFileAync<SimbaPlugEvent>(this._simbaPlugEvents, S3AvroService.Metas, filePath);
      }
    }

    /// <summary>
    /// Empties the nine record lists in place. The two session slots and lastGameName keep their
    /// values, so a session started before Clear can still be stopped after it.
    /// </summary>
    public override void Clear()
    {
      this._actions.Clear();
      this._basicConfigs.Clear();
      this._streamConfigs.Clear();
      this._captureConfigs.Clear();
      this._devicesConfigs.Clear();
      this._fpsConfigs.Clear();
      this._shortcutKeyConfigs.Clear();
      this._simbaConfigs.Clear();
      this._simbaPlugEvents.Clear();
    }

    /// <summary>
    /// A capture record gets no SessionID because it is not tied to a recording or streaming
    /// session.
    /// </summary>
    public void CaptureImage(string gameName, string gameEntryID)
    {
      this.CaptureImageBigData(gameName, gameEntryID);
    }

    private void CaptureImageBigData(string gameName, string gameEntryID)
    {
      // Null names are stored as empty strings, as in every record built below.
      this._actions.Add(new GameCaster()
      {
        ActionType = GameCasterActionTypes.CaptureImage,
        Timestamp = S3AvroFormater.GetUtcNow(),
        GameName = gameName ?? string.Empty,
        GameEntryID = gameEntryID ?? string.Empty
      });
    }

    /// <summary>
    /// A second StartRecording without a Stop in between overwrites the slot. The first session's
    /// ID is then lost, and only the second session can be stopped.
    /// </summary>
    public void StartRecording(string gameName, string gameEntryID, string deviceName)
    {
      // Recording and streaming each keep their own session slot, so starting one does not
      // replace the other's unfinished session ID.
      this._lastRecordingGuid = Guid.NewGuid().ToString();
      this.StartRecordingBigData(gameName, gameEntryID, deviceName, this._lastRecordingGuid);
    }

    /// <summary>
    /// The catch logs any failure while building or adding the record and swallows it, so callers
    /// never get an exception from this path.
    /// </summary>
    private void StartRecordingBigData(string gameName, string gameEntryID, string deviceName, string sessionID)
    {
      try
      {
        // Only the recording path stores the game name in lastGameName; streaming does not.
        this.lastGameName = gameName;
        this._actions.Add(new GameCaster()
        {
          ActionType = GameCasterActionTypes.StartRecording,
          SessionID = sessionID,
          Timestamp = S3AvroFormater.GetUtcNow(),
          GameName = gameName ?? string.Empty,
          GameEntryID = gameEntryID ?? string.Empty,
          ExternalDevice = deviceName ?? string.Empty
        });
      }
      catch (Exception ex)
      {
        LogService.Error(string.Format("[GameCasterDetectModule] StartRecordingBigData failed.\r\n{0}", ex));
      }
    }

    public void StartStreaming(string gameName, string gameEntryID, StreamingPlatform streamingPlatform, string deviceName, bool isWinonaExist)
    {
      // The slot is filled before the record is built. If building fails, the slot still holds the
      // new ID, and a later StopStreaming writes a stop record with no start record in the batch.
      this._lastStreamingGuid = Guid.NewGuid().ToString();
      this.StartStreamingBigData(gameName, gameEntryID, streamingPlatform, deviceName, isWinonaExist, this._lastStreamingGuid);
    }

    private void StartStreamingBigData(string gameName, string gameEntryID, StreamingPlatform streamingPlatform, string deviceName, bool isWinonaExist, string sessionID)
    {
      try
      {
        this._actions.Add(new GameCaster()
        {
          ActionType = GameCasterActionTypes.StartStreaming,
          SessionID = sessionID,
          Timestamp = S3AvroFormater.GetUtcNow(),
          GameName = gameName ?? string.Empty,
          GameEntryID = gameEntryID ?? string.Empty,
          ExternalDevice = deviceName ?? string.Empty,
          IsWinonaExsit = isWinonaExist,
          ServiceType = (StreamingServiceTypes) Enum.Parse(typeof (StreamingServiceTypes), streamingPlatform.ToString())
        });
      }
      catch (Exception ex)
      {
        LogService.Error(string.Format("[GameCasterDetectModule] StartStreamingBigData failed.\r\n{0}", ex));
      }
    }

    /// <summary>
    /// Without an open session this only logs an error and adds no record, so a stop call never
    /// invents a session ID.
    /// </summary>
    public void StopRecording(string gameName, string gameEntryID)
    {
      string lastGuid = this._lastRecordingGuid;
      if (lastGuid == null)
      {
        LogService.Error(string.Format("[GameCasterDetectModule] StopRecording lastGuid is null, gameName:{0}", gameName));
      }
      else
      {
        // Clearing the slot first means that a second StopRecording for the same
        // session hits the null branch instead of reusing the ID.
        this._lastRecordingGuid = null;
        // The ID passed in is the one read before the slot was cleared, so the stop record pairs
        // with the latest StartRecording.
        this.StopRecordBigData(gameName, gameEntryID, lastGuid);
      }
    }

    /// <summary>
    /// Used only by StopRecording, which guarantees sessionID is non-null here.
    /// </summary>
    private void StopRecordBigData(string gameName, string gameEntryID, string sessionID)
    {
      try
      {
        this._actions.Add(new GameCaster()
        {
          ActionType = GameCasterActionTypes.StopRecording,
          SessionID = sessionID,
          Timestamp = S3AvroFormater.GetUtcNow(),
          GameName = gameName ?? string.Empty,
          GameEntryID = gameEntryID ?? string.Empty
        });
      }
      catch (Exception ex)
      {
        LogService.Error(string.Format("[GameCasterDetectModule] StopRecordBigData failed.\r\n{0}", ex));
      }
    }

    /// <summary>
    /// Mirrors StopRecording for the streaming slot: a stop with no open session is logged and
    /// dropped, and a second stop for the same session lands in that branch.
    /// </summary>
    public void StopStreaming(string gameName, string gameEntryID)
    {
      string lastGuid = this._lastStreamingGuid;
      if (lastGuid == null)
      {
        LogService.Error(string.Format("[GameCasterDetectModule] StopStreaming lastGuid is null, gameName:{0}", gameName));
      }
      else
      {
        // The slot is cleared before the record is added, so even if adding the record fails, the
        // session is treated as closed.
        this._lastStreamingGuid = null;
        this.StopStreamingBigData(gameName, gameEntryID, lastGuid);
      }
    }

    /// <summary>
    /// Used only by StopStreaming; failures are logged and swallowed like the other record
    /// builders.
    /// </summary>
    private void StopStreamingBigData(string gameName, string gameEntryID, string sessionID)
    {
      try
      {
        this._actions.Add(new GameCaster()
        {
          ActionType = GameCasterActionTypes.StopStreaming,
          SessionID = sessionID,
          Timestamp = S3AvroFormater.GetUtcNow(),
          GameName = gameName ?? string.Empty,
          GameEntryID = gameEntryID ?? string.Empty
        });
      }
      catch (Exception ex)
      {
        LogService.Error(string.Format("[GameCasterDetectModule] StopStreamingBigData failed.\r\n{0}", ex));
      }
    }

    /// <summary>
    /// Setters store the config object as given, without copying or validating it, and it is
    /// serialized later as part of the batch.
    /// </summary>
    public void SetBasicConfig(GameCasterBasicConfig config)
    {
      this._basicConfigs.Add(config);
    }

    public void SetStreamConfig(GameCasterStreamConfig config)
    {
      this._streamConfigs.Add(config);
    }

    public void SetCaptureConfig(GameCasterCaptureConfig config)
    {
      this._captureConfigs.Add(config);
    }

    public void SetDevicesConfig(GameCasterDevicesConfig config)
    {
      this._devicesConfigs.Add(config);
    }

    public void SetFPSConfig(GameCasterFPSConfig config)
    {
      this._fpsConfigs.Add(config);
    }

    public void SetShortcutKeyConfig(GameCasterShortcutKeyConfig config)
    {
      this._shortcutKeyConfigs.Add(config);
    }

    public void SetSimbaConfig(GameCasterSimbaConfig config)
    {
      this._simbaConfigs.Add(config);
    }

    /// <summary>
    /// The timestamp is taken when this method is called, not when the batch is serialized.
    /// </summary>
    public void RecordSimbaPlugEvent(SimbaPlugEventActionTypes actionType)
    {
      SimbaPlugEvent simbaPlugEvent = new SimbaPlugEvent()
      {
        Timestamp = S3AvroFormater.GetUtcNow(),
        ActionType = actionType
      };
      this._simbaPlugEvents.Add(simbaPlugEvent);
    }
  }
}
