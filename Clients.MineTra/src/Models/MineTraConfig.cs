namespace Clients.MineTra.Models
{
    /// <summary>
    /// Конфигурация для MineTra
    /// </summary>
    public class MineTraConfig
    {
        /// <summary>
        /// Сервер
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// Токен
        /// </summary>
        public string Token { get; set; }
    }
}
