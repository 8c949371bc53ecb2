/*
 * Holds one hot-start file path together with the domain path used to look it up.
 */
namespace BriraTra.Swip.Swan.Execution;

public class SwanHotStartupFile
{
    public SwanHotStartupFile(string domainPath, string fileName)
    {
        DomainPath = domainPath;
        FileName = fileName;
    }

    public string FileName { get; private set; }

    public string DomainPath { get; private set; }
}
