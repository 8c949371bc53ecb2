/*
 * Base for a command made of two lines: the read line goes to the base parser and the grid line to
 * GridParser. RegisterParameters runs first, then RegisterGridParameters, both before the derived
 * constructor body.
 */
namespace BriraTra.Swip.Swan.Project;

internal abstract class SwanProjectFileItemWithGrid : SwanProjectFileItem
{
    private SwanProjectCommandLineParser gridParser;

    protected abstract void RegisterGridParameters();

    public SwanProjectFileItemWithGrid(string gridLine, string readLine) : base(readLine)
    {
        this.OriginalGridLine = gridLine;
        this.GridParser = new SwanProjectCommandLineParser(this.OriginalGridLine);
        this.RegisterGridParameters();
    }

    public SwanProjectCommandLineParser GridParser { get => this.gridParser; set => this.gridParser = value; }

    public string OriginalGridLine { get; set; }
}
