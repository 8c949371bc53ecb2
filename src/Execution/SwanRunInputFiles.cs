/*
 * Prepares a run directory for a SWAN run and gathers what is needed to write its inputs. The
 * constructor extracts the model's zipped project into a model directory once, copies that tree
 * into the run directory, then opens it as a SwanProject and pairs each project domain with its
 * start-info domain. When a previous run is given, each domain's HotFile from that run's outputs
 * is copied into the new domain's inputs. WriteInputFiles then passes the time-series writer and
 * domain pairs to SwanWriteInputFiles. The project must be copied before SwanProject is built.
 */
namespace BriraTra.Swip.Swan.Execution
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using OndeoSystems.Em2s;
    using OndeoSystems.Influx.Execution;
    using Project;

    /// <summary>
    /// Class responsible to create files necessary for a run, and save it on directory specified by the tasks parameters
    /// </summary>
    internal class SwanRunInputFiles
    {
        private static readonly System.Diagnostics.TraceSource TraceSource = Consts.Create();

        private readonly SwanModel model;
        private readonly SwanRunStartInfo startInfo;
        private readonly CancellationToken cancellationToken;
        private readonly TaskProgress progress;
        private readonly SwanProject swanProject;
        private readonly TimeSeriesWriter timeSeriesWriter;
        private readonly List<SwanDomains> domains = new List<SwanDomains>();

        public SwanRunInputFiles(SwanRunStartInfo startInfo, CancellationToken cancellationToken, TaskProgress progress, SwanProject previousRun)
        {
            this.model = startInfo.Model;
            this.startInfo = startInfo;
            this.cancellationToken = cancellationToken;
            this.progress = progress;

            this.UnzipProject(this.startInfo.RunDirectory);

            this.swanProject = new SwanProject(this.startInfo.RunDirectory);
            foreach (var projectDomain in this.swanProject.AllDomains)
            {
                // Single pairs domains by relative path and throws if a project domain has no
                // match or more than one match in the start info.
                var swanDomain = this.startInfo.Domains.Single(c => c.RelativePath == projectDomain.DomainRelativePath);
                this.domains.Add(new SwanDomains(projectDomain, swanDomain));
            }

            if (previousRun != null)
            {
                foreach (var projectDomain in this.swanProject.AllDomains)
                {
                    // Previous-run domains are matched by name, so that run must contain exactly
                    // one domain with each current name or Single throws.
                    var originHotFile = Path.Combine(previousRun.AllDomains.Single(c => c.DomainName == projectDomain.DomainName).OutputsDirectory, "HotFile");
                    if (File.Exists(originHotFile))
                    {
                        var fileName = Path.Combine(projectDomain.InputsDirectory, "HotFile");
                        // Overwrite is true, so a HotFile already present in the inputs folder is
                        // replaced by the one from the previous run.
                        File.Copy(originHotFile, fileName, true);
                    }
                }
            }

            this.timeSeriesWriter = new TimeSeriesWriter(startInfo, cancellationToken, progress);
        }

        internal void WriteInputFiles()
        {
            // The SwanWriteInputFiles constructor does the writing, so the instance is discarded.
            _ = new SwanWriteInputFiles(this.timeSeriesWriter, this.domains, this.cancellationToken, this.startInfo);
        }

        private void UnzipProject(string directory)
        {
            TraceSource.TraceVerbose(ExecutionResources.UnzipModel.FormatCurrentCulture(directory));
            var modelDirectory = SwanEnvironment.GetModelDirectoryModel(this.model.Name);
            // Extraction happens only when the model directory is absent; an existing directory is
            // reused as it is and its contents are not refreshed from the zipped model.
            if (!Directory.Exists(modelDirectory))
            {
                Directory.CreateDirectory(modelDirectory);
                var fileZip = Path.Combine(modelDirectory, "Model.zip");
                File.WriteAllBytes(fileZip, this.model.ZippedModel);
                OndeoSystems.Influx.ZipHelper.UnZipFile(fileZip, modelDirectory);
                File.Delete(fileZip);
            }

            foreach (var dirPath in Directory.GetDirectories(modelDirectory, "*", SearchOption.AllDirectories))
            {
                // Swaps the model directory prefix for the run directory, so a model subfolder
                // named Domain1 maps to the same relative Domain1 folder under the run directory.
                var runDirectory = dirPath.Replace(modelDirectory, directory);
                if (!Directory.Exists(runDirectory))
                {
                    Directory.CreateDirectory(runDirectory);
                }

                foreach (var filePath in Directory.GetFiles(dirPath, "*.*", SearchOption.TopDirectoryOnly))
                {
                    // Copy is called without overwrite, so it throws if the run directory already
                    // holds a file of the same name.
                    File.Copy(filePath, Path.Combine(runDirectory, Path.GetFileName(filePath)));
                }
            }
        }
    }
}
