/*
 * Holds a line that is written back unchanged; it registers no parameters.
 */
namespace BriraTra.Swip.Swan.Project;

internal class SwanProjectFileItemComment : SwanProjectFileItem
{
    public SwanProjectFileItemComment(string content) : base(content)
    {
    }

    public override string[] GetContent() => [this.OriginalLine];

    protected override void RegisterParameters()
    {
    }
}
