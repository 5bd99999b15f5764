using System;
using System.Threading;
using RestSharp;
using Serilog;

namespace Clients.General.Extensions
{
    /// <summary>
    /// Выполнение запросов RestClient с логированием запроса и его результата
    /// </summary>
    public static class RestClientExtensions
    {
        /// <summary>
        /// Выполнить запрос и вернуть ответ в том виде, в каком его отдал RestSharp
        /// </summary>
        public static RestResponse Execute(this RestClient client, RestRequest request, ILogger logger)
        {
            LogRequest(client, request, logger);
            return LogResponse(client.Execute(request), logger);
        }

        /// <summary>
        /// Выполнить запрос и вернуть ответ с десериализованными данными
        /// </summary>
        public static RestResponse<T> Execute<T>(this RestClient client, RestRequest request, ILogger logger)
        {
            LogRequest(client, request, logger);
            return LogResponse(client.Execute<T>(request), logger);
        }

        /// <summary>
        /// Выполнить запрос до attempts раз с паузой в seconds секунд, пока ответ неуспешен; исключений не бросает
        /// </summary>
        public static RestResponse SafeExecute(this RestClient client, RestRequest request, ILogger logger,
            int attempts, int seconds)
        {
            RestResponse response = null;

            for (var attempt = 1; attempt <= attempts; attempt++)
            {
                try
                {
                    response = client.Execute(request, logger);

                    if (response.IsSuccessful)
                        return response;
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Attempt {Attempt} of {Resource} failed: {ErrorMessage}",
                        attempt, request.Resource, ex.Message);
                }

                if (attempt < attempts)
                    Thread.Sleep(TimeSpan.FromSeconds(seconds));
            }

            return response;
        }

        private static void LogRequest(RestClient client, RestRequest request, ILogger logger)
        {
            logger.Information("Request {Method} {Uri}", request.Method, client.BuildUri(request));
        }

        private static T LogResponse<T>(T response, ILogger logger) where T : RestResponse
        {
            if (response.IsSuccessful)
                logger.Information("Response {StatusCode} from {Resource}", response.StatusCode,
                    response.Request?.Resource);
            else
                logger.Warning("Response {StatusCode} from {Resource}: {ErrorMessage}", response.StatusCode,
                    response.Request?.Resource, response.ErrorMessage);

            return response;
        }
    }
}
