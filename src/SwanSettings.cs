/*
 * Receives the "Swan" configuration section through property-name binding, and SwanEnvironment
 * copies each value into its static properties.
 */
namespace BriraTra.Swip.Swan
{
    public class SwanSettings
    {
        public string Path { get; set; }

        public bool RemoteNodeUseSsl { get; set; }

        public string RemoteNodePort { get; set; }

        public string RemoteNodeUserName { get; set; }

        public string RemoteNodePassword { get; set; }
    }
}
