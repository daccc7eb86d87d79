/*
 * Identifies a game by its GUID or, failing that, by a positive DealsID. Equality and hashing both
 * put the GUID first and the DealsID second. An ID with neither value set is never equal to
 * anything, not even to itself.
 */
using System;

namespace MelraZo.Interfaces.Games.Models
{
    public class GameID
    {
        /// <summary>
        /// Gets or sets the game GUID.
        /// </summary>
        public Guid GameGUID { get; set; }

        /// <summary>
        /// Gets or sets the deals ID.
        /// </summary>
        public ulong DealsID { get; set; }



        #region override

        public override bool Equals(object obj)
        {
            GameID otherID = obj as GameID;

            if (otherID == null)
            {
                return false;
            }

            // GUIDs decide only when both are set. If they differ, the result is false even when
            // the DealsIDs match.
            if(this.GameGUID!=Guid.Empty&&otherID.GameGUID!=Guid.Empty)
            {
                return this.GameGUID == otherID.GameGUID;
            }

            // For example, an empty GUID with DealsID 5 equals GUID g with DealsID 5, because the
            // GUID check is skipped.
            if(this.DealsID>0&&otherID.DealsID>0)
            {
                return this.DealsID ==otherID.DealsID;
            }

            return false;
        }

        /// <summary>
        /// Falls back to the reference hash when the ID has neither a GUID nor a positive DealsID.
        /// </summary>
        public override int GetHashCode()
        {
            //优先使用 游戏的GameGUID 进行比较
            //没有GameGUID 我们考虑用 DealsID进行比较（万一有些游戏没有GameGuid）
            if(this.GameGUID!=Guid.Empty)
            {
                return this.GameGUID.GetHashCode();
            }

            if(this.DealsID>0)
            {
                return this.DealsID.GetHashCode();
            }

            return base.GetHashCode();
        }


        #endregion


        #region Operator

        /// <summary>
        /// Two nulls are equal and a single null is unequal. Otherwise the result comes from
        /// Equals, which Game's own == relies on.
        /// </summary>
        public static bool operator ==(GameID first, GameID second)
        {
            if (object.ReferenceEquals(first, null) && object.ReferenceEquals(second, null))
            {
                return true;
            }
            else if (object.ReferenceEquals(first, null) || object.ReferenceEquals(second, null))
            {
                return false;
            }           

            return first.Equals(second);
        }

        public static bool operator !=(GameID first, GameID second)
        {
            return !(first == second);
        }


        #endregion
    }
}
