/*
 * Pins an optional value of any type to a spatial cell, placed at the cell's centre as read once
 * in the constructor.
 */
using OndeoSystems.Em2s;
using OndeoSystems.Influx.Spatial;

namespace BriraTra.Swip.Swan.Execution;

internal class SwanInterpolationLocation<TValue> : Location
{
    public SwanInterpolationLocation(SpatialCell cell)
    {
        Cell = cell;

        var center = Cell.Center;

        Longitude = center.Longitude;
        Latitude = center.Latitude;
    }

    public SpatialCell Cell { get; private set; }

    public TValue? Value { get; set; }
}
