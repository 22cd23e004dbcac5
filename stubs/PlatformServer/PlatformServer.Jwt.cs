// Stand-in for the platform server: the token calls (getJwt, refreshJwt) and the check of the
// signature that SystemHelper.getSign puts on a body. Tokens are random strings this server issues
// and remembers with their expiry; getJwt issues a new pair each time (a guest's, or with userId a
// user's after a native login: calls that find the user by token, such as updateExp, find that person or
// manager); refreshJwt renews an access token's life (the client keeps using
// the access token it has after NetRequestHelper.refreshJWT).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public partial class PlatformServer
    {
        class TokenPair
        {
            public string Access, Refresh, DeviceId;
            public DateTime AccessExpires, RefreshExpires;
        }

        readonly List<TokenPair> _tokens = new List<TokenPair>();

        /// <summary>How long an access token is valid after issue or refresh.</summary>
        public TimeSpan AccessTokenLifetime { get; set; } = TimeSpan.FromHours(2);
        /// <summary>How long a refresh token is valid after issue.</summary>
        public TimeSpan RefreshTokenLifetime { get; set; } = TimeSpan.FromDays(7);

        /// <summary>Issues a new access / refresh token pair.</summary>
        public string[] IssueTokens(string deviceId)
        {
            TokenPair t = new TokenPair
            {
                Access = Guid.NewGuid().ToString("N"),
                Refresh = Guid.NewGuid().ToString("N"),
                DeviceId = deviceId,
                AccessExpires = DateTime.UtcNow + AccessTokenLifetime,
                RefreshExpires = DateTime.UtcNow + RefreshTokenLifetime,
            };
            lock (_tokens) _tokens.Add(t);
            return new[] { t.Access, t.Refresh };
        }

        /// <summary>Makes an access token expire now (what the time would do).</summary>
        public void ExpireAccessToken(string access)
        {
            lock (_tokens)
                foreach (TokenPair t in _tokens.Where(t => t.Access == access)) t.AccessExpires = DateTime.UtcNow.AddSeconds(-1);
        }

        public bool CheckAccessToken(string access)
        {
            if (string.IsNullOrEmpty(access)) return false;
            lock (_tokens) return _tokens.Any(t => t.Access == access && t.AccessExpires > DateTime.UtcNow);
        }

        /// <summary>getSign's rule: MD5 (upper-case hex) of "timestamp=..&amp;k=v&amp;..", keys sorted, nulls left out.</summary>
        public static bool CheckSign(JObject body)
        {
            string sign = (string)body?["sign"];
            string timestamp = (string)body?["timestamp"];
            if (string.IsNullOrEmpty(sign) || string.IsNullOrEmpty(timestamp)) return false;
            StringBuilder sb = new StringBuilder("timestamp=" + timestamp + "&");
            foreach (JProperty p in body.Properties().Where(p => p.Name != "sign" && p.Name != "timestamp").OrderBy(p => p.Name))
            {
                if (p.Value.Type != JTokenType.Null) sb.Append(p.Name + "=" + p.Value.ToString() + "&");
            }
            string plain = sb.ToString(0, sb.Length - 1);
            using (MD5 md5 = MD5.Create())
            {
                string hex = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(plain)).Select(b => b.ToString("X2")));
                return hex == sign;
            }
        }

        [Call("getJwt")]
        Reply GetJwt(Call call)
        {
            JObject body = call.Json as JObject;
            if (!CheckSign(body))
                return Reply.Status143("400", "签名错误", null);
            string[] t = IssueTokens((string)body["deviceId"]);
            string userId = (string)body["userId"];
            // A user's pair (MainWindow.ShowMainPanel after a native login) belongs to that person or company manager.
            lock (_people)
                if (_people.Values.Any(p => p.Id == userId) || _companies.Keys.Any(org => ManagerId(org) == userId))
                    lock (_tokenPeople) _tokenPeople[t[0]] = userId;
            return Reply.Status143("200", "成功", new { userType = "", userId = userId ?? "", accessToken = t[0], refreshToken = t[1] });
        }

        /// <summary>The refresh token comes in the refreshToken header (RequestPost) or, alone, in accessToken
        /// (NetRequestHelper.refreshJWT). An unknown or expired one is 402: the client must sign in again.</summary>
        [Call("refreshJwt")]
        Reply RefreshJwt(Call call)
        {
            string refresh = call.Header("refreshToken") ?? call.Header("accessToken");
            TokenPair pair;
            lock (_tokens)
            {
                pair = _tokens.FirstOrDefault(t => !string.IsNullOrEmpty(refresh) && t.Refresh == refresh && t.RefreshExpires > DateTime.UtcNow);
                if (pair != null) pair.AccessExpires = DateTime.UtcNow + AccessTokenLifetime;
            }
            if (pair == null)
                return Reply.Status143("402", "refreshToken无效或已过期，请重新登录", null).WithStatus(402);
            return Reply.Status143("200", "成功", new { userType = "", userId = "", accessToken = pair.Access, refreshToken = pair.Refresh });
        }
    }
}
