/*
 * Holds the run settings of a Swan model: forecast and spin-up lengths in hours, and two
 * schedulers. The main Influx scheduler decides whether the module schedules the model at all,
 * while the continuous schedule's period can add an extra trigger.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using OndeoSystems.Em2s;
using OndeoSystems.Em2s.Configuration;
using OndeoSystems.Influx;
using DataMemberAttribute = System.Runtime.Serialization.DataMemberAttribute;

namespace BriraTra.Swip.Swan;

[DataContract(Namespace = "http://schemas.example/swan/1.0.0")]
[LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.SwanRunConfiguration))]
public class SwanRunConfiguration
{
    /// <summary>
    /// Defaults give an 8-hour spin-up, a 12-hour forecast, a main schedule every 12 hours, and a
    /// continuous schedule left at its own defaults.
    /// </summary>
    public SwanRunConfiguration()
    {
        this.SpinupPeriodHours = 8;
        this.ForecastHours = 12;

        this.InfluxScheduler = new InfluxSchedulerConfiguration()
        {
            Period = new PeriodSpan(12, PeriodSpanUnit.Hours)
        };

        this.ContiniousSchedule = new InfluxSchedulerConfiguration();
    }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.ForecastHours))]
    public int ForecastHours { get; set; }

    /// <summary>
    /// Marked Required; both schedulers are created in the constructor, so a new instance never
    /// holds null here.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.Schedule))]
    [Required]
    public InfluxSchedulerConfiguration InfluxScheduler { get; set; }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.ContiniousSchedule))]
    [Required]
    public InfluxSchedulerConfiguration ContiniousSchedule { get; set; }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.SpinupPeriodHours))]
    public int SpinupPeriodHours { get; set; }
}
