/*
 * Defines the output settings of a Swan model: the list of requested outputs, a column count, and
 * a time step that must be positive.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using OndeoSystems.Em2s;
using OndeoSystems.Em2s.Configuration;
using DataMemberAttribute = System.Runtime.Serialization.DataMemberAttribute;

namespace BriraTra.Swip.Swan
{
    [DataContract(Namespace = "http://schemas.example/swan/1.0.0")]
    [LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.SwanOutputs))]
    public class SwanOutputs
    {
        /// <summary>
        /// A new instance starts with an empty output list, ColumnNumber 10 and a one-hour time
        /// step.
        /// </summary>
        public SwanOutputs()
        {
            this.Outputs = new Collection<SwanOutput>();
            this.ColumnNumber = 10;
            this.Timestep = TimeSpan.FromHours(1);
        }

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.Outputs))]
        public Collection<SwanOutput> Outputs { get; set; }

        /// <summary>
        /// ColumnNumber is persisted in configuration but has no DataMember, so data-contract
        /// serialization leaves it out.
        /// </summary>
        [ConfigurationPersistable]
        public int ColumnNumber { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.TimeStep))]
        [PositiveValue]
        public TimeSpan Timestep { get; set; }
    }
}
