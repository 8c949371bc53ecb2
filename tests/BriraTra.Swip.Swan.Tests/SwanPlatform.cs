/*
 * Hosts SwanModule the way the platform does, with an entity store, service registry, execution
 * repository, task registry and hierarchy service of its own in a fresh data folder. The
 * constructor sets the static data directory and the default executable, registers the services,
 * then runs the module's runtime, initialization and setup phases in order. Tests then call Import
 * or ImportAndConfigure, then Start to get the registered task, then Run, and read the result back
 * with LastExecution. Because the data directory and executable profiles are static, the assembly
 * runs its tests one at a time. Dispose deletes the data folder.
 */
using System.IO.Compression;
using BriraTra.Swip.Swan.Execution;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using OndeoSystems.ComputeManager.Client;
using OndeoSystems.Em2s;
using OndeoSystems.Em2s.Execution;
using OndeoSystems.Em2s.Runtime;
using OndeoSystems.Em2s.Serialization.Registry;
using OndeoSystems.Em2s.TimeSeries;
using OndeoSystems.Influx;
using OndeoSystems.Influx.Configuration;
using OndeoSystems.Influx.Execution;
using OndeoSystems.Influx.Execution.Services;
using OndeoSystems.Influx.Hierarchies;
using OndeoSystems.Influx.Module;
using OndeoSystems.Influx.Spatial;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BriraTra.Swip.Swan.Tests;

/// <summary>
/// The platform's part, as the example does it: SwanModule loaded with the stand-ins, in a data folder of its own.
/// </summary>
internal sealed class SwanPlatform : IDisposable
{
    /// <summary>
    /// Rounded to the hour once per process, so every series built by Series lands on the same
    /// hourly instants.
    /// </summary>
    public static readonly DateTime Now = DateTime.UtcNow.RoundDate(TimeSpan.FromHours(1));

    /// <summary>
    /// A new folder per platform, so each test imports into its own store.
    /// </summary>
    private readonly string dataDirectory = Path.Combine(Path.GetTempPath(), "swan-tests", Guid.NewGuid().ToString("N"));

    public SwanPlatform(string swanPath = "swan")
    {
        // Must be set before the store is created, because the store's import path is built from
        // it.
        InfluxEnvironment.DataDirectory = this.dataDirectory;
        // The empty key is the default profile, pointed at the swan executable copied to the test
        // output folder.
        RemoteProcess.ExecutableProfiles[string.Empty] = Path.Combine(AppContext.BaseDirectory, "swan");
        this.Store = new EntityStore(this.Services, Path.Combine(InfluxEnvironment.DataDirectory, "Import"));
        this.Services.Register<IConfigurationApplication>(this.Store);
        this.Services.Register<ILoggerFactory>(NullLoggerFactory.Instance);
        this.Services.Register<IModelExecutionRepository>(this.Executions);
        this.Services.Register<ITaskRegistrationService>(this.Tasks);
        this.Services.Register<IHierarchyService>(this.Hierarchies);
        this.Services.Register<IHierarchyGroupProvider>(this.Hierarchies);

        // The SWAN path reaches the module only through this in-memory configuration key.
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["Swan:Path"] = swanPath }).Build();
        var runtime = new RuntimeInitializationContext(configuration);
        this.Module.InitializeRuntime(runtime);
        // The configurator actions are collected by InitializeRuntime, so they can only be applied
        // after it.
        runtime.Features.ConfiguratorActions.ForEach(configure => configure(this.Configurator));
        this.Module.Initialize(new EntityApplicationModuleInitializationContext());
        // Both setup phases resolve the services registered above, so those registrations come
        // first.
        this.Module.Setup(new ConfigurationApplicationModuleSetup(this.Services));
        this.Module.Setup(new ExecutionApplicationModuleSetup(this.Services));
    }

    public static string SampleFolder => Path.Combine(AppContext.BaseDirectory, "sample");

    public ServiceRegistry Services { get; } = new ServiceRegistry();

    public EntityStore Store { get; }

    public ModelExecutionRepository Executions { get; } = new ModelExecutionRepository();

    public TaskRegistrationService Tasks { get; } = new TaskRegistrationService();

    public HierarchyService Hierarchies { get; } = new HierarchyService();

    public SwanModule Module { get; } = new SwanModule();

    public ConfiguratorOptions Configurator { get; } = new ConfiguratorOptions();

    /// <summary>
    /// Single throws unless the store holds exactly one SwanModel.
    /// </summary>
    public SwanModel Model => this.Store.GetEntities<SwanModel>().Single();

    public SwanDomain Domain(string name) => this.Store.GetEntities<SwanDomain>().Single(d => d.Name == name);

    public static byte[] Zip(string folder)
    {
        using var stream = new MemoryStream();
        // The importer takes the project as zip bytes, so the folder is zipped in memory.
        ZipFile.CreateFromDirectory(folder, stream);
        return stream.ToArray();
    }

    /// <summary>
    /// Copies the sample project, less the files and folders given, with a line of a domain's INPUT replaced.
    /// </summary>
    public string CopySample(string removed = null, string inputFile = "Main/INPUT", string oldText = "", string newText = "")
    {
        // Created under the data directory so that Dispose removes the copy too.
        var folder = Path.Combine(InfluxEnvironment.DataDirectory, "Project" + Guid.NewGuid().ToString("N"));
        foreach (var file in Directory.GetFiles(SampleFolder, "*", SearchOption.AllDirectories))
        {
            var copy = Path.Combine(folder, Path.GetRelativePath(SampleFolder, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }

        // The removed path is relative to the copy and is deleted recursively.
        if (removed != null)
        {
            Directory.Delete(Path.Combine(folder, removed), true);
        }

        // An empty oldText skips the edit; otherwise Replace changes every occurrence in that
        // INPUT file.
        if (oldText.Length > 0)
        {
            var input = Path.Combine(folder, inputFile);
            File.WriteAllText(input, File.ReadAllText(input).Replace(oldText, newText));
        }
        return folder;
    }

    public SwanModel Import(string folder = null)
    {
        // A new importer instance is created from the type registered under the key Swan.
        var importer = (IConfigurationImport)Activator.CreateInstance(EntityApplicationModuleInitializationContextExtension.ImportServices["Swan"]);
        importer.Import(this.Store, Zip(folder ?? SampleFolder));
        return this.Model;
    }

    /// <summary>
    /// Sets the model up as a user does: HS on all domains, FOR on the main domain, HS on a frame grid between the main
    /// domain's compute points; wind, default water level and boundary conditions; scheduler enabled. Then saves it.
    /// </summary>
    public SwanModel ImportAndConfigure(bool wind = true, bool waterLevel = true, int boundaryFromHour = -48, string folder = null)
    {
        var model = this.Import(folder);
        var main = this.Domain("Main");
        // An HS output with no Domain set applies to all domains.
        model.Outputs.Outputs.Add(new SwanOutput { OutputType = SwanOutputType.HS });
        model.Outputs.Outputs.Add(new SwanOutput { OutputType = SwanOutputType.FOR, Domain = main });
        model.Outputs.Outputs.Add(new SwanFrameOutput { OutputType = SwanOutputType.HS, Domain = main, Grid = FrameGrid() });
        model.ForcingOptions = new SwanForcingOptions { Wind = wind, WaterLevel = waterLevel, BoundaryConditions = true };
        model.Inputs.Wind.Add(new SwanForcingInputVector2D { ScalarTimeSeries = Series(new Vector2D(8, -3)) });
        model.Inputs.WaterLevel.Add(new SwanForcingInputDouble { DefaultValue = 0.4 });
        // Only wave height takes boundaryFromHour, so a test can make its length differ from the
        // other three boundary series.
        model.Inputs.BoundaryConditions.WaveHeight.ScalarTimeSeries = Series(1.5, boundaryFromHour);
        model.Inputs.BoundaryConditions.PeriodEnergySpectrum.ScalarTimeSeries = Series(8.0);
        model.Inputs.BoundaryConditions.WaveDirection.ScalarTimeSeries = Series(270.0);
        model.Inputs.BoundaryConditions.CoefDirectionalSpreading.ScalarTimeSeries = Series(20.0);
        model.RunConfiguration.InfluxScheduler.Enable = true;
        // Saving persists the edits so that Start and Run see the configured model.
        this.Store.Save(model);
        return model;
    }

    public SwanTask Start()
    {
        var context = new ExecutionApplicationModuleContext(this.Services, this.Store);
        // Starting and then Started register the module's task with Tasks; Single expects exactly
        // one.
        this.Module.Starting(context);
        this.Module.Started(context);
        return (SwanTask)this.Tasks.Tasks.Single().Task;
    }

    public SwanModelExecution Run(SwanTask task, DateTime time, SwanRunUserParameters parameters = null)
    {
        // Null parameters mark a scheduled run; the execution is read back afterwards, and is null
        // if the task recorded none.
        task.Execute(new InfluxTaskExecutionContext { CurrentTime = time, Parameters = parameters, EntityStore = this.Store, ModelExecutionRepository = this.Executions });
        return this.LastExecution();
    }

    public SwanModelExecution LastExecution() =>
        this.Executions.GetModelExecution<SwanModelExecution>(new ModelExecutionCriteria(this.Model, DateTime.MinValue, DateTime.MaxValue, false)).LastOrDefault();

    public void Dispose()
    {
        // Guarded because a test may never have created the folder.
        if (Directory.Exists(this.dataDirectory))
        {
            Directory.Delete(this.dataDirectory, true);
        }
    }

    /// <summary>
    /// The frame grid: 3 by 2 cells whose centres lie in the middle of four of the main domain's compute points.
    /// </summary>
    public static RectangularRegularySpacedSpatialGrid FrameGrid() => new RectangularRegularySpacedSpatialGrid
    {
        Name = "Frame",
        Columns = 3,
        Rows = 2,
        HorizontalFirstPoint = 500,
        VerticalFirstPoint = 500,
        HorizontalIncrement = 1000,
        VerticalIncrement = 1000,
    };

    /// <summary>
    /// An hourly series of one value, from the given hour to two days after now.
    /// </summary>
    public static TimeSeries<T> Series<T>(T value, int fromHour = -48)
    {
        var series = new TimeSeries<T>();
        // Range(fromHour, 49 - fromHour) yields hours fromHour to 48; with -48 that is 97 samples,
        // with -2 it is 51.
        series.Source.SaveDataSamples(Enumerable.Range(fromHour, 49 - fromHour).Select(h => new DataSample<T>(Now.AddHours(h), value)), Now);
        return series;
    }
}
