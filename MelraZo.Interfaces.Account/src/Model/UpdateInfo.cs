using System;

namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// Description of an available update, published through IxtelinUpdateAvailableEvent.
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// 名称
        /// </summary>
        private string _name;
        /// <summary>
        /// 版本
        /// </summary>
        private Version _version;
        /// <summary>
        /// 大小
        /// </summary>
        private long _size;

        /// <summary>
        /// 更新内容
        ///</summary>
        private string _description;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        /// <summary>
        /// 版本
        /// </summary>
        public Version Version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
            }
        }
        /// <summary>
        /// 大小
        /// </summary>
        public long Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }

        /// <summary>
        /// 更新内容
        ///</summary>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public override string ToString()
        {
            // Size is divided by 1024 twice, so 5242880 bytes prints as 5M. Braces are doubled to
            // escape them in the format string.
            return String.Format("{{Name={0}, Version={1}, Size={2}M, Description={3}}}", _name, _version, _size/1024.0/1024.0, _description);
        }
    }
}
