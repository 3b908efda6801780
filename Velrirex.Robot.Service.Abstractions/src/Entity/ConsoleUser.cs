/*
 * Stores a console login: endpoints, account, profile, tokens with their lifetime, and a property
 * map. IsTokenValid checks the token's lifetime against local time. CombineProperties merges extra
 * keys without regard to case. ToHistoryUser produces the smaller HistoryConsoleUser record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrirex.Robot.Service.Abstractions.Entity
{
    public class ConsoleUser
    {
        public string Id { get; set; } = System.Guid.NewGuid().ToString();

        public string UserId { get; set; }

        public string ApiUrl { get; set; }

        public string AuthenticationUrl { get; set; }

        public string Account { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string Email { get; set; }

        public string PhoneNumber { get; set; }

        public string AvatarUrl { get; set; }

        public string Token { get; set; }
        public string RefreshToken { get; set; }

        public DateTime AcquireTime { get; set; }

        public int TokenExpireIn { get; set; }

        public bool IsThirdLogin { get; set; }

        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();

        public bool IsTokenValid()
        {
            // Treats the token as expired 300 seconds early. For example, a token acquired at
            // 10:00:00 with TokenExpireIn 3600 is valid up to 10:55:00, and any TokenExpireIn
            // below 300 makes it invalid at once. AcquireTime must be local time, since it is
            // compared with DateTime.Now.
            return DateTime.Now <= AcquireTime.AddSeconds(TokenExpireIn - 300);
        }

        /// <summary>
        /// 合并特殊字段，合并时也不区分大小写
        /// </summary>
        public void CombineProperties(Dictionary<string, string> properties)
        {
            if (properties == null)
                return;

            foreach (var kv in properties)
            {
                // An existing key that matches regardless of case keeps its spelling and gets the
                // new value, while an unmatched key is stored lower-cased. For example,
                // {"Tenant":"a"} merged with {"TENANT":"b","Region":"x"} gives
                // {"Tenant":"b","region":"x"}.
                var matches = Properties.Where(p => string.Equals(kv.Key, p.Key, StringComparison.OrdinalIgnoreCase));
                if (matches.Any())
                {
                    Properties[matches.First().Key] = kv.Value;
                }
                else
                {
                    Properties[kv.Key.ToLower()] = kv.Value;
                }
            }
        }

        /// <summary>
        /// 转换为历史上用的用户
        /// </summary>
        public HistoryConsoleUser ToHistoryUser()
        {
            // Properties is shared by reference, not copied, so later changes show in both
            // objects. LoginTime stays at its default.
            return new HistoryConsoleUser()
            {
                Id = Id,
                Account = Account,
                ApiUrl = ApiUrl,
                AuthenticationUrl = AuthenticationUrl,
                Password = Password,
                Properties = Properties,
                UserId = UserId
            };
        }
    }

    public class HistoryConsoleUser
    {
        public string Id { get; set; } = System.Guid.NewGuid().ToString();

        public string UserId { get; set; }

        public string ApiUrl { get; set; }

        public string AuthenticationUrl { get; set; }

        public string Account { get; set; }

        public string Password { get; set; }

        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
        public DateTime LoginTime { get; set; }
    }
}
