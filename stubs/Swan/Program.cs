// Stand-in for SWAN, the spectral wave model of TU Delft, which no package serves and which would outgrow all its
// callers. Started in a domain folder, it reads the command file INPUT there (keyword=value fields, as the plug-in
// writes them; file names are matched without regard to case) and:
// - fails as SWAN does (Errfile holding the reason, no norm_end, exit code 1) when a file that INPUT reads is missing;
// - else writes each BLOCK file, each HOTFILE and SPECOUT file, PRINT (an echo of the commands) and norm_end.
// A BLOCK file holds, for each output time t from TBEGBLK every DELTBLK to the end of the last COMPUTE, one value per
// compute point p (1-based, in SWAN's order: x fastest), with h the hour of the day of t:
//   scalar quantity:          value = p + h / 100
//   vector quantity (x, y):   x = p + h / 100, y = -(p + h / 100), all x components first, then all y components.
// The compute points are (MXC+1)·(MYC+1) from CGRID, or the nodes of an unstructured grid's .node file.
using System.Globalization;
using System.Text.RegularExpressions;

var vectorQuantities = new[] { "FOR", "WIND", "TRANSP", "VEL" };
var print = new List<string>();
var blocks = new List<string[]>();
var writtenFiles = new List<string>();
int columns = 0, points = 0;
var unstructured = false;
DateTime? end = null;

try
{
    foreach (var line in ReadCommands(Resolve("INPUT")))
    {
        print.Add(line);
        var tokens = Regex.Matches(line, @"'[^']*'|\S+").Select(m => m.Value).ToArray();
        var files = tokens.Where(t => t.StartsWith('\'')).Select(t => t.Trim('\'')).ToArray();
        var keyword = tokens[0].ToUpperInvariant();
        switch (keyword)
        {
            case "CGRID":
                unstructured = tokens[1].StartsWith("UNSTRUC", StringComparison.OrdinalIgnoreCase);
                if (!unstructured)
                {
                    columns = int.Parse(Field(tokens, "MXC")) + 1;
                    points = columns * (int.Parse(Field(tokens, "MYC")) + 1);
                }

                break;
            case "READGRID":
                if (unstructured)
                {
                    var nodes = File.ReadLines(Require(files[0] + ".node")).First();
                    points = int.Parse(nodes.Split(' ', '\t', StringSplitOptions.RemoveEmptyEntries)[0], CultureInfo.InvariantCulture);
                    columns = points;
                }
                else
                {
                    Require(files[0]);
                }

                break;
            case "READ":
            case "READINP":
                var list = Require(files[0]);
                if (tokens.Any(t => t.Equals("SERIES", StringComparison.OrdinalIgnoreCase)))
                {
                    foreach (var listed in File.ReadLines(list).Where(l => l.Trim().Length > 0))
                    {
                        Require(listed.Trim());
                    }
                }

                break;
            case "BOUNDSPEC":
            case "BOUNDNEST1":
            case "BOUNDNEST2":
            case "BOUNDNEST3":
                Require(files[0]);
                break;
            case "INIT":
                if (files.Length > 0)
                {
                    Require(files[0]);
                }

                break;
            case "BLOCK":
                blocks.Add(tokens);
                break;
            case "COMPUTE":
                end = ParseTime(Field(tokens, "TENDC"));
                break;
            case "HOTFILE":
            case "SPECOUT":
                writtenFiles.Add(files[^1]);
                break;
        }
    }

    foreach (var block in blocks)
    {
        WriteBlock(block);
    }

    foreach (var file in writtenFiles)
    {
        Write(file, $"SWAN stand-in: state of {points} compute points at {end:yyyyMMdd.HHmmss}");
    }

    Console.WriteLine($"SWAN stand-in: {points} compute points, {blocks.Count} blocks, run until {end:yyyyMMdd.HHmmss}");
    File.WriteAllLines("PRINT", print);
    File.WriteAllText("norm_end", "Normal end of run");
    return 0;
}
catch (FileNotFoundException exception)
{
    Console.WriteLine($"SWAN stand-in: {exception.Message}");
    File.WriteAllLines("PRINT", print);
    File.WriteAllText("Errfile", $"** Error            : {exception.Message}{Environment.NewLine}");
    return 1;
}

void WriteBlock(string[] tokens)
{
    var file = tokens.Where(t => t.StartsWith('\'')).Last().Trim('\'');
    var quantities = tokens.Skip(Array.FindLastIndex(tokens, t => t.StartsWith('\'')) + 1)
        .TakeWhile(t => !t.Equals("OUTPUT", StringComparison.OrdinalIgnoreCase))
        .Where(t => !t.Contains('=') && !t.StartsWith("LAY", StringComparison.OrdinalIgnoreCase))
        .ToArray();
    var stepIndex = Array.FindIndex(tokens, t => t.StartsWith("DELTBLK=", StringComparison.OrdinalIgnoreCase));
    var step = ParseStep(Field(tokens, "DELTBLK"), tokens[stepIndex + 1]);
    var lines = new List<string>();
    for (var time = ParseTime(Field(tokens, "TBEGBLK")); time <= end; time += step)
    {
        foreach (var quantity in quantities)
        {
            var values = Enumerable.Range(1, points).Select(p => p + (time.Hour / 100.0)).ToArray();
            lines.AddRange(Rows(values));
            if (vectorQuantities.Contains(quantity.ToUpperInvariant()))
            {
                lines.AddRange(Rows(values.Select(v => -v).ToArray()));
            }
        }
    }

    Write(file, string.Join(Environment.NewLine, lines));
}

IEnumerable<string> Rows(double[] values) =>
    values.Chunk(unstructured ? 10 : columns).Select(row => string.Join(" ", row.Select(v => v.ToString("0.0###", CultureInfo.InvariantCulture))));

void Write(string file, string content)
{
    var path = Resolve(file);
    Directory.CreateDirectory(Path.GetDirectoryName(path)!);
    File.WriteAllText(path, content + Environment.NewLine);
}

string Require(string file)
{
    var path = Resolve(file);
    return File.Exists(path) ? path : throw new FileNotFoundException($"file '{file}' does not exist");
}

// Finds a path from the domain folder, each part matched without regard to case where it exists.
static string Resolve(string file)
{
    var path = Directory.GetCurrentDirectory();
    foreach (var part in file.Split('/', '\\').Where(p => p.Length > 0 && p != "."))
    {
        var match = part == ".." || !Directory.Exists(path)
            ? null
            : Directory.EnumerateFileSystemEntries(path).Select(Path.GetFileName).FirstOrDefault(e => e!.Equals(part, StringComparison.OrdinalIgnoreCase));
        path = part == ".." ? Path.GetDirectoryName(path)! : Path.Combine(path, match ?? part);
    }

    return path;
}

static IEnumerable<string> ReadCommands(string input)
{
    var current = string.Empty;
    foreach (var line in File.ReadLines(input).Select(l => l.Trim()))
    {
        current += line.TrimEnd('&', '_') + " ";
        if (!line.EndsWith('&') && !line.EndsWith('_'))
        {
            if (current.Trim().Length > 0 && !current.StartsWith('$'))
            {
                yield return current.Trim();
            }

            current = string.Empty;
        }
    }
}

static string Field(string[] tokens, string name) =>
    tokens.First(t => t.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase)).Split('=')[1];

static DateTime ParseTime(string value) => DateTime.ParseExact(value, "yyyyMMdd.HHmmss", CultureInfo.InvariantCulture);

static TimeSpan ParseStep(string value, string unit)
{
    var amount = double.Parse(value, CultureInfo.InvariantCulture);
    return unit.ToUpperInvariant() switch
    {
        "SEC" => TimeSpan.FromSeconds(amount),
        "MIN" => TimeSpan.FromMinutes(amount),
        "HR" => TimeSpan.FromHours(amount),
        _ => TimeSpan.FromDays(amount),
    };
}
