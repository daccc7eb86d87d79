/*
 * Activation record laid out for XmlSerializer, with every property written as an XmlElement. The
 * region marker separates the two locally kept timestamps from the fields copied from the server
 * response.
 */
using System;
using System.Xml.Serialization;

namespace MelraZo.Interfaces.Account.Model
{
    public class ActivationInfo
    {
        /// <summary>
        /// 客户端本地保存的生成过期时间的时间。跟客户端系统时间对比，只有过期时间大于此时间才可通过验证
        /// </summary>
        [XmlElement]
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 上一次跟服务器验证的时间
        /// </summary>
        [XmlElement]
        public DateTime LastVerifyTime { get; set; }

        #region 以下内容来自服务器返回
        /// <summary>
        /// Key累计可以使用的天数
        /// </summary>
        [XmlElement]
        public int SumValidityDays { get; set; }

        /// <summary>
        /// 激活时服务器时间
        /// </summary>
        [XmlElement]
        public DateTime ServerActivationTime { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        [XmlElement]
        public DateTime ServerExpireTime { get; set; }

        /// <summary>
        /// 是否为永久使用
        /// </summary>
        [XmlElement]
        public bool IsLifeTime { get; set; }

        /// <summary>
        /// 是否已经激活成功，但是号被封掉了
        /// </summary>
        [XmlElement]
        public bool IsLicenseSuspended { get; set; }

        #endregion

        /// <summary>
        /// XmlSerializer calls this parameterless constructor before filling elements from the
        /// file, so an element absent from the XML keeps the value set here or the type's default.
        /// </summary>
        public ActivationInfo()
        {
            IsLicenseSuspended = false;
        }

    }
}
