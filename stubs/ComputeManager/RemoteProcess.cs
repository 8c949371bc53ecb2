// Stand-in for the compute manager client (OndeoSystems.ComputeManager.Client). The compute manager is a server that
// starts programs on calculation nodes; here this machine is the node: the program of the executable profile runs
// as a local process in the working folder, and the connection URL is never called.
namespace OndeoSystems.ComputeManager.Client
{
    using System.Diagnostics;
    using System.Text;

    /// <summary>Where and what to run.</summary>
    public class RemoteProcessInformation(string computer, string executableProfileName, string workingDirectory)
    {
        public string Computer { get; } = computer;

        public string ExecutableProfileName { get; } = executableProfileName;

        public string WorkingDirectory { get; } = workingDirectory;

        public TimeSpan MaxExecutingDelay { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }

    public class RemoteJobStatus
    {
        public int Id { get; init; }

        public string Name { get; init; }
    }

    /// <summary>A job started through the compute manager.</summary>
    public class RemoteProcess(RemoteProcessInformation information) : IDisposable
    {
        private static int lastJobId;
        private readonly StringBuilder output = new();
        private Process process;
        private DateTime started;

        public static string ConnectionUrlTemplate { get; set; }

        /// <summary>Gets the executable profiles, set by the host: profile name to program (the empty name is the default profile).</summary>
        public static Dictionary<string, string> ExecutableProfiles { get; } = [];

        public bool HasExited
        {
            get
            {
                if (!this.process.HasExited && DateTime.UtcNow - this.started > information.MaxExecutingDelay)
                {
                    this.StopRemoteExecution();
                }

                return this.process.HasExited;
            }
        }

        public double PercentProgress => this.process.HasExited ? 100 : 0;

        public RemoteJobStatus StartRemoteExecution(string jobName, string description, string owner)
        {
            var startInfo = new ProcessStartInfo(ExecutableProfiles[information.ExecutableProfileName ?? string.Empty])
            {
                WorkingDirectory = information.WorkingDirectory,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };

            this.process = new Process { StartInfo = startInfo };
            this.process.OutputDataReceived += (_, e) => this.Append(e.Data);
            this.process.ErrorDataReceived += (_, e) => this.Append(e.Data);
            this.process.Start();
            this.started = DateTime.UtcNow;
            this.process.BeginOutputReadLine();
            this.process.BeginErrorReadLine();
            return new RemoteJobStatus { Id = Interlocked.Increment(ref lastJobId), Name = jobName };
        }

        public string GetOutput()
        {
            this.process.WaitForExit();
            lock (this.output)
            {
                return this.output.ToString();
            }
        }

        public void StopRemoteExecution() => this.process.Kill(true);

        public void Dispose() => this.process?.Dispose();

        private void Append(string line)
        {
            if (line != null)
            {
                lock (this.output)
                {
                    this.output.AppendLine(line);
                }
            }
        }
    }
}
