
/*
 * Represents a COMPUTE command for a nonstationary run, parsed from a line or built from start,
 * end and step. It can be followed by a HOTFILE line. GetContent writes the COMPUTE NONSTAT form
 * from the four parsed parameters, so the item returns one or two lines depending on
 * CreateHotFile.
 */
namespace BriraTra.Swip.Swan.Project;

internal class SwanProjectFileCompute : SwanProjectFileItem
{
    public SwanProjectFileCompute(string line) : base(line)
    {
    }

    public SwanProjectFileCompute(DateTime startTime, DateTime endTime, TimeSpan timespan) : base(FormatLine(startTime, endTime, timespan))
    {
    }

    public string? StartTimeCompute
    {
        get => this.Parser.GetParameter<string>("TBEGC");

        set => this.Parser.SetParameter("TBEGC", value);
    }

    public string? EndTimeCompute
    {
        get => this.Parser.GetParameter<string>("TENDC");

        set => this.Parser.SetParameter("TENDC", value);
    }

    public SwanDurationTimeStep TimeIntervalDuration
    {
        get => this.Parser.GetParameter<SwanDurationTimeStep>();

        set => this.Parser.SetParameter(typeof(SwanDurationTimeStep).FullName!, value);
    }

    public int? TimeInterval
    {
        get => this.Parser.GetParameter<int?>("DELTC");

        set => this.Parser.SetParameter("DELTC", value);
    }

    public bool CreateHotFile { get; set; }

    public override string[] GetContent()
    {
        // TimeInterval!.Value throws when DELTC is missing.
        string command = $"COMPUTE NONSTAT TBEGC={this.StartTimeCompute} DELTC={this.TimeInterval!.Value} {this.TimeIntervalDuration} TENDC={this.EndTimeCompute}";
        List<string> content = [command];

        // The extra line makes GetContent return two lines; SwanProjectFile drops HOTFILE lines on
        // reading, so this is the one that gets saved.
        if (this.CreateHotFile)
        {
            // Path.Combine inserts the platform's directory separator.
            string hotFilePath = Path.Combine("outputs", "HotFile");
            string hotfile = $"HOTFILE '{hotFilePath}' {SwanGridFormatDatasReader.UNF}";
            content.Add(hotfile);
        }

        return content.ToArray();
    }

    protected override void RegisterParameters() => this
        .Parser.AddParameter<string>("TBEGC")
        .AddParameter<int?>("DELTC")
        .AddParameter<SwanDurationTimeStep>()
        .AddParameter<string>("TENDC");

    private static string FormatLine(DateTime startTime, DateTime endTime, TimeSpan timespan)
    {
        SwanTimeSpan timeStep = new(timespan);
        return $"COMPUTE NONSTAT TBEGC={startTime.ToString(Consts.TimePattern)} DELTC={timeStep.Value} {timeStep.Unit} TENDC={endTime.ToString(Consts.TimePattern)}";
    }
}
