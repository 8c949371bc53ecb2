namespace BriraTra.Swip.Swan.Execution
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using OndeoSystems.Em2s;

    /// <summary>
    /// Swan model information used to start a run.
    /// </summary>
    public class SwanRunStartInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwanRunStartInfo"/> class.
        /// </summary>
        /// <param name="model">The swan model</param>
        /// <param name="domains">all domains in compute</param>
        public SwanRunStartInfo(
            SwanModel model,
            IEnumerable<SwanDomain> domains)
        {
            this.Model = model;
            // The sequence is copied, so later changes to the caller's collection are not seen
            // here, and a null sequence throws.
            this.Domains = new ReadOnlyCollection<SwanDomain>(domains.ToList());
            this.Options = new SwanRunOptions();
            this.Hindcast = TimeSpan.FromHours(12);
            this.Forecast = TimeSpan.FromHours(18);
        }

        /// <summary>
        /// Gets swan model declaration from entity store
        /// </summary>
        public SwanModel Model { get; private set; }

        /// <summary>
        /// Gets collection of domain declarations that belong to compute
        /// </summary>
        public ReadOnlyCollection<SwanDomain> Domains { get; private set; }

        /// <summary>
        /// Gets or sets absolute path used by consumer to store results for the run
        /// </summary>
        public string RunDirectory { get; set; }

        /// <summary>
        /// Gets or sets a time for the run
        /// </summary>
        [DataMember]
        public DateTime TimeOfForecast { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether if true, use the hotstart adquired from a run, otherwise false
        /// </summary>        
        public bool ColdStart { get; set; }

        /// <summary>
        /// Gets or sets in TimeSpan (-), the duration of the Hindcast, 1 hour of this TimeSpan is 1Step
        /// </summary>
        public TimeSpan Hindcast { get; set; }

        /// <summary>
        /// Gets or sets in TimeSpan (+), the duration of the Forecast, 1 hour of this TimeSpan is 1Step
        /// </summary>
        public TimeSpan Forecast { get; set; }

        /// <summary>
        /// Gets or sets hot startup files that were used to initialize a run
        /// </summary>
        public SwanHotStartupFiles HotStartupFiles { get; set; }

        /// <summary>
        /// Gets a value indicating whether Return if Hotstartup files were used
        /// </summary>
        public bool UseHotStartupFiles
        {
            get
            {
                // ColdStart wins over any supplied files, and a null HotStartupFiles means a cold
                // start even when ColdStart is false.
                return this.HotStartupFiles != null && !this.ColdStart;
            }
        }

        /// <summary>
        /// Gets datetime of start of the simulation
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                // TimeOfForecast must be set before this is read, because the default DateTime
                // minus a 12-hour hindcast falls below DateTime.MinValue and throws
                // ArgumentOutOfRangeException. With the defaults, a forecast time of 12:00 gives a
                // start of 00:00 the same day.
                return this.TimeOfForecast - this.Hindcast;
            }
        }

        /// <summary>
        /// Gets datetime of end of the simulation
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                // With the default 18-hour forecast, a forecast time of 12:00 gives an end of
                // 06:00 the next day, so the run covers 30 hours in all.
                return this.TimeOfForecast + this.Forecast;
            }
        }

        /// <summary>
        /// Gets or sets a set of options that drives how SWAN model is run
        /// </summary>
        public SwanRunOptions Options { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether if true, force wind hindcast
        /// </summary>
        public bool ForceWind { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether if true, force water level with waterlevel
        /// </summary>
        public bool ForceWaterLevel { get; set; }
    }
}
