/*
 * Defines the SWAN model entity, which holds its run settings, forcing options, inputs, outputs
 * and zipped native model files as persisted configuration, and keeps the model's output time
 * series in step with its outputs each time it is saved. On save, OnSaveInfluxEntity resolves the
 * grids used by frame outputs and gathers the domains whose ModelId matches the model. It
 * snapshots their existing SWAN spatial series, then finds or creates one scalar or vector series
 * per output, domain and grid, and deletes any snapshot series no output claimed. Validation warns
 * about mixed interpolation on forcing and boundary inputs. SynchronizeAsync passes asset
 * connector file content to an import service and reports the resulting entity changes.
 */
namespace BriraTra.Swip.Swan;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using OndeoSystems.Em2s;
using OndeoSystems.Em2s.Configuration;
using OndeoSystems.Em2s.TimeSeries;
using OndeoSystems.Influx;
using OndeoSystems.Influx.Configuration;
using OndeoSystems.Influx.Entities;
using OndeoSystems.Influx.Execution;

using Suez.Em2s.Configuration.Services;

using BriraTra.Swip.Swan.Configuration;
using BriraTra.Swip.Swan.Entities;

/// <summary>
/// SWAN model.
/// </summary>
[DataContract(Namespace = "http://schemas.BriraTra.com/swan/1.0.0")]
[LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.SwanModel))]
public class SwanModel : Model
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SwanModel"/> class.
    /// </summary>
    public SwanModel()
    {
        // Every configuration section gets its own fresh instance, so a new model has no null
        // sections; OnValidate and OnSaveInfluxEntity dereference Inputs and Outputs without
        // checking them for null.
        this.RunConfiguration = new SwanRunConfiguration();
        this.ForcingOptions = new SwanForcingOptions();
        this.HindcastOffsetHours = 0;
        this.Inputs = new SwanInputs();
        this.Outputs = new SwanOutputs();
        // The default of 10 lies inside the 1 to 50 range declared on RunHistoryRetentionDays, and
        // the hindcast offset of 0 set above is the low end of its own 0 to 50 range.
        this.RunHistoryRetentionDays = 10;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets a value indicating whether the model requires input.
    /// </summary>
    public bool RequiresInput => true;

    /// <summary>
    /// Gets or sets the run history retention days.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.RunHistoryRetentionDays))]
    [System.ComponentModel.DataAnnotations.Range(1, 50)]
    public int RunHistoryRetentionDays { get; set; }

    /// <summary>
    /// Gets or sets the run configuration.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.RunConfiguration))]
    public SwanRunConfiguration RunConfiguration { get; set; }

    /// <summary>
    /// Gets or sets the hindcast offset in hours, i.e. the period between the start of the previous run and the start of the current run.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.HindcastOffsetHours))]
    [System.ComponentModel.DataAnnotations.Range(0, 50)]
    public int HindcastOffsetHours { get; set; }

    /// <summary>
    /// Gets or sets the inputs.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.Inputs))]
    public SwanInputs Inputs { get; set; }

    /// <summary>
    /// Gets or sets the boundary forcing options.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.ForcingOptions))]
    public SwanForcingOptions ForcingOptions { get; set; }

    /// <summary>
    /// Gets or sets the outputs.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.Outputs))]
    public SwanOutputs Outputs { get; set; }

    /// <summary>
    /// Gets or sets the zipped model, in native SWAN file format (.sw1 for settings, .bot for bathymetry, bnd for boundaries).
    /// </summary>
    [ConfigurationPersistable]
    public byte[] ZippedModel { get; set; }

    #endregion

    #region Methods

    /// <inheritdoc />
    public override IReadOnlyList<ITimeSeriesBase> GetOutputTimeSeries(IExecutionEntityStore entityStore) => new List<ITimeSeriesBase>();

    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    public async Task<AssetProviderSynchronizationResult> SynchronizeAsync(AssetConnectorContext context)
    {
        // The import service records its changes in this context rather than returning them, so
        // the added, updated and deleted sets below are read back from the same instance after
        // Update has run.
        var importContext = new ImportContext(this.ServiceProvider.GetService<IConfigurationApplication>());

        var swanImportService = this.ServiceProvider.GetService<ISwanImportService>();
        // The model's Id is passed so the import service can attach the imported file content to
        // this model.
        swanImportService.Update(importContext, this.Id, context.AssetConnectorFileContent);

        var added = importContext.GetAddedEntities();
        var updated = importContext.GetUpdatedEntities();
        var deleted = importContext.GetDeletedEntities();

        var builder = AssetProviderSynchronizationResultBuilder.Create()
            .WithAddedEntities(added)
            .WithUpdatedEntities(updated)
            .WithDeletedEntities(deleted);

        return builder.Build();
    }

    /// <summary>
    /// Gets the name of the model folder.
    /// Uses the mnemonic if it is defined, falling back to the name
    /// and using the Id if the name is not
    /// defined.
    /// </summary>
    /// <returns>A valid file name.</returns>
    internal string GetModelDirectoryName()
    {
        // Whitespace counts as undefined at each step. For example, Mnemonic "  " with Name "Bay
        // A" yields the sanitised "Bay A", and when both are blank the Guid text of Id is used.
        if (!string.IsNullOrWhiteSpace(this.Mnemonic))
        {
            return PathHelper.GetValidStringForFileName(this.Mnemonic);
        }

        if (!string.IsNullOrWhiteSpace(this.Name))
        {
            return PathHelper.GetValidStringForFileName(this.Name);
        }

        return PathHelper.GetValidStringForFileName(this.Id.ToString());
    }

    /// <summary>
    /// Returns every domain nested under this model at any depth, not only its direct children.
    /// Direct children come first, then each child's subtree in turn, and the passed list is left
    /// unchanged.
    /// </summary>
    internal IList<SwanDomain> GetDomains(IList<SwanDomain> nonFilteredDomains)
    {
        var domains = new List<SwanDomain>();
        PopulateDomains(nonFilteredDomains, this.Id, domains);
        return domains;
    }

    /// <inheritdoc/>
    protected override void OnSaveInfluxEntity(IInfluxEntitySaveChangesContext context)
    {
        // The base save logic runs before any series are looked up, created or deleted here.
        base.OnSaveInfluxEntity(context);

        var logger = context.ServiceProvider.GetService<ILoggerFactory>().CreateLogger<SwanModel>();
        // ToArray runs the lazy LoadGrids iterator once, so each grid lookup and missing-grid
        // warning happens a single time, even though the per-output loop below reads the grids
        // many times.
        var grids = this.LoadGrids(context, logger).ToArray();

        // Domains are picked by ModelId here, unlike GetDomains, which follows the Parent chain.
        var allDomains = context.GetEntities<SwanDomain>().Where(d => d.ModelId == this.Id).ToList();
        // The snapshot is taken before any series is created below, so only series that already
        // existed can be considered for deletion at the end.
        var timeSeries = GetExistingTimeSeries(context, allDomains);

        // Collects the Id of every series that an output keeps or creates; whatever else is in the
        // snapshot gets deleted.
        var outputSeries = new List<Guid>();
        foreach (var output in this.Outputs.Outputs)
        {
            var displayName = GetOutputDisplayName(output.OutputType);
            var outputDomain = GetOutputDomain(output, allDomains);
            // AddRange enumerates the lazy GetOrCreateSeriesForOutput iterator, and that is when
            // series are actually found or added to the repository.
            outputSeries.AddRange(GetOrCreateSeriesForOutput(context, grids, output, displayName, outputDomain, logger));
        }

        // Any existing SWAN series that no current output claimed is removed. For example, a
        // series left behind after its output was taken out of the configuration, or after a frame
        // output switched to another grid, is deleted.
        foreach (var spatial in timeSeries.Where(spatial => !outputSeries.Contains(spatial.Id)).ToList())
        {
            logger.LogInformation("Deleting series {SeriesName}({SeriesId})", spatial.Name, spatial.Id);
            context.Repository.Delete(spatial);
        }
    }

    /// <inheritdoc/>
    protected override void OnValidate(IObjectValidationContext context)
    {
        base.OnValidate(context);

        // Ensure water level is defined by a grid.
        foreach (SwanForcingInputDouble wl in this.Inputs.WaterLevel)
        {
            // Each water level entry with mixed interpolation adds its own warning, so two such
            // entries give two identical warnings; the save is not blocked because the type is
            // Warning.
            if (wl.InterpolationType == ModelInputTimeSeriesStepType.Mixed)
            {
                var message = string.Format(Entities.EntitiesResources.WrongInterpolation, SwanResources.WaterLevel);
                context.AddError(new ObjectValidationError(ObjectValidationErrorType.Warning, message));
            }
        }

        // Ensure wind is defined by a grid.
        foreach (SwanForcingInputVector2D wind in this.Inputs.Wind)
        {
            if (wind.InterpolationType == ModelInputTimeSeriesStepType.Mixed)
            {
                var message = string.Format(Entities.EntitiesResources.WrongInterpolation, SwanResources.Wind);
                context.AddError(new ObjectValidationError(ObjectValidationErrorType.Warning, message));
            }
        }

        // Ensure coefDirectionalSpreading is defined by a grid.
        if (this.Inputs.BoundaryConditions.CoefDirectionalSpreading.InterpolationType == ModelInputTimeSeriesStepType.Mixed)
        {
            var message = string.Format(Entities.EntitiesResources.WrongInterpolation, SwanResources.CoefDirectionalSpreading);
            context.AddError(new ObjectValidationError(ObjectValidationErrorType.Warning, message));
        }

        // Ensure waveDirection is defined by a grid.
        if (this.Inputs.BoundaryConditions.WaveDirection.InterpolationType == ModelInputTimeSeriesStepType.Mixed)
        {
            var message = string.Format(Entities.EntitiesResources.WrongInterpolation, SwanResources.WaveDirection);
            context.AddError(new ObjectValidationError(ObjectValidationErrorType.Warning, message));
        }

        // Ensure waveHeight is defined by a grid.
        if (this.Inputs.BoundaryConditions.WaveHeight.InterpolationType == ModelInputTimeSeriesStepType.Mixed)
        {
            var message = string.Format(Entities.EntitiesResources.WrongInterpolation, SwanResources.WaveHeight);
            context.AddError(new ObjectValidationError(ObjectValidationErrorType.Warning, message));
        }

        // Ensure periodEnergySpectrum is defined by a grid.
        if (this.Inputs.BoundaryConditions.PeriodEnergySpectrum.InterpolationType == ModelInputTimeSeriesStepType.Mixed)
        {
            var message = string.Format(Entities.EntitiesResources.WrongInterpolation, SwanResources.PeriodEnergySpectrum);
            context.AddError(new ObjectValidationError(ObjectValidationErrorType.Warning, message));
        }
    }

    #endregion

    #region Static methods

    /// <summary>
    /// For each domain, collects scalar series whose source is SwanSpatialDataSource and vector
    /// series whose source is SwanSpatialVector2DDataSource, both parented to that domain. Series
    /// from any other source are never returned, so the save step never deletes them.
    /// </summary>
    private static List<TimeSeriesBase> GetExistingTimeSeries(IInfluxEntitySaveChangesContext context, List<SwanDomain> allDomains)
    {
        var allTimeSeries = new List<TimeSeriesBase>();
        var allGridTimeSeries = context.GetEntities<SpatialTimeSeries>();
        var allVecTimeSeries = context.GetEntities<SpatialVector2DTimeSeries>();

        foreach (var domain in allDomains)
        {
            var gridTimeSeries = allGridTimeSeries.Where(t => t.Source != null && t.Source is SwanSpatialDataSource)
                .Where(d => d.Parent != null && d.Parent.Id == domain.Id)
                .ToList();

            var vecTimeSeries = allVecTimeSeries.Where(t => t.Source != null && t.Source is SwanSpatialVector2DDataSource)
                .Where(d => d.Parent != null && d.Parent.Id == domain.Id)
                .ToList();

            allTimeSeries.AddRange(gridTimeSeries);
            allTimeSeries.AddRange(vecTimeSeries);
        }

        return allTimeSeries;
    }

    /// <summary>
    /// Lazily yields one series Id per domain whose grid resolves; a domain with no grid yields
    /// nothing. FOR outputs get a vector series, and every other output type gets a scalar series.
    /// </summary>
    private static IEnumerable<Guid> GetOrCreateSeriesForOutput(
        IInfluxEntitySaveChangesContext context,
        IEnumerable<SpatialGrid> grids,
        SwanOutput output,
        string displayName,
        List<SwanDomain> domains,
        ILogger<SwanModel> logger)
    {
        foreach (var domain in domains)
        {
            var grid = GetGridForOutputAndDomain(grids, output, domain);
            if (grid != null)
            {
                if (output.OutputType == SwanOutputType.FOR)
                {
                    yield return GetOrCreateVectorTimeSeries(context, domain, displayName, grid, output.OutputType, logger);
                }
                else
                {
                    yield return GetOrCreateSpatialTimeSeries(context, domain, displayName, grid, output.OutputType, logger);
                }
            }
        }
    }

    /// <summary>
    /// A frame output uses its own grid and ignores the domain's grid: first its direct Grid
    /// reference, then a grid from the loaded set matching GridId. Any other output uses the
    /// domain's grid. A frame output with neither a Grid nor a matching GridId returns null.
    /// </summary>
    private static SpatialGrid GetGridForOutputAndDomain(IEnumerable<SpatialGrid> grids, SwanOutput output, SwanDomain domain)
    {
        if (output is SwanFrameOutput frameOutput)
        {
            var grid = frameOutput.Grid;
            if (grid == null && frameOutput.GridId.HasValue)
            {
                var gridFromId = grids.FirstOrDefault(e => e.Id == frameOutput.GridId.Value);
                if (gridFromId != null)
                {
                    return gridFromId;
                }
            }

            return grid;
        }

        return domain.Grid;
    }

    /// <summary>
    /// Uses the enum member's localisable display name when one is present and not empty, and
    /// otherwise falls back to the member name itself, for example "FOR".
    /// </summary>
    private static string GetOutputDisplayName(SwanOutputType outputType)
    {
        var displayName = outputType.ToString();

        var fi = typeof(SwanOutputType).GetField(displayName);
        var attributes = fi.GetCustomAttributes(typeof(LocalizableEnumMemberDisplayNameAttribute), false);
        if (attributes != null && attributes.Length > 0 && !string.IsNullOrEmpty(((LocalizableEnumMemberDisplayNameAttribute)attributes[0]).DisplayName))
        {
            displayName = ((LocalizableEnumMemberDisplayNameAttribute)attributes[0]).DisplayName;
        }

        return displayName;
    }

    /// <summary>
    /// Recurses depth-first. All matches at one level are added before descending into each of
    /// them, and the full candidate list is rescanned at every level.
    /// </summary>
    private static void PopulateDomains(IEnumerable<SwanDomain> nonFilteredDomains, Guid parentId, List<SwanDomain> list)
    {
        var filteredDomains = nonFilteredDomains.Where(e => e.Parent != null && e.Parent.Id == parentId).ToList();
        list.AddRange(filteredDomains);
        filteredDomains.ForEach(d => PopulateDomains(nonFilteredDomains, d.Id, list));
    }

    /// <summary>
    /// An output bound to a domain applies only to that domain. An unbound output applies to every
    /// domain of the model and so yields one series per domain.
    /// </summary>
    private static List<SwanDomain> GetOutputDomain(SwanOutput output, List<SwanDomain> allDomains)
    {
        if (output.Domain != null)
        {
            return new List<SwanDomain> { output.Domain };
        }

        return allDomains;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// An existing series matches on parent domain, source output type and grid Id; its name is not
    /// compared. A reused series therefore keeps its old name even when the display name has
    /// changed.
    /// </summary>
    private static Guid GetOrCreateSpatialTimeSeries(
        IInfluxEntitySaveChangesContext context,
        SwanDomain domain,
        string name,
        SpatialGrid grid,
        SwanOutputType type,
        ILogger<SwanModel> logger)
    {
        // Look for existing series
        var timeSeries = context.GetChildren<SpatialTimeSeries>(domain.Id)
            .Where(t =>
            (t.Source is SwanSpatialDataSource source) &&
            source.OutputType == type)
            .FirstOrDefault(t => t.SpatialGrid != null && t.SpatialGrid.Id == grid.Id);

        if (timeSeries != null)
        {
            return timeSeries.Id;
        }

        // No existing series so create one
        logger.LogInformation("No series found for domain {DomainName} - output {OutputType} - Grid {GridName}, a new one will be created", domain.Name, name, grid.Name);
        // The new series is parented to the domain and tagged with the output type, so the lookup
        // above and GetExistingTimeSeries will find it on the next save.
        timeSeries = new SpatialTimeSeries
        {
            Name = name,
            Parent = domain,
            Source = new SwanSpatialDataSource
            {
                OutputType = type,
            },
            SpatialGrid = grid,
        };

        context.Repository.Add(timeSeries);
        return timeSeries.Id;
    }

    /// <summary>
    /// Vector counterpart of GetOrCreateSpatialTimeSeries, with the same matching rule on domain,
    /// output type and grid Id, used for FOR outputs.
    /// </summary>
    private static Guid GetOrCreateVectorTimeSeries(
        IInfluxEntitySaveChangesContext context,
        SwanDomain domain,
        string name,
        SpatialGrid grid,
        SwanOutputType type,
        ILogger<SwanModel> logger)
    {
        // Look for existing series
        var timeSeries = context.GetChildren<SpatialVector2DTimeSeries>(domain.Id)
            .Where(t =>
            (t.Source is SwanSpatialVector2DDataSource source) &&
            source.OutputType == type)
            .FirstOrDefault(t => t.SpatialGrid != null && t.SpatialGrid.Id == grid.Id);

        if (timeSeries != null)
        {
            return timeSeries.Id;
        }

        // No existing series so create one
        logger.LogInformation("No series found for domain {DomainName} - output {OutputType} - Grid {GridName}, a new one will be created", domain.Name, name, grid.Name);
        timeSeries = new SpatialVector2DTimeSeries
        {
            Name = name,
            Parent = domain,
            Source = new SwanSpatialVector2DDataSource
            {
                OutputType = type,
            },
            SpatialGrid = grid,
        };

        context.Repository.Add(timeSeries);
        return timeSeries.Id;
    }

    /// <summary>
    /// Only frame outputs that have a GridId are considered. A frame output with a direct Grid but
    /// no GridId is skipped here, yet GetGridForOutputAndDomain still uses its Grid.
    /// </summary>
    private IEnumerable<SpatialGrid> LoadGrids(IInfluxEntitySaveChangesContext context, ILogger<SwanModel> logger)
    {
        // Ensure grids are loaded into context
        context.GetEntities<GridEntity>();
        // The array is built after the grid entities have been requested from the context, so the
        // GetEntity lookups below can resolve grids by Id.
        var frameOutputs = this.Outputs.Outputs.OfType<SwanFrameOutput>().Where(e => e.GridId.HasValue).ToArray();
        foreach (var output in frameOutputs)
        {
            if (output.Grid != null)
            {
                yield return output.Grid;
            }
            else
            {
                // Search entities loaded, otherwise load it and add it to the context
                var grid = context.GetEntity<SpatialGrid>(output.GridId.Value);
                // A grid that cannot be found is logged and left out. The resulting set can then
                // be shorter than the frame outputs, and those outputs produce no series.
                if (grid != null)
                {
                    yield return grid;
                }
                else
                {
                    logger.LogWarning("No grid found for output {OutputType} - grid {GridId}", output.OutputType, output.GridId.Value);
                }
            }
        }
    }
    #endregion
}
