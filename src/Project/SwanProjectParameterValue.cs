/*
 * Holds one named parameter's value as an object, together with an optional key-value separator.
 * The generic form exposes the value typed and returns default when the stored object is not a T.
 */
namespace BriraTra.Swip.Swan.Project;

internal abstract class SwanProjectParameterValue(string name)
{
    public string Name { get; private set; } = name;
    public object? Value { get; set; }

    public string? KeyValueSeparator { get; set; }
}

internal class SwanProjectParameterValue<T>(string name) : SwanProjectParameterValue(name)
{
    public SwanProjectParameterValue(string name, T value) : this(name)
    {
        Value = value;
    }

    public new T Value { get => base.Value is T value ? value : default!; set => base.Value = value; }
}
