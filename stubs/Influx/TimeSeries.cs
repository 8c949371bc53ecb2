// Stand-in for the Influx platform's time series (OndeoSystems.Em2s.TimeSeries, OndeoSystems.Influx.TimeSeries,
// Suez.Em2s.Application.TimeSeries): series and data sources keep their samples in memory.
namespace OndeoSystems.Em2s.TimeSeries
{
    using OndeoSystems.Influx;
    using OndeoSystems.Influx.TimeSeries;

    public class DataSample<T>(DateTime time, T value)
    {
        public DateTime Time { get; } = time;

        public T Value { get; } = value;
    }

    public interface ITimeSeriesBase
    {
        Guid Id { get; }

        string Name { get; }
    }

    public abstract class TimeSeriesBase : InfluxEntity, ITimeSeriesBase
    {
    }

    /// <summary>A series whose samples its data source keeps.</summary>
    public class TimeSeries<T> : TimeSeriesBase
    {
        public ModelDataSource<T> Source { get; set; } = new();

        public SpatialGrid SpatialGrid { get; set; }
    }

    public class SpatialTimeSeries : TimeSeries<SpatialField>
    {
    }

    public class SpatialVector2DTimeSeries : TimeSeries<SpatialVector2DField>
    {
    }

    /// <summary>A value or none per [column, row].</summary>
    public class SpatialField(int columns, int rows)
    {
        private readonly double?[,] values = new double?[columns, rows];

        public double? this[int column, int row]
        {
            get => this.values[column, row];
            set => this.values[column, row] = value;
        }
    }

    /// <summary>A vector or none per [column, row].</summary>
    public class SpatialVector2DField(int columns, int rows)
    {
        private readonly Vector2D[,] values = new Vector2D[columns, rows];

        public Vector2D this[int column, int row]
        {
            get => this.values[column, row];
            set => this.values[column, row] = value;
        }
    }
}

namespace OndeoSystems.Influx.TimeSeries
{
    using OndeoSystems.Em2s.TimeSeries;

    /// <summary>Keeps the samples saved into a series, by time.</summary>
    public class ModelDataSource<T>
    {
        private readonly SortedDictionary<DateTime, DataSample<T>> samples = [];

        public void SaveDataSamples(IEnumerable<DataSample<T>> dataSamples, DateTime forecastTime)
        {
            foreach (var sample in dataSamples)
            {
                this.samples[sample.Time] = sample;
            }
        }

        public DataSample<T>[] GetDataSamples() => [.. this.samples.Values];
    }

    public class ModelSpatialDataSource : ModelDataSource<SpatialField>
    {
    }

    public static class InfluxDataSampleHelper
    {
        public static DataSample<T> CreateRaw<T>(DateTime time, T value) => new(time, value);

        public static DataSample<T> CreateRaw<T>(DateTime time, T value, bool isRaw) => new(time, value);
    }
}

namespace Suez.Em2s.Application.TimeSeries
{
    using OndeoSystems.Em2s.TimeSeries;

    /// <summary>Receives the values appended to series, for the computations that depend on them.</summary>
    public interface IComputeDispatcher : IDisposable
    {
        void AppendObservedCompute<T>(IEnumerable<DataSample<T>> samples, TimeSeriesBase series);

        void AppendForecastCompute<T>(IEnumerable<DataSample<T>> samples, DateTime forecastTime, TimeSeriesBase series);
    }

    public interface IComputeDispatcherFactory
    {
        IComputeDispatcher Create(string name);
    }

    /// <summary>Records what was appended, per series: the plain stand-in runs no dependent computation.</summary>
    public class ComputeDispatcherFactory : IComputeDispatcherFactory, IComputeDispatcher
    {
        public List<(string Series, int Observed, int Forecast)> Appended { get; } = [];

        public IComputeDispatcher Create(string name) => this;

        public void AppendObservedCompute<T>(IEnumerable<DataSample<T>> samples, TimeSeriesBase series) => this.Appended.Add((series.Name, samples.Count(), 0));

        public void AppendForecastCompute<T>(IEnumerable<DataSample<T>> samples, DateTime forecastTime, TimeSeriesBase series) => this.Appended.Add((series.Name, 0, samples.Count()));

        public void Dispose()
        {
        }
    }
}
