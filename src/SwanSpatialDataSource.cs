/*
 * Spatial data source for Swan results that adds an output type to the base model spatial source.
 * The type is persisted in configuration, but without DataMember it is not data-contract
 * serialized.
 */
using OndeoSystems.Em2s.Configuration;
using OndeoSystems.Em2s.TimeSeries;
using OndeoSystems.Influx.TimeSeries;
using System.Runtime.Serialization;
using OndeoSystems.Em2s;
using OndeoSystems.Influx.Entities;
using BriraTra.Swip.Swan.Entities;

namespace BriraTra.Swip.Swan;

[DataContract(Namespace = "http://schemas.example/swan/1.0.0")]
[LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.SwanSpatialDataSource))]
public class SwanSpatialDataSource : ModelSpatialDataSource, ISwanOutputSource
{
    [ConfigurationPersistable]
    public SwanOutputType OutputType { get; set; }
}
