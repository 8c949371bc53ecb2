namespace BriraTra.Swip.Swan
{
    using System;
    using System.Runtime.Serialization;
    using OndeoSystems.Em2s;
    using OndeoSystems.Em2s.Configuration;
    using OndeoSystems.Em2s.TimeSeries;
    using OndeoSystems.Influx;
    using OndeoSystems.Influx.Entities;
    using OndeoSystems.Influx.Spatial;

    /// <summary>
    /// Swan forcing input of scalar values.
    /// </summary>
    [DataContract( Namespace = Consts.DataContractNamespace )]
    [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.SwanForcingInputDouble ) )]
    public class SwanForcingInputDouble : ModelMixedInputDouble, ISwanForcingInput<double, SpatialField>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwanForcingInputDouble"/> class.
        /// </summary>
        public SwanForcingInputDouble()
        {
            // Created before anything reads Domain, whose accessors dereference it without a null
            // check.
            DomainReference = new EntityReference<SwanDomain>();
            TimeStep = TimeSpan.FromHours( 1 );

            // Sets the inherited InterpolationType to backward steps for every new input; TimeStep
            // ends at one hour.
            InterpolationType = ModelInputTimeSeriesStepType.Backward;
            TimeStep = TimeSpan.FromHours( 1 );
        }

        /// <summary>
        /// Gets or sets the time step.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.TimeStep ) )]
        [PositiveValue]
        public TimeSpan TimeStep { get; set; }

        /// <summary>
        /// Gets or sets the domain.
        /// </summary>
        public SwanDomain Domain
        {
            // The domain is stored through the private reference, which is serialized under the
            // member name Domain.
            get => DomainReference.Instance;
            set => DomainReference.Instance = value;
        }

        /// <summary>
        /// Gets or sets the domain reference.
        /// </summary>
        [DataMember( Name = "Domain" )]
        [ConfigurationPersistable]
        [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.Domain ) )]
        private EntityReference<SwanDomain> DomainReference { get; set; }

        /// <inheritdoc />
        public override void Validate( IObjectValidationContext context )
        {
            // Spatial time series are accepted only on a RectangularRegularySpacedSpatialGrid. A
            // null grid also fails the is check and is reported. Scalar-only inputs skip this
            // check.
            if( UseSpatialTimeSeries && !( GetSpatialGrid() is RectangularRegularySpacedSpatialGrid ) )
            {
                context.AddError(
                    new ObjectValidationError(
                        ObjectValidationErrorType.Error,
                        BriraTra.Swip.Swan.Entities.EntitiesResources.WrongForcingInputGrid ) );
            }
        }

        /// <summary>
        /// Gets the scalar data samples for the specified query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns>Array of data samples.</returns>
        DataSample<double>[] ISwanForcingInput<double, SpatialField>.GetScalarDataSamples( ModelInputDataQuery query )
        {
            // Explicit implementation that forwards to the base class, so the method is reached
            // only through the interface.
            return base.GetScalarDataSamples( query );
        }

        /// <summary>
        /// Gets the spatial data samples for the specified query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns>Array of data samples.</returns>
        DataSample<SpatialField>[] ISwanForcingInput<double, SpatialField>.GetSpatialDataSamples( ModelInputDataQuery query )
        {
            return base.GetSpatialDataSamples( query );
        }

        /// <inheritdoc />
        bool ISwanForcingInput.UseScalarTimeSeries => UseScalarTimeSeries;

        /// <summary>
        /// Re-exposes the inherited flag to the non-generic interface.
        /// </summary>
        bool ISwanForcingInput.UseSpatialTimeSeries => UseSpatialTimeSeries;
    }
}
