using System.Xml.Serialization;

namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// Credentials and streaming endpoints for one third-party platform. Which fields are filled
    /// depends on the platform.
    /// </summary>
    public class ThirdpartAccount
    {
        /// <summary>
        /// A public mutable static field. Assigning to it changes the name for every user.
        /// </summary>
        public static string AccessTokenName = "AccessToken";

        /// <summary>
        /// 用于创建账号的平台
        /// </summary>
        public ThirdpartPlatforms Platform { get; set; }

        /// <summary>
        /// 第三方账号AccessToken
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// 第三方账号昵称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 第三方账号ID
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// ClientID
        /// </summary>
        public string ClientKey { get; set; }

        /// <summary>
        /// SecretKey
        /// </summary>
        public string ClientSecret { get; set; }

        /// <summary>
        /// 流媒体服务器URL
        /// </summary>
        public string Rtmp { get; set; }

        /// <summary>
        /// 源视频输入密钥
        /// </summary>
        public string SourceInputKey { get; set; }

        /// <summary>
        /// 间接视频输入密钥
        /// </summary>
        public string StreamKey { get; set; }

        /// <summary>
        /// 刷新AccessToken的密钥
        /// </summary>
        public string RefreshToken { get; set; }

        /// <summary>
        /// 第三方账号AccessTokenSecret
        /// </summary>
        public string AccessTokenSecret { get; set; }
    }
}
