/*
 * Represents a FRAME output command describing a rectangular output area: origin, x-axis
 * direction, side lengths and mesh counts. Each of these is exposed as a property backed by a
 * named parser parameter. The command is parsed from a line or built from values. GetContent
 * returns the parsed content unless GridName is set; in that case, it rebuilds the line from the
 * current property values.
 */
namespace BriraTra.Swip.Swan.Project;

internal class SwanProjectFileFrameParameters : SwanProjectFileItem
{
    public SwanProjectFileFrameParameters(string line) : base(line)
    {
    }

    public SwanProjectFileFrameParameters(string gridName, double? originX, double? originY, double? directionAxisX, double? lengthX, double? lengthY, double? numberMeshesLongitude, double? numberMeshesLatitude)
        : base(FormatLine(gridName, originX, originY, directionAxisX, lengthX, lengthY, numberMeshesLongitude, numberMeshesLatitude)) => this.GridName = gridName;

    public double? OriginX
    {
        get => this.Parser.GetParameter<double?>("XPFR");

        set => this.Parser.SetParameter("XPFR", value);
    }

    public double? OriginY
    {
        get => this.Parser.GetParameter<double?>("YPFR");

        set => this.Parser.SetParameter("YPFR", value);
    }

    public int? DirectionAxisX
    {
        get => this.Parser.GetParameter<int?>("ALPFR");

        set => this.Parser.SetParameter("ALPFR", value);
    }

    public double? LengthX
    {
        get => this.Parser.GetParameter<double?>("XLENFR");

        set => this.Parser.SetParameter("XLENFR", value);
    }

    public double? LengthY
    {
        get => this.Parser.GetParameter<double?>("YLENFR");

        set => this.Parser.SetParameter("YLENFR", value);
    }

    public int? NumberMeshesLongitude
    {
        get => this.Parser.GetParameter<int?>("MXFR");

        set => this.Parser.SetParameter("MXFR", value);
    }

    public int? NumberMeshesLatitude
    {
        get => this.Parser.GetParameter<int?>("MYFR");

        set => this.Parser.SetParameter("MYFR", value);
    }

    public string? GridName { get; set; }

    public override string[] GetContent()
    {
        string content = this.Parser.Content;
        if (!string.IsNullOrWhiteSpace(this.GridName))
        {
            content = $"FRAME '{this.GridName}' XPFR={this.OriginX} YPFR={this.OriginY} ALPFR={this.DirectionAxisX} XLENFR={this.LengthX} YLENFR={this.LengthY} MXFR={this.NumberMeshesLongitude} MYFR={this.NumberMeshesLatitude}";
        }

        return [content];
    }

    /// <summary>
    /// All seven parameters are registered as strings, while the property getters request them as
    /// nullable numbers.
    /// </summary>
    protected override void RegisterParameters() => this
        .Parser.AddParameter<string>("XPFR")
        .AddParameter<string>("YPFR")
        .AddParameter<string>("ALPFR")
        .AddParameter<string>("XLENFR")
        .AddParameter<string>("YLENFR")
        .AddParameter<string>("MXFR")
        .AddParameter<string>("MYFR");

    /// <summary>
    /// Invariant formatting keeps a decimal point whatever the culture, and null values become
    /// empty. For grid G, origin 0,0, direction 0, lengths 1000 and 500, and meshes 100 and 50, the
    /// line is FRAME 'G' XPFR=0 YPFR=0 ALPFR=0 XLENFR=1000 YLENFR=500 MXFR=100 MYFR=50.
    /// </summary>
    private static string FormatLine(string gridName, double? originX, double? originY, double? directionAxisX, double? lengthX, double? lengthY, double? numberMeshesLongitude, double? numberMeshesLatitude) =>
        FormattableString.Invariant($"FRAME '{gridName}' XPFR={originX} YPFR={originY} ALPFR={directionAxisX} XLENFR={lengthX} YLENFR={lengthY} MXFR={numberMeshesLongitude} MYFR={numberMeshesLatitude}");
}
