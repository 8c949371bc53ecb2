/*
 * Builds a tree of domains from a project directory by finding every file named INPUT anywhere
 * beneath it. The constructor stores the root path and scans at once, so constructing a project
 * throws NotSupportedException when no INPUT file exists. An INPUT whose folder name matches the
 * first entry from PathHelper.GetSubDirectories becomes the root domain. Every other INPUT is
 * attached under the domain named after its grandparent folder, and AllDomains flattens the tree
 * on request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using OndeoSystems.Influx;

namespace BriraTra.Swip.Swan.Project;

public class SwanProject
{
    private static readonly TraceSource TraceSource = Consts.Create();

    public SwanProject(string projectRootDirectory)
    {
        ProjectDirectory = projectRootDirectory;
        LoadDomains();
    }

    public string ProjectDirectory { get; private set; }

    public SwanProjectDomain RootDomain { get; private set; }

    public SwanProjectDomain[] AllDomains
    {
        get
        {
            // Returns an empty array, not null, when no root domain was found.
            if (RootDomain == null)
            {
                return new SwanProjectDomain[0];
            }

            var list = new List<SwanProjectDomain>();
            RootDomain.PopulateSubDomains(ref list);
            return list.ToArray();
        }
    }

    private void LoadDomains()
    {
        TraceSource.TraceInformation("Loading domains...");
        var mainDomainDir = PathHelper.GetSubDirectories(ProjectDirectory).FirstOrDefault();
        var inputs = Directory.GetFiles(ProjectDirectory, "INPUT", SearchOption.AllDirectories);

        if (inputs.Length == 0)
        {
            throw new NotSupportedException("No INPUT file project found.");
        }

        foreach (var input in inputs)
        {
            var parent = Directory.GetParent(input);
            var parentName = parent.Name;
            if (parentName == mainDomainDir)
            {
                RootDomain = SwanProjectDomain.CreateRootDomain(this, parentName);
            }
            else
            {
                // Looks one folder above the INPUT's folder. Only the root or one of its direct
                // children can be the parent, and SingleOrDefault throws if two children share
                // that name. This branch reads RootDomain, so the root's INPUT must already have
                // been handled in the scan.
                var subParentName = Directory.GetParent(parent.FullName).Name;
                var subParent = subParentName == RootDomain.DomainName
                    ? RootDomain
                    : RootDomain.ChildrenDomains.SingleOrDefault(e => e.DomainName == subParentName);
                if (subParent != null)
                {
                    subParent.CreateSubDomain(parentName);
                }
                else
                {
                    throw new NotSupportedException(string.Format("No parent found for {0}", parentName));
                }
            }
        }
    }
}
