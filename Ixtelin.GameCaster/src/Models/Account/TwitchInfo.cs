/*
 * Stores one Twitch ingest server (id, URL and name) with the stream token and a bitrate.
 * DataMember marks all five properties for DataContractSerializer, and Equals compares all five.
 * The class is marked obsolete.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Ixtelin.GameCaster.Common;

namespace Ixtelin.GameCaster.Models.Account
{
    [DataContract]
    [Obsolete]
    public class TwitchInfo
    {
        /// <summary>
        /// Parameterless constructor, so object initializers and serializers can create an empty
        /// instance.
        /// </summary>
        public TwitchInfo()
        {

        }

        [DataMember]
        public string ServerId { get; set; }

        [DataMember]
        public string ServerUrl { get; set; }

        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public string Token { get; set; }

        [DataMember]
        public int Bitrate { get; set; }

        public override bool Equals(object obj)
        {
            var twitch = obj as TwitchInfo;
            if (twitch == null)
                return false;

            // Bitrate is compared as an int and the four strings by value, so two null tokens
            // still count as equal.
            return twitch.Bitrate == Bitrate && twitch.ServerId == ServerId && twitch.ServerName == ServerName && twitch.ServerUrl == ServerUrl
                && twitch.Token == Token;
        }
        public override int GetHashCode() => base.GetHashCode();
    }    
}
