namespace Ixtelin.GameCaster.Models.InGame
{
    /// <summary>
    /// Member names are lowercase event names as sent by the broadcaster. Spelling must match
    /// exactly for name-based parsing.
    /// </summary>
    public enum StreamingEventType
    {
        filerecording,//	Local file recording.	Local file recording includes recording to a non-RTMP compatible container format or producing cBR and ABR transcoded variants. Once the event starts, you can not remove any variants.	
        recstrmstopped,//	Combined recording and streaming has completed, or stopped due to an error.	
        strmstarting,//	Signaling that the stream start process has started and that the xsplit studio will initiate connection with the target platform's RTMP server.	
        strmstarted,//	Indicates that the RTMP stream started successfully.	
        strmfailed,//	Indicates that the RTMP stream was unable to start or stopped due to an error.	
        strmconnected,//	Indicates that the RTMP stream has successfully connected to the target platform's RTMP server.	
        strmpublished,//	Indicates that the stream has been successfully published.	YouTube 
        strmrestarting,//	Indicates that the stream has reconnected and has been restarted.	
        recstarted,//	Indicates that the backup stream recording has started.	
        init_exception,//	Indicates that the encoder has failed to initialize. This is an unrecoverable error and requires the XSplit Broadcaster to be restarted.	
        unsupported_video_codec,//Indicates that the selected output or stream profile is using an unsupported video codec. This may be due to the usage of the H.265 video codec in a non-X.mp4 recording or RTMP stream.	
        recfailed,//	Indicates that recording was unable to start or stopped due to an error.	
        rtmp_connection_strm,//	Indicates that the RTMP connection has started.	This is used for troubleshooting connection issues with the platform's RTMP server.
        diskwritefailure_rec,//Indicates that recording has stopped due to a disk-write failure.
        diskwritefailure_strm,//Indicates that the stream has stopped due to a disk-write failure. This is Broadcaster 2.16.1411.2305 and above only.
        hardware_video_codec_error,//Indicates that a hardware video codec error has occurred. This is Broadcaster 2.17.1640.1938 and above only.
        rtmpcmd,//	Streaming status event that is triggered by an RTMP command.
        rtmpError //RTMP error
    }
}
