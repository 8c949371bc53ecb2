/*
 * Describes a computational grid built from two lines, whose values are read through two inherited
 * parsers, GridParser and Parser. Each property maps to one keyword or enum type registered in
 * RegisterGridParameters or RegisterParameters. Setters change what getters return but not the
 * text GetContent emits, which is each parser's original content. The second word of OriginalLine
 * decides which read-parser keywords exist. The constructor separately takes FileName from the
 * quoted span of readLine.
 */
using System.Text.RegularExpressions;
namespace BriraTra.Swip.Swan.Project;
internal class SwanProjectComputeGrid : SwanProjectFileItemWithGrid
{
    public SwanProjectComputeGrid(string gridLine, string readLine)
        : base(gridLine, readLine)
    {
       // Runs only when a quote appears after the first character. The greedy pattern spans from
       // the first quote to the last, so 'a.dat' 'b.dat' yields a.dat' 'b.dat, while
       // 'grids/bot.dat' gives FileName bot.dat. Without a quote, FileName stays null.
       if(readLine.IndexOf("'") > 0)
        {
            Regex seriesRegex = new Regex("'(?<series>.+)'");
            var seriesMatch = seriesRegex.Match(readLine);
            var seriesFile = new FileInfo(seriesMatch.Groups["series"].Value);
            FileName = seriesFile.Name;
        }
    }
    public SwanProjectComputeGrid Grid { get; set; }
    public string FileName { get; private set; }
    /// <summary>
    /// Enum values are looked up under the type's full name, and the getter returns default(T) when
    /// no enum member was stored.
    /// </summary>
    public SwanGridComputeType ComputeType => GridParser.GetParameter<SwanGridComputeType>();
    public SwanGridSpectralOption SpectralOption => GridParser.GetParameter<SwanGridSpectralOption>();
    public double? LatitudeGeoLocProblemCoordSys
    {
        // Keywords must already be registered by RegisterGridParameters, or get and set throw
        // KeyNotFoundException.
        get => GridParser.GetParameter<double?>(name: "YPC");
        set => GridParser.SetParameter(name: "YPC", value: value);
    }
    public double? LongitudeGeoLocProblemCoordSys
    {
        get => GridParser.GetParameter<double?>(name: "XPC");
        set => GridParser.SetParameter(name: "XPC", value: value);
    }
    public double? AxisGeoLocProblemCoordSys
    {
        get => GridParser.GetParameter<double?>(name: "ALPC");
        set => GridParser.SetParameter(name: "ALPC", value: value);
    }
    public double? LongitudeLength
    {
        get => GridParser.GetParameter<double?>(name: "XLENC");
        set => GridParser.SetParameter(name: "XLENC", value: value);
    }
    public double? LatitudeLength
    {
        get => GridParser.GetParameter<double?>(name: "YLENC");
        set => GridParser.SetParameter(name: "YLENC", value: value);
    }
    /// <summary>
    /// These counts use int.Parse, so a token such as MXC=10.0 throws FormatException during
    /// registration.
    /// </summary>
    public int? LongitudeMeshes
    {
        get => GridParser.GetParameter<int?>(name: "MXC");
        set => GridParser.SetParameter(name: "MXC", value: value);
    }
    public int? LatitudeMeshes
    {
        get => GridParser.GetParameter<int?>(name: "MYC");
        set => GridParser.SetParameter(name: "MYC", value: value);
    }
    public double? LongitudeExceptionValue
    {
        get => GridParser.GetParameter<double?>(name: "XEXC");
        set => GridParser.SetParameter(name: "XEXC", value: value);
    }
    public double? LatitudeExceptionValue
    {
        get => GridParser.GetParameter<double?>(name: "YEXC");
        set => GridParser.SetParameter(name: "YEXC", value: value);
    }
    public double? DirectionRight
    {
        get => GridParser.GetParameter<double?>(name: "DIR1");
        set => GridParser.SetParameter(name: "DIR1", value: value);
    }
    public double? DirectionLeft
    {
        get => GridParser.GetParameter<double?>(name: "DIR2");
        set => GridParser.SetParameter(name: "DIR2", value: value);
    }
    public double? NumberMeshes
    {
        get => GridParser.GetParameter<double?>(name: "MDC");
        set => GridParser.SetParameter(name: "MDC", value: value);
    }
    public double? LowestDiscreteFrequency
    {
        get => GridParser.GetParameter<double?>(name: "FLOW");
        set => GridParser.SetParameter(name: "FLOW", value: value);
    }
    public double? HighestDiscreteFrequency
    {
        get => GridParser.GetParameter<double?>(name: "FHIGH");
        set => GridParser.SetParameter(name: "FHIGH", value: value);
    }
    public double? LessNumberFrequencies
    {
        get => GridParser.GetParameter<double?>(name: "MSC");
        set => GridParser.SetParameter(name: "MSC", value: value);
    }
    /// <summary>
    /// Registered only when the second word of OriginalLine does not start with UNSTRUC. Otherwise
    /// this property, the other header counts, IDFM and FormatDatasReader all throw
    /// KeyNotFoundException.
    /// </summary>
    public int? PrescribeOrderFile
    {
        get => Parser.GetParameter<int?>(name: "IDLA");
        set => Parser.SetParameter(name: "IDLA", value: value);
    }
    public int? NumberHeaderLines
    {
        get => Parser.GetParameter<int?>(name: "NHEDF");
        set => Parser.SetParameter(name: "NHEDF", value: value);
    }
    public int? NumberHeaderLinesTimeStep
    {
        get => Parser.GetParameter<int?>(name: "NHEDT");
        set => Parser.SetParameter(name: "NHEDT", value: value);
    }
    public int? NumberHeaderLinesVector
    {
        get => Parser.GetParameter<int?>(name: "NHEDVEC");
        set => Parser.SetParameter(name: "NHEDVEC", value: value);
    }
    public SwanGridFormatDatasReader FormatDatasReader => Parser.GetParameter<SwanGridFormatDatasReader>();
    public int? SpecifiedFormatNumber
    {
        get => Parser.GetParameter<int?>(name: "IDFM");
        set => Parser.SetParameter(name: "IDFM", value: value);
    }
    /// <summary>
    /// Registered only in the UNSTRUC branch and read as the token after the keyword, with quotes
    /// trimmed; in the other branch, get and set throw KeyNotFoundException.
    /// </summary>
    public string NecessaryInfoFileFort
    {
        get => Parser.GetParameter<string>(name: "ADCIRC");
        set => Parser.SetParameter(name: "ADCIRC", value: value);
    }
    public string NecessaryInfoTriangle
    {
        get => Parser.GetParameter<string>(name: "TRIA");
        set => Parser.SetParameter(name: "TRIA", value: value);
    }
    public string NecessaryInfoEasyMesh
    {
        get => Parser.GetParameter<string>(name: "EASY");
        set => Parser.SetParameter(name: "EASY", value: value);
    }
    /// <summary>
    /// ReadType is registered in both branches of RegisterParameters.
    /// </summary>
    public SwanReadGridTypes ReadType => Parser.GetParameter<SwanReadGridTypes>();

    /// <summary>
    /// Only a REG compute type emits the grid parser's content alone; any other type also emits the
    /// read parser's content.
    /// </summary>
    public override string[] GetContent() => ComputeType == SwanGridComputeType.REG ? new[] { GridParser.Content } : new[] { GridParser.Content, Parser.Content };

    protected override void RegisterParameters()
    {
        // Split keeps empty entries, so with two spaces after the first word, element 1 is empty
        // and the else branch runs. A line with no space throws IndexOutOfRangeException.
        if (OriginalLine.Split(' ')[1]
            .StartsWith("UNSTRUC", StringComparison.InvariantCultureIgnoreCase))
        {
            Parser.AddParameter<SwanReadGridTypes>().AddParameter<SwanGridGeneratorUnstruct>()
                .AddParameterFollowedByValue<string>(name: "ADCIRC")
                .AddParameterFollowedByValue<string>(name: "TRIA")
                .AddParameterFollowedByValue<string>(name: "EASY");
        }
        else
        {
            Parser.AddParameter<int?>(name: "IDLA")
                  .AddParameter<int?>(name: "NHEDF")
                .AddParameter<int?>(name: "NHEDT")
                .AddParameter<int?>(name: "NHEDVEC")
                .AddParameter<SwanGridFormatDatasReader>()
                .AddParameter<int?>(name: "IDFM")
                .AddParameter<SwanReadGridTypes>();
        }
    }

    protected override void RegisterGridParameters()
    {
        // Each call reads its value from GridParser's tokens at once, and a repeated keyword would
        // throw on Dictionary.Add.
        GridParser.AddParameter<SwanGridComputeType>()
            .AddParameter<double?>(name: "XPC")
            .AddParameter<double?>(name: "YPC")
            .AddParameter<double?>(name: "ALPC")
            .AddParameter<double?>(name: "XLENC")
            .AddParameter<double?>(name: "YLENC")
            .AddParameter<int?>(name: "MXC")
            .AddParameter<int?>(name: "MYC")
            .AddParameter<double?>(name: "XEXC")
            .AddParameter<double?>(name: "YEXC")
            .AddParameter<SwanGridSpectralOption>()
            .AddParameter<double?>(name: "DIR1")
            .AddParameter<double?>(name: "DIR2")
            .AddParameter<double?>(name: "MDC")
            .AddParameter<double?>(name: "FLOW")
            .AddParameter<double?>(name: "FHIGH")
            .AddParameter<double?>(name: "MSC");
    }
}
