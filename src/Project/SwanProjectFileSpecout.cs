/*
 * Represents one SPECOUT command line, either parsed from project text or built from a frequency,
 * file name, start time and time step. Typed properties read and write the parameters held by the
 * base Parser, and RegisterParameters declares which keys it knows. Whenever a file name is set,
 * GetContent rebuilds the line from those current values, so property edits appear in the output.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace BriraTra.Swip.Swan.Project;

internal class SwanProjectFileSpecout : SwanProjectFileItem
{
    public string FileName { get; set; }
    public string FileNameCurve { get; set; }

    public SwanProjectFileSpecout(string line) : base(line)
    {
        // The lazy '.*?' pattern matches each quoted value separately. For SPECOUT 'P1' SPEC2D ...
        // 'out/a.spc' the first match gives FileNameCurve P1 and the second gives the path, which
        // is cut down to FileName a.spc. A line with fewer than two quoted values throws
        // ArgumentOutOfRangeException.
        var quotedValues = new Regex("'.*?'");
        var matches = quotedValues.Matches(line);
        FileNameCurve = matches[0].Value.Replace("'", string.Empty);
        var filePath = matches[1].Value.Replace("'", string.Empty);
        FileName = new FileInfo(filePath).Name;
    }

    public SwanProjectFileSpecout(SwanComputedFrequency compFrequency, string fileName, DateTime startTime, TimeSpan timespan, string fileNameCurve)
            : base(FormatLine(compFrequency, fileName, startTime, timespan, fileNameCurve))
    {
        FileName = fileName;
        FileNameCurve = fileNameCurve;
    }

    public string StartTimeCompute
    {
        get => Parser.GetParameter<string>("TBEGSPC");
        set => Parser.SetParameter("TBEGSPC", value);
    }

    public SwanDurationTimeStep TimeIntervalDuration
    {
        get => Parser.GetParameter<SwanDurationTimeStep>();
        set => Parser.SetParameter(typeof(SwanDurationTimeStep).FullName, value);
    }

    public SwanComputedFrequency ComputedFrequency
    {
        get => Parser.GetParameter<SwanComputedFrequency>();
        set => Parser.SetParameter(typeof(SwanComputedFrequency).FullName, value);
    }

    public int? TimeInterval
    {
        get => Parser.GetParameter<int?>("DELTSPC");
        set => Parser.SetParameter("DELTSPC", value);
    }

    #region Lines and Items

    public override string[] GetContent()
    {
        var line = Parser.Content;

        // The rebuilt line always places the file under outputs. TimeInterval.Value throws
        // InvalidOperationException if DELTSPC is unset. Without a file name, the parser's text is
        // returned unchanged.
        if (!string.IsNullOrWhiteSpace(FileName))
        {
            line = string.Format("SPECOUT '{0}' SPEC2D {1} '{2}' OUTPUT TBEGSPC={3} DELTSPC={4} {5}",
                FileNameCurve,
                ComputedFrequency,
                Path.Combine("outputs", FileName),
                StartTimeCompute, TimeInterval.Value,
                TimeIntervalDuration);
        }
        return new string[] { line };
    }

    protected override void RegisterParameters()
    {
        Parser.AddParameter<SwanComputedFrequency>().AddParameter<string>("TBEGSPC").AddParameter<int?>("DELTSPC").AddParameter<SwanDurationTimeStep>();
    }

    private static string FormatLine(SwanComputedFrequency compFrequency, string fileName, DateTime startTime, TimeSpan timespan, string fileNameCurve)
    {
        var duration = new SwanTimeSpan(timespan);
        return string.Format("SPECOUT '{0}' SPEC2D {1} '{2}' OUTPUT TBEGSPC={3} DELTSPC={4} {5}",
                fileNameCurve,
                compFrequency,
                fileName,
                startTime.ToString(Consts.TimePattern),
                duration.Value, duration.Unit);
    }

    #endregion
}
