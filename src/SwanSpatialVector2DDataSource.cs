/*
 * Data source of two-dimensional vector fields for Swan results that adds an output type. The type
 * is persisted in configuration, but without DataMember it is not data-contract serialized.
 */
using System.Runtime.Serialization;
using OndeoSystems.Influx.TimeSeries;
using OndeoSystems.Em2s;
using OndeoSystems.Em2s.Configuration;
using OndeoSystems.Em2s.TimeSeries;
using BriraTra.Swip.Swan.Entities;

namespace BriraTra.Swip.Swan;

[DataContract(Namespace = "http://schemas.example/swan/1.0.0")]
[LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.SwanSpatialVector2DDataSource))]
public class SwanSpatialVector2DDataSource : ModelDataSource<SpatialVector2DField>, ISwanOutputSource
{
    [ConfigurationPersistable]
    public SwanOutputType OutputType { get; set; }
}
