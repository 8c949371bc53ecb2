namespace BriraTra.Swip.Swan
{
    using System;
    using System.Runtime.Serialization;
    using OndeoSystems.Em2s;
    using OndeoSystems.Em2s.Configuration;

    /// <summary>
    /// Frame output options.
    /// </summary>
    [DataContract( Namespace = Consts.DataContractNamespace )]
    [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.SwanSpecificOutput ) )]
    public class SwanFrameOutput : SwanOutput, IContextualValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwanFrameOutput"/> class.
        /// </summary>
        public SwanFrameOutput()
        {
            // Created for new instances; deserialized ones get it from OnDeserialized when the
            // data lacks it.
            GridReference = new EntityReference<SpatialGrid>();
        }

        /// <summary>
        /// Gets or sets the spatial grid.
        /// </summary>
        public SpatialGrid Grid
        {
            get => GridReference.Instance;
            set => GridReference.Instance = value;
        }

        /// <summary>
        /// Gets the spatial grid identifier.
        /// </summary>
        internal Guid? GridId => GridReference.Id;

        /// <summary>
        /// Gets or sets the grid reference.
        /// </summary>
        [DataMember( Name = "Grid" )]
        [ConfigurationPersistable]
        [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.Grid ) )]
        internal EntityReference<SpatialGrid> GridReference { get; set; }

        /// <inheritdoc />
        public void Validate( IObjectValidationContext context )
        {
            // The grid is mandatory: an unset reference becomes a validation error rather than an
            // exception.
            if( !GridReference.Id.HasValue )
            {
                context.AddError(
                    new ObjectValidationError(
                        ObjectValidationErrorType.Error,
                        BriraTra.Swip.Swan.Entities.EntitiesResources.GridDomainMustBeSpecified ) );
            }
        }

        /// <inheritdoc />
        [OnDeserialized]
        private void OnDeserialized( StreamingContext context )
        {
            // The base handler runs first. GridReference is then recreated because DataContract
            // deserialization skips the constructor and leaves the member null when it is absent
            // from the data.
            base.OnDeserialized( context );
            if( GridReference == null )
            {
                GridReference = new EntityReference<SpatialGrid>();
            }
        }
    }
}
