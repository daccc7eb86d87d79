/*
 * Account model holding the ID, two tokens, the account name, online state and profile.
 * IsTokenAvailable treats a blank token or IxtelinUser.OFFLINE_TOKEN, compared ignoring case, as
 * unusable. ToString masks the middle of the account and both tokens with asterisks before
 * formatting them.
 */
using Ixtelin.AccountManager;
using System;
using System.Text;

namespace MelraZo.Interfaces.Account.Model
{
    public class User
    {
        /// <summary>
        /// Account的唯一id
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Token是否可用
        /// </summary>
        public bool IsTokenAvailable
        {
            get
            {
                // Example: a token "abc" gives true, while null, "  " or OFFLINE_TOKEN in any
                // letter case give false.
                return !String.IsNullOrWhiteSpace(Token) && !String.Equals(Token, IxtelinUser.OFFLINE_TOKEN, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// AccessToken
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// 账号的用户名
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// Online状态
        /// </summary>
        public UserOnlineStates OnlineState { get; set; }

        /// <summary>
        /// 资料信息
        /// </summary>
        public UserProfile Profile { get; set; }

        public override string ToString()
        {
            //隐藏账号
            var sbAccount = new StringBuilder();
            var account = this.Account;
            if (!string.IsNullOrEmpty(account))
            {
                for (int i = 0; i < account.Length; i++)
                {
                    // Keeps the first two and last five characters. For example, "abcdefghij"
                    // (length 10) masks i = 2..4 and prints "ab***fghij". Any account of seven
                    // characters or fewer is printed unmasked, since no index is both above 1 and
                    // below length - 5.
                    if (i > 1 && i < account.Length - 5)//保留前两个和后5个
                    {
                        sbAccount.Append("*");
                    }
                    else
                    {
                        sbAccount.Append(account[i]);
                    }
                }
            }
            var sbToken = new StringBuilder();
            var token = this.Token;
            if (!string.IsNullOrEmpty(token))
            {
                for (int i = 0; i < token.Length; i++)
                {
                    // Keeps the first three and last three characters. For example, a 10-character
                    // token masks i = 3..6 and prints "abc****hij". Tokens of six characters or
                    // fewer are printed unmasked.
                    if (i > 2 && i < token.Length - 3)//保留前三个和后三个
                    {
                        sbToken.Append("*");
                    }
                    else
                    {
                        sbToken.Append(token[i]);
                    }
                }
            }

            var sbAccessToken = new StringBuilder();
            var accessToken = this.AccessToken;
            if (!string.IsNullOrEmpty(accessToken))
            {
                for (int i = 0; i < accessToken.Length; i++)
                {
                    // Uses the same three-and-three rule as Token, so short access tokens are also
                    // printed whole.
                    if (i > 2 && i < accessToken.Length - 3)//保留前三个和后三个
                    {
                        sbAccessToken.Append("*");
                    }
                    else
                    {
                        sbAccessToken.Append(accessToken[i]);
                    }
                }
            }

            // ID and OnlineState are printed unmasked and Profile is left out. A null or empty
            // account or token prints as an empty string.
            return string.Format("{{ID:{0}, Account:{1}, Token:{2}, AccessToken:{3}, OnlineState:{4}}}"
                , ID, sbAccount, sbToken, sbAccessToken, OnlineState);
        }
    }
}
