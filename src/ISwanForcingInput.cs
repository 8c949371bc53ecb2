/*
 * Describes forcing input bound to a SwanDomain: flags choose scalar or spatial time series, and
 * the generic form returns samples of each kind for a ModelInputDataQuery.
 */
namespace BriraTra.Swip.Swan
{
    using OndeoSystems.Em2s.TimeSeries;
    using OndeoSystems.Influx.Entities;
    using BriraTra.Swip.Swan.Entities;
    using System;

    #region Interfaces

    public interface ISwanForcingInput
    {
        SwanDomain Domain { get; }
        bool UseScalarTimeSeries { get; }
        bool UseSpatialTimeSeries { get; }
        TimeSpan TimeStep { get; }
    }

    public interface ISwanForcingInput<TScalar, TSpatial> : ISwanForcingInput
    {
        DataSample<TScalar>[] GetScalarDataSamples(ModelInputDataQuery query);

        DataSample<TSpatial>[] GetSpatialDataSamples(ModelInputDataQuery query);
    }

    #endregion
}
