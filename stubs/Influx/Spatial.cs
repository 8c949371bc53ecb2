// Stand-in for the Influx platform's spatial types (OndeoSystems.Influx.Spatial).
namespace OndeoSystems.Influx.Spatial
{
    using OndeoSystems.Em2s;

    /// <summary>A regular grid: the first point and the increments give the centre of each cell.</summary>
    public class RectangularRegularySpacedSpatialGrid : SpatialGrid
    {
        public double HorizontalFirstPoint { get; set; }

        public double VerticalFirstPoint { get; set; }

        public double HorizontalIncrement { get; set; }

        public double VerticalIncrement { get; set; }

        public override IEnumerable<SpatialCell> Cells
        {
            get
            {
                double halfX = this.HorizontalIncrement / 2, halfY = this.VerticalIncrement / 2;
                for (var row = 0; row < this.Rows; row++)
                {
                    for (var column = 0; column < this.Columns; column++)
                    {
                        double x = this.HorizontalFirstPoint + (column * this.HorizontalIncrement);
                        double y = this.VerticalFirstPoint + (row * this.VerticalIncrement);
                        yield return new SpatialCell
                        {
                            Column = column,
                            Row = row,
                            Center = new Location(y, x),
                            Vertices = [new(y - halfY, x - halfX), new(y - halfY, x + halfX), new(y + halfY, x + halfX), new(y + halfY, x - halfX)],
                        };
                    }
                }
            }
        }
    }

    /// <summary>The platform's view of a grid, as the computations use it.</summary>
    public class SpatialGridInflux(SpatialGrid grid)
    {
        public int Columns => grid.Columns;

        public int Rows => grid.Rows;

        public IEnumerable<SpatialCell> Cells => grid.Cells;
    }

    public class GeoBound
    {
        public double North { get; init; }

        public double South { get; init; }

        public double East { get; init; }

        public double West { get; init; }
    }

    /// <summary>A polygon, its bounds and a point-in-polygon test (longitude as x, latitude as y).</summary>
    public class PolygonDetection
    {
        public PolygonDetection(Location[] corners)
        {
            this.Corners = corners;
            this.Bound = new GeoBound
            {
                North = corners.Max(c => c.Latitude),
                South = corners.Min(c => c.Latitude),
                East = corners.Max(c => c.Longitude),
                West = corners.Min(c => c.Longitude),
            };
        }

        public Location[] Corners { get; }

        public GeoBound Bound { get; }

        public bool IsPointInPolygon(Location point)
        {
            var inside = false;
            for (int i = 0, j = this.Corners.Length - 1; i < this.Corners.Length; j = i++)
            {
                Location a = this.Corners[i], b = this.Corners[j];
                if ((a.Latitude > point.Latitude) != (b.Latitude > point.Latitude)
                    && point.Longitude < ((b.Longitude - a.Longitude) * (point.Latitude - a.Latitude) / (b.Latitude - a.Latitude)) + a.Longitude)
                {
                    inside = !inside;
                }
            }

            return inside;
        }
    }
}
