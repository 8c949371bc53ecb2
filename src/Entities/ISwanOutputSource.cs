namespace BriraTra.Swip.Swan.Entities;

/// <summary>
/// Defines a SWAN output value
/// </summary>
internal interface ISwanOutputSource
{
    /// <summary>
    /// Gets or sets a type of the SWAN output
    /// </summary>
    SwanOutputType OutputType { get; internal set; }
}
