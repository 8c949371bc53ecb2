// Stand-in for the Influx platform's entity store and configurator import (OndeoSystems.Influx,
// OndeoSystems.Influx.Configuration, OndeoSystems.Influx.Validation): entities held in memory.
namespace OndeoSystems.Influx
{
    using System.Collections;
    using System.Reflection;
    using OndeoSystems.Em2s;
    using OndeoSystems.Em2s.Configuration;
    using OndeoSystems.Influx.Configuration;
    using OndeoSystems.Influx.Entities;
    using OndeoSystems.Influx.Execution;
    using OndeoSystems.Influx.Validation;

    /// <summary>The platform's configuration: its entities, saved and validated in memory.</summary>
    public class EntityStore(IServiceProvider serviceProvider, string workingDirectory)
        : IExecutionEntityStore, IInfluxEntitySaveChangesContext, IConfigurationImportContext, IConfigurationApplication, IEntityRepository
    {
        private readonly List<InfluxEntity> entities = [];

        public IServiceProvider ServiceProvider { get; } = serviceProvider;

        public string WorkingDirectory { get; } = workingDirectory;

        public List<string> Messages { get; } = [];

        EntityStore IConfigurationApplication.Store => this;

        public IEntityRepository Repository => this;

        public IEnumerable<InfluxEntity> Entities => this.entities;

        public IEnumerable<InfluxEntity> AllEntities => this.entities;

        public IReadOnlyList<T> GetEntities<T>() => [.. this.entities.OfType<T>()];

        public T GetEntity<T>(Guid id) where T : InfluxEntity => this.entities.OfType<T>().FirstOrDefault(e => e.Id == id);

        public IReadOnlyList<T> GetChildren<T>(Guid parentId) where T : InfluxEntity => [.. this.entities.OfType<T>().Where(e => e.Parent?.Id == parentId)];

        public void AddEntity(InfluxEntity entity)
        {
            entity.ServiceProvider = this.ServiceProvider;
            this.entities.Add(entity);
        }

        public void UpdateEntity(InfluxEntity entity)
        {
        }

        public void DeleteEntity(InfluxEntity entity) => this.entities.Remove(entity);

        public void Add(InfluxEntity entity) => this.AddEntity(entity);

        public void Delete(InfluxEntity entity) => this.DeleteEntity(entity);

        public void ReportMessage(string message) => this.Messages.Add(message);

        /// <summary>Saves an entity: the platform calls its save hook.</summary>
        public void Save(InfluxEntity entity) => entity.OnSaveInfluxEntity(this);

        /// <summary>Validates an entity and each validatable object its persisted properties hold.</summary>
        public List<ObjectValidationError> Validate(InfluxEntity entity)
        {
            var context = new ObjectValidationContext();
            entity.OnValidate(context);
            ValidateProperties(entity, context);
            return context.Errors;
        }

        private static void ValidateProperties(object value, ObjectValidationContext context)
        {
            foreach (var property in value.GetType().GetProperties().Where(p => p.GetCustomAttribute<ConfigurationPersistableAttribute>() != null))
            {
                var propertyValue = property.GetValue(value);
                var items = propertyValue is IEnumerable list and not string and not byte[] ? list.Cast<object>() : [propertyValue];
                foreach (var item in items.Where(i => i != null))
                {
                    (item as IContextualValidatableObject)?.Validate(context);
                    ValidateProperties(item, context);
                }
            }
        }
    }
}

namespace OndeoSystems.Influx.Validation
{
    using OndeoSystems.Em2s;

    public class ObjectValidationContext : IObjectValidationContext
    {
        public List<ObjectValidationError> Errors { get; } = [];

        public void AddError(ObjectValidationError error) => this.Errors.Add(error);
    }
}

namespace OndeoSystems.Influx.Configuration
{
    /// <summary>The configurator application: it holds the entity store.</summary>
    public interface IConfigurationApplication
    {
        EntityStore Store { get; }
    }

    public interface IConfigurationImportContext
    {
        IEnumerable<InfluxEntity> AllEntities { get; }

        string WorkingDirectory { get; }

        void AddEntity(InfluxEntity entity);

        void UpdateEntity(InfluxEntity entity);

        void DeleteEntity(InfluxEntity entity);

        void ReportMessage(string message);
    }

    /// <summary>An importer of files into the configuration, found by the name it is registered under.</summary>
    public interface IConfigurationImport
    {
        void Import(IConfigurationImportContext context, byte[] fileContent);
    }

    /// <summary>An import into the configuration that records what it added, updated and deleted.</summary>
    public class ImportContext(IConfigurationApplication application) : IConfigurationImportContext
    {
        private readonly List<InfluxEntity> added = [];
        private readonly List<InfluxEntity> updated = [];
        private readonly List<InfluxEntity> deleted = [];

        public IEnumerable<InfluxEntity> AllEntities => application.Store.AllEntities;

        public string WorkingDirectory => application.Store.WorkingDirectory;

        public void AddEntity(InfluxEntity entity)
        {
            application.Store.AddEntity(entity);
            this.added.Add(entity);
        }

        public void UpdateEntity(InfluxEntity entity) => this.updated.Add(entity);

        public void DeleteEntity(InfluxEntity entity)
        {
            application.Store.DeleteEntity(entity);
            this.deleted.Add(entity);
        }

        public void ReportMessage(string message) => application.Store.ReportMessage(message);

        public IReadOnlyList<InfluxEntity> GetAddedEntities() => this.added;

        public IReadOnlyList<InfluxEntity> GetUpdatedEntities() => this.updated;

        public IReadOnlyList<InfluxEntity> GetDeletedEntities() => this.deleted;
    }

    public class AssetConnectorContext
    {
        public byte[] AssetConnectorFileContent { get; set; }
    }

    public class AssetProviderSynchronizationResult
    {
        public IReadOnlyList<InfluxEntity> Added { get; init; }

        public IReadOnlyList<InfluxEntity> Updated { get; init; }

        public IReadOnlyList<InfluxEntity> Deleted { get; init; }
    }

    public class AssetProviderSynchronizationResultBuilder
    {
        private IReadOnlyList<InfluxEntity> added = [], updated = [], deleted = [];

        public static AssetProviderSynchronizationResultBuilder Create() => new();

        public AssetProviderSynchronizationResultBuilder WithAddedEntities(IReadOnlyList<InfluxEntity> entities)
        {
            this.added = entities;
            return this;
        }

        public AssetProviderSynchronizationResultBuilder WithUpdatedEntities(IReadOnlyList<InfluxEntity> entities)
        {
            this.updated = entities;
            return this;
        }

        public AssetProviderSynchronizationResultBuilder WithDeletedEntities(IReadOnlyList<InfluxEntity> entities)
        {
            this.deleted = entities;
            return this;
        }

        public AssetProviderSynchronizationResult Build() => new() { Added = this.added, Updated = this.updated, Deleted = this.deleted };
    }
}
