// The example does the Influx platform's part: it loads SwanModule with the stand-ins of stubs/ and drives each job
// as the platform does. Usage: dotnet run --project example [-- <folder of a SWAN project>]
using System.Diagnostics;
using System.IO.Compression;
using BriraTra.Swip.Swan;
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
using OndeoSystems.Influx.Execution.TasksManagement;
using OndeoSystems.Influx.Hierarchies;
using OndeoSystems.Influx.Module;
using OndeoSystems.Influx.Services;
using OndeoSystems.Influx.Spatial;
using Suez.Em2s.Configuration.Services;

try
{
    // Without an argument the project is the sample folder beside the executable; GetFullPath
    // resolves a relative argument against the current directory, so later relative paths and the
    // copy at 128 work from any folder.
    var projectFolder = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "sample"));
    var configuration = new ConfigurationBuilder().SetBasePath(AppContext.BaseDirectory).AddJsonFile("appsettings.json").Build();
    var forcing = configuration.GetSection("Forcing");
    // Path.Combine returns the configured value unchanged when it is rooted, so an absolute data
    // directory is used as it is and a relative one lands beside the executable.
    InfluxEnvironment.DataDirectory = Path.Combine(AppContext.BaseDirectory, configuration["Influx:DataDirectory"]);
    // The whole data directory is removed first, so the store's Import folder, run folders and the
    // Reduced copy of step 5 start empty; otherwise File.Copy at 182 would throw on files left by
    // an earlier run.
    if (Directory.Exists(InfluxEnvironment.DataDirectory))
    {
        Directory.Delete(InfluxEnvironment.DataDirectory, true);
    }

    TraceSourceExtensions.SharedListeners.Add(new ConsoleTraceListener());
    // The executable path from configuration is made absolute against the executable's folder
    // before it is stored as a profile.
    RemoteProcess.ExecutableProfiles[string.Empty] = Path.Combine(AppContext.BaseDirectory, configuration["ComputeManager:DefaultExecutableProfile"]);

    // The platform's services and configuration.
    var services = new ServiceRegistry();
    var store = new EntityStore(services, Path.Combine(InfluxEnvironment.DataDirectory, "Import"));
    var executions = new ModelExecutionRepository();
    var tasks = new TaskRegistrationService();
    var hierarchies = new HierarchyService();
    // The same HierarchyService instance is registered under two interfaces, so the group the
    // module registers is the one read back through hierarchies.Groups at 117.
    services.Register<IConfigurationApplication>(store);
    services.Register<ILoggerFactory>(NullLoggerFactory.Instance);
    services.Register<IModelExecutionRepository>(executions);
    services.Register<ITaskRegistrationService>(tasks);
    services.Register<IHierarchyService>(hierarchies);
    services.Register<IHierarchyGroupProvider>(hierarchies);

    // 1. Module start-up.
    var module = new SwanModule();
    var runtime = new RuntimeInitializationContext(configuration);
    // InitializeRuntime must run before the next lines, because they apply the configurator
    // actions and builders found in runtime.Features only after it returns.
    module.InitializeRuntime(runtime);
    var configurator = new ConfiguratorOptions();
    runtime.Features.ConfiguratorActions.ForEach(configure => configure(configurator));
    var forms = new FormMetadataService();
    configurator.FormMetadataBuilders.ForEach(builder => builder.Configure(forms));
    var tree = new ConfigurationTreeService();
    configurator.TreeBuilders.ForEach(builder => builder.Configure(tree));
    module.Initialize(new EntityApplicationModuleInitializationContext());
    module.Setup(new ConfigurationApplicationModuleSetup(services));
    module.Setup(new ExecutionApplicationModuleSetup(services));
    // Single on the tree nodes throws unless exactly one node was built, which ends the run
    // through the catch below.
    Console.WriteLine($"Module {string.Join(", ", ModuleRegistrationMediator.ClientModuleNames)}: {configurator.Objects.Count} objects, "
        + $"{forms.Types.Count} forms, tree node '{tree.Nodes.Single().Node.DisplayName}', importers {string.Join(", ", EntityApplicationModuleInitializationContextExtension.ImportServices.Keys)}");

    // 2. Import of the SWAN project.
    var importer = (IConfigurationImport)Activator.CreateInstance(EntityApplicationModuleInitializationContextExtension.ImportServices["Swan"]);
    // The project goes to the importer as zip bytes rather than as a folder path.
    importer.Import(store, Zip(projectFolder));
    // Single requires the import to have produced exactly one model.
    var model = store.GetEntities<SwanModel>().Single();
    Console.WriteLine($"Imported model '{model.Name}' ({model.ZippedModel.Length} bytes zipped)");
    foreach (var domain in store.GetEntities<SwanDomain>())
    {
        var grid = (RectangularRegularySpacedSpatialGrid)domain.Grid;
        Console.WriteLine($"  domain {domain.Name} under {domain.Parent.Name}, path {domain.RelativePath}, grid {grid.Columns}x{grid.Rows} "
            + $"first point ({grid.HorizontalFirstPoint}, {grid.VerticalFirstPoint}) steps ({grid.HorizontalIncrement}, {grid.VerticalIncrement})");
    }

    // 3. The model set up as a user does in the configurator, saved and validated.
    var main = store.GetEntities<SwanDomain>().Single(d => d.Parent == model);
    var mainGrid = (RectangularRegularySpacedSpatialGrid)main.Grid;
    // The frame's points are the cell centres of the main grid. For example, a main grid of 11 by
    // 6 points from (0, 0) with steps of 100 gives a frame of 10 by 5 points from (50, 50) with
    // the same steps.
    var frame = new RectangularRegularySpacedSpatialGrid
    {
        Name = "Frame",
        Columns = mainGrid.Columns - 1,
        Rows = mainGrid.Rows - 1,
        HorizontalFirstPoint = mainGrid.HorizontalFirstPoint + (mainGrid.HorizontalIncrement / 2),
        VerticalFirstPoint = mainGrid.VerticalFirstPoint + (mainGrid.VerticalIncrement / 2),
        HorizontalIncrement = mainGrid.HorizontalIncrement,
        VerticalIncrement = mainGrid.VerticalIncrement,
    };
    model.Outputs.Outputs.Add(new SwanOutput { OutputType = SwanOutputType.HS });
    model.Outputs.Outputs.Add(new SwanOutput { OutputType = SwanOutputType.FOR, Domain = main });
    model.Outputs.Outputs.Add(new SwanFrameOutput { OutputType = SwanOutputType.HS, Domain = main, Grid = frame });
    model.ForcingOptions = new SwanForcingOptions { Wind = true, WaterLevel = true, BoundaryConditions = true };
    // Each forcing value from the Forcing section becomes a constant hourly series through Series
    // below; wind is a vector of its x and y parts.
    model.Inputs.Wind.Add(new SwanForcingInputVector2D { ScalarTimeSeries = Series(new Vector2D(forcing.GetValue<double>("WindX"), forcing.GetValue<double>("WindY"))) });
    model.Inputs.WaterLevel.Add(new SwanForcingInputDouble { DefaultValue = forcing.GetValue<double>("WaterLevel") });
    model.Inputs.BoundaryConditions.WaveHeight.ScalarTimeSeries = Series(forcing.GetValue<double>("WaveHeight"));
    model.Inputs.BoundaryConditions.PeriodEnergySpectrum.ScalarTimeSeries = Series(forcing.GetValue<double>("WavePeriod"));
    model.Inputs.BoundaryConditions.WaveDirection.ScalarTimeSeries = Series(forcing.GetValue<double>("WaveDirection"));
    model.Inputs.BoundaryConditions.CoefDirectionalSpreading.ScalarTimeSeries = Series(forcing.GetValue<double>("DirectionalSpreading"));
    model.RunConfiguration.InfluxScheduler.Enable = true;
    store.Save(model);
    Console.WriteLine($"Saved: output series {string.Join(", ", store.GetEntities<TimeSeriesBase>().Select(s => $"'{s.Name}' of {s.Parent.Name}"))}");
    // Validation errors and warnings are only printed; the run goes on whatever they are.
    var errors = store.Validate(model);
    Console.WriteLine($"Validated: {errors.Count} errors or warnings{string.Concat(errors.Select(e => $"{Environment.NewLine}  {e}"))}");

    // 4. Scheduling and runs: a cold start with the default options, then a scheduled run an hour later.
    var moduleContext = new ExecutionApplicationModuleContext(services, store);
    // Starting is called before Started, as for the platform's start-up of a module.
    module.Starting(moduleContext);
    module.Started(moduleContext);
    // Single throws unless exactly one task was registered while the module started.
    var (taskName, task, taskConfiguration) = tasks.Tasks.Single();
    Console.WriteLine($"Task '{taskName}' every {taskConfiguration.Scheduler.Period.TimeSpan}, group '{hierarchies.Groups[typeof(SwanModel)]}'");
    var options = (SwanRunUserParameters)((ITaskWithUserOptions)task).GetUserRunDefaultOptions();
    Console.WriteLine($"Default options: forecast time {options.TimeOfForecast:u}, cold start {options.ColdStart}, hindcast {options.HindcastHours} h, forecast {options.ForecastHours} h");
    var now = DateTime.UtcNow;
    // The first run gets the default options explicitly; the second, an hour later, has no
    // Parameters.
    task.Execute(new InfluxTaskExecutionContext { CurrentTime = now, Parameters = options, EntityStore = store, ModelExecutionRepository = executions });
    PrintRun();
    task.Execute(new InfluxTaskExecutionContext { CurrentTime = now.AddHours(1), EntityStore = store, ModelExecutionRepository = executions });
    PrintRun();

    // 5. Update of the model from the project less its nested domain.
    var reduced = Path.Combine(InfluxEnvironment.DataDirectory, "Reduced");
    CopyDirectory(projectFolder, reduced);
    // The deepest folder holding an INPUT file is taken as the nested domain. For example, with
    // Reduced/INPUT and Reduced/nest/INPUT, the longer path Reduced/nest is the one deleted.
    var nested = Directory.GetFiles(reduced, "INPUT", SearchOption.AllDirectories).Select(Path.GetDirectoryName).OrderByDescending(d => d.Length).First();
    Directory.Delete(nested, true);
    // Result blocks until the update ends; a failure arrives wrapped in an AggregateException,
    // whose message is what 165 prints.
    var result = model.SynchronizeAsync(new AssetConnectorContext { AssetConnectorFileContent = Zip(reduced) }).Result;
    Console.WriteLine($"Updated: added [{Names(result.Added)}], updated [{Names(result.Updated)}], deleted [{Names(result.Deleted)}]");
    return 0;

    void PrintRun()
    {
        // The criteria span all dates, and Last picks the newest execution of the model.
        var execution = executions.GetModelExecution<SwanModelExecution>(new ModelExecutionCriteria(model, DateTime.MinValue, DateTime.MaxValue, false)).Last();
        Console.WriteLine($"Run {execution.Id}: success {execution.Success}, forecast time {execution.ForecastTime:u}, hindcast {execution.Hindcast.TotalHours} h, "
            + $"previous run {execution.PreviousRunId}, folder {execution.RunDirectory}");
        foreach (var series in store.GetEntities<SpatialTimeSeries>())
        {
            var samples = series.Source.GetDataSamples();
            // Only the last sample is shown, one value per column of its first row; a series with
            // no samples throws here.
            Console.WriteLine($"  {series.Parent.Name} '{series.Name}' on {series.SpatialGrid.Name}: {samples.Length} samples, at {samples[^1].Time:u} "
                + string.Join(" ", Enumerable.Range(0, series.SpatialGrid.Columns).Select(c => $"{samples[^1].Value[c, 0]:0.0###}")));
        }

        foreach (var series in store.GetEntities<SpatialVector2DTimeSeries>())
        {
            var samples = series.Source.GetDataSamples();
            Console.WriteLine($"  {series.Parent.Name} '{series.Name}' on {series.SpatialGrid.Name}: {samples.Length} samples, at {samples[^1].Time:u} "
                + string.Join(" ", Enumerable.Range(0, series.SpatialGrid.Columns).Select(c => samples[^1].Value[c, 0])));
        }
    }

    // Builds a series of 97 hourly samples of one value, from 48 hours before to 48 hours after
    // the hour RoundDate gives for now, so it covers both the hindcast and the forecast of a run.
    TimeSeries<T> Series<T>(T value)
    {
        var series = new TimeSeries<T>();
        var hour = DateTime.UtcNow.RoundDate(TimeSpan.FromHours(1));
        series.Source.SaveDataSamples(Enumerable.Range(-48, 97).Select(h => new DataSample<T>(hour.AddHours(h), value)), hour);
        return series;
    }
}
catch (Exception exception)
{
    // Only the exception's message is written, and the exit code is 1 instead of the 0 returned at
    // 133.
    Console.Error.WriteLine($"Error: {exception.Message}");
    return 1;
}

static byte[] Zip(string folder)
{
    using var stream = new MemoryStream();
    // This overload leaves the folder itself out of the archive, so its files, such as INPUT, sit
    // at the archive's root.
    ZipFile.CreateFromDirectory(folder, stream);
    return stream.ToArray();
}

static void CopyDirectory(string source, string target)
{
    // Only files are copied; folders are created as their files need them, so empty folders are
    // not copied, and File.Copy throws if a target file exists.
    foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
    {
        var copy = Path.Combine(target, Path.GetRelativePath(source, file));
        Directory.CreateDirectory(Path.GetDirectoryName(copy));
        File.Copy(file, copy);
    }
}

// Joins the entities' names with commas; an empty sequence gives an empty string.
static string Names(IEnumerable<InfluxEntity> entities) => string.Join(", ", entities.Select(e => e.Name));
