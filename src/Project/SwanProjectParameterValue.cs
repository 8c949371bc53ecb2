namespace BriraTra.Swip.Swan.Project;

internal abstract class SwanProjectParameterValue(string name)
{
    public string Name { get; private set; } = name;
    public object? Value { get; set; }

    public string? KeyValueSeparator { get; set; }
}

internal class SwanProjectParameterValue2<T>(string name) : SwanProjectParameterValue(name)
{
    public SwanProjectParameterValue2(string name, T value) : this(name)
    {
        Value = value;
    }

    public new T Value { get; set; }
}

internal class SwanProjectParameterValue<T>
{
    public SwanProjectParameterValue(string name)
    {
        Name = name;
    }

    public SwanProjectParameterValue(string name, T value)
    {
        Name = name;
        Value = value;
    }

    public string Name { get; set; }

    public T Value { get; set; }
}
