// Stand-in for the Influx configurator's metadata services (OndeoSystems.Em2s.Configuration,
// Suez.Em2s.Configuration.Services): they keep what the plug-in's builders declare.
namespace OndeoSystems.Em2s.Configuration
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ConfigurationPersistableAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PositiveValueAttribute : Attribute
    {
    }
}

namespace Suez.Em2s.Configuration.Services
{
    using System.Linq.Expressions;
    using OndeoSystems.Em2s;
    using Suez.Em2s.Configuration.Services.ConfigurationTree;

    public enum AllFieldsBehavior
    {
        Visible,
        NotVisible,
    }

    /// <summary>The fields of a type that a form shows.</summary>
    public class TypeFormMetadata<T>
    {
        public Dictionary<string, bool> Fields { get; } = [];

        public TypeFormMetadata<T> Show(Expression<Func<T, object>> field) => this.Add(field, false);

        public TypeFormMetadata<T> ShowReadOnly(Expression<Func<T, object>> field) => this.Add(field, true);

        private TypeFormMetadata<T> Add(Expression<Func<T, object>> field, bool readOnly)
        {
            var body = field.Body is UnaryExpression unary ? unary.Operand : field.Body;
            this.Fields[((MemberExpression)body).Member.Name] = readOnly;
            return this;
        }
    }

    public interface IFormMetadataService
    {
        TypeFormMetadata<T> ForType<T>(AllFieldsBehavior behavior);
    }

    public interface IFormMetadataBuilder
    {
        void Configure(IFormMetadataService metadataService);
    }

    public class FormMetadataService : IFormMetadataService
    {
        public Dictionary<Type, object> Types { get; } = [];

        public TypeFormMetadata<T> ForType<T>(AllFieldsBehavior behavior)
        {
            var metadata = new TypeFormMetadata<T>();
            this.Types[typeof(T)] = metadata;
            return metadata;
        }
    }

    /// <summary>The entity types that may stand under a type in the configuration tree.</summary>
    public class HierarchyDefinition
    {
        public List<Type> Children { get; } = [];

        public HierarchyDefinition AddChildInHierarchy<T>()
        {
            this.Children.Add(typeof(T));
            return this;
        }
    }

    public interface IConfigurationTreeService
    {
        EntityContainerNode GetModelsNode();

        void AddNode(EntityContainerNode node, Guid parentId);

        HierarchyDefinition HierarchyForType<T>();
    }

    public interface IConfigurationTreeServiceBuilder
    {
        void Configure(IConfigurationTreeService treeService);
    }

    public class ConfigurationTreeService : IConfigurationTreeService
    {
        private readonly EntityContainerNode modelsNode = new() { Name = "Models" };

        public List<(EntityContainerNode Node, Guid ParentId)> Nodes { get; } = [];

        public Dictionary<Type, HierarchyDefinition> Hierarchies { get; } = [];

        public EntityContainerNode GetModelsNode() => this.modelsNode;

        public void AddNode(EntityContainerNode node, Guid parentId) => this.Nodes.Add((node, parentId));

        public HierarchyDefinition HierarchyForType<T>()
        {
            if (!this.Hierarchies.TryGetValue(typeof(T), out var hierarchy))
            {
                this.Hierarchies[typeof(T)] = hierarchy = new HierarchyDefinition();
            }

            return hierarchy;
        }
    }
}

namespace Suez.Em2s.Configuration.Services.ConfigurationTree
{
    using OndeoSystems.Em2s;

    /// <summary>A node of the configuration tree that holds entities of one type.</summary>
    public class EntityContainerNode
    {
        public Guid Id { get; } = Guid.NewGuid();

        public Type EntityType { get; init; }

        public string Name { get; set; }

        public LocalizableString DisplayName { get; set; }

        public bool Hierarchical { get; set; }

        public static Builder Create<T>() => new(new EntityContainerNode { EntityType = typeof(T) });

        public class Builder(EntityContainerNode node)
        {
            public Builder WithHierarchicalMode(bool hierarchical)
            {
                node.Hierarchical = hierarchical;
                return this;
            }

            public Builder WithDisplayName(LocalizableString displayName)
            {
                node.DisplayName = displayName;
                return this;
            }

            public Builder WithName(string name)
            {
                node.Name = name;
                return this;
            }

            public EntityContainerNode Build() => node;
        }
    }
}
