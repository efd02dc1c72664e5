/*
 * JSON-mapped check sheet item. The watcher keys it by id, not by chkSheetId, and uses name as its
 * title.
 */
using Newtonsoft.Json;

namespace Vallerio.SpaceMaker.Authoring
{
    public class CheckSheetResponseItem : ICheckSheetIdentity
    {
        [JsonProperty("id")] public long id;
        [JsonProperty("chkSheetId")] public long? chkSheetId;
        [JsonProperty("name")] public string name;
        [JsonProperty("chkMethodDesc")] public string chkMethodDesc;
        [JsonProperty("isActive")] public bool isActive;

        public long GetIdentity()
        {
            return this.id;
        }

        public string GetTitle()
        {
            return this.name;
        }
    }
}
