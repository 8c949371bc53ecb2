/*
 * Models a project-file line that names a file in single quotes. It keeps the file's bare name as
 * both the original and the updated name. The three-argument constructor passes the base a line
 * with the original name swapped for the updated one. GetContent instead rewrites OriginalLine by
 * replacing the whole quoted path.
 */
using System.Text.RegularExpressions;
namespace BriraTra.Swip.Swan.Project;
internal class SwanProjectBoundParameters : SwanProjectFileItem
{
    public SwanProjectBoundParameters(string line)
        : base(line)
    {
        Regex quotedValue = new Regex("'.*?'");
        var filePath = quotedValue.Matches(line)[0].Value.Replace("'", string.Empty);
        FileNameOriginal = new FileInfo(filePath).Name;
        FileNameUpdated = FileNameOriginal;
    }

    public SwanProjectBoundParameters(string originalLine, string fileNameOriginal, string fileNameUpdated)
        : base(FormatLine(originalLine, fileNameOriginal, fileNameUpdated))
    {
        OriginalLine = originalLine;
        FileNameOriginal = fileNameOriginal;
        FileNameUpdated = fileNameUpdated;
    }

    public string FileNameOriginal { get; set; }
    public string FileNameUpdated { get; set; }

    public override string[] GetContent()
    {
        string input = Parser.Content;
        Regex quotedValue = new Regex("'.*?'");
        var filePath = quotedValue.Matches(OriginalLine)[0].Value.Replace("'", string.Empty);
        // The full quoted path, directories included, becomes the bare updated name:
        // 'data/bnd.dat' with FileNameUpdated bnd2.dat gives 'bnd2.dat'.
        input = OriginalLine.Replace(filePath, FileNameUpdated);

        return new[] { input };
    }

    protected override void RegisterParameters()
    {
    }

    private static string FormatLine(string originalLine, string fileNameOriginal, string fileNameUpdated) =>
        originalLine.Replace(fileNameOriginal, fileNameUpdated);
}
