/*
 * Reads and changes a point's status through the injected control client. GetStatus calls the
 * client once and turns the reply into a status and a minute count. A non-OK HTTP code or any
 * exception gives Unconfigured with 0 minutes. SetStatus maps a wanted status to at most one
 * client call. A move to Normal also needs the caller's current status to choose between ending a
 * boost and resuming from a pause.
 */
using RestSharp;

using System;
using System.Net;

using Serilog;

using Plugin.App.Enums;
using Plugin.App.Interfaces;

using Clients.MineTra.Models.Response;
using Clients.MineTra.Interfaces;


namespace Plugin.App.Services
{
    public sealed class ControlService : IControlService
    {
        private readonly IControlClient _controlClient;
        private readonly ILogger _logger;

        public ControlService(
                IControlClient controlClient,
                ILogger logger)
        {
            _controlClient = controlClient;
            _logger = logger;
        }

        public (PointStatus point, int minutes) GetStatus()
        {
            try
            {
                var response = _controlClient.GetStatus();

                // Any non-OK code, including other 2xx codes, is treated the same as having no
                // configured point.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return (PointStatus.Unconfigured, 0);
                }

                // Pause is checked before boost, so a reply with both counters positive reports
                // Stopped. For example, PausedFor 30 and BoostedFor 90 gives (Stopped, 30).
                if (response.Data?.PausedFor > 0)
                {
                    _logger.Information("Point status: stop for {minutes} min.", response.Data.PausedFor);

                    return (PointStatus.Stopped, response.Data.PausedFor);
                }

                if (response.Data?.BoostedFor > 0)
                {
                    _logger.Information("Point status: boost for {minutes} min.", response.Data.BoostedFor);

                    return (PointStatus.Boosted, response.Data.BoostedFor);
                }

                _logger.Information("Point status: normal", response.Data.BoostedFor);

                return (PointStatus.Normal, 0);
            }
            catch (Exception ex)
            {
                // Any client failure is logged and mapped to Unconfigured, so callers never see an
                // exception from here.
                _logger.Information(ex, "Не удалось получить статус точки: {ErrorMessage}", ex.Message);

                return (PointStatus.Unconfigured, 0);
            }
        }

        /// <summary>
        /// Boosted and Stopped pass minutes on to the client. Normal ignores minutes and makes no
        /// call when currentStatus is Normal, the default. Unconfigured as the wanted status also
        /// makes no call.
        /// </summary>
        public void SetStatus(PointStatus desiredStatus, int minutes, PointStatus currentStatus = PointStatus.Normal)
        {
            if (desiredStatus == PointStatus.Boosted)
            {
                SetBoost(minutes);
            }

            else if (desiredStatus == PointStatus.Stopped)
            {
                SetPause(minutes);
            }

            else if (desiredStatus == PointStatus.Normal && currentStatus == PointStatus.Boosted)
            {
                SetUnBoost();
            }

            else if (desiredStatus == PointStatus.Normal && currentStatus == PointStatus.Stopped)
            {
                SetResume();
            }
        }

        private void SetBoost(int minutes)
        {
            _controlClient.Boost(minutes);
        }

        private void SetUnBoost()
        {
            _controlClient.UnBoost();
        }

        private void SetPause(int minutes)
        {
            _controlClient.Pause(minutes);
        }

        private void SetResume()
        {
            _controlClient.Resume();
        }
    }
}
