/*
 * Resamples model result files from the compute grid onto a regular target grid, producing one
 * timestamped field per time step. The constructor supplies three things used by both public
 * readers: the compute grid, the start time and step that set each sample's timestamp, and the
 * token checked once per target cell. Each public reader parses the whole file into a flat list of
 * per-node values, one block of node values per time step. It then fills every target cell in
 * parallel. A cell takes the value of a single nearby node if exactly one lies close to its
 * centre. Otherwise it interpolates over the compute cell that contains its centre, using area
 * weights from ComputeWeights and ComputeTriangleArea.
 */
using OndeoSystems.Em2s;
using OndeoSystems.Em2s.TimeSeries;
using OndeoSystems.Influx;
using OndeoSystems.Influx.Entities;
using OndeoSystems.Influx.Execution;
using OndeoSystems.Influx.Spatial;
using OndeoSystems.Influx.TimeSeries;

namespace BriraTra.Swip.Swan.Execution;

/// <summary>
/// computeTimeStep spaces the samples: sample i is stamped computeStartTime + i * computeTimeStep.
/// </summary>
internal class SwanResultsReader(
    SwanGrid computeGrid,
    DateTime computeStartTime,
    TimeSpan computeTimeStep,
    CancellationToken cancellationToken)
{
    public DataSample<SpatialField>[] GetSpatialFromFile(string filename, SpatialGridInflux targetGrid,
        InfluxExecutionSimulation simulation)
    {
        // The flat list holds the values of every time step one after another, with
        // computeGrid.Edges.Count values per step; entries equal to Consts.ExceptionValue come
        // back as null.
        List<double?> allRawValues = ReadDoubleValues(filename);
        int numberOfPoints = computeGrid.Edges.Count;
        // A partial last block would make the per-sample offsets below read the wrong nodes, so
        // any count that is not a whole number of blocks is rejected.
        if (allRawValues.Count % numberOfPoints != 0)
        {
            throw new InvalidOperationException();
        }

        // For example, 3000 values over 1000 nodes give 3 samples, stamped at start, start + step
        // and start + 2 * step.
        var numberOfDataSamples = allRawValues.Count / numberOfPoints;
        List<DataSample<SpatialField>> samples = [];
        DateTime currentTime = computeStartTime;
        for (var i = 0; i < numberOfDataSamples; i++)
        {
            SpatialField field = new(targetGrid.Columns, targetGrid.Rows);
            samples.Add(InfluxDataSampleHelper.CreateRaw(currentTime, field));
            currentTime += computeTimeStep;
        }

        // The polygons are built in the order of computeGrid.Cells, so a polygon's position in
        // this list is the cell index that ComputeWeights uses to look up node numbers.
        var computeGridPolygons = computeGrid.Cells.Select(c =>
        {
            Location[] vertices = [.. c.Edges];
            return new PolygonDetection(vertices);
        }).ToList();

        // Each target cell writes only its own [Column, Row] slot in every sample, so the parallel
        // bodies never write the same element.
        Parallel.ForEach(targetGrid.Cells, InfluxEnvironment.GetParallelOptions(simulation), cell =>
        {
            cancellationToken.ThrowIfCancellationRequested();

            // compute mean:
            Location center = new(
                cell.Vertices.Average(d => d.Latitude),
                cell.Vertices.Average(d => d.Longitude));

            // filter selection:
            double dLat = cell.Vertices.Max(c => c.Latitude) - cell.Vertices.Min(c => c.Latitude);
            double dLon = cell.Vertices.Max(c => c.Longitude) - cell.Vertices.Min(c => c.Longitude);
            var distance = Math.Max(dLat, dLon);
            // The search box is 5% of the cell's larger extent: a cell spanning 0.1 in latitude
            // and 0.2 in longitude searches within ±0.01 of its centre in both directions.
            double threshold = distance * 0.05;

            var selectedEdges = computeGrid.
                Edges.
                Where(c => c.Latitude >= center.Latitude - threshold &&
                        c.Latitude <= center.Latitude + threshold).
                Where(c => c.Longitude >= center.Longitude - threshold &&
                        c.Longitude <= center.Longitude + threshold).
                ToList();

            // If exactly one node lies inside the box, its values are copied directly. If there
            // are zero or several, the code falls back to interpolation inside the containing
            // polygon.
            if (selectedEdges.Count == 1)
            {
                var index = selectedEdges[0].Index;
                for (var f = 0; f < numberOfDataSamples; f++)
                {
                    // Node Index is 1-based within a block, so node 5 in sample 2 reads element 4
                    // + 2 * numberOfPoints.
                    samples[f].Value[cell.Column, cell.Row] = allRawValues[index - 1 + (f * numberOfPoints)];
                }
            }
            else
            {
                // cellIndex tracks the polygon's position and must be advanced on every skip, so
                // that it stays aligned with computeGrid.Cells.
                var cellIndex = 0;
                foreach (PolygonDetection polygon in computeGridPolygons)
                {
                    GeoBound cellArea = polygon.Bound;

                    // first set area of point of interest
                    if (cellArea.North < center.Latitude ||
                        cellArea.South > center.Latitude ||
                        cellArea.East < center.Longitude ||
                        cellArea.West > center.Longitude)
                    {
                        cellIndex += 1;
                        continue;
                    }

                    // second, depending on poylgon type apply different algorithm
                    if (!polygon.IsPointInPolygon(center))
                    {
                        cellIndex += 1;
                        continue;
                    }

                    // Weights are computed once per cell and reused for every time step, because
                    // the geometry does not change between samples.
                    var weightedEdges = ComputeWeights(center, cellIndex, polygon);
                    var sumWeight = weightedEdges.Sum(e => e.Weight);
                    for (var f = 0; f < numberOfDataSamples; f++)
                    {
                        double value = 0.0;
                        var valueNotNull = true;
                        foreach (WeightedPoints point in weightedEdges)
                        {
                            var v = allRawValues[point.Index - 1 + (f * numberOfPoints)];
                            if (!v.HasValue)
                            {
                                valueNotNull = false;
                                break;
                            }

                            // Each node's coefficient is (1 - 2w/S) / (n - 2), and the
                            // coefficients over all n corners add up to 1. For a triangle whose
                            // centre sits at the centroid, each w is 2A/3 and S is 2A, so each
                            // corner contributes one third of its value.
                            value += v.Value * (1 - (2 * point.Weight / sumWeight)) / (polygon.Corners.Length - 2);
                        }

                        // If any corner is null at this time step, the slot is left as it was
                        // created, so missing data is never blended into a partial value.
                        if (valueNotNull)
                        {
                            samples[f].Value[cell.Column, cell.Row] = value;
                        }
                    }

                    // Only the first polygon that contains the centre is used. If none contains
                    // it, the cell is not written for any sample.
                    break;
                }
            }
        });
        return [.. samples];
    }

    /// <summary>
    /// Pairs a 1-based node index with its raw area weight before normalisation.
    /// </summary>
    private class WeightedPoints
    {
        public int Index;
        public double Weight;
    }

    /// <summary>
    /// For corner i, the weight is the area of the triangle (centre, previous corner, corner i)
    /// plus the area of (centre, corner i, next corner). Each of these triangles is counted by both
    /// of its corners, so when the centre lies inside a convex cell, the weights add up to twice
    /// the cell's area.
    /// </summary>
    private List<WeightedPoints> ComputeWeights(Location center, int polygonIndex, PolygonDetection polygon)
    {
        List<WeightedPoints> weights = [];
        // The loop starts with the last corner as the "previous" one, so that corner 0 wraps
        // around to close the polygon.
        Location first = polygon.Corners.Last();
        for (var i = 0; i < polygon.Corners.Length; i++)
        {
            // Corner i is matched to the cell's i-th edge to get its node number. This relies on
            // PolygonDetection keeping corners in the same order as the edges it was built from.
            SwanCellEdge edge = computeGrid.Cells[polygonIndex].Edges[i];
            Location second = polygon.Corners[i];
            var nextIndex = i + 1 >= polygon.Corners.Length ? 0 : i + 1;
            Location third = polygon.Corners[nextIndex];
            var area1 = ComputeTriangleArea(center, second, first);
            var area2 = ComputeTriangleArea(center, second, third);
            weights.Add(new WeightedPoints
            {
                Index = edge.Index,
                Weight = area1 + area2,
            });
            first = second;
        }

        return weights;
    }

    /// <summary>
    /// Same resampling as GetSpatialFromFile, but for two-component values. The file stores X and Y
    /// in separate blocks, which ReadVectorValues recombines.
    /// </summary>
    public DataSample<SpatialVector2DField>[] GetVectorFromFile(string filename, SpatialGridInflux targetGrid)
    {
        var numberOfPoints = computeGrid.Edges.Count;
        List<Vector2D?> allRawValues = ReadVectorValues(filename, numberOfPoints);
        if (allRawValues.Count % numberOfPoints != 0)
        {
            throw new InvalidOperationException();
        }

        var numberOfDataSamples = allRawValues.Count / numberOfPoints;
        List<DataSample<SpatialVector2DField>> samples = [];
        DateTime currentTime = computeStartTime;
        for (var i = 0; i < numberOfDataSamples; i++)
        {
            SpatialVector2DField field = new(targetGrid.Columns, targetGrid.Rows);
            samples.Add(InfluxDataSampleHelper.CreateRaw(currentTime, field));
            currentTime += computeTimeStep;
        }

        var computeGridPolygons = computeGrid.Cells.Select(c =>
        {
            var vertices = c.Edges.ToArray();
            return new PolygonDetection(vertices);
        }).ToList();

        const bool isParallel = true;
        // Uses half the processors, rounded down, and never fewer than one: 8 processors give 4
        // threads, while 3 or 2 give 1.
        var maxParallel = Environment.ProcessorCount > 2
            ? (int)Math.Floor(Environment.ProcessorCount / 2.0)
            : 1;
        Parallel.ForEach(targetGrid.Cells, new ParallelOptions
            { MaxDegreeOfParallelism = isParallel ? maxParallel : 1 }, cell =>
        {
            cancellationToken.ThrowIfCancellationRequested();

            // compute mean:
            Location center = new(
                cell.Vertices.Average(d => d.Latitude),
                cell.Vertices.Average(d => d.Longitude));

            // filter selection:
            double dLat = cell.Vertices.Max(c => c.Latitude) - cell.Vertices.Min(c => c.Latitude);
            double dLon = cell.Vertices.Max(c => c.Longitude) - cell.Vertices.Min(c => c.Longitude);
            var distance = Math.Max(dLat, dLon);
            double threshold = distance * 0.05;

            var selectedEdges = computeGrid.Edges
                .Where(c => c.Latitude >= center.Latitude - threshold
                            && c.Latitude <= center.Latitude + threshold)
                .Where(c => c.Longitude >= center.Longitude - threshold
                            && c.Longitude <= center.Longitude + threshold)
                .ToList();

            if (selectedEdges.Count == 1)
            {
                var index = selectedEdges[0].Index;
                for (var f = 0; f < numberOfDataSamples; f++)
                {
                    samples[f].Value[cell.Column, cell.Row] = allRawValues[index - 1 + (f * numberOfPoints)];
                }
            }
            else
            {
                var cellIndex = 0;
                foreach (PolygonDetection polygon in computeGridPolygons)
                {
                    GeoBound cellArea = polygon.Bound;

                    // first set area of point of interest
                    if (cellArea.North < center.Latitude
                        || cellArea.South > center.Latitude
                        || cellArea.East < center.Longitude
                        || cellArea.West > center.Longitude)
                    {
                        cellIndex += 1;
                        continue;
                    }

                    // second, depending on poylgon type apply different algorithm
                    if (!polygon.IsPointInPolygon(center))
                    {
                        cellIndex += 1;
                        continue;
                    }

                    var weightedEdges = ComputeWeights(center, cellIndex, polygon);
                    for (var f = 0; f < numberOfDataSamples; f++)
                    {
                        Vector2D? value = null;
                        var valueNotNull = true;
                        // sumWeight does not depend on f, so every time step gets the same value.
                        var sumWeight = weightedEdges.Sum(e => e.Weight);
                        foreach (WeightedPoints point in weightedEdges)
                        {
                            Vector2D? v = allRawValues[point.Index - 1 + (f * numberOfPoints)];
                            if (v is not null)
                            {
                                // The accumulator is created only when the first valid corner is
                                // seen; if the first corner is missing, it stays null and the slot
                                // is skipped.
                                value ??= new Vector2D(0.0, 0.0);

                                // Same normalised coefficient as the scalar path, applied to X and
                                // Y separately.
                                var w = (1 - (2 * point.Weight / sumWeight)) / (polygon.Corners.Length - 2);
                                value.X += v.X * w;
                                value.Y += v.Y * w;
                            }
                            else
                            {
                                valueNotNull = false;
                                break;
                            }
                        }

                        if (valueNotNull)
                        {
                            samples[f].Value[cell.Column, cell.Row] = value;
                        }
                    }

                    break;
                }
            }
        });
        return [.. samples];
    }

    /// <summary>
    /// Splits every line on spaces and parses each token with invariant culture, mapping the
    /// Consts.ExceptionValue sentinel to null. This yields the flat, block-ordered list that the
    /// readers index.
    /// </summary>
    private static List<double?> ReadDoubleValues(string filename)
    {
        List<double?> list = [];
        foreach (var line in File.ReadAllLines(filename))
        {
            foreach (var part in line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var value = double.Parse(part, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture);

                if (value == Consts.ExceptionValue)
                {
                    list.Add(null);
                }
                else
                {
                    list.Add(value);
                }
            }
        }

        return list;
    }

    /// <summary>
    /// The file alternates a block of numberOfPoints X values with a block of Y values for the same
    /// nodes. An entry becomes null if either of its components equals the sentinel.
    /// </summary>
    private static List<Vector2D?> ReadVectorValues(string filename, int numberOfPoints)
    {
        var rawComponents = new Dictionary<int, Vector2D?>();
        var counter = 0;

        var isFirst = true;
        foreach (var line in File.ReadAllLines(filename))
        {
            foreach (var part in line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var value = double.Parse(part, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture);

                Vector2D? vector = null;
                // During an X block each token creates a new entry. During a Y block each token
                // updates the entry created under the same counter.
                if (isFirst)
                {
                    if (value != Consts.ExceptionValue)
                    {
                        vector = new Vector2D(value, 0.0);
                    }

                    rawComponents.Add(counter, vector);
                }
                else
                {
                    if (value == Consts.ExceptionValue)
                    {
                        rawComponents[counter] = null;
                    }

                    if (value != Consts.ExceptionValue && rawComponents[counter] is not null)
                    {
                        rawComponents[counter].Y = value;
                    }
                }

                counter++;

                if (counter % numberOfPoints != 0)
                {
                    continue;
                }

                if (isFirst)
                {
                    // At the end of an X block, the counter rewinds by one block so that the Y
                    // block revisits the same keys. With 3 nodes, tokens 0–2 set X for keys 0–2,
                    // tokens 3–5 set Y for keys 0–2, and tokens 6–8 start keys 3–5.
                    counter -= numberOfPoints;
                }

                isFirst = !isFirst;
            }
        }

        return [.. rawComponents.Values];
    }

    /// <summary>
    /// Half the absolute 2D cross product of the two sides, measured in raw latitude/longitude
    /// units: for (0,0), (1,0), (0,1) the cross product is -1, giving an area of 0.5.
    /// </summary>
    private static double ComputeTriangleArea(Location first, Location second, Location third)
    {
        Location side1 = new(second.Latitude - first.Latitude, second.Longitude - first.Longitude);
        Location side2 = new(third.Latitude - first.Latitude, third.Longitude - first.Longitude);

        var cross = (side1.Longitude * side2.Latitude) - (side1.Latitude * side2.Longitude);

        return 0.5 * Math.Abs(cross);
    }
}
