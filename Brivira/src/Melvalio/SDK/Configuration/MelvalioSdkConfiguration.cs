using FenviTra.Shared.Service;

namespace Melvalio.SDK.Configuration
{
    public enum MelvalioEnvironment
    {
        /// <summary>The Melvalio API at FENVITRA_SERVER_URL + "/melvalio".</summary>
        Production
    }

    public static class MelvalioSdkConfiguration
    {
        public static MelvalioEnvironment Environment { get; private set; }

        public static string ClientId { get; private set; }

        /// <summary>When on, each call's method, path and status are written to the trace.</summary>
        public static bool LoggingOn { get; private set; }

        public static string BaseUrl => ServiceApiBase.PortalURL + "/melvalio";

        public static void Configure(MelvalioEnvironment env, string clientId, bool loggingOn)
        {
            Environment = env;
            ClientId = clientId;
            LoggingOn = loggingOn;
        }
    }
}
