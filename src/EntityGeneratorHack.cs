/*
 * Abstract Influx entity that adds only the Swan run user parameters, as a serialized data member
 * with a localized label, in the shared Swan contract namespace.
 */
namespace BriraTra.Swip.Swan
{
    using System.Runtime.Serialization;
    using OndeoSystems.Em2s;
    using OndeoSystems.Influx;
    using BriraTra.Swip.Swan.Execution;

    [DataContract( Name = "EntityGeneratorHack", Namespace = Consts.DataContractNamespace )]
    public abstract class EntityGeneratorHack : InfluxEntity
    {
        [DataMember]
        [LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.SwanRunUserParameters))]
        public SwanRunUserParameters SwanRunUserParameters { get; set; }
    }
}
