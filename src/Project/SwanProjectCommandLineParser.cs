/*
 * Splits one line into space-separated tokens and pulls named parameter values from them as each
 * parameter is registered, storing them by name for later get and set calls. Values are read only
 * at registration, so a parameter must be added before it is read. Set values change the
 * dictionary but never Content. Enum parameters are keyed by the enum type's full name.
 */
using System.Globalization;
namespace BriraTra.Swip.Swan.Project;
internal class SwanProjectCommandLineParser
{
    private readonly string content;
    private readonly string[] splitedValues;
    private readonly Dictionary<string, SwanProjectParameterValue> parameters = new Dictionary<string, SwanProjectParameterValue>();

    public SwanProjectCommandLineParser(string line)
    {
        content = line;
        // RemoveEmptyEntries keeps runs of spaces from yielding empty tokens; a quoted value
        // containing spaces is still split across several tokens.
        splitedValues = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToArray();
    }

    public string Content => content;

    public SwanProjectCommandLineParser AddParameter<T>(string name)
    {
        var parameter = new SwanProjectParameterValue<T>(name);
        // Dictionary.Add throws on a repeated name, so each name can be registered only once per
        // parser.
        parameters.Add(key: name, value: parameter);

        if (typeof(T).IsEnum)
        {
            ReadEnumValue<T>(splitedValues, parameter);
        }
        else
        {
            ReadValue(splitedValues, parameter);
        }

        return this;
    }

    private static void ReadValue(string[] content, SwanProjectParameterValue parameter)
    {
        string keyword = parameter.Name;
        // Matching is by case-insensitive prefix, and SingleOrDefault throws if two tokens start
        // with the keyword. For the token XPC=12.5 the split gives XPC and 12.5, which is parsed
        // with invariant culture.
        string value = content.SingleOrDefault(e => e.StartsWith(keyword, StringComparison.InvariantCultureIgnoreCase));
        if (!string.IsNullOrWhiteSpace(value))
        {
            string[] fields = value.Split('=');
            if (fields.Length != 2)
            {
                throw new InvalidOperationException();
            }

            object convertedValue = null;
            // Only nullable double, nullable int and string parameters are converted; any other T,
            // including non-nullable double, throws NotSupportedException.
            if (parameter is SwanProjectParameterValue<double?>)
            {
                convertedValue = double.Parse(fields[1], CultureInfo.InvariantCulture);
            }
            else if (parameter is SwanProjectParameterValue<int?>)
            {
                convertedValue = int.Parse(fields[1], CultureInfo.InvariantCulture);
            }
            else if (parameter is SwanProjectParameterValue<string>)
            {
                convertedValue = fields[1];
            }
            else
            {
                throw new NotSupportedException();
            }

            parameter.KeyValueSeparator = "=";
            parameter.Value = convertedValue;
        }
    }

    public SwanProjectCommandLineParser AddParameterFollowedByValue<T>(string name)
    {
        SwanProjectParameterValue parameter = new SwanProjectParameterValue<T>(name);
        parameters.Add(key: name, value: parameter);

        var target = parameter.Name;
        for (var i = 0; i < splitedValues.Length; i++)
        {
            if (splitedValues[i].StartsWith(target, StringComparison.CurrentCultureIgnoreCase) && i + 1 < splitedValues.Length)
            {
                // The value is the token after the first keyword match, with single quotes trimmed
                // for strings: TRIA 'mesh' gives mesh. Any non-string T is parsed as a double, and
                // a keyword in last position leaves the value unset.
                var val = typeof(T) == typeof(string) ? splitedValues[i + 1].Trim('\'') : (object)double.Parse(splitedValues[i + 1], CultureInfo.InvariantCulture);
                parameter.Value = val;
                break;
            }
        }

        return this;
    }

    public SwanProjectCommandLineParser AddParameter<T>()
    {
        if (typeof(T).IsEnum)
        {
            AddParameter<T>(typeof(T).FullName);
        }
        else
        {
            throw new NotSupportedException();
        }

        return this;
    }

    public T GetParameter<T>(string name)
    {
        // An unregistered name throws KeyNotFoundException; a parameter whose value is null
        // returns default(T).
        var parameter = parameters[name];
        if (parameter.Value is not null)
        {
            return (T)parameter.Value;
        }

        return default(T);
    }

    public void SetParameter<T>(string name, T value)
    {
        parameters[name].Value = value;
    }

    public T GetParameter<T>()
    {
        if (typeof(T).IsEnum)
        {
            return GetParameter<T>(typeof(T).FullName);
        }

        throw new NotSupportedException();
    }

    private static void ReadEnumValue<T>(string[] content, SwanProjectParameterValue parameter)
    {
        foreach (var v in Enum.GetValues(typeof(T)))
        {
            // Every member is tested, so when several match, the last in declaration order wins. A
            // member name matches any token it prefixes.
            if (content.SingleOrDefault(e => e.StartsWith(v.ToString(), StringComparison.InvariantCultureIgnoreCase)) is not null)
            {
                parameter.Value = v;
            }
        }
    }
}
