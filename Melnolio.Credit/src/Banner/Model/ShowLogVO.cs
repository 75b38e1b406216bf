/*
 * Carries one banner display record whose start and end times are plain long values, and
 * serializes it under the keys bannerId, stime and etime. The DataMember names and toJSON write
 * the same keys, so both serialization routes produce matching field names.
 */
using System.Json;
using Melnolio.Credit.Common;
using System.Runtime.Serialization;

namespace Melnolio.Credit.Banner.Model
{
    [DataContract()]
    class ShowLogVO
    {
        private string id;

        [DataMember(Name = "bannerId")]
        public string Id { get => id; set => id = value; }

        private long _startTime;

        [DataMember(Name = "stime")]
        public long startTime { get => _startTime; set => _startTime = value; }

        private long _endTime;

        [DataMember(Name = "etime")]
        public long endTime { get => _endTime; set => _endTime = value; }

        /// <summary>
        /// Builds the object by hand with the same three keys the DataMember attributes declare.
        /// </summary>
        public JsonObject toJSON()
        {
            JsonObject jsonObj = new JsonObject();
            jsonObj["bannerId"] = Id;
            jsonObj["stime"] = startTime;
            jsonObj["etime"] = endTime;
            return jsonObj;
        }
    }
}
