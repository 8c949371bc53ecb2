
/*
 * Represents a BLOCK output command, either parsed from an existing line or built from a grid
 * name, output type, start time and step. Its parameters are read and written through the parser.
 * GetContent rebuilds the full command when GridName is set and otherwise returns the parser's
 * content. SwanProjectFile uses OutputType to build its QUANTITY line.
 */
namespace BriraTra.Swip.Swan.Project;

internal class SwanProjectFileBlockParameters : SwanProjectFileItem
{
    public SwanProjectFileBlockParameters(string line) : base(line)
    {
    }

    public SwanProjectFileBlockParameters(string gridName, SwanOutputType outputType, DateTime startTime, TimeSpan timestep) : base(FormatLine(gridName, outputType, startTime, timestep)) => this.GridName = gridName;

    public string? BeginTime
    {
        get => this.Parser.GetParameter<string>("TBEGBLK");

        set => this.Parser.SetParameter("TBEGBLK", value);
    }

    public SwanDurationTimeStep TimeIntervalDuration
    {
        get => this.Parser.GetParameter<SwanDurationTimeStep>();

        // Parameters registered by type are keyed by the type's full name.
        set => this.Parser.SetParameter(typeof(SwanDurationTimeStep).FullName!, value);
    }

    public int? TimeInterval
    {
        get => this.Parser.GetParameter<int?>("DELTBLK");

        set => this.Parser.SetParameter("DELTBLK", value);
    }

    public string? GridName { get; set; }

    public SwanOutputType OutputType
    {
        get => this.Parser.GetParameter<SwanOutputType>();

        set => this.Parser.SetParameter(typeof(SwanOutputType).FullName!, value);
    }

    public override string[] GetContent()
    {
        string content = this.Parser.Content;
        if (!string.IsNullOrWhiteSpace(this.GridName))
        {
            string path = string.Format("{0}/Output_{1}", "outputs", this.OutputType.ToString());
            // Needs DELTBLK, since TimeInterval.Value throws when it is null. The output path is
            // outputs/Output_ followed by the output type name.
            content = $"BLOCK '{this.GridName}' NOHEADER '{path}' LAY IDLA=3 {this.OutputType.ToString()} OUTPUT TBEGBLK={this.BeginTime} DELTBLK={this.TimeInterval.Value} {this.TimeIntervalDuration}";
        }

        return [content];
    }

    protected override void RegisterParameters() => this
        .Parser.AddParameter<SwanOutputType>()
        .AddParameter<string>("TBEGBLK")
        .AddParameter<int?>("DELTBLK")
        .AddParameter<SwanDurationTimeStep>();

    /// <summary>
    /// SwanTimeSpan supplies the step value and unit; the start time is formatted with
    /// Consts.TimePattern.
    /// </summary>
    private static string FormatLine(string gridName, SwanOutputType outputType, DateTime startTime, TimeSpan timestep)
    {
        string path = string.Format("{0}/Output_{1}", "outputs", outputType.ToString());
        SwanTimeSpan timeStep = new(timestep);

        return $"BLOCK '{gridName}' NOHEADER '{path}' LAY IDLA=3 {outputType.ToString()} OUTPUT TBEGBLK={startTime.ToString(Consts.TimePattern)} DELTBLK={timeStep.Value} {timeStep.Unit}";
    }
}
