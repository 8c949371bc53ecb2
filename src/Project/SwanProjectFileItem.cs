/*
 * Base for one command of a project file, keeping the line it came from and a parser over it. The
 * constructor calls RegisterParameters before any derived constructor body runs, so overrides may
 * only use Parser.
 */
namespace BriraTra.Swip.Swan.Project;

internal abstract class SwanProjectFileItem
{
    private SwanProjectCommandLineParser parser;

    public abstract string[] GetContent();

    protected abstract void RegisterParameters();

    public SwanProjectFileItem(string line)
    {
        this.OriginalLine = line;
        this.Parser = new SwanProjectCommandLineParser(this.OriginalLine);
        this.RegisterParameters();
    }

    public SwanProjectCommandLineParser Parser { get => this.parser; set => this.parser = value; }

    public string OriginalLine { get; set; }
}
