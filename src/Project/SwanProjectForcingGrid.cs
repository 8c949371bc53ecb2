/*
 * Gives typed access to the parameters of an INPGRID line held in a parser passed in by the
 * forcing item. The constructor stores that parser and registers every key the properties use.
 * Values written through the setters therefore land in the shared parser, where any other holder
 * of it sees them. Apart from ComputeType, which is read-only, the properties read and write one
 * key each.
 */
namespace BriraTra.Swip.Swan.Project;

internal class SwanProjectForcingGrid
{
    /// <summary>
    /// This is the caller's parser object itself, so it must not be null: the constructor calls it
    /// immediately.
    /// </summary>
    private readonly SwanProjectCommandLineParser parser = null;
    public SwanProjectForcingGrid(SwanProjectCommandLineParser parser)
    {
        this.parser = parser;
        // Registration happens here rather than lazily, so the getters work right after
        // construction. The nameless SwanGridComputeType and SwanDurationTimeStep entries are
        // looked up by type, and the setter addresses them by the type's full name.
        this.parser.AddParameter<SwanGridComputeType>()
                    .AddParameter<double?>("XPINP")
                    .AddParameter<double?>("YPINP")
                    .AddParameter<double?>("ALPINP")
                    .AddParameter<double?>("MXINP")
                    .AddParameter<double?>("MYINP")
                    .AddParameter<double?>("DXINP")
                    .AddParameter<double?>("DYINP")
                    .AddParameter<double?>("STAGRX")
                    .AddParameter<double?>("STAGRY")
                    .AddParameter<double?>("EXCVAL")
                    .AddParameter<string>("TBEGINP")
                    .AddParameter<int?>("DELTINP")
                    .AddParameter<SwanDurationTimeStep>()
                    .AddParameter<string>("TENDINP");
    }

    public SwanGridComputeType ComputeType
    {
        get => this.parser.GetParameter<SwanGridComputeType>();
    }

    public double? LongitudeGeoLocProblemCoordSys
    {
        get => this.parser.GetParameter<double?>("XPINP");
        set => this.parser.SetParameter("XPINP", value);
    }

    public double? LatitudeGeoLocProblemCoordSys
    {
        get => this.parser.GetParameter<double?>("YPINP");
        set => this.parser.SetParameter("YPINP", value);
    }

    public double? AxisPositiveDirection
    {
        get => this.parser.GetParameter<double?>("ALPINP");
        set => this.parser.SetParameter("ALPINP", value);
    }

    /// <summary>
    /// MXINP and MYINP are stored as double? even though FormatGridLine writes them as counts equal
    /// to columns or rows minus one.
    /// </summary>
    public double? LongitudeNumberMeshes
    {
        get => this.parser.GetParameter<double?>("MXINP");
        set => this.parser.SetParameter("MXINP", value);
    }

    public double? LatitudeNumberMeshes
    {
        get => this.parser.GetParameter<double?>("MYINP");
        set => this.parser.SetParameter("MYINP", value);
    }

    public double? LongitudeMeshesSize
    {
        get => this.parser.GetParameter<double?>("DXINP");
        set => this.parser.SetParameter("DXINP", value);
    }

    public double? LatitudeMeshesSize
    {
        get => this.parser.GetParameter<double?>("DYINP");
        set => this.parser.SetParameter("DYINP", value);
    }

    public double? LongitudeStaggeredDirection
    {
        get => this.parser.GetParameter<double?>("STAGRX");
        set => this.parser.SetParameter("STAGRX", value);
    }

    public double? LatitudeStaggeredDirection
    {
        get => this.parser.GetParameter<double?>("STAGRY");
        set => this.parser.SetParameter("STAGRY", value);
    }

    public double? ExceptionValue
    {
        get => this.parser.GetParameter<double?>("EXCVAL");
        set => this.parser.SetParameter("EXCVAL", value);
    }

    /// <summary>
    /// DELTINP holds only the step value. Its unit is the separate SwanDurationTimeStep entry,
    /// matching the value-then-unit order that FormatGridLine writes.
    /// </summary>
    public SwanDurationTimeStep TimeIntervalDuration
    {
        get => this.parser.GetParameter<SwanDurationTimeStep>();
        set => this.parser.SetParameter(typeof(SwanDurationTimeStep).FullName, value);
    }

    public int? TimeInterval
    {
        get => this.parser.GetParameter<int?>("DELTINP");
        set => this.parser.SetParameter("DELTINP", value);
    }

    /// <summary>
    /// TBEGINP and TENDINP stay as text, in Consts.TimePattern form when FormatGridLine produced
    /// them. They are not converted to DateTime here.
    /// </summary>
    public string StartTime
    {
        get => this.parser.GetParameter<string>("TBEGINP");
        set => this.parser.SetParameter("TBEGINP", value);
    }

    public string EndTime
    {
        get => this.parser.GetParameter<string>("TENDINP");
        set => this.parser.SetParameter("TENDINP", value);
    }

}
