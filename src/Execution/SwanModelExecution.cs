/*
 * Describes one SWAN model run and writes its text outputs into a per-run directory under the data
 * directory. The run summary and the per-domain logs both overwrite any existing file of the same
 * name. Both also need the run directory to exist already.
 */
using System.Text;
using OndeoSystems.Influx;
using OndeoSystems.Influx.Execution;
using System.IO;
using System.Xml.Linq;
using OndeoSystems.Em2s;

namespace BriraTra.Swip.Swan.Execution;

public class SwanModelExecution : ModelExecution<SwanModel>
{
    private const string DirectoryName = "Swan";
    private const string RunInformation = "RunInformation.txt";

    public SwanModelExecution()
        : base(DirectoryName)
    {
    }

    public int JobIdentifier { get; set; }

    public string? ExecutionMachine { get; set; }

    public override string RunDirectory
    {
        get
        {
            // Zero-pads Id to eight digits, so run 42 ends in Swan, the cleaned model name and
            // 00000042.
            return Path.Combine(InfluxEnvironment.DataDirectory, DirectoryName, PathHelper.GetValidStringForFileName(Model.Name), string.Format("{0:00000000}", Id));
        }
    }

    public override void SerializeExtraInformation(XElement element)
    {
        base.SerializeExtraInformation(element);
    }

    public override void DeserializeExtraInformation(XElement element)
    {
        base.DeserializeExtraInformation(element);
    }

    public void SaveRunInformation()
    {
        var builder = new StringBuilder();

        builder.AppendLine("----------- Run information ------------");
        builder.AppendLine($"Run name: {Name}");
        builder.AppendLine($"Run ID: {Id}");
        builder.AppendLine($"Previous run ID: {PreviousRunId}");

        builder.AppendLine("--------------- Times ------------------");
        builder.AppendLine($"Time of forecast: {ForecastTime}");
        // TotalHours can be fractional; a 90-minute hindcast is written as 1.5.
        builder.AppendLine($"Hindcast duration (hours): {Hindcast.TotalHours}");
        builder.AppendLine($"Forecast duration (hours): {Forecast.TotalHours}");

        string content = builder.ToString();

        File.WriteAllText(Path.Combine(RunDirectory, RunInformation), content);
    }

    public void SaveSwanLog(string content, string domainName)
    {
        // Each domain name gets one log per run, and a second save for the same name overwrites
        // the earlier log.
        string filename = $"Swan_{domainName}.log";
        File.WriteAllText(Path.Combine(RunDirectory, filename), content);
    }
}
