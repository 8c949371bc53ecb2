/*
 * Checks how compute grids are built from CGRID and READGRID command pairs, and how SWAN block
 * output files are read onto a regular platform grid. Regular grids come from the command alone.
 * Curvilinear and unstructured grids read coordinate or mesh files, and an unstructured domain has
 * no rectangular platform grid. The output tests share one compute cell from Reader and a 3 by 3
 * target grid from TargetGrid, whose cell centres fall on that cell's corners, edges and middle.
 */
using BriraTra.Swip.Swan.Execution;
using BriraTra.Swip.Swan.Project;
using OndeoSystems.Influx.Spatial;
using Xunit;

namespace BriraTra.Swip.Swan.Tests;

/// <summary>
/// SWAN's compute grids and the reading of SWAN's block outputs onto the platform's grids.
/// </summary>
public sealed class GridTests : IDisposable
{
    /// <summary>
    /// Time of the first output step; the reader adds one hour for each later step.
    /// </summary>
    private static readonly DateTime Start = new DateTime(2026, 1, 1);

    /// <summary>
    /// Each test gets its own temporary folder, which Dispose deletes with its contents.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("swan-grid").FullName;

    public void Dispose() => Directory.Delete(this.folder, true);

    [Fact]
    public void RegularGridStepsByLengthOverMeshesFromItsOrigin()
    {
        // The steps are XLENC/MXC = 2000/4 = 500 and YLENC/MYC = 1000/2 = 500, so the points run
        // from (1000, 2000) to (3000, 3000).
        var grid = SwanGridHelper.CreateSwanGrid(new SwanProjectComputeGrid("CGRID REGULAR XPC=1000 YPC=2000 ALPC=0 XLENC=2000 YLENC=1000 MXC=4 MYC=2", "INIT DEFAULT"), this.folder);

        // (MXC + 1) × (MYC + 1) = 5 × 3 gives 15 points, and MXC × MYC = 4 × 2 gives 8 cells.
        Assert.Equal((15, 8), (grid.Edges.Count, grid.Cells.Length));
        // Indices are 1-based with x varying fastest: point 2 is one step east of the origin, and
        // point 6 starts the second row.
        Assert.Equal([(1, 1000.0, 2000.0), (2, 1500.0, 2000.0), (6, 1000.0, 2500.0), (15, 3000.0, 3000.0)], grid.Edges.Where(e => e.Index is 1 or 2 or 6 or 15).Select(e => (e.Index, e.Longitude, e.Latitude)));
        // The first cell lists its corners counterclockwise from the lower left: 1 and 2, then 7
        // and 6 in the row above.
        Assert.Equal([1, 2, 7, 6], grid.Cells[0].Edges.Select(e => e.Index));
    }

    [Fact]
    public void CurvilinearGridReadsItsCoordinatesFile()
    {
        var grid = SwanGridHelper.CreateSwanGrid(new SwanProjectComputeGrid("CGRID CURVILINEAR MXC=4 MYC=3", "READGRID COORDINATES 'inputs/GRID.GRD' IDLA=5"), Path.Combine(SwanPlatform.SampleFolder, "Main", "inputs"));

        // MXC=4 and MYC=3 give a 5 by 4 layout of 20 points and 12 cells.
        Assert.Equal((20, 12), (grid.Edges.Count, grid.Cells.Length));
        Assert.Equal([(1, 0.0, 0.0), (2, 1000.0, 0.0), (6, 0.0, 1000.0), (20, 4000.0, 3000.0)], grid.Edges.Where(e => e.Index is 1 or 2 or 6 or 20).OrderBy(e => e.Index).Select(e => (e.Index, e.Longitude, e.Latitude)));
    }

    [Fact]
    public void UnstructuredGridReadsItsNodesAndTrianglesAndGivesNoPlatformGrid()
    {
        var domain = Path.Combine(this.folder, "Main");
        Directory.CreateDirectory(Path.Combine(domain, "inputs"));
        File.WriteAllLines(Path.Combine(domain, "INPUT"), ["CGRID UNSTRUCTURED CIRCLE MDC=36 FLOW=0.05 FHIGH=1 MSC=24", "READGRID UNSTRUCTURED TRIANGLE 'inputs/mesh'"]);
        // The header gives four nodes in two dimensions; each node line gives its index, then x
        // and y.
        File.WriteAllLines(Path.Combine(domain, "inputs", "MESH.node"), ["4\t2\t0\t0", "1\t0\t0", "2\t10\t0", "3\t10\t10", "4\t0\t10"]);
        // Two triangles of three nodes each, which share the diagonal from node 1 to node 3.
        File.WriteAllLines(Path.Combine(domain, "inputs", "MESH.ele"), ["2\t3\t0", "1\t1\t2\t3", "2\t1\t3\t4"]);
        var projectDomain = new SwanProject(this.folder).RootDomain;

        var grid = projectDomain.SwanComputeGrid;

        // Edges is zero-based, so Edges[1] is node 2 at (10, 0).
        Assert.Equal((4, 10.0, 0.0), (grid.Edges.Count, grid.Edges[1].Longitude, grid.Edges[1].Latitude));
        Assert.Equal([[1, 2, 3], [1, 3, 4]], grid.Cells.Select(c => c.Edges.Select(e => e.Index).ToArray()));
        // A triangle mesh cannot become the platform's rectangular grid.
        Assert.Equal(ProjectResources.InvalidRectangularGrid, Assert.Throws<InvalidOperationException>(() => projectDomain.InfluxComputeGrid).Message);
    }

    [Fact]
    public void ScalarOutputsGoToTheCellAtAPointOrAreInterpolatedInsideACellAndMinus999IsNoValue()
    {
        // Two time steps of a 2 by 2 block, one row of compute points per line, with -999 at the
        // last point of the second step.
        var file = this.Write("1 2", "3 4", "5 6", "7 -999");

        var samples = Reader().GetSpatialFromFile(file, TargetGrid().CastToInfluxGrid(), null);

        Assert.Equal([Start, Start.AddHours(1)], samples.Select(s => s.Time));
        // Cell (1, 1) lies at the middle of the compute cell and averages 1, 2, 3 and 4 to 2.5. In
        // the second step the -999 corner leaves it with no value, while cell (0, 0) sits on a
        // point and takes 5 directly.
        Assert.Equal([1.0, 2.5, 5.0, null], new[] { samples[0].Value[0, 0], samples[0].Value[1, 1], samples[1].Value[0, 0], samples[1].Value[1, 1] });
    }

    [Fact]
    public void VectorOutputsReadTheXComponentsThenTheYComponents()
    {
        var file = this.Write("1 2", "3 4", "-1 -2", "-3 -4");

        // All four lines make one time step: two rows of x components, then two rows of y
        // components.
        var sample = Assert.Single(Reader().GetVectorFromFile(file, TargetGrid().CastToInfluxGrid()));

        // Cell (2, 2) sits on the fourth point, so it reads (4, -4); the middle averages each
        // component to 2.5 and -2.5.
        Assert.Equal([(1.0, -1.0), (4.0, -4.0), (2.5, -2.5)], new[] { sample.Value[0, 0], sample.Value[2, 2], sample.Value[1, 1] }.Select(v => (v.X, v.Y)));
    }

    // Four compute points, 10 apart, at the corners of one cell.
    private static SwanResultsReader Reader() =>
        new SwanResultsReader(SwanGridHelper.CreateSwanGrid(new SwanProjectComputeGrid("CGRID REGULAR XPC=0 YPC=0 ALPC=0 XLENC=10 YLENC=10 MXC=1 MYC=1", "INIT DEFAULT"), string.Empty), Start, TimeSpan.FromHours(1), CancellationToken.None);

    // Cells 5 apart: their centres are the compute points and the middle of the compute cell.
    private static RectangularRegularySpacedSpatialGrid TargetGrid() =>
        new RectangularRegularySpacedSpatialGrid { Columns = 3, Rows = 3, HorizontalIncrement = 5, VerticalIncrement = 5 };

    /// <summary>
    /// Every call overwrites the same Output file.
    /// </summary>
    private string Write(params string[] lines)
    {
        var file = Path.Combine(this.folder, "Output");
        File.WriteAllLines(file, lines);
        return file;
    }
}
