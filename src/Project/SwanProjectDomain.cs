using BriraTra.Swip.Swan.Execution;
using OndeoSystems.Em2s;
using OndeoSystems.Influx.Spatial;

namespace BriraTra.Swip.Swan.Project;

/// <summary>
/// A domain of a SWAN project: a folder holding SWAN's command file INPUT, an inputs and an outputs folder;
/// a nested domain is a sub-folder of its parent's folder.
/// </summary>
public class SwanProjectDomain
{
    private readonly SwanProject project;
    private readonly List<SwanProjectDomain> childrenDomains = new List<SwanProjectDomain>();
    private SwanProjectFile projectFile;
    private SpatialGrid influxComputeGrid;

    private SwanProjectDomain(SwanProject project, SwanProjectDomain parentDomain, string domainName)
    {
        this.project = project;
        this.ParentDomain = parentDomain;
        this.DomainName = domainName;
    }

    /// <summary>
    /// Gets the parent domain, null for the main domain.
    /// </summary>
    public SwanProjectDomain ParentDomain { get; }

    /// <summary>
    /// Gets a value indicating whether the domain is the main domain of the project.
    /// </summary>
    public bool IsRootDomain => this.ParentDomain == null;

    /// <summary>
    /// Gets the nested domains.
    /// </summary>
    public SwanProjectDomain[] ChildrenDomains => this.childrenDomains.ToArray();

    /// <summary>
    /// Gets the name of the domain's folder.
    /// </summary>
    public string DomainName { get; }

    /// <summary>
    /// Gets the domain's folder.
    /// </summary>
    public string DomainAbsoluteDirectory => this.IsRootDomain
        ? Path.Combine(this.project.ProjectDirectory, this.DomainName)
        : Path.Combine(this.ParentDomain.DomainAbsoluteDirectory, this.DomainName);

    /// <summary>
    /// Gets the domain's folder relative to the project's folder.
    /// </summary>
    public string DomainRelativePath
    {
        get
        {
            var relativePath = Path.GetRelativePath(this.project.ProjectDirectory, this.DomainAbsoluteDirectory);
            if (relativePath.StartsWith("..", StringComparison.Ordinal) || Path.IsPathRooted(relativePath))
            {
                throw new InvalidOperationException(ProjectResources.PathIsNotRelative.FormatCurrentCulture(this.DomainAbsoluteDirectory, this.project.ProjectDirectory));
            }

            return relativePath;
        }
    }

    /// <summary>
    /// Gets the folder of the domain's input files.
    /// </summary>
    public string InputsDirectory => Path.Combine(this.DomainAbsoluteDirectory, "inputs");

    /// <summary>
    /// Gets the folder of the domain's output files.
    /// </summary>
    public string OutputsDirectory => Path.Combine(this.DomainAbsoluteDirectory, "outputs");

    /// <summary>
    /// Gets the file in inputs that the compute grid is read from; for a regular grid, which reads none, the bathymetry file.
    /// </summary>
    public string GridFile => Path.Combine(this.InputsDirectory, this.ProjectFile.ComputeGrid.FileName ?? this.BathymetryFile);

    /// <summary>
    /// Gets the name of the bathymetry file.
    /// </summary>
    public string BathymetryFile => this.ProjectFile.Bathymetry?.SeriesFileName;

    /// <summary>
    /// Gets the platform's grid of the domain, whose cell centres are the compute points.
    /// </summary>
    public SpatialGrid InfluxComputeGrid => this.influxComputeGrid ??= this.CreateInfluxComputeGrid();

    /// <summary>
    /// Gets the command file of the domain, read once.
    /// </summary>
    internal SwanProjectFile ProjectFile => this.projectFile ??= new SwanProjectFile(Path.Combine(this.DomainAbsoluteDirectory, "INPUT"));

    /// <summary>
    /// Gets the SWAN compute grid of the domain.
    /// </summary>
    internal SwanGrid SwanComputeGrid => SwanGridHelper.CreateSwanGrid(this.ProjectFile.ComputeGrid, this.InputsDirectory);

    /// <summary>
    /// Creates the main domain of a project.
    /// </summary>
    /// <param name="project">The project.</param>
    /// <param name="domainName">The name of the domain's folder.</param>
    /// <returns>The domain.</returns>
    public static SwanProjectDomain CreateRootDomain(SwanProject project, string domainName) => new SwanProjectDomain(project, null, domainName);

    /// <summary>
    /// Creates a nested domain in a sub-folder of this domain.
    /// </summary>
    /// <param name="domainName">The name of the sub-folder.</param>
    /// <returns>The nested domain.</returns>
    public SwanProjectDomain CreateSubDomain(string domainName)
    {
        var domain = new SwanProjectDomain(this.project, this, domainName);
        this.childrenDomains.Add(domain);
        return domain;
    }

    /// <summary>
    /// Adds the domain, then its nested domains, depth first, so that a parent comes before its children.
    /// </summary>
    /// <param name="list">The list to fill.</param>
    public void PopulateSubDomains(ref List<SwanProjectDomain> list)
    {
        list.Add(this);
        foreach (var child in this.childrenDomains)
        {
            child.PopulateSubDomains(ref list);
        }
    }

    /// <summary>
    /// Checks that SWAN ended normally in the domain's folder.
    /// </summary>
    /// <returns>True when SWAN left its norm_end file.</returns>
    public bool CheckSwanRunSuccessful() => File.Exists(Path.Combine(this.DomainAbsoluteDirectory, "norm_end"));

    /// <summary>
    /// Gets the errors SWAN wrote.
    /// </summary>
    /// <returns>The content of Errfile, empty when there is none.</returns>
    public string GetErrorContent() => this.ReadDomainFile("Errfile");

    /// <summary>
    /// Gets the print output of SWAN.
    /// </summary>
    /// <returns>The content of PRINT, empty when there is none.</returns>
    public string GetPrintContent() => this.ReadDomainFile("PRINT");

    private string ReadDomainFile(string fileName)
    {
        var path = Path.Combine(this.DomainAbsoluteDirectory, fileName);
        return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
    }

    private SpatialGrid CreateInfluxComputeGrid()
    {
        var computeGrid = this.ProjectFile.ComputeGrid;
        if (computeGrid.ComputeType == SwanGridComputeType.UNSTRUC)
        {
            throw new InvalidOperationException(ProjectResources.InvalidRectangularGrid);
        }

        var grid = new RectangularRegularySpacedSpatialGrid
        {
            Name = this.DomainName,
            Columns = computeGrid.LongitudeMeshes!.Value + 1,
            Rows = computeGrid.LatitudeMeshes!.Value + 1,
        };

        if (computeGrid.ComputeType == SwanGridComputeType.REG)
        {
            grid.HorizontalFirstPoint = computeGrid.LongitudeGeoLocProblemCoordSys!.Value;
            grid.VerticalFirstPoint = computeGrid.LatitudeGeoLocProblemCoordSys!.Value;
            grid.HorizontalIncrement = computeGrid.LongitudeLength!.Value / computeGrid.LongitudeMeshes.Value;
            grid.VerticalIncrement = computeGrid.LatitudeLength!.Value / computeGrid.LatitudeMeshes.Value;
        }
        else
        {
            // A curvilinear grid is given the regular grid spanning its points.
            var points = this.SwanComputeGrid.Edges;
            grid.HorizontalFirstPoint = points.Min(p => p.Longitude);
            grid.VerticalFirstPoint = points.Min(p => p.Latitude);
            grid.HorizontalIncrement = (points.Max(p => p.Longitude) - grid.HorizontalFirstPoint) / computeGrid.LongitudeMeshes.Value;
            grid.VerticalIncrement = (points.Max(p => p.Latitude) - grid.VerticalFirstPoint) / computeGrid.LatitudeMeshes.Value;
        }

        return grid;
    }
}
