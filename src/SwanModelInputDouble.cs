namespace BriraTra.Swip.Swan;

using System.Runtime.Serialization;

using OndeoSystems.Em2s;
using OndeoSystems.Em2s.TimeSeries;
using OndeoSystems.Influx.Entities;

/// <summary>
/// A time series input that can be created either from a grid or directly from data point.
/// </summary>
[DataContract(Namespace = "http://schemas.BriraTra.com/swan/1.0.0")]
[LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.SwanModelInputDouble))]
public class SwanModelInputDouble : ModelMixedInputDouble
{
    #region Methods

    /// <summary>
    /// Retrieves scalar time series data samples runtime models can then use the query to determine how to read data from the database.
    /// </summary>
    /// <param name="query">The query used to retrieve data.</param>
    /// <returns>All relevant scalar data samples matching the given query.</returns>
    public DataSample<double>[] GetDataSamples(ModelInputDataQuery query) => this.GetScalarDataSamples(query);
    #endregion
}
