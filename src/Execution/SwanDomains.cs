/*
 * Pairs a project domain with its SWAN domain; both are set once in the constructor and cannot be
 * reassigned from outside the class.
 */
using BriraTra.Swip.Swan.Project;

namespace BriraTra.Swip.Swan.Execution;

internal class SwanDomains
{
    public SwanDomains(SwanProjectDomain projectDomain, SwanDomain swanDomain)
    {
        ProjectDomain = projectDomain;
        SwanDomain = swanDomain;
    }
    public SwanProjectDomain ProjectDomain { get; private set; }

    public SwanDomain SwanDomain { get; private set; }
}
