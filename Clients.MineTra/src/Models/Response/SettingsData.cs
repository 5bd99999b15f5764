using Newtonsoft.Json;

namespace Clients.MineTra.Models.Response
{
    public class SettingsData
    {
        /// <summary>
        /// Хост
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Состояние обновления номенклатуры плагином
        /// </summary>
        [JsonProperty("update_menu_enabled")]
        public bool UpdateMenuEnabled { get; set; }
    }
}
