// Stand-in for the Influx platform's module host (OndeoSystems.Influx.Module, OndeoSystems.Em2s.Runtime,
// OndeoSystems.Influx.Services, OndeoSystems.Influx.Hierarchies and the Suez.Em2s application building blocks).
namespace Suez.Em2s.Application.BuildingBlocks.Modularity
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ModuleDependencyAttribute(Type moduleType) : Attribute
    {
        public Type ModuleType { get; } = moduleType;
    }
}

namespace OndeoSystems.Em2s.Runtime
{
    using Microsoft.Extensions.Configuration;

    public class RuntimeFeatures
    {
        public List<Action<OndeoSystems.Em2s.Serialization.Registry.ConfiguratorOptions>> ConfiguratorActions { get; } = [];
    }

    /// <summary>What the host hands a module when the runtime starts: its settings and its features.</summary>
    public class RuntimeInitializationContext(IConfiguration configuration)
    {
        public IConfiguration Configuration { get; } = configuration;

        public RuntimeFeatures Features { get; } = new();
    }
}

namespace OndeoSystems.Em2s.Serialization.Registry
{
    using System.Reflection;
    using OndeoSystems.Influx;
    using Suez.Em2s.Configuration.Services;

    /// <summary>What a module registers with the configurator.</summary>
    public class ConfiguratorOptions
    {
        public List<Type> Objects { get; } = [];

        public List<IFormMetadataBuilder> FormMetadataBuilders { get; } = [];

        public List<IConfigurationTreeServiceBuilder> TreeBuilders { get; } = [];

        public void RegisterObjectEntitiesFromAssembly(Assembly assembly) =>
            this.Objects.AddRange(assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(InfluxEntity)) && !t.IsAbstract));

        public void RegisterObject<T>() => this.Objects.Add(typeof(T));

        public void RegisterConfiguratorFormMetadataBuilder<T>() where T : IFormMetadataBuilder, new() => this.FormMetadataBuilders.Add(new T());

        public void RegisterConfiguratorTreeBuilder<T>() where T : IConfigurationTreeServiceBuilder, new() => this.TreeBuilders.Add(new T());
    }
}

namespace Suez.Em2s.Application.Configurator
{
    using OndeoSystems.Em2s.Runtime;
    using OndeoSystems.Em2s.Serialization.Registry;

    public static class ConfiguratorFeatureExtensions
    {
        /// <summary>Keeps a module's configurator registrations, for the host to apply.</summary>
        public static void Configurator(this RuntimeFeatures features, Action<ConfiguratorOptions> configure) => features.ConfiguratorActions.Add(configure);
    }
}

namespace OndeoSystems.Influx.Services
{
    public static class ModuleRegistrationMediator
    {
        public static List<string> ClientModuleNames { get; } = [];

        public static void RegisterClientModuleName(string name)
        {
            if (!ClientModuleNames.Contains(name))
            {
                ClientModuleNames.Add(name);
            }
        }
    }
}

namespace OndeoSystems.Influx.Hierarchies
{
    using OndeoSystems.Em2s;
    using OndeoSystems.Influx.Em2sExtensions.Hierarchies;

    public enum StandardHierarchies
    {
        System,
    }

    public interface IHierarchyService
    {
        void RegisterHierarchyExtender(StandardHierarchies hierarchy, HierarchyBuilder builder);
    }

    public interface IHierarchyGroupProvider
    {
        void RegisterGroup(LocalizableString name, Type entityType);
    }

    public class HierarchyService : IHierarchyService, IHierarchyGroupProvider
    {
        public Dictionary<StandardHierarchies, List<HierarchyBuilder>> Extenders { get; } = [];

        public Dictionary<Type, LocalizableString> Groups { get; } = [];

        public void RegisterHierarchyExtender(StandardHierarchies hierarchy, HierarchyBuilder builder)
        {
            if (!this.Extenders.TryGetValue(hierarchy, out var builders))
            {
                this.Extenders[hierarchy] = builders = [];
            }

            builders.Add(builder);
        }

        public void RegisterGroup(LocalizableString name, Type entityType) => this.Groups[entityType] = name;
    }
}

namespace OndeoSystems.Influx.Em2sExtensions.Hierarchies
{
    using OndeoSystems.Influx.Execution;

    /// <summary>Extends a hierarchy with the entities of the store, each under its parent.</summary>
    public class HierarchyBuilder(IExecutionEntityStore entityStore)
    {
        public IEnumerable<InfluxEntity> GetChildren(InfluxEntity parent) => entityStore.Entities.Where(e => e.Parent == parent);
    }
}

namespace OndeoSystems.Influx.Module
{
    using OndeoSystems.Em2s.Runtime;
    using OndeoSystems.Influx.Execution;

    public class EntityApplicationModuleInitializationContext
    {
    }

    /// <summary>The importers registered by name, for the host to find.</summary>
    public static class EntityApplicationModuleInitializationContextExtension
    {
        public static Dictionary<string, Type> ImportServices { get; } = [];

        public static void RegisterImportService<T>(string name) where T : OndeoSystems.Influx.Configuration.IConfigurationImport, new() => ImportServices[name] = typeof(T);
    }

    public class ConfigurationApplicationModuleSetup(ServiceRegistry services)
    {
        public void RegisterService<TService, TImplementation>() where TImplementation : TService, new() =>
            services.Register(typeof(TService), () => new TImplementation());
    }

    public class ExecutionApplicationModuleSetup(ServiceRegistry services)
    {
        public ServiceRegistry Services { get; } = services;
    }

    public interface IExecutionApplicationModuleStartingContext
    {
        IExecutionEntityStore EntityStore { get; }

        T GetService<T>();
    }

    public interface IExecutionApplicationModuleStartedContext
    {
        IExecutionEntityStore EntityStore { get; }

        T GetService<T>();
    }

    /// <summary>What the execution service hands a module when it starts.</summary>
    public class ExecutionApplicationModuleContext(ServiceRegistry services, IExecutionEntityStore entityStore)
        : IExecutionApplicationModuleStartingContext, IExecutionApplicationModuleStartedContext
    {
        public IExecutionEntityStore EntityStore { get; } = entityStore;

        public T GetService<T>() => (T)services.GetService(typeof(T));
    }

    /// <summary>A module of the platform and the steps of its life that the host calls in turn.</summary>
    public abstract class InfluxModule
    {
        public virtual void Initialize(EntityApplicationModuleInitializationContext context)
        {
        }

        public virtual void Setup(ConfigurationApplicationModuleSetup setup)
        {
        }

        public virtual void Setup(ExecutionApplicationModuleSetup setup)
        {
        }

        public virtual void Starting(IExecutionApplicationModuleStartingContext context)
        {
        }

        public virtual void Started(IExecutionApplicationModuleStartedContext context)
        {
        }

        /// <summary>Called by the host when the runtime starts.</summary>
        public void InitializeRuntime(RuntimeInitializationContext context) => this.OnInitialize(context);

        protected virtual void OnInitialize(RuntimeInitializationContext context)
        {
        }
    }

    public class InfluxCoreModule : InfluxModule
    {
    }
}
