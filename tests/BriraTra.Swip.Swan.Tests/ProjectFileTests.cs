/*
 * Checks SwanProjectFile's round trip of a SWAN command file. Reading joins continued commands
 * into typed fields. Save rewrites the file, splits long lines and rebuilds the forcing, output,
 * compute and init lines from the objects set on the file. Also covers the keyword parser,
 * conversion between TimeSpan and SWAN duration units, and how SwanProject loads nested domain
 * folders. Read writes the given lines to INPUT in a temporary folder for each test and parses
 * them, and Dispose deletes that folder.
 */
using System.Globalization;
using BriraTra.Swip.Swan.Project;
using OndeoSystems.Influx.Spatial;
using Xunit;

namespace BriraTra.Swip.Swan.Tests;

/// <summary>
/// Reading and rewriting SWAN's command file INPUT, its fields and its durations.
/// </summary>
public sealed class ProjectFileTests : IDisposable
{
    /// <summary>
    /// The hour is 03, so rewritten times show a non-zero hour, as in 030000 in the expected lines.
    /// </summary>
    private static readonly DateTime Start = new DateTime(2026, 1, 2, 3, 0, 0);

    private readonly string folder = Directory.CreateTempSubdirectory("swan-input").FullName;

    public void Dispose() => Directory.Delete(this.folder, true);

    [Fact]
    public void ReadJoinsContinuationLinesAndSaveSplitsLongLines()
    {
        // Forty 4-digit numbers make a POINTS command of 199 characters, too long for one saved
        // line.
        var points = "POINTS 'P' " + string.Join(" ", Enumerable.Range(1000, 40));
        var file = this.Read(
            "CGRID REGULAR XPC=100 YPC=200 ALPC=0 &",
            "XLENC=50 YLENC=20 MXC=5 MYC=2 CIRCLE MDC=36 FLOW=0.05 FHIGH=1 MSC=24",
            points,
            "INIT DEFAULT",
            "COMPUTE NONSTAT TBEGC=20260102.000000 DELTC=10 MIN TENDC=20260102.120000");
        // The two physical lines joined by & are read as one CGRID command.
        Assert.Equal((100.0, 200.0, 50.0, 20.0, 5, 2), (file.ComputeGrid.LongitudeGeoLocProblemCoordSys, file.ComputeGrid.LatitudeGeoLocProblemCoordSys, file.ComputeGrid.LongitudeLength, file.ComputeGrid.LatitudeLength, file.ComputeGrid.LongitudeMeshes, file.ComputeGrid.LatitudeMeshes));

        file.Save();

        var lines = File.ReadAllLines(this.InputPath);
        // The joined CGRID command fits, so Save writes it on one line.
        Assert.Equal("CGRID REGULAR XPC=100 YPC=200 ALPC=0 XLENC=50 YLENC=20 MXC=5 MYC=2 CIRCLE MDC=36 FLOW=0.05 FHIGH=1 MSC=24", lines[0]);
        // The long command is split with a trailing &, and no saved line exceeds 119 characters.
        Assert.True(lines[1].EndsWith('&') && lines.All(l => l.Length <= 119));
        // Stripping the & marks and concatenating the pieces must give back the original command.
        Assert.Equal(points, string.Concat(lines.Skip(1).TakeWhile(l => !l.StartsWith("INIT")).Select(l => l.TrimEnd('&'))).Trim());

        // Quoted values with spaces are kept whole, once.
        var table = "TABLE 'NEST POINTS' HEADER 'OUTPUTS/NEST TABLE.TAB' XP YP DEP HS HSWELL DIR PDIR TDIR TM01 RTP TM02 FSPR DSPR VEL WIND OUTPUT";
        this.Read(table, "COMPUTE NONSTAT TBEGC=20260102.000000 DELTC=10 MIN TENDC=20260102.120000").Save();
        // The quoted header and file name contain spaces, and each must come back whole and only
        // once.
        Assert.Equal(table, string.Concat(File.ReadAllLines(this.InputPath).SkipLast(1).Select(l => l.TrimEnd('&'))).Trim());

        // A command continued with an underscore.
        Assert.Equal("270", this.Read("WIND 10 _", "270").ForcedWindDirection);
    }

    [Fact]
    public void ReadTakesTheWindAndTheFilesOfAnUnstructuredGrid()
    {
        var file = this.Read("CGRID UNSTRUCTURED CIRCLE MDC=36 FLOW=0.05 FHIGH=1 MSC=24", "READGRID UNSTRUCTURED TRIANGLE 'inputs/mesh'", "WIND 10 270");

        Assert.Equal(("10", "270"), (file.ForcedWindVelocity, file.ForcedWindDirection));
        // The triangle mesh path is read in upper case; the Easymesh and fort file fields stay
        // null.
        Assert.Equal(("INPUTS/MESH", null, null), (file.ComputeGrid.NecessaryInfoTriangle, file.ComputeGrid.NecessaryInfoEasyMesh, file.ComputeGrid.NecessaryInfoFileFort));
        // ADCIRC given without a file name leaves the fort file null.
        Assert.Null(this.Read("CGRID UNSTRUCTURED CIRCLE MDC=36", "READGRID UNSTRUCTURED ADCIRC").ComputeGrid.NecessaryInfoFileFort);
    }

    [Fact]
    public void NewItemsWriteTheirFileAndInvariantNumbers()
    {
        var bound = new SwanProjectBoundParameters("BOUNDSPEC SIDE WEST CCW CONSTANT FILE 'inputs/TPAR_W.DAT' 1", "inputs/TPAR_W.DAT", "inputs/TPAR1.dat");
        // The item replaces its file argument with the new name and keeps the rest of the command.
        Assert.Equal(["BOUNDSPEC SIDE WEST CCW CONSTANT FILE 'inputs/TPAR1.dat' 1"], bound.GetContent());

        var culture = CultureInfo.CurrentCulture;
        // The culture is switched to one with a comma decimal separator, to show that numbers are
        // still written with a point; finally restores the old culture.
        CultureInfo.CurrentCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator = ",";
        try
        {
            // The arguments map in order to XPFR, YPFR, ALPFR, XLENFR, YLENFR, MXFR and MYFR.
            var frame = new SwanProjectFileFrameParameters("F", 0.5, 1.5, 0, 1000.5, 20, 3, 2);
            Assert.Equal("FRAME 'F' XPFR=0.5 YPFR=1.5 ALPFR=0 XLENFR=1000.5 YLENFR=20 MXFR=3 MYFR=2", frame.OriginalLine);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void SaveRewritesQuantityBlocksComputesAndForcings()
    {
        var file = this.Read(
            "INPGRID BOTTOM REGULAR XPINP=0 YPINP=0 ALPINP=0 MXINP=1 MYINP=1 DXINP=10 DYINP=10",
            "READINP BOTTOM FAC=1 'inputs/BATHY.BOT' IDLA=3 NHEDF=0 FREE",
            "INIT DEFAULT",
            "QUANTITY HS EXCV=-99 FMIN=0.03",
            "BLOCK 'COMPGRID' NOHEADER 'outputs/old' LAY IDLA=3 DIR OUTPUT TBEGBLK=20260101.000000 DELTBLK=1 HR",
            "COMPUTE NONSTAT TBEGC=20260101.000000 DELTC=10 MIN TENDC=20260101.120000",
            "STOP");
        var grid = new RectangularRegularySpacedSpatialGrid { Columns = 2, Rows = 2, HorizontalFirstPoint = -1, VerticalFirstPoint = -2, HorizontalIncrement = 12, VerticalIncrement = 12 };
        // Water-level forcing over six hours, with a six-hour step.
        file.WaterLevel = new SwanProjectForcing(grid, Start, Start.AddHours(6), TimeSpan.FromHours(6), "inputs/W.wlev", SwanGridInputType.WLEV);
        file.Block.Clear();
        file.Block.Add(new SwanProjectFileBlockParameters("COMPGRID", SwanOutputType.HS, Start, TimeSpan.FromMinutes(30)));
        file.Block.Add(new SwanProjectFileBlockParameters("COMPGRID", SwanOutputType.FOR, Start, TimeSpan.FromMinutes(30)));
        file.ComputeElements.Clear();
        file.ComputeElements.Add(new SwanProjectFileCompute(Start, Start.AddHours(6), TimeSpan.FromMinutes(10)) { CreateHotFile = true });

        file.Save();

        // The bathymetry path is upper-cased. The WLEV grid takes MXINP = Columns − 1 = 1, origin
        // (-1, -2) and step 12, and is split at the line limit. INIT DEFAULT becomes DEF, and
        // QUANTITY gains FOR and EXCV=-999. Each block gets an Output_ file named by its type,
        // starting at Start every 30 MIN. COMPUTE takes the new times, and CreateHotFile adds the
        // HOTFILE line before STOP.
        Assert.Equal(
            [
                "INPGRID BOTTOM REGULAR XPINP=0 YPINP=0 ALPINP=0 MXINP=1 MYINP=1 DXINP=10 DYINP=10",
                "READINP BOTTOM FAC=1 'INPUTS/BATHY.BOT' IDLA=3 NHEDF=0 FREE",
                "INPGRID WLEV REG XPINP=-1 YPINP=-2 ALPINP=0 MXINP=1 MYINP=1 DXINP=12 DYINP=12 NONSTAT TBEGINP=20260102.030000 &",
                "DELTINP=6 HR TENDINP=20260102.090000 ",
                "READ WLEV FAC=1. SERIES 'inputs/W.wlev' IDLA=3 NHEDF=0 NHEDT=0 FREE",
                "INIT DEF",
                "QUANTITY HS FOR EXCV=-999 FMIN=0.03",
                "BLOCK 'COMPGRID' NOHEADER 'outputs/Output_HS' LAY IDLA=3 HS OUTPUT TBEGBLK=20260102.030000 DELTBLK=30 MIN",
                "BLOCK 'COMPGRID' NOHEADER 'outputs/Output_FOR' LAY IDLA=3 FOR OUTPUT TBEGBLK=20260102.030000 DELTBLK=30 MIN",
                "COMPUTE NONSTAT TBEGC=20260102.030000 DELTC=10 MIN TENDC=20260102.090000",
                "HOTFILE 'outputs/HotFile' UNF",
                "STOP",
            ],
            File.ReadAllLines(this.InputPath));
    }

    [Fact]
    public void InitLineKeepsAReadHotStartAndTakesTheOneSet()
    {
        // A hot start read from the file is kept, with its path in upper case as read.
        var file = this.Read("INIT HOTSTART 'inputs/previous' UNF", "COMPUTE NONSTAT TBEGC=20260101.000000 DELTC=1 HR TENDC=20260101.120000");
        Assert.True(file.IsHotstart);
        file.Save();
        Assert.Equal("INIT HOTSTART 'INPUTS/PREVIOUS' UNF", File.ReadAllLines(this.InputPath)[0]);

        file = this.Read("INIT ZERO", "COMPUTE NONSTAT TBEGC=20260101.000000 DELTC=1 HR TENDC=20260101.120000");
        Assert.False(file.IsHotstart);
        // SetHotFile turns a non-hotstart INIT into a HOTSTART of the given path, kept in its own
        // case.
        file.SetHotFile("inputs/HotFile");
        file.Save();
        Assert.Equal("INIT HOTSTART 'inputs/HotFile' UNF", File.ReadAllLines(this.InputPath)[0]);
    }

    [Fact]
    public void ParserReadsKeywordValuesAndEnumKeywordsAndRejectsMalformedFields()
    {
        // Typed parameters read KEY=value. Enum parameters match bare keywords, CURVILINEAR as
        // CURV and CIRCLE as CIR.
        var parser = new SwanProjectCommandLineParser("CGRID CURVILINEAR XPC=1.5 MXC=3 NAME=A CIRCLE")
            .AddParameter<double?>("XPC").AddParameter<int?>("MXC").AddParameter<string>("NAME").AddParameter<int?>("MYC")
            .AddParameter<SwanGridComputeType>().AddParameter<SwanGridSpectralOption>();

        // A key that is absent from the line reads as null.
        Assert.Equal((1.5, 3, "A", null), (parser.GetParameter<double?>("XPC"), parser.GetParameter<int?>("MXC"), parser.GetParameter<string>("NAME"), parser.GetParameter<int?>("MYC")));
        Assert.Equal((SwanGridComputeType.CURV, SwanGridSpectralOption.CIR), (parser.GetParameter<SwanGridComputeType>(), parser.GetParameter<SwanGridSpectralOption>()));
        parser.SetParameter("MXC", 7);
        Assert.Equal(7, parser.GetParameter<int?>("MXC"));

        // A field with two = signs is rejected, and bool? is not a supported parameter type.
        Assert.Throws<InvalidOperationException>(() => new SwanProjectCommandLineParser("CGRID XPC=1=2").AddParameter<double?>("XPC"));
        Assert.Throws<NotSupportedException>(() => new SwanProjectCommandLineParser("SET INRHOG=1").AddParameter<bool?>("INRHOG"));
    }

    [Fact]
    public void TimeSpanTakesTheSmallestUnitThatHoldsIt()
    {
        // The unit is the largest one in which the span is a whole number: 90 s is 1.5 min, so it
        // stays SEC; 90 min is 1.5 h, so it stays MIN; and 26 h is not a whole number of days.
        Assert.Equal((90.0, SwanDurationTimeStep.SEC), Of(TimeSpan.FromSeconds(90)));
        Assert.Equal((90.0, SwanDurationTimeStep.MIN), Of(TimeSpan.FromMinutes(90)));
        Assert.Equal((26.0, SwanDurationTimeStep.HR), Of(TimeSpan.FromHours(26)));
        Assert.Equal((2.0, SwanDurationTimeStep.DAY), Of(TimeSpan.FromDays(2)));
        // Converting back multiplies by the unit, so 45 MIN is 45 minutes.
        Assert.Equal(TimeSpan.FromMinutes(45), new SwanTimeSpan(45, SwanDurationTimeStep.MIN).ToTimeSpan());

        static (double, SwanDurationTimeStep) Of(TimeSpan span) => (new SwanTimeSpan(span).Value, new SwanTimeSpan(span).Unit);
    }

    [Fact]
    public void ProjectLoadsNestedDomainsParentFirstAndNeedsAnInput()
    {
        var project = new SwanProject(SwanPlatform.SampleFolder);
        // Domains are listed parent first, with paths relative to the project folder.
        Assert.Equal(["Main", Path.Combine("Main", "Nested")], project.AllDomains.Select(d => d.DomainRelativePath));
        Assert.Same(project.RootDomain, Assert.Single(project.RootDomain.ChildrenDomains).ParentDomain);
        // GridFile is a full path, while BathymetryFile is only a file name.
        Assert.Equal((Path.Combine(SwanPlatform.SampleFolder, "Main", "inputs", "GRID.GRD"), "BATHY.BOT"), (project.RootDomain.GridFile, project.RootDomain.BathymetryFile));
        // The nested domain's GridFile is its bathymetry file.
        Assert.Equal(Path.Combine(SwanPlatform.SampleFolder, "Main", "Nested", "inputs", "BATHY.BOT"), project.AllDomains[1].GridFile);

        Directory.CreateDirectory(Path.Combine(this.folder, "Main"));
        // A domain folder without an INPUT file is rejected.
        Assert.Throws<NotSupportedException>(() => new SwanProject(this.folder));
    }

    private string InputPath => Path.Combine(this.folder, "INPUT");

    /// <summary>
    /// Each call overwrites the previous INPUT before parsing it.
    /// </summary>
    private SwanProjectFile Read(params string[] lines)
    {
        File.WriteAllLines(this.InputPath, lines);
        return new SwanProjectFile(this.InputPath);
    }
}
