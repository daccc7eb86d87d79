/*
 * Tray game entry whose EntryID is fixed at construction and read-only, while Name, Image and an
 * untyped State stay changeable. The constants CoverWith and CoverHeight give a 99 by 55 cover
 * size.
 */
using System;
using System.Drawing;

namespace MelraZo.Interfaces.Account.Model
{
    public class SystrayGame
    {
        /// <summary>
        /// 封面宽度
        /// </summary>
        public const int CoverWith = 99;

        /// <summary>
        /// 封面高度
        /// </summary>
        public const int CoverHeight = 55;

        private Guid _entryID;
        private String _name;
        private Bitmap _image;
        /// <summary>
        /// State is an untyped slot, so consumers must cast it back to whatever type they stored.
        /// </summary>
        private object _state;

        /// <summary>
        /// This is the only constructor, so every instance has an entry ID. IsGameInSystray and
        /// ModifyGameCover take an entryID Guid of the same kind.
        /// </summary>
        public SystrayGame(Guid entryID)
        {
            _entryID = entryID;
        }

        /// <summary>
        /// 绑定到游戏库里面的ID
        /// </summary>
        public Guid EntryID
        {
            get
            {
                return _entryID;
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public String Name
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
        /// 图片
        /// </summary>
        public Bitmap Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
            }
        }

        /// <summary>
        /// 状态
        /// </summary>
        public object State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }
    }
}
