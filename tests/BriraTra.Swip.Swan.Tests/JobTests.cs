/*
 * Drives the module end to end through the SwanPlatform helper: start-up registration, importing
 * the sample project into a model with its domains, synchronising from a new zip, saving series,
 * validating, scheduling and running. Most tests import first. The run tests also call
 * ImportAndConfigure and then Start, which gives the SwanTask that Run takes. Later steps read
 * state that earlier ones leave on the same platform. A second run uses the first as its previous
 * run and needs its hot files, and the default options depend on whether a run exists.
 */
using System.IO.Compression;
using BriraTra.Swip.Swan.Configuration;
using BriraTra.Swip.Swan.Execution;
using OndeoSystems.Em2s;
using OndeoSystems.Em2s.TimeSeries;
using OndeoSystems.Influx;
using OndeoSystems.Influx.Configuration;
using OndeoSystems.Influx.Entities;
using OndeoSystems.Influx.Hierarchies;
using OndeoSystems.Influx.Module;
using OndeoSystems.Influx.Services;
using OndeoSystems.Influx.Spatial;
using Xunit;

namespace BriraTra.Swip.Swan.Tests;

/// <summary>
/// One test a job, each through SwanModule, SwanImportService, SwanModel and SwanTask as the platform joins them.
/// </summary>
public class JobTests
{
    [Fact]
    public void StartUpRegistersTheModuleAndRequiresTheSwanProgram()
    {
        using (var platform = new SwanPlatform())
        {
            // Each configurable type must be registered with the configurator, and exactly one
            // form builder and one tree builder must be registered.
            Assert.Contains(typeof(SwanModel), platform.Configurator.Objects);
            Assert.Contains(typeof(SwanDomain), platform.Configurator.Objects);
            Assert.Contains(typeof(SwanFrameOutput), platform.Configurator.Objects);
            Assert.IsType<SwanConfigurationFormBuilder>(Assert.Single(platform.Configurator.FormMetadataBuilders));
            Assert.IsType<SwanConfigurationTreeBuilder>(Assert.Single(platform.Configurator.TreeBuilders));
            // The import service is registered under the key "Swan" and also resolves from the
            // service provider as ISwanImportService.
            Assert.Equal(typeof(SwanImportService), EntityApplicationModuleInitializationContextExtension.ImportServices["Swan"]);
            Assert.IsType<SwanImportService>(platform.Services.GetService(typeof(ISwanImportService)));
            Assert.Contains("SwanModule", ModuleRegistrationMediator.ClientModuleNames);
        }

        // A platform that points at a SWAN program that does not exist fails as soon as it is
        // constructed.
        Assert.Throws<FileNotFoundException>(() => new SwanPlatform("missing-swan"));
    }

    [Fact]
    public void ImportCreatesTheModelItsDomainsAndTheCleanedProject()
    {
        using var platform = new SwanPlatform();
        var model = platform.Import();
        // Domains are looked up by name. Nested sits inside Main, which sits under the model.
        SwanDomain main = platform.Domain("Main"), nested = platform.Domain("Nested");

        Assert.Equal("Modèle swan importé", model.Name);
        Assert.Same(model, main.Parent);
        Assert.Same(main, nested.Parent);
        Assert.Same(model, nested.Model);
        Assert.Equal(Path.Combine("Main", "Nested"), nested.RelativePath);
        var mainGrid = Assert.IsType<RectangularRegularySpacedSpatialGrid>(main.Grid);
        // Main's 4 by 3 meshes become 5 columns and 4 rows from the origin with 1000 steps; the
        // platform grid counts points, one more than meshes.
        Assert.Equal((5, 4, 0.0, 0.0, 1000.0, 1000.0), (mainGrid.Columns, mainGrid.Rows, mainGrid.HorizontalFirstPoint, mainGrid.VerticalFirstPoint, mainGrid.HorizontalIncrement, mainGrid.VerticalIncrement));
        var nestedGrid = Assert.IsType<RectangularRegularySpacedSpatialGrid>(nested.Grid);
        // The nested INPUT's MXC=4 gives 5 columns, here starting at (1000, 1000) with 500 steps.
        Assert.Equal((5, 3, 1000.0, 1000.0, 500.0, 500.0), (nestedGrid.Columns, nestedGrid.Rows, nestedGrid.HorizontalFirstPoint, nestedGrid.VerticalFirstPoint, nestedGrid.HorizontalIncrement, nestedGrid.VerticalIncrement));
        // The stored zip keeps only each domain's INPUT and its input files. Filtering out empty
        // names drops directory entries, and ordinal order makes the comparison stable.
        using var zip = new ZipArchive(new MemoryStream(model.ZippedModel));
        Assert.Equal(
            ["Main/INPUT", "Main/Nested/INPUT", "Main/Nested/inputs/BATHY.BOT", "Main/inputs/BATHY.BOT", "Main/inputs/GRID.GRD"],
            zip.Entries.Where(e => e.Name.Length > 0).Select(e => e.FullName).Order(StringComparer.Ordinal));

        // A failed import leaves no extracted files behind.
        var noInput = Directory.CreateDirectory(Path.Combine(InfluxEnvironment.DataDirectory, "NoInput", "Main")).Parent.FullName;
        // A Main folder without INPUT is rejected, and the working directory must be left empty
        // afterwards.
        Assert.Throws<NotSupportedException>(() => platform.Import(noInput));
        Assert.Empty(Directory.GetFileSystemEntries(platform.Store.WorkingDirectory));
    }

    [Fact]
    public async Task UpdateReportsTheDomainsDeletedAddedAndUpdated()
    {
        using var platform = new SwanPlatform();
        var model = platform.Import();
        var nested = platform.Domain("Nested");

        // The copy built here yields no Nested domain, so syncing deletes it and updates only the
        // model.
        var result = await model.SynchronizeAsync(new AssetConnectorContext { AssetConnectorFileContent = SwanPlatform.Zip(platform.CopySample("Main/Nested")) });
        Assert.Same(nested, Assert.Single(result.Deleted));
        Assert.Same(model, Assert.Single(result.Updated));
        Assert.Empty(result.Added);

        // Syncing the full sample again adds Nested back as a new domain under the existing Main.
        result = await model.SynchronizeAsync(new AssetConnectorContext { AssetConnectorFileContent = SwanPlatform.Zip(SwanPlatform.SampleFolder) });
        nested = Assert.IsType<SwanDomain>(Assert.Single(result.Added));
        Assert.Same(platform.Domain("Main"), nested.Parent);

        var gridId = nested.Grid.Id;
        // Lowering MXC from 4 to 2 in the nested INPUT gives 3 columns. The grid keeps its Id, so
        // it is changed in place rather than replaced.
        var changed = platform.CopySample(null, "Main/Nested/INPUT", "MXC=4", "MXC=2");
        result = await model.SynchronizeAsync(new AssetConnectorContext { AssetConnectorFileContent = SwanPlatform.Zip(changed) });
        // Updated lists the changed domain before the model.
        Assert.Equal([nested, model], result.Updated);
        Assert.Equal((3, gridId), (nested.Grid.Columns, nested.Grid.Id));

        // An update gives a domain stored without a grid its grid.
        platform.Domain("Main").Grid = null;
        nested.Grid = null;
        // Both domains lack a grid, so both count as updated, parent before child and then the
        // model.
        result = await model.SynchronizeAsync(new AssetConnectorContext { AssetConnectorFileContent = SwanPlatform.Zip(changed) });
        Assert.Equal([platform.Domain("Main"), nested, model], result.Updated);
        Assert.Equal((5, 3), (platform.Domain("Main").Grid.Columns, nested.Grid.Columns));
    }

    [Fact]
    public void SaveCreatesOneSeriesPerOutputDomainAndGridAndDeletesObsoleteOnes()
    {
        using var platform = new SwanPlatform();
        var model = platform.ImportAndConfigure();

        var spatial = platform.Store.GetEntities<SpatialTimeSeries>();
        // There is one scalar series per domain and output grid: Main has its own grid and the
        // Frame grid, and Nested has only its own grid.
        Assert.Equal(["Main Frame", "Main Main", "Nested Nested"], spatial.Select(s => $"{s.Parent.Name} {s.SpatialGrid.Name}").Order());
        Assert.All(spatial, s => Assert.Equal("Hauteur de vague significative", s.Name));
        var vector = Assert.Single(platform.Store.GetEntities<SpatialVector2DTimeSeries>());
        // The vector output gives one series, on Main's grid.
        Assert.Equal(("Gradient des contraintes de radiation", "Main", "Main"), (vector.Name, vector.Parent.Name, vector.SpatialGrid.Name));

        // Removing the output at index 1 and saving deletes the vector series; the scalar series
        // stay the same entities.
        model.Outputs.Outputs.RemoveAt(1);
        platform.Store.Save(model);
        Assert.Empty(platform.Store.GetEntities<SpatialVector2DTimeSeries>());
        Assert.Equal(spatial, platform.Store.GetEntities<SpatialTimeSeries>());
    }

    [Fact]
    public void ValidateReportsInterpolationWarningsAndInputErrors()
    {
        using var platform = new SwanPlatform();
        var model = platform.Import();
        // Mixed interpolation on water level, wind and boundary wave height yields one warning per
        // input, each naming that input. The cell-less water-level grid adds the error for the
        // forcing group.
        model.Inputs.WaterLevel.Add(new SwanForcingInputDouble { InterpolationType = ModelInputTimeSeriesStepType.Mixed, SpatialTimeSeries = new SpatialTimeSeries { SpatialGrid = new IrregularGrid() } });
        model.Inputs.Wind.Add(new SwanForcingInputVector2D { InterpolationType = ModelInputTimeSeriesStepType.Mixed });
        model.Inputs.BoundaryConditions.WaveHeight.InterpolationType = ModelInputTimeSeriesStepType.Mixed;
        // This frame output has no grid, which gives the grid-domain error; the DIR output below
        // has a grid and adds nothing.
        model.Outputs.Outputs.Add(new SwanFrameOutput { OutputType = SwanOutputType.HS });
        model.Outputs.Outputs.Add(new SwanFrameOutput { OutputType = SwanOutputType.DIR, Grid = SwanPlatform.FrameGrid() });

        Assert.Equal(
            [
                "Error: Le domaine de la grille doit être spécifié",
                "Error: Une valeur exacte a été spécifié pour une grille non structurée dans le groupe d'entrée forcing",
                "Warning: Le niveau non structuré ne peut être supporté par une interpolation planaire (Water level)",
                "Warning: Le niveau non structuré ne peut être supporté par une interpolation planaire (Wave height)",
                "Warning: Le niveau non structuré ne peut être supporté par une interpolation planaire (Wind)",
            ],
            platform.Store.Validate(model).Select(e => e.ToString()).Order(StringComparer.Ordinal));
    }

    [Fact]
    public void StartingRegistersATaskForEachScheduledModel()
    {
        using var platform = new SwanPlatform();
        var model = platform.Import();
        model.RunConfiguration.InfluxScheduler.Enable = true;
        model.RunConfiguration.ContiniousSchedule.Enable = true;
        // This model has no schedule enabled, so only the imported model should get a task.
        platform.Store.AddEntity(new SwanModel { Name = "Unscheduled" });

        platform.Start();

        var (name, task, configuration) = Assert.Single(platform.Tasks.Tasks);
        Assert.Equal("SWAN Modèle swan importé", name);
        Assert.IsType<SwanTask>(task);
        // The scheduler period is 12 hours, and the single trigger is the continuous schedule's
        // own period object.
        Assert.Equal(TimeSpan.FromHours(12), configuration.Scheduler.Period.TimeSpan);
        Assert.Same(model.RunConfiguration.ContiniousSchedule.Period, Assert.Single(configuration.Triggers));
        // Running at start-up, running concurrently and skipping missed periods must all be off.
        Assert.False(configuration.RunImmediatelyAfterStartup || configuration.AllowConcurrentExecution || configuration.SkipNonExecutedPeriodicActions);
        Assert.Equal("SWAN", platform.Hierarchies.Groups[typeof(SwanModel)].ToString());
        Assert.Single(platform.Hierarchies.Extenders[StandardHierarchies.System]);
    }

    [Fact]
    public void DefaultOptionsColdStartWithoutPreviousRunElseHindcastSinceTheLastRun()
    {
        using var platform = new SwanPlatform();
        platform.ImportAndConfigure();
        var task = platform.Start();

        // With no earlier run, the defaults are a cold start with 8 hours of hindcast and 12 hours
        // of forecast, at the current UTC time rounded to the hour.
        var options = (SwanRunUserParameters)task.GetUserRunDefaultOptions();
        Assert.Equal((true, 8, 12), (options.ColdStart, options.HindcastHours, options.ForecastHours));
        Assert.Equal(DateTime.UtcNow.RoundDate(TimeSpan.FromHours(1)), options.TimeOfForecast);

        // Running with the forecast time moved back 3 hours sets up the next hindcast.
        options.TimeOfForecast = options.TimeOfForecast.AddHours(-3);
        options.Options.RemoteNodeName = "node-1";
        platform.Run(task, DateTime.UtcNow, options);

        var next = (SwanRunUserParameters)task.GetUserRunDefaultOptions();
        // The next defaults switch to a hot start. Hindcast and minimal hindcast are both 3, the
        // hours since the last run's forecast time, and the remote node chosen for that run is
        // kept.
        Assert.Equal((false, 3, 3, "node-1"), (next.ColdStart, next.HindcastHours, next.MinimalHindcastHours, next.Options.RemoteNodeName));
    }

    [Fact]
    public void ColdThenScheduledHotStartRunsSaveTheOutputsAndRecordTheExecutions()
    {
        using var platform = new SwanPlatform();
        var boundary = "BOUNDSPEC SIDE WEST CCW CONSTANT FILE 'inputs/TPAR_W.DAT' 1";
        // The single west boundary line is replaced with a west line and a south line, so that two
        // boundary files are produced.
        var model = platform.ImportAndConfigure(folder: platform.CopySample(null, "Main/INPUT", boundary, boundary + "\nBOUNDSPEC SIDE SOUTH CCW CONSTANT FILE 'inputs/TPAR_S.DAT' 1"));
        var task = platform.Start();
        var options = (SwanRunUserParameters)task.GetUserRunDefaultOptions();

        var cold = platform.Run(task, DateTime.UtcNow, options);
        // The second run, one hour after the cold run's forecast time, is hot-started from the
        // cold run.
        var hot = platform.Run(task, options.TimeOfForecast.AddHours(1));

        // The hot run refers to the cold run, and its hindcast covers the one hour between them.
        Assert.Equal((true, true, cold.Id, 1.0), (cold.Success, hot.Success, hot.PreviousRunId, hot.Hindcast.TotalHours));
        Assert.False(model.FaultState.Value);
        var mainFolder = Path.Combine(hot.RunDirectory, "Main");
        // The hot run's INPUT starts from the hot file, which has been copied into the domain's
        // inputs.
        Assert.Contains("INIT HOTSTART 'inputs/HotFile' UNF", File.ReadAllLines(Path.Combine(mainFolder, "INPUT")));
        Assert.True(File.Exists(Path.Combine(mainFolder, "inputs", "HotFile")));
        Assert.Contains($"Run ID: {hot.Id}", File.ReadAllText(Path.Combine(hot.RunDirectory, "RunInformation.txt")));
        Assert.Contains("SWAN stand-in", File.ReadAllText(Path.Combine(hot.RunDirectory, "Swan_Nested.log")));
        // The wind list file VentSWAN.vent must have 14 lines.
        Assert.Equal(14, File.ReadAllLines(Path.Combine(mainFolder, "inputs", "VentSWAN.vent")).Length);
        // Boundary files are written in fixed-width rows, so the second line must have the same
        // length as this sample row.
        Assert.Equal("20261210.000000  1.500000 8.00000 270.000000 20.00000".Length, File.ReadAllLines(Path.Combine(mainFolder, "inputs", "TPAR1.dat"))[1].Length);
        // The south boundary file is renamed TPAR2.dat in INPUT and written next to the first one.
        Assert.Contains("BOUNDSPEC SIDE SOUTH CCW CONSTANT FILE 'inputs/TPAR2.dat' 1", File.ReadAllLines(Path.Combine(mainFolder, "INPUT")));
        Assert.True(File.Exists(Path.Combine(mainFolder, "inputs", "TPAR2.dat")));
        // Each entry of the water-level list must point to a WLEV_ file under inputs/wlev.
        Assert.All(File.ReadAllLines(Path.Combine(mainFolder, "inputs", "WlevSWAN.wlev")), f => Assert.StartsWith(Path.Combine("inputs", "wlev", "WLEV_"), f));

        // The SWAN stand-in gives each compute point p the value p + h / 100, h the hour of the output time.
        var end = options.TimeOfForecast.AddHours(13);
        // For example, an output at 07:00 gives h = 0.07.
        double h = end.Hour / 100.0;
        // 22 samples fit one per hour from 8 hours before the first forecast time to 13 hours
        // after it. Column 4, row 3 of Main's 5 by 4 grid is point 3 × 5 + 4 + 1 = 20.
        AssertLastSample(platform, "Main", "Main", end, 22, (0, 0, 1 + h), (4, 3, 20 + h));
        // Nested is 5 by 3, so column 4, row 2 is point 2 × 5 + 4 + 1 = 15.
        AssertLastSample(platform, "Nested", "Nested", end, 22, (0, 0, 1 + h), (4, 2, 15 + h));
        AssertLastSample(platform, "Main", "Frame", end, 22, (0, 0, 4 + h), (2, 1, 11 + h));
        var vector = Assert.Single(platform.Store.GetEntities<SpatialVector2DTimeSeries>()).Source.GetDataSamples()[^1];
        // Cell (1, 0) of the vector series carries point 2's value in X and its negative in Y,
        // compared to 6 decimal places.
        Assert.Equal((end, 2 + h, -(2 + h)), (vector.Time, Math.Round(vector.Value[1, 0].X, 6), Math.Round(vector.Value[1, 0].Y, 6)));

        // A hot start needs the hot file that the previous run left in each domain.
        var hotFile = Path.Combine(hot.RunDirectory, "Main", "Nested", "outputs", "HotFile");
        File.Delete(hotFile);
        // Without the nested hot file the next run fails, and the message is that file's path.
        Assert.Equal(hotFile, Assert.Throws<FileNotFoundException>(() => platform.Run(task, options.TimeOfForecast.AddHours(2))).Message);
    }

    /// <summary>
    /// Finds the scalar series by domain and grid name. It then checks the sample count and the
    /// last sample's time, and compares each listed cell of the last sample to 6 decimal places.
    /// Value is indexed by column, then row.
    /// </summary>
    private static void AssertLastSample(SwanPlatform platform, string domain, string grid, DateTime time, int count, params (int Column, int Row, double Value)[] cells)
    {
        var samples = platform.Store.GetEntities<SpatialTimeSeries>().Single(s => s.Parent.Name == domain && s.SpatialGrid.Name == grid).Source.GetDataSamples();
        Assert.Equal((count, time), (samples.Length, samples[^1].Time));
        Assert.All(cells, cell => Assert.Equal(cell.Value, samples[^1].Value[cell.Column, cell.Row]!.Value, 6));
    }

    /// <summary>
    /// A grid with no cells that stands as a non-rectangular grid in the validation test.
    /// </summary>
    private sealed class IrregularGrid : SpatialGrid
    {
        public override IEnumerable<SpatialCell> Cells => [];
    }
}
