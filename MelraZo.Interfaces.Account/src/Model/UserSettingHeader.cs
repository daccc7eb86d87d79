/*
 * Setting key made of Folder and Name plus a Timestamp, which UserSetting's constructors leave
 * unset.
 */
using System;

namespace MelraZo.Interfaces.Account.Model
{
    public class UserSettingHeader
    {
        public string Folder { get; set; }
        public DateTime Timestamp { get; set; }
        public string Name { get; set; }
    }
}
