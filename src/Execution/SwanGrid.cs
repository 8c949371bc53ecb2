using OndeoSystems.Em2s;

namespace BriraTra.Swip.Swan.Execution;

/// <summary>
/// SWAN compute grid: its points, in SWAN's output order, and its cells.
/// </summary>
internal class SwanGrid
{
    /// <summary>
    /// Gets or sets the compute points.
    /// </summary>
    public List<SwanCellEdge> Edges { get; set; }

    /// <summary>
    /// Gets or sets the cells between the compute points.
    /// </summary>
    public SwanCell[] Cells { get; set; }
}

/// <summary>
/// Cell of a SWAN compute grid, given by its corners.
/// </summary>
internal class SwanCell
{
    /// <summary>
    /// Gets the corners of the cell.
    /// </summary>
    public List<SwanCellEdge> Edges { get; } = new List<SwanCellEdge>();
}

/// <summary>
/// Compute point of a SWAN grid.
/// </summary>
internal class SwanCellEdge : Location
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SwanCellEdge"/> class.
    /// </summary>
    /// <param name="latitude">The latitude (y).</param>
    /// <param name="longitude">The longitude (x).</param>
    public SwanCellEdge(double latitude, double longitude)
        : base(latitude, longitude)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SwanCellEdge"/> class.
    /// </summary>
    /// <param name="location">The location of the point.</param>
    public SwanCellEdge(Location location)
        : base(location.Latitude, location.Longitude)
    {
    }

    /// <summary>
    /// Gets or sets the 1-based position of the point in SWAN's output.
    /// </summary>
    public int Index { get; set; }
}
