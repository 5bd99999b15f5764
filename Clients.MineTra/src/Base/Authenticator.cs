/*
 * Attaches the configured token to each outgoing RestSharp request as the Authorization header.
 * The token is taken from the shared config when each request is sent. Errors are logged and never
 * thrown, so the request goes out without the header.
 */
using System;
using System.Threading.Tasks;
using Clients.MineTra.Models;
using RestSharp;
using RestSharp.Authenticators;
using Serilog;

namespace Clients.MineTra.Base
{
    /// <inheritdoc cref="IAuthenticator"/>
    public class Authenticator : IAuthenticator
    {
        private const string AuthHeaderName = "Authorization";

        private readonly ILogger _logger;
        private readonly MineTraConfig _config;
        
        public Authenticator(MineTraConfig config, ILogger logger)
        {
            _logger = logger;
            _config = config;
        }

        public ValueTask Authenticate(RestClient client, RestRequest request)
        {
            // With no client or request there is nothing to authenticate, so it returns a
            // completed ValueTask without touching headers.
            if (client == null || request == null)
                return default;

            try
            {
                // The token is sent exactly as configured, with no scheme prefix. Updating instead
                // of adding keeps a single Authorization header if one is already present.
                request.AddOrUpdateHeader(AuthHeaderName, _config.Token);
                return default;
            }
            catch (Exception ex)
            {
                // The failure is swallowed, so sending continues unauthenticated.
                _logger.Error(ex, ex.Message);
                return default;
            }
        }
    }
}
