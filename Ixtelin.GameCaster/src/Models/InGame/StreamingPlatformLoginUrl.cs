/*
 * Login details for one streaming platform: the login URL and title, plus user name, password,
 * RTMP URL and stream key, all as plain strings.
 */
using Ixtelin.GameCaster.Common.Stream;
using System;

namespace Ixtelin.GameCaster.Models.InGame
{
    public class StreamingPlatformLoginUrl
    {
        public StreamingPlatform StreamingPlatform { get; set; }

        public string Url { get; set; }

        public String Title { get; set; }

        public String UserName { get; set; }

        public String Password { get; set; }

        public String RtmpURL { get; set; }

        public String StreamKey { get; set; }
    }
}
