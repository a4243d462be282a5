// Stand-in for Plugin.Connectivity (Xam.Plugin.Connectivity): whether the device is online.
// Connected unless a test sets IsConnected to false.
namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; set; }
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public static class CrossConnectivity
    {
        class Connectivity : IConnectivity
        {
            public bool IsConnected { get; set; } = true;
        }

        public static IConnectivity Current { get; } = new Connectivity();
    }
}
