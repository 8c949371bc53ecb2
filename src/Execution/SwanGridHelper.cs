/*
 * Builds a SwanGrid of points (SwanCellEdge objects with a coordinate and an Index) and cells,
 * picking a builder by compute type. Regular grids are generated from an origin, an extent and
 * mesh counts. Curvilinear grids read coordinates from a text file, and unstructured grids read a
 * .node file and then an .ele file. Cells hold references to the same point objects stored in
 * Edges, so neighbouring cells share point instances.
 */
using System.Globalization;
using BriraTra.Swip.Swan.Project;
using OndeoSystems.Em2s;
using OndeoSystems.Influx.Spatial;

namespace BriraTra.Swip.Swan.Execution;

internal static class SwanGridHelper
{
    /// <summary>
    /// Any other compute type returns the empty SwanGrid created here.
    /// </summary>
    public static SwanGrid CreateSwanGrid(SwanProjectComputeGrid computeGrid, string inputDirectory)
    {
        var swanGrid = new SwanGrid();

        switch (computeGrid.ComputeType)
        {
            case SwanGridComputeType.REG:
                swanGrid = CreateRegularGrid(computeGrid);
                break;
            case SwanGridComputeType.CURV:
                swanGrid = CreateCurvGrid(computeGrid, inputDirectory);
                break;
            case SwanGridComputeType.UNSTRUC:
                swanGrid = CreateUnstructuredGrid(computeGrid, inputDirectory);
                break;
        }

        return swanGrid;
    }

    private static SwanGrid CreateRegularGrid(SwanProjectComputeGrid computeGrid)
    {
        var swanGrid = new SwanGrid();
        swanGrid.Edges = new List<SwanCellEdge>();

        // Use a dictionary for computing optimization
        var edgesDictionary = new Dictionary<int, SwanCellEdge>();

        // Points are one more than meshes per axis. Despite the names, latitudeCount counts points
        // along longitude (the inner j loop) and longitudeCount counts points along latitude (the
        // outer i loop).
        int latitudeCount = computeGrid.LongitudeMeshes!.Value + 1;
        int longitudeCount = computeGrid.LatitudeMeshes!.Value + 1;

        swanGrid.Cells = new SwanCell[(longitudeCount - 1) * (latitudeCount - 1)];

        // With LongitudeLength 10 and LongitudeMeshes 5, points are 2 apart.
        double deltaLongitude = computeGrid.LongitudeLength!.Value / computeGrid.LongitudeMeshes.Value;
        double deltaLatitude = computeGrid.LatitudeLength!.Value / computeGrid.LatitudeMeshes.Value;

        double longitude = computeGrid.LongitudeGeoLocProblemCoordSys!.Value;
        double latitude = computeGrid.LatitudeGeoLocProblemCoordSys!.Value; ;

        // Create all edges
        for (int i = 0; i < longitudeCount; i++)
        {
            double localLatitude = latitude + i * deltaLatitude;

            for (int j = 0; j < latitudeCount; j++)
            {
                double localLongitude = longitude + j * deltaLongitude;

                var edge = new SwanCellEdge(localLatitude, localLongitude);
                // Numbering runs row by row with longitude varying fastest and is 1-based; the key
                // is the same position counted from 0. With 3 points per row, point i=1, j=2 has
                // key 5 and Index 6.
                edge.Index = j + i * (latitudeCount) + 1;

                edgesDictionary.Add(j + i * latitudeCount, edge);
            }
        }

        // Now associate with cells
        for (int i = 0; i < longitudeCount - 1; i++)
        {
            for (int j = 0; j < latitudeCount - 1; j++)
            {
                var cell = new SwanCell();

                // Corners run around the cell from (j,i) to (j+1,i), (j+1,i+1) and (j,i+1). With 3
                // points per row, cell i=0, j=1 takes keys 1, 2, 5, 4 and goes to slot 1.
                SwanCellEdge edge1 = edgesDictionary[j + i * latitudeCount];
                SwanCellEdge edge2 = edgesDictionary[j + 1 + i * latitudeCount];
                SwanCellEdge edge3 = edgesDictionary[j + 1 + (i + 1) * latitudeCount];
                SwanCellEdge edge4 = edgesDictionary[j + (i + 1) * latitudeCount];

                cell.Edges.Add(edge1);
                cell.Edges.Add(edge2);
                cell.Edges.Add(edge3);
                cell.Edges.Add(edge4);

                swanGrid.Cells[j + i * (latitudeCount - 1)] = cell;
            }
        }

        swanGrid.Edges = edgesDictionary.Values.ToList();

        return swanGrid;
    }

    private static SwanGrid CreateCurvGrid(SwanProjectComputeGrid computeGrid, string inputDirectory)
    {
        var swanGrid = new SwanGrid();
        swanGrid.Edges = new List<SwanCellEdge>();

        // Use a dictionary for computing optimization
        var edgesDictionary = new Dictionary<int, SwanCellEdge>();

        int longitudeCount = computeGrid.LongitudeMeshes!.Value + 1;
        int latitudeCount = computeGrid.LatitudeMeshes!.Value + 1;

        swanGrid.Cells = new SwanCell[(longitudeCount - 1) * (latitudeCount - 1)];

        // The file holds longitudeCount rows of longitudes, then longitudeCount rows of latitudes,
        // each with at least latitudeCount space-separated invariant-culture numbers. Shorter
        // content throws IndexOutOfRangeException, and a bad number throws FormatException.
        var inputFilename = Path.Combine(inputDirectory, computeGrid.FileName!);
        var content = File.ReadAllLines(inputFilename);

        // Create all edges
        for (int i = 0; i < longitudeCount; i += 1)
        {
            string longitudeStr = content[i];
            string latitudeStr = content.Skip(longitudeCount + i).ToList()[0];

            var latitudes = latitudeStr.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var longitudes = longitudeStr.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            for (int j = 0; j < latitudeCount; j += 1)
            {
                double longitude = double.Parse(longitudes[j], CultureInfo.InvariantCulture);
                double latitude = double.Parse(latitudes[j], CultureInfo.InvariantCulture);

                var edge = new SwanCellEdge(latitude, longitude);
                // Index varies i fastest while the key varies j fastest: with longitudeCount 3 and
                // latitudeCount 2, point i=1, j=1 has key 3 but Index 5.
                edge.Index = i + j * longitudeCount + 1;

                edgesDictionary.Add(j + i * latitudeCount, edge);
            }
        }

        // Now associate with cells
        for (int i = 0; i < longitudeCount - 1; i++)
        {
            for (int j = 0; j < latitudeCount - 1; j++)
            {
                var cell = new SwanCell();

                cell.Edges.Add(edgesDictionary[j + i * latitudeCount]);
                cell.Edges.Add(edgesDictionary[j + i * latitudeCount + 1]);
                cell.Edges.Add(edgesDictionary[j + (i + 1) * latitudeCount + 1]);
                cell.Edges.Add(edgesDictionary[j + (i + 1) * latitudeCount]);

                swanGrid.Cells[j + i * (latitudeCount - 1)] = cell;
            }
        }

        swanGrid.Edges.AddRange(edgesDictionary.Values);

        return swanGrid;
    }

    private static SwanGrid CreateUnstructuredGrid(SwanProjectComputeGrid computeGrid, string inputDirectory)
    {
        var swanGrid = new SwanGrid();

        var inputFilename = Path.Combine(inputDirectory, computeGrid.FileName!);

        // Both files share the configured name as their stem, e.g. mesh gives mesh.node and
        // mesh.ele.
        var nodeInputFilename = $"{inputFilename}.node";
        var cellInputFilename = $"{inputFilename}.ele";

        // Points come first because cell lines refer to them by Index.
        swanGrid.Edges = ProcessNodeFile(nodeInputFilename);
        swanGrid.Cells = ProcessCellFile(cellInputFilename, swanGrid.Edges);

        return swanGrid;
    }

    private static List<SwanCellEdge> ProcessNodeFile(string filename)
    {
        var edges = new List<SwanCellEdge>();

        using var reader = new StreamReader(filename);
        // Skips a header line. Each later line needs a tab-separated index, longitude and
        // latitude; extra columns are ignored, and a blank line throws IndexOutOfRangeException.
        reader.ReadLine();
        while (!reader.EndOfStream)
        {
            string line = reader.ReadLine()!;

            var tokens = line.Split(new string[] { "\t" }, StringSplitOptions.RemoveEmptyEntries);

            var location = new Location();
            location.Longitude = double.Parse(tokens[1], CultureInfo.InvariantCulture);
            location.Latitude = double.Parse(tokens[2], CultureInfo.InvariantCulture);

            var index = int.Parse(tokens[0], CultureInfo.InvariantCulture);

            var edge = new SwanCellEdge(location);
            // Keeps the file's own number, which the .ele file refers to.
            edge.Index = index;

            edges.Add(edge);
        }

        return edges;
    }

    private static SwanCell[] ProcessCellFile(string filename, List<SwanCellEdge> edges)
    {
        // Single throws InvalidOperationException if two points share an index.
        var edgeDictionary = edges.GroupBy(e => e.Index).ToDictionary(e => e.Key, e => e.Single());

        var cells = new List<SwanCell>();

        using var reader = new StreamReader(filename);
        reader.ReadLine();
        while (!reader.EndOfStream)
        {
            string line = reader.ReadLine()!;
            var tokens = line.Split(new string[] { "\t" }, StringSplitOptions.RemoveEmptyEntries);

            int index = int.Parse(tokens[0], CultureInfo.InvariantCulture);

            var cell = new SwanCell();

            // Columns 1 to 3 give the vertex numbers, so every cell is a triangle; an unknown
            // number throws KeyNotFoundException.
            for (int i = 1; i < 4; i++)
            {
                int edgeIndex = int.Parse(tokens[i], CultureInfo.InvariantCulture);

                var edge = edgeDictionary[edgeIndex];
                cell.Edges.Add(edge);
            }

            cells.Add(cell);
        }

        return cells.ToArray();
    }
}
