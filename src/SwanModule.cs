/*
 * Plugs the Swan model into the host application across its lifecycle. Initialization registers
 * the import service, the serializable Swan types and the form and tree builders, then loads the
 * Swan environment. At execution start, it schedules one periodic task for each Swan model whose
 * Influx scheduler is enabled and registers the Swan hierarchy group. Once started, it adds a
 * hierarchy extender to the system hierarchy. Each override calls its base implementation first.
 */
using OndeoSystems.Em2s;
using Suez.Em2s.Application.BuildingBlocks.Modularity;
using Suez.Em2s.Application.Configurator;
using OndeoSystems.Em2s.Configuration;
using OndeoSystems.Em2s.Execution;
using OndeoSystems.Em2s.Serialization.Registry;
using OndeoSystems.Em2s.TimeSeries;
using OndeoSystems.Influx;
using OndeoSystems.Influx.Em2sExtensions.Hierarchies;
using OndeoSystems.Influx.Entities;
using OndeoSystems.Influx.Execution;
using OndeoSystems.Influx.Hierarchies;
using OndeoSystems.Influx.Services;
using OndeoSystems.Influx.TimeSeries;
using OndeoSystems.Influx.Validation;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using BriraTra.Swip.Swan.Configuration;
using BriraTra.Swip.Swan.Execution;
using OndeoSystems.Em2s.Runtime;
using OndeoSystems.Influx.Execution.Services;
using OndeoSystems.Influx.Module;


namespace BriraTra.Swip.Swan;

[ModuleDependency(typeof(InfluxCoreModule))]
[ExcludeFromCodeCoverage]
public class SwanModule : InfluxModule
{
    public override void Initialize(EntityApplicationModuleInitializationContext context)
    {
        base.Initialize(context);

        EntityApplicationModuleInitializationContextExtension.RegisterImportService<SwanImportService>("Swan");
    }

    public override void Setup(ConfigurationApplicationModuleSetup setup)
    {
        base.Setup(setup);
        setup.RegisterService<ISwanImportService, SwanImportService>();
    }

    public override void Setup(ExecutionApplicationModuleSetup setup)
    {
        base.Setup(setup);

        ModuleRegistrationMediator.RegisterClientModuleName("SwanModule");
    }

    public override void Starting(IExecutionApplicationModuleStartingContext context)
    {
        base.Starting(context);

        var taskRegistrationService = context.GetService<ITaskRegistrationService>();
        var modelExecutionRepository = context.GetService<IModelExecutionRepository>();
        // Only models whose main scheduler is enabled get a task; an enabled continuous schedule
        // alone does not schedule a model.
        var modelsToSchedule = context.EntityStore.GetEntities<SwanModel>().Where(m => m.RunConfiguration.InfluxScheduler.Enable);

        foreach (var model in modelsToSchedule)
        {
            // Each model picks its domains from the full list of SwanDomain entities in the store,
            // and that list is built again for every model.
            var domains = model.GetDomains(context.EntityStore.Entities.OfType<SwanDomain>().ToList());
            var swanTask = new SwanTask(model, domains, modelExecutionRepository);
            // The task does not run right after startup, does not allow concurrent execution, and
            // keeps SkipNonExecutedPeriodicActions off.
            var periodicTaskConfiguration = new TaskConfiguration(model.RunConfiguration.InfluxScheduler)
            {
                RunImmediatelyAfterStartup = false,
                AllowConcurrentExecution = false,
                SkipNonExecutedPeriodicActions = false
            };

            // An enabled continuous schedule adds its period as an extra trigger beside the main
            // scheduler, e.g. the default 12-hour schedule plus a continuous period set by the
            // user.
            if (model.RunConfiguration.ContiniousSchedule.Enable)
            {
                periodicTaskConfiguration.AppendTrigger(model.RunConfiguration.ContiniousSchedule.Period);
            }

            // The task name is the localized resource template formatted with the model name in
            // the current culture.
            taskRegistrationService.RegisterTask(SwanResources.TaskName.FormatCurrentCulture(model.Name), swanTask, periodicTaskConfiguration);
        }

        var groupProvider = context.GetService<IHierarchyGroupProvider>();
        groupProvider.RegisterGroup(
            OndeoSystems.Em2s.LocalizableString.FromResource(typeof(SwanResources), nameof(SwanResources.Swan)),
            typeof(SwanModel));
    }

    public override void Started(IExecutionApplicationModuleStartedContext context)
    {
        base.Started(context);

        // Create hierarchy
        var hierarchyService = context.GetService<IHierarchyService>();
        // The extender receives the execution entity store and is attached to the system
        // hierarchy.
        hierarchyService.RegisterHierarchyExtender(StandardHierarchies.System, new HierarchyBuilder(context.EntityStore));
    }

    protected override void OnInitialize(RuntimeInitializationContext context)
    {
        base.OnInitialize(context);

        context.Features.Configurator(options =>
        {
            // Custom registration
            options.RegisterObjectEntitiesFromAssembly(this.GetType().Assembly);

            options.RegisterObject<SwanRunConfiguration>();
            options.RegisterObject<SwanOutputs>();
            options.RegisterObject<SwanOutput>();
            options.RegisterObject<SwanFrameOutput>();
            options.RegisterObject<SwanSpatialDataSource>();
            options.RegisterObject<SwanSpatialVector2DDataSource>();
            options.RegisterObject<SwanForcingInputVector2D>();
            options.RegisterObject<SwanModelInputDouble>();
            options.RegisterConfiguratorFormMetadataBuilder<SwanConfigurationFormBuilder>();
            options.RegisterConfiguratorTreeBuilder<SwanConfigurationTreeBuilder>();
        });

        // Runs after the configurator registration, and throws FileNotFoundException when the Swan
        // executable cannot be found.
        SwanEnvironment.InitializeEnvironment(context.Configuration);
    }
}
