/*
 * Result code and description from a server reply. It can be read as a data contract or built from
 * a JsonObject through Parse.
 */
using System.Json;
using System.Runtime.Serialization;

namespace Melnolio.Credit.Web
{
    /// <summary>
    /// 服务器返回的结果代码及描述
    /// </summary>
    [DataContract]
    public class OptCode
    {
        /// <summary>
        /// 结果代码
        /// </summary>
        [DataMember]
        public int Code { get; set; }

        /// <summary>
        /// 结果描述
        /// </summary>
        [DataMember]
        public string Desc { get; set; }

        public static OptCode Parse(JsonObject json)
        {
            OptCode optCode = new OptCode();
            // Parse needs both code and desc. A missing key or a null json throws, which
            // Req_Active catches and reports as Failed.
            optCode.Code = (int)json["code"];
            optCode.Desc = (string)json["desc"];
            return optCode;
        }
    }
}
