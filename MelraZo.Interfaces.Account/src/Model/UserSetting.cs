/*
 * One setting value addressed by folder and name. Each typed constructor builds a fresh header and
 * fills exactly one of the four value properties, leaving the others null. The parameterless
 * constructor leaves Header null. No constructor sets Encoding, so it stays at Text, the enum's
 * zero value, and the header Timestamp stays at the DateTime default.
 */
namespace MelraZo.Interfaces.Account.Model
{
    public class UserSetting
    {
        public UserSetting()
        {
        }

        public UserSetting(string folder, string name, bool value)
        {
            this.Header = new UserSettingHeader { Folder = folder, Name = name };
            this.BoolValue = value;
        }

        public UserSetting(string folder, string name, int value)
        {
            this.Header = new UserSettingHeader { Folder = folder, Name = name };
            this.IntValue = value;
        }

        public UserSetting(string folder, string name, string value)
        {
            this.Header = new UserSettingHeader { Folder = folder, Name = name };
            this.StringValue = value;
        }

        public UserSetting(string folder, string name, byte[] value)
        {
            this.Header = new UserSettingHeader { Folder = folder, Name = name };
            this.BytesValue = value;
        }

        public UserSettingHeader Header { get; set; }
        public UserSettingEncoding Encoding { get; set; }
        public byte[] BytesValue { get; set; }
        public bool? BoolValue { get; set; }
        public int? IntValue { get; set; }
        public string StringValue { get; set; }
    }
}
