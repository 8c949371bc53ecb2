namespace BriraTra.Swip.Swan
{
    using System;
    using System.Runtime.Serialization;
    using OndeoSystems.Em2s;
    using OndeoSystems.Em2s.Configuration;
    using OndeoSystems.Influx;
    using OndeoSystems.Influx.Spatial;
    using BriraTra.Swip.Swan.Entities;

    /// <summary>
    /// Swan domain.
    /// </summary>
    [DataContract( Namespace = Consts.DataContractNamespace )]
    [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.SwanDomain ) )]
    public class SwanDomain : GridEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwanDomain"/> class.
        /// </summary>
        public SwanDomain()
        {
            // Created up front because ModelId and Model dereference ModelReference without a null
            // check.
            ModelReference = new EntityReference<SwanModel>();
        }

        /// <summary>
        /// Gets or sets the relative path.
        /// </summary>
        /// <value>The relative path.</value>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.RelativePath ) )]
        public string RelativePath { get; set; }

        /// <summary>
        /// Gets a value indicating the identifier of the Swan model.
        /// </summary>
        public Guid ModelId
        {
            get
            {
                // Throws while the reference carries no Id, rather than returning Guid.Empty.
                if( !ModelReference.Id.HasValue )
                {
                    throw new InvalidOperationException();
                }

                return ModelReference.Id.Value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the Swan model.
        /// </summary>
        public SwanModel Model
        {
            // Resolved through the private reference, which is persisted in configuration but has
            // no DataMember, so DataContract serialization does not carry the model.
            get => ModelReference.Instance;
            set => ModelReference.Instance = value;
        }

        /// <summary>
        /// Gets or sets the Swan model reference.
        /// </summary>
        [ConfigurationPersistable]
        private EntityReference<SwanModel> ModelReference { get; set; }
    }
}
