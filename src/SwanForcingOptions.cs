namespace BriraTra.Swip.Swan
{
    using System.Runtime.Serialization;
    using OndeoSystems.Em2s;
    using OndeoSystems.Em2s.Configuration;

    /// <summary>
    /// Forcing options.
    /// </summary>
    [DataContract( Namespace = Consts.DataContractNamespace )]
    [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.SwanForcingOptions ) )]
    public class SwanForcingOptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwanForcingOptions"/> class.
        /// </summary>
        public SwanForcingOptions()
        {
            // All forcing types start disabled. These match the bool defaults, so an object built
            // by DataContract deserialization without running this constructor still reads false.
            Wind = false;
            WaterLevel = false;
            BoundaryConditions = false;
        }

        /// <summary>
        /// Gets or sets a value indicatings whether the model uses wind forcing.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.WindOptions ) )]
        public bool Wind { get; set; }

        /// <summary>
        /// Gets or sets a value indicatings whether the model uses water level forcing.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.WaterLevelOptions ) )]
        public bool WaterLevel { get; set; }

        /// <summary>
        /// Gets or sets a value indicatings whether the model uses boundary conditions forcing.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.BoundaryConditionsOptions ) )]
        public bool BoundaryConditions { get; set; }
    }
}
