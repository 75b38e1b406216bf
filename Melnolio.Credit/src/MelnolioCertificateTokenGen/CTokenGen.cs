/*
 * Keeps one shared generator that stores the app id, secret and device id passed to start. Each
 * token method hands its own arguments to Digest, which places them between the stored values and
 * hashes the joined text. start has to run first; until then the three fields are null, which
 * StringBuilder treats as empty. The stored values are shared, so callers that switch identities
 * from several threads must keep start and the token call together under one lock.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Melnolio.Credit.MelnolioCertificateTokenGen
{
    /// <summary>
    /// 令牌生成器: each token is the lower-case hex MD5 of "appId|deviceId|parameters...|appSecret",
    /// the parameters being the ones that call covers, so a server that knows the secret can check it.
    /// </summary>
    public class CTokenGen
    {
        /// <summary>
        /// Created once when the type is initialised; every caller gets this object and therefore
        /// the same stored app, secret and device values.
        /// </summary>
        private static readonly CTokenGen instance = new CTokenGen();

        private string appId;
        private string appSecret;
        private string deviceId;

        public static CTokenGen getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Overwrites all three values, so the most recent call decides every later token.
        /// </summary>
        public void start(string appId, string appSecret, string deviceId)
        {
            this.appId = appId;
            this.appSecret = appSecret;
            this.deviceId = deviceId;
        }

        public string getActiveToken(string sysVer)
        {
            return Digest(sysVer);
        }

        public string getQueryScoreCodeToken()
        {
            return Digest();
        }

        public string getGetFormsToken(string model, int adcount, int width, int height)
        {
            return Digest(model, adcount, width, height);
        }

        public string getShowBannerToken(string model)
        {
            return Digest(model);
        }

        public string getAwardScoreCodeToken(int points)
        {
            return Digest(points);
        }

        public string getQueryAppListCodeToken(string sysVer)
        {
            // Takes the same input as getActiveToken, so both give equal tokens for an equal
            // sysVer.
            return Digest(sysVer);
        }

        private string Digest(params object[] values)
        {
            StringBuilder text = new StringBuilder(appId).Append('|').Append(deviceId);
            foreach (object value in values)
            {
                // The invariant culture keeps number formatting independent of the machine, and a
                // null value adds an empty field. With appId a, deviceId d, sysVer null and secret
                // s, the hashed text is "a|d||s".
                text.Append('|').Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            text.Append('|').Append(appSecret);
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text.ToString())));
        }
    }
}
