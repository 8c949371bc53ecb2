// Stand-in for the Influx platform's entities and helpers (OndeoSystems.Influx, OndeoSystems.Influx.Entities).
namespace OndeoSystems.Influx
{
    using System.IO.Compression;
    using OndeoSystems.Em2s;
    using OndeoSystems.Influx.Entities;

    /// <summary>An entity of the configuration: saved, validated and found by the entity store.</summary>
    public abstract class InfluxEntity
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        public string Mnemonic { get; set; }

        public InfluxEntity Parent { get; set; }

        public IServiceProvider ServiceProvider { get; set; }

        protected internal virtual void OnSaveInfluxEntity(IInfluxEntitySaveChangesContext context)
        {
        }

        protected internal virtual void OnValidate(IObjectValidationContext context)
        {
        }
    }

    public class GridEntity : InfluxEntity
    {
        public SpatialGrid Grid { get; set; }
    }

    /// <summary>The folders of the platform, set by the host.</summary>
    public static class InfluxEnvironment
    {
        public static string DataDirectory { get; set; }

        public static string ExecutingDirectory { get; set; } = AppContext.BaseDirectory;

        public static string NetShareDataDirectory { get; set; }

        public static ParallelOptions GetParallelOptions(OndeoSystems.Influx.Execution.InfluxExecutionSimulation simulation) =>
            new() { MaxDegreeOfParallelism = simulation == null ? Environment.ProcessorCount : 1 };
    }

    public static class PathHelper
    {
        public static string GetValidStringForFileName(this string name) =>
            string.Concat(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));

        /// <summary>Gets the names of the sub-folders of a folder, in order.</summary>
        public static string[] GetSubDirectories(string directory) =>
            [.. Directory.GetDirectories(directory).Select(Path.GetFileName).Order(StringComparer.Ordinal)];

        public static void CreateDirectoriesIfNotExists(string directory) => Directory.CreateDirectory(directory);
    }

    public static class ZipHelper
    {
        /// <summary>Extracts a zip file into a folder and gives the files it wrote.</summary>
        public static List<string> UnZipFile(string zipFile, string directory)
        {
            using var archive = ZipFile.OpenRead(zipFile);
            archive.ExtractToDirectory(directory, true);
            return [.. archive.Entries.Where(e => e.Name.Length > 0).Select(e => Path.Combine(directory, e.FullName))];
        }

        public static void ZipDirectory(string zipFile, string directory)
        {
            File.Delete(zipFile);
            ZipFile.CreateFromDirectory(directory, zipFile);
        }
    }

    public enum PeriodSpanUnit
    {
        Minutes,
        Hours,
        Days,
    }

    public class PeriodSpan(int value, PeriodSpanUnit unit)
    {
        public TimeSpan TimeSpan { get; } = unit switch
        {
            PeriodSpanUnit.Minutes => TimeSpan.FromMinutes(value),
            PeriodSpanUnit.Hours => TimeSpan.FromHours(value),
            _ => TimeSpan.FromDays(value),
        };

        public TimeSpan Offset { get; set; }
    }

    public class InfluxSchedulerConfiguration
    {
        public bool Enable { get; set; }

        public PeriodSpan Period { get; set; } = new(1, PeriodSpanUnit.Hours);
    }

    /// <summary>The host's services: one instance per service type.</summary>
    public class ServiceRegistry : IServiceProvider
    {
        private readonly Dictionary<Type, Lazy<object>> services = [];

        public void Register(Type serviceType, Func<object> factory) => this.services[serviceType] = new Lazy<object>(factory);

        public void Register<TService>(TService instance) => this.Register(typeof(TService), () => instance);

        public object GetService(Type serviceType) => this.services.TryGetValue(serviceType, out var service) ? service.Value : null;
    }
}

namespace OndeoSystems.Influx.Entities
{
    using OndeoSystems.Em2s;
    using OndeoSystems.Em2s.TimeSeries;
    using OndeoSystems.Influx.Execution;
    using Suez.Em2s.Application.TimeSeries;

    public class Folder : InfluxEntity
    {
    }

    public class Station : InfluxEntity
    {
    }

    public class MonitoringStation : InfluxEntity
    {
    }

    /// <summary>A forecast model.</summary>
    public abstract class Model : InfluxEntity
    {
        /// <summary>Gets the last fault state saved by a run: its time and whether the run failed.</summary>
        public DataSample<bool> FaultState { get; private set; }

        public abstract IReadOnlyList<ITimeSeriesBase> GetOutputTimeSeries(IExecutionEntityStore entityStore);

        public void ExecuteModelAndSaveExecutionAndFaultTimeSeries(IInfluxTaskExecutionContext context, Action<IInfluxTaskExecutionContext> action) => action(context);

        public void SaveModelFaultTimeSeries(DateTime time, bool isFaulted, IComputeDispatcherFactory computeDispatcherFactory) => this.FaultState = new(time, isFaulted);
    }

    public interface IEntityRepository
    {
        void Add(InfluxEntity entity);

        void Delete(InfluxEntity entity);
    }

    public interface IInfluxEntitySaveChangesContext
    {
        IServiceProvider ServiceProvider { get; }

        IEntityRepository Repository { get; }

        IReadOnlyList<T> GetEntities<T>();

        T GetEntity<T>(Guid id) where T : InfluxEntity;

        IReadOnlyList<T> GetChildren<T>(Guid parentId) where T : InfluxEntity;
    }

    public enum ModelInputTimeSeriesStepType
    {
        Backward,
        Forward,
        Linear,
        Mixed,
    }

    public enum AggregatedDataSampleTimePositions
    {
        StartInstant,
        EndInstant,
    }

    /// <summary>One sample a step from start to end, each the last value at or before its time.</summary>
    public class ModelInputDataQuery(DateTime start, DateTime end, TimeSpan step, bool includeEnd)
    {
        public DateTime Start { get; } = start;

        public DateTime End { get; } = end;

        public TimeSpan Step { get; } = step;

        public bool IncludeEnd { get; } = includeEnd;

        public TimeSpan MaximumLookpPeriodForBestData { get; set; }

        public AggregatedDataSampleTimePositions AggregatedDataSampleTimePosition { get; set; }

        public DataSample<T>[] Read<T>(TimeSeries<T> series)
        {
            var samples = series.Source.GetDataSamples();
            var result = new List<DataSample<T>>();
            for (var time = this.Start; time < this.End || (this.IncludeEnd && time == this.End); time += this.Step)
            {
                var best = samples.LastOrDefault(s => s.Time <= time && s.Time >= time - this.MaximumLookpPeriodForBestData);
                if (best != null)
                {
                    result.Add(new DataSample<T>(time, best.Value));
                }
            }

            return [.. result];
        }
    }

    /// <summary>A model input given by a default value, a scalar series or a spatial series.</summary>
    public abstract class ModelMixedInput<TScalar, TSpatial> : IContextualValidatableObject
    {
        public TScalar DefaultValue { get; set; }

        public ModelInputTimeSeriesStepType InterpolationType { get; set; }

        public TimeSeries<TScalar> ScalarTimeSeries { get; set; }

        public TimeSeries<TSpatial> SpatialTimeSeries { get; set; }

        public bool UseScalarTimeSeries => this.ScalarTimeSeries != null;

        public bool UseSpatialTimeSeries => this.ScalarTimeSeries == null && this.SpatialTimeSeries != null;

        public SpatialGrid GetSpatialGrid() => this.SpatialTimeSeries?.SpatialGrid;

        public DataSample<TScalar>[] GetScalarDataSamples(ModelInputDataQuery query) => query.Read(this.ScalarTimeSeries);

        public DataSample<TSpatial>[] GetSpatialDataSamples(ModelInputDataQuery query) => query.Read(this.SpatialTimeSeries);

        public virtual void Validate(IObjectValidationContext context)
        {
        }
    }

    public class ModelMixedInputDouble : ModelMixedInput<double, SpatialField>
    {
    }

    public class ModelMixedInputVector2D : ModelMixedInput<Vector2D, SpatialVector2DField>
    {
    }
}
