/*
 * YouTube credential record with an access token and an account name. ImportData reads each public
 * property by name from the dynamic input and stores its string form or null, silently keeping
 * earlier values if a lookup throws.
 */
using System;
using System.Reflection;

namespace Ixtelin.GameCaster.Common.Stream
{
    public class YoutubeAuthorizationInfo : StreamAuthorizationInfo
    {
        public string AccessToken { set; get; }
        public override string AccoutName { get; set; }
        public override void ImportData(object obj)
        {
            try
            {
                dynamic dynamicObj = obj;
                YoutubeAuthorizationInfo t = new YoutubeAuthorizationInfo();
                var properties = typeof(YoutubeAuthorizationInfo).GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo item in properties)
                {
                    var value = dynamicObj[item.Name];
                    item.SetValue(this, value != null ? value.ToString() : null);
                }

            }
            catch (Exception ex)
            {

            }
        }
    }
}
