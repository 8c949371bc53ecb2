namespace BriraTra.Swip.Swan;

using System;
using System.Runtime.Serialization;

using OndeoSystems.Em2s;
using OndeoSystems.Em2s.Configuration;

/// <summary>
/// SWAN output point.
/// </summary>
[DataContract(Namespace = "http://schemas.BriraTra.com/swan/1.0.0")]
[LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.SwanOutput))]
public class SwanOutput
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SwanOutput"/> class.
    /// </summary>
    public SwanOutput()
    {
        // Domain reads and writes through this reference without a null check, so it must exist
        // from construction on.
        this.DomainReference = new EntityReference<SwanDomain>();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the output data.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.OutputType))]
    public SwanOutputType OutputType { get; set; }

    /// <summary>
    /// Gets or sets the output domain.
    /// </summary>
    public SwanDomain Domain
    {
        get => this.DomainReference.Instance;
        set => this.DomainReference.Instance = value;
    }

    /// <summary>
    /// Null when no domain is set; the null-conditional also covers a reference left null.
    /// </summary>
    internal Guid? DomainId => this.DomainReference?.Id;

    /// <summary>
    /// Only the reference is persisted, not the Domain property, so a loaded output carries the
    /// domain's Id while Instance stays null until it is set.
    /// </summary>
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(SwanResources), nameof(SwanResources.Domain))]
    private EntityReference<SwanDomain> DomainReference { get; set; }

    #endregion

    #region Methods

    [OnDeserialized]
    protected void OnDeserialized(StreamingContext context)
    {
        // Data contract deserialization runs no constructor, so data saved without a domain
        // reference would leave this null and break Domain.
        this.DomainReference ??= new EntityReference<SwanDomain>();
    }
    #endregion
}
