/*
 * Holds process-wide Swan settings taken from the "Swan" configuration section: the solver
 * executable path and the remote node connection values. InitializeEnvironment must run before the
 * properties are read, since they hold default values until then. GetModelDirectoryModel builds a
 * per-model folder path under the Influx data directory.
 */
using Microsoft.Extensions.Configuration;
using OndeoSystems.Influx;
using System.IO;

namespace BriraTra.Swip.Swan;

internal static class SwanEnvironment
{
    public static string SwanExe { get; private set; }

    public static bool RemoteNodeUseSsl { get; internal set; }

    public static string RemoteNodePort { get; private set; }

    public static string RemoteNodeUserName { get; private set; }

    public static string RemoteNodePassword { get; private set; }

    public static void InitializeEnvironment(IConfiguration configuration)
    {
        var section = configuration.GetSection("Swan");
        // Binds the section's keys onto SwanSettings by property name.
        var settings = section.Get<SwanSettings>();

        SwanEnvironment.SwanExe = settings.Path;
        SwanEnvironment.RemoteNodeUseSsl = settings.RemoteNodeUseSsl;
        SwanEnvironment.RemoteNodeUserName = settings.RemoteNodeUserName;
        SwanEnvironment.RemoteNodePort = settings.RemoteNodePort;
        SwanEnvironment.RemoteNodePassword = settings.RemoteNodePassword;

        // A relative path is resolved against the executing directory, e.g. "swan/swan.exe"
        // becomes that folder plus "swan/swan.exe"; a rooted path is kept as configured.
        if (!Path.IsPathRooted(SwanEnvironment.SwanExe)) {
            SwanEnvironment.SwanExe = Path.Combine(
                InfluxEnvironment.ExecutingDirectory,
                SwanEnvironment.SwanExe
                );
        }

        // The check runs on the resolved path, so a missing executable stops initialization with
        // the full path in the exception.
        if (!File.Exists(SwanEnvironment.SwanExe)) {
            throw new System.IO.FileNotFoundException(SwanEnvironment.SwanExe);
        }
    }

    /// <summary>
    /// Returns DataDirectory/Swan/&lt;model name made file-name safe&gt;/_Model.
    /// </summary>
    public static string GetModelDirectoryModel(string modelName)
    {
        return System.IO.Path.Combine(
            InfluxEnvironment.DataDirectory,
            "Swan",
            PathHelper.GetValidStringForFileName(modelName),
            "_Model");
    }
}
