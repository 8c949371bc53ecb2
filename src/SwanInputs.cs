namespace BriraTra.Swip.Swan
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using OndeoSystems.Em2s;
    using OndeoSystems.Em2s.Configuration;
    using BriraTra.Swip.Swan.Entities;

    /// <summary>
    /// Swan inputs for forcing and other.
    /// </summary>
    [DataContract( Namespace = Consts.DataContractNamespace )]
    [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.SwanInputs ) )]
    public class SwanInputs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwanInputs"/> class.
        /// </summary>
        public SwanInputs()
        {
            // Built only on construction; DataContract deserialization bypasses constructors, so a
            // member missing from the data stays null.
            Wind = new Collection<SwanForcingInputVector2D>();
            WaterLevel = new Collection<SwanForcingInputDouble>();
            BoundaryConditions = new SwanForcingInputBoundary();
        }

        /// <summary>
        /// Gets or sets a value indicating the boundary conditions.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.BoundaryConditions ) )]
        public SwanForcingInputBoundary BoundaryConditions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the water level inputs.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.WaterLevel ) )]
        public Collection<SwanForcingInputDouble> WaterLevel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the wind inputs.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName( typeof( SwanResources ), nameof( SwanResources.Wind ) )]
        public Collection<SwanForcingInputVector2D> Wind { get; set; }

        /// <summary>
        /// Gets the <see cref="ISwanForcingInput"/> based on domain.
        /// </summary>
        /// <param name="inputs">The forcing inputs.</param>
        /// <param name="domain">The domain used.</param>
        /// <returns>The <see cref="ISwanForcingInput"/>.</returns>
        public ISwanForcingInput GetByDomain( Collection<SwanForcingInputDouble> inputs, SwanDomain domain )
        {
            // Cast is lazy; elements are converted only as the private overload enumerates them.
            return GetByDomain( inputs.Cast<ISwanForcingInput>(), domain );
        }

        /// <summary>
        /// Gets the <see cref="ISwanForcingInput"/> based on domain.
        /// </summary>
        /// <param name="inputs">The forcing inputs.</param>
        /// <param name="domain">The domain used.</param>
        /// <returns>The <see cref="ISwanForcingInput"/>.</returns>
        private ISwanForcingInput GetByDomain( IEnumerable<ISwanForcingInput> inputs, SwanDomain domain )
        {
            // An input bound to this domain wins. Two inputs for the same domain make
            // SingleOrDefault throw rather than pick one.
            var forcing = inputs.SingleOrDefault( r => r.Domain == domain );
            // Falls back to the input with no domain, which serves every domain lacking its own.
            // More than one such input also throws.
            if( forcing == null )
            {
                // if null use default.
                forcing = inputs.SingleOrDefault( r => r.Domain == null );
            }

            // Neither a domain match nor a default input exists; the message names the domain.
            if( forcing == null )
            {
                throw new NotSupportedException( StringHelper.FormatCurrentCulture( SwanResources.ForcingInputIsMissingForDomain, inputs.ToString(), domain.Name ) );
            }

            return forcing;
        }

        /// <summary>
        /// Adds a default value input.
        /// </summary>
        /// <param name="inputs">The value inputs.</param>
        /// <param name="defaultValue">The default value.</param>
        private void AddDefaultValue( Collection<SwanForcingInputDouble> inputs, double defaultValue )
        {
            // The added input has no domain, so GetByDomain returns it for any domain without a
            // dedicated input.
            inputs.Add( new SwanForcingInputDouble() { DefaultValue = defaultValue } );
        }
    }
}
