/*
 * Collects hot-start files by domain path. LoadFromProject expects a file named HotFile in every
 * project domain's outputs directory and throws FileNotFoundException at the first one missing.
 */
using BriraTra.Swip.Swan.Project;

namespace BriraTra.Swip.Swan.Execution;

public class SwanHotStartupFiles
{
    private readonly List<SwanHotStartupFile> files = new List<SwanHotStartupFile>();

    public SwanHotStartupFiles()
    {
    }

    public static SwanHotStartupFiles LoadFromProject(SwanProject project, DateTime time)
    {
        var instance = new SwanHotStartupFiles();

        foreach (var domain in project.AllDomains)
        {
            instance.AddFile(domain, "HotFile");
        }

        return instance;
    }

    /// <summary>
    /// Adds the entry without checking that the file exists.
    /// </summary>
    public void AddFile(string domainPath, string filePath)
    {
        this.files.Add(new SwanHotStartupFile(domainPath, filePath));
    }

    public SwanHotStartupFile GetFile(string domainPath)
    {
        // Throws unless exactly one entry has this domain path.
        return this.files.Single(f => f.DomainPath == domainPath);
    }

    private void AddFile(SwanProjectDomain domain, string filename)
    {
        string filePath = Path.Combine(domain.OutputsDirectory, filename);
        if (File.Exists(filePath) == false)
        {
            throw new FileNotFoundException(filePath);
        }

        this.files.Add(new SwanHotStartupFile(domain.DomainRelativePath, filePath));
    }
}
