using Plugin.Sdk.Interfaces;

namespace Plugin.App.Services
{
    public sealed class GeneralConstantsService : IGeneralConstantsService
    {
        public const int PluginLicense = 21016318;
        public const string Version = "0.5.13";

        public int PluginLicenseModuleId => PluginLicense;

        public string IikoUserPin => "<user-pin>";

        public string ReleaseVersion => Version;

        public string SentryDsn => "https://<sentry-key>@sentry.example/78";

        public string ElkUrl => "https://elk.example";

        public string ProjectName => "iiko-braleria-kitchen";

        public string ReleaseType
        {
            get
            {
#if DEBUG
                return "dev";
#else
               return "prod";
#endif
            }
        }
    }
}
