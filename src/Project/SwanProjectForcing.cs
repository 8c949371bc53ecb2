/*
 * Represents a time-varying forcing input as a pair of lines: an INPGRID line that gives the grid
 * and timing, and a READ line that names the series file. One constructor parses existing lines
 * and keeps only the file name part of the quoted series path. The other constructor formats both
 * lines from a spatial grid, a time range, a step, a file and an input type. Read-line keys are
 * registered on Parser, and grid-line keys reach GridParser through Grid. GetContent returns the
 * two stored lines, grid line first.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using OndeoSystems.Em2s;
using OndeoSystems.Influx.Spatial;

namespace BriraTra.Swip.Swan.Project;

internal class SwanProjectForcing : SwanProjectFileItemWithGrid
{
    public string SeriesFileName { get; set; }

    public SwanProjectForcing(string gridLine, string readLine) : base(gridLine, readLine)
    {
        // Looks for a series path only when a quote appears after the first character. The greedy
        // pattern takes everything between the first and last quote.
        if (readLine.IndexOf("'") > 0)
        {
            var seriesRegex = new Regex("'(?<series>.+)'");
            var seriesFile = new FileInfo(seriesRegex.Match(readLine).Groups["series"].Value);
            SeriesFileName = seriesFile.Name;
        }
    }

    public SwanProjectForcing(SpatialGrid grid, DateTime startTime, DateTime endTime, TimeSpan timespan, string filename, SwanGridInputType inputType) : base(FormatGridLine(grid, startTime, endTime, timespan, inputType), FormatReadLine(filename, inputType))
    {
        // The READ line receives filename exactly as passed, while SeriesFileName keeps only its
        // last path segment.
        SeriesFileName = new FileInfo(filename).Name;
    }

    internal SwanProjectForcingGrid Grid { get; private set; }

    #region Parameters

    public SwanGridInputType GridInputType
    {
        get => Parser.GetParameter<SwanGridInputType>();
        set => Parser.SetParameter(typeof(SwanGridInputType).FullName, value);
    }

    public int? PrescribeOrderFile
    {
        get => Parser.GetParameter<int?>("IDLA");
        set => Parser.SetParameter("IDLA", value);
    }

    public int? NumberHeaderLines
    {
        get => Parser.GetParameter<int?>("NHEDF");
        set => Parser.SetParameter("NHEDF", value);
    }

    public int? NumberHeaderLinesTimeStep
    {
        get => Parser.GetParameter<int?>("NHEDT");
        set => Parser.SetParameter("NHEDT", value);
    }

    public int? NumberHeaderLinesVector
    {
        get => Parser.GetParameter<int?>("NHEDVEC");
        set => Parser.SetParameter("NHEDVEC", value);
    }

    public SwanGridFormatDatasReader FormatDatasReader
    {
        get => Parser.GetParameter<SwanGridFormatDatasReader>();
        set => Parser.SetParameter(typeof(SwanGridFormatDatasReader).FullName, value);
    }

    public int? SpecifiedFormatNumber
    {
        get => Parser.GetParameter<int?>("IDFM");
        set => Parser.SetParameter("IDFM", value);
    }

    public string NecessaryInfoFileFort
    {
        get => Parser.GetParameter<string>("ADCIRC");
        set => Parser.SetParameter("ADCIRC", value);
    }

    public string NecessaryInfoTriangle
    {
        get => Parser.GetParameter<string>("TRIA");
        set => Parser.SetParameter("TRIA", value);
    }

    public string NecessaryInfoEasyMesh
    {
        get => Parser.GetParameter<string>("EASY");
        set => Parser.SetParameter("EASY", value);
    }

    #endregion Parameters

    #region Lines

    public override string[] GetContent()
    {
        return new string[] { OriginalGridLine, OriginalLine };
    }

    protected override void RegisterParameters()
    {
        Parser.AddParameter<SwanGridInputType>()
              .AddParameter<int?>("IDLA")
              .AddParameter<int?>("NHEDF")
              .AddParameter<int?>("NHEDT")
              .AddParameter<int?>("NHEDVEC")
              .AddParameter<SwanGridFormatDatasReader>()
              .AddParameter<int?>("IDFM")
              .AddParameter<string>("ADCIRC")
              .AddParameter<string>("TRIA")
              .AddParameter<string>("EASY");
    }

    protected override void RegisterGridParameters()
    {
        // Grid reads and writes the INPGRID keys through GridParser, and it registers those keys
        // when it is created.
        Grid = new SwanProjectForcingGrid(GridParser);
    }

    #endregion Lines

    #region Formatting

    private static string FormatGridLine(SpatialGrid grid, DateTime startTime, DateTime endTime, TimeSpan timespan, SwanGridInputType inputType)
    {
        var result = "INPGRID {0}"; // {0} -> input type
        var duration = new SwanTimeSpan(timespan);

        // Sets spatial grid
        if (grid is RectangularRegularySpacedSpatialGrid regularyGrid)
        {
            // Only regular rectangular grids are supported; any other grid throws
            // NotImplementedException. MXINP and MYINP are mesh counts, one less than the point
            // counts, so a grid of 10 columns by 5 rows writes MXINP=9 MYINP=4. Invariant culture
            // keeps a dot as the decimal separator, so an increment of 0.5 never becomes 0,5. The
            // rotation ALPINP is fixed at 0.
            result += " REG XPINP={1} YPINP={2} ALPINP=0 MXINP={3} MYINP={4} DXINP={5} DYINP={6}";
            result = string.Format(CultureInfo.InvariantCulture, result, inputType.ToString(),
            regularyGrid.HorizontalFirstPoint, regularyGrid.VerticalFirstPoint,
            grid.Columns - 1, grid.Rows - 1, regularyGrid.HorizontalIncrement.ToString(CultureInfo.InvariantCulture),
            regularyGrid.VerticalIncrement.ToString(CultureInfo.InvariantCulture));
        }
        else
        {
            throw new NotImplementedException("Not correct grid format.");
        }

        // Sets time
        var timeLine = string.Format(" NONSTAT TBEGINP={0} DELTINP={1} {2} TENDINP={3}",
                                     startTime.ToString(Consts.TimePattern),
                                     duration.Value,
                                     duration.Unit,
                                     endTime.ToString(Consts.TimePattern));
        // Appends the NONSTAT part. Start and end times use Consts.TimePattern, and the step is
        // written as the value and unit that SwanTimeSpan derives from timespan.
        return result + timeLine;
    }

    private static string FormatReadLine(string filename, SwanGridInputType inputType)
    {
        // FAC=1., IDLA=3, NHEDF=0 and NHEDT=0 are fixed. Only WLEV and WI are accepted, with WI
        // adding NHEDVEC=0 before FREE; any other input type throws NotImplementedException. For
        // WLEV and wl.txt the result is READ WLEV FAC=1. SERIES 'wl.txt' IDLA=3 NHEDF=0 NHEDT=0
        // FREE.
        var result = "READ {0} FAC=1. SERIES '{1}' IDLA=3 NHEDF=0 NHEDT=0";
        switch (inputType)
        {
            case SwanGridInputType.WLEV:
                result += " FREE";
                break;

            case SwanGridInputType.WI:
                result += " NHEDVEC=0 FREE";
                break;

            default:
                throw new NotImplementedException();
        }
        return string.Format(result, inputType.ToString(), filename);
    }
    #endregion Formatting
}
