using Newtonsoft.Json;

namespace Clients.MineTra.Models.Response
{
    /// <summary>
    /// Модель ответа о статусе точки
    /// </summary>
    public class StatusData
    {
        /// <summary>
        /// Id - хост
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Количество минут до возобновления отправки заказов на время приостановления
        /// </summary>
        [JsonProperty("paused_for")]
        public int PausedFor { get; set; }

        /// <summary>
        /// Количество минут до возобновления фиксированного времени доставки
        /// </summary>
        [JsonProperty("boosted_for")]
        public int BoostedFor { get; set; }
    }
}
