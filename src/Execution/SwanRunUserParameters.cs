namespace BriraTra.Swip.Swan.Execution
{
    using System;
    using System.Runtime.Serialization;
    using OndeoSystems.Influx.Execution.TasksManagement;

    /// <summary>
    /// Swan specific parameters for the user. They should be supplied when creating a task.
    /// </summary>
    [DataContract(Namespace = "http://schemas.BriraTra.com/swan/1.0.0")]
    public class SwanRunUserParameters : TaskUserParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwanRunUserParameters"/> class.
        /// </summary>
        public SwanRunUserParameters()
        {
            // DataContractSerializer does not run this constructor, so these defaults apply only
            // to instances created in code. A deserialized message that lacks a member leaves it
            // at 0 or null. These hours match the 12 and 18 hour defaults of SwanRunStartInfo.
            this.HindcastHours = 12;
            this.ForecastHours = 18;
            // The nested option objects start non-null so callers can set their members directly,
            // while MinimalHindcastHours is left at 0.
            this.Options = new SwanRunOptions();
            this.ForcingOptions = new SwanForcingOptions();
            this.ForcingInputBoundary = new SwanForcingInputBoundary();
        }

        /// <summary>
        /// Gets or sets the date and time of the forecast
        /// </summary>
        [DataMember]
        public DateTime TimeOfForecast { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether true if it uses coldstart, false but if hotstart files exist it is hotstart.
        /// </summary>
        [DataMember]
        public bool ColdStart { get; set; }

        /// <summary>
        /// Gets or sets the minimal amount of hours that the hindcast is wanted for.
        /// If there is enough time series data to have at least this amount of hours, the hindcast may be omitted.
        /// </summary>
        [DataMember]
        public int MinimalHindcastHours { get; set; }

        /// <summary>
        /// Gets or sets duration of the hindcast runs, in hours
        /// </summary>
        [DataMember]
        public int HindcastHours { get; set; }

        /// <summary>
        /// Gets or sets duration of the how many hours to predict after the Start time of the forecast
        /// </summary>
        [DataMember]
        public int ForecastHours { get; set; }

        /// <summary>
        /// Gets or sets a set of options that drives how SWAN model is run
        /// </summary>
        [DataMember]
        public SwanRunOptions Options { get; set; }

        /// <summary>
        /// Gets or sets how boundaries should be forced
        /// </summary>
        [DataMember]
        public SwanForcingOptions ForcingOptions { get; set; }

        /// <summary>
        /// Gets or sets information for forcing allowed on using spectral boundary files or table
        /// </summary>
        [DataMember]
        public SwanForcingInputBoundary ForcingInputBoundary { get; set; }
    }
}
