namespace BriraTra.Swip.Swan
{
    using System;
    using System.Runtime.Serialization;
    using OndeoSystems.Em2s;
    using OndeoSystems.Em2s.Configuration;

    /// <summary>
    /// Forcing input boundary conditions.
    /// </summary>
    [DataContract( Namespace = Consts.DataContractNamespace )]
    [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.SwanForcingInputBoundary ) )]
    public class SwanForcingInputBoundary
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwanForcingInputBoundary"/> class.
        /// </summary>
        public SwanForcingInputBoundary()
        {
            // One hour by default, a value that satisfies the PositiveValue attribute on TimeStep.
            TimeStep = TimeSpan.FromHours( 1 );
            // The four inputs start non-null so callers and configuration can set their values
            // directly. They are built only here: DataContract deserialization skips constructors,
            // so a member absent from the data stays null.
            WaveDirection = new SwanModelInputDouble();
            WaveHeight = new SwanModelInputDouble();
            PeriodEnergySpectrum = new SwanModelInputDouble();
            CoefDirectionalSpreading = new SwanModelInputDouble();
        }

        /// <summary>
        /// Gets or sets the wave height.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.WaveHeight ) )]
        public SwanModelInputDouble WaveHeight { get; set; }

        /// <summary>
        /// Gets or sets the wave period energy spectrum.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.PeriodEnergySpectrum ) )]
        public SwanModelInputDouble PeriodEnergySpectrum { get; set; }

        /// <summary>
        /// Gets or sets the wave direcation.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.WaveDirection ) )]
        public SwanModelInputDouble WaveDirection { get; set; }

        /// <summary>
        /// Gets or sets the wave directional spreading.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.CoefDirectionalSpreading ) )]
        public SwanModelInputDouble CoefDirectionalSpreading { get; set; }

        /// <summary>
        /// Gets or sets the time step.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.TimeStep ) )]
        [PositiveValue]
        public TimeSpan TimeStep { get; set; }
    }
}
