using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ixtelin.GameCaster.Common.Stream.Hitbox
{
    /// <summary>Login name and password posted to the Hitbox token endpoint.</summary>
    public class HitboxLoginParameter
    {
        public string login { get; set; }
        public string pass { get; set; }
    }

    /// <summary>Stream key reply of the "hitbox" service.</summary>
    public class UserStreamingest2
    {
        public string StreamDefaultIngestUrl { get; set; }
        public string StreamPath { get; set; }
        public string ResponseCode { get; set; }
    }

    /// <summary>One ingest server with its measured pings, as the "hitbox" service returns it.</summary>
    public class StreamIngest
    {
        public string IngestLocation { get; set; }
        public string IngestUrl { get; set; }
        public string AveragePing { get; set; }
        public string PingMin { get; set; }
        public string PingMax { get; set; }
        public string Count { get; set; }
    }
}

namespace Ixtelin.GameCaster.StreamingWrappers
{
    /// <summary>A chat server from https://api.hitbox.tv/chat/servers.</summary>
    public class HitboxChatServerWrap
    {
        [JsonProperty("server_ip")]
        public string ServerIp { get; set; }
    }

    /// <summary>A socket.io event sent to the chat server.</summary>
    public class ServerParameter
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("args")]
        public List<object> Args { get; set; }
    }

    /// <summary>A socket.io event from the chat server; each arg is a JSON text.</summary>
    public class ServerResult
    {
        [JsonProperty("args")]
        public List<string> Args { get; set; }
    }

    public class HitboxArg<T>
    {
        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("params")]
        public T Params { get; set; }
    }

    public class HitboxParams
    {
        [JsonProperty("channel")]
        public string Channel { get; set; }
        public bool isAdmin { get; set; }
        public string name { get; set; }
        public string token { get; set; }
    }

    public class HitboxchatMsg
    {
        public string channel { get; set; }
        public string name { get; set; }
        public string nameColor { get; set; }
        public string text { get; set; }
        public string time { get; set; }
        public bool isOwner { get; set; }
    }

    public class HitboxLoginMsg
    {
        public string name { get; set; }
    }
}
