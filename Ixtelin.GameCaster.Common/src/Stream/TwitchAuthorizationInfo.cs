/*
 * Twitch credential record: client id, secret, OAuth token and account name. ImportData reads each
 * public property by name from the dynamic input and stores its string form or null. It swallows
 * any exception and keeps the values set before it.
 */
using System;
using System.Reflection;

namespace Ixtelin.GameCaster.Common.Stream
{
    public class TwitchAuthorizationInfo : StreamAuthorizationInfo
    {
        public string ClientId { get; set; }
        public string Sercet { get; set; }
        public string OauthToken { get; set; }
        public override string AccoutName { get; set; }
        public override void ImportData(object obj)
        {
            try
            {
                dynamic dynamicObj = obj;
                TwitchAuthorizationInfo t = new TwitchAuthorizationInfo();
                var properties = typeof(TwitchAuthorizationInfo).GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo item in properties)
                {
                    var value = dynamicObj[item.Name];
                    // Every property here is a string, so SetValue accepts the ToString result or
                    // null.
                    item.SetValue(this, value != null ? value.ToString() : null);
                }

            }
            catch (Exception ex)
            {

            }
        }
    }
}
