using System;
using System.Drawing;

namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// Profile data for the account. Avatar is for display only. When it is null the client shows a
    /// default image.
    /// </summary>
    public class UserProfile
    {
        /// <summary>
        /// Email
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// 用户头像
        /// 此图片是客户端用来显示的，没有的话显示默认图片
        /// </summary>
        public Bitmap Avatar { get; set; }

        /// <summary>
        /// 姓氏
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// 名字
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public UserGender Gender { get; set; }

        /// <summary>
        /// 语言
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// 国家
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// 城市
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// 自我介绍
        /// </summary>
        public string AboutMe { get; set; }

        /// <summary>
        /// 用户生日
        /// </summary>
        public DateTime BirthDay { get; set; }
    }
}
