/*
 * Loads a zipped model archive into the configuration context, as a new SwanModel through Import
 * or into an existing one found by id through Update. Both store the context and model in fields,
 * then run the private Import: extract the archive, parse it with SwanProject, reconcile
 * SwanDomain entities with its domains, strip the files and re-zip them into ZippedModel. The
 * private steps read those fields, so both must be set first.
 */
namespace BriraTra.Swip.Swan.Configuration
{
    using OndeoSystems.Em2s;
    using OndeoSystems.Influx;
    using OndeoSystems.Influx.Configuration;
    using BriraTra.Swip.Swan.Project;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class SwanImportService : ISwanImportService, IConfigurationImport
    {
        #region Methods

        /// <inheritdoc />
        public void Import(IConfigurationImportContext context, byte[] fileContent)
        {
            // Stored first because every private step reads this.context.
            this.context = context;
            // Added before its domains are built, since each new SwanDomain takes it as Model and
            // top-level ones take it as Parent.
            this.swanModel = new SwanModel
            { Name = ConfigurationResources.ImportedSwanModel };
            context.AddEntity(this.swanModel);
            this.Import(fileContent);
        }

        /// <inheritdoc />
        public void Update(IConfigurationImportContext context, Guid entityTargetId, byte[] fileContent)
        {
            this.context = context;
            // Single throws when no SwanModel, or more than one, has this id.
            this.swanModel = context.AllEntities.OfType<SwanModel>().Single(e => e.Id == entityTargetId);
            if (this.swanModel == null)
                throw new NotSupportedException();

            this.Import(fileContent);
            // Runs after Import, so the update carries the rewritten ZippedModel and happens only
            // if Import did not throw.
            context.UpdateEntity(this.swanModel);
        }

        private void Import(byte[] fileContent)
        {
            try
            {
                // Prepare extract directory
                this.context.ReportMessage(SwanResources.LoadingModel);
                this.modelDirectory = Path.Combine(this.context.WorkingDirectory, this.swanModel.GetModelDirectoryName());
                PathHelper.CreateDirectoriesIfNotExists(this.modelDirectory);

                // Unzip file
                string zipFile = Path.Combine(this.modelDirectory, "Model.zip");
                File.WriteAllBytes(zipFile, fileContent);
                ZipHelper.UnZipFile(zipFile, this.modelDirectory).ForEach(f => this.context.ReportMessage(f));
                // Removed so the archive is not packed again when ZipProject compresses this same
                // folder.
                File.Delete(zipFile);

                // Analyze project files
                this.swanProject = new SwanProject(this.modelDirectory);
                // Domains are reconciled while every extracted file is still on disk; ZipProject
                // then deletes most of them.
                this.ImportDomains();

                // Clean up project before zipping back to database
                this.ZipProject();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs on success and failure alike, removing the extracted folder; an exception
                // from the try block still reaches the caller.
                if (Directory.Exists(this.modelDirectory))
                {
                    Directory.Delete(this.modelDirectory, true);
                }
            }
        }

        /// <summary>
        /// For each project domain, deletes every file not needed to rebuild it, then compresses
        /// the whole model folder and stores the bytes as ZippedModel.
        /// </summary>
        private void ZipProject()
        {
            // Remove useless files
            foreach (SwanProjectDomain domain in this.swanProject.AllDomains)
            {
                // Remove domain files
                var foundFiles = Directory.GetFiles(domain.DomainAbsoluteDirectory, "*.*", SearchOption.TopDirectoryOnly);
                foreach (var foundFile in foundFiles)
                {
                    FileInfo info = new FileInfo(foundFile);
                    // Compared on the full name, ignoring case: a top-level file named input
                    // survives, but INPUT.txt is deleted.
                    if (!string.Equals("INPUT", info.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        File.Delete(foundFile);
                    }
                }

                // Remove input grid files except useful ones
                var inputFiles = Directory.GetFiles(domain.InputsDirectory, "*.*", SearchOption.AllDirectories).ToList();

                var gridFileInfo = new FileInfo(domain.GridFile);

                // Builds a pattern for the grid file's base name with any extension: GridFile
                // coarse.grd gives coarse.*, keeping coarse.grd and coarse.bot in any subfolder;
                // coarse alone also gives coarse.*.
                var allowedFileName = gridFileInfo.Name;
                if (gridFileInfo.Extension.Length > 0)
                {
                    allowedFileName = allowedFileName.Replace(gridFileInfo.Extension, string.Empty);
                }
                allowedFileName = allowedFileName + ".*";

                // BathymetryFile serves as a search pattern; files matching it anywhere under the
                // inputs folder are kept.
                var foundFilesGrid = Directory.GetFiles(domain.InputsDirectory, domain.BathymetryFile, SearchOption.AllDirectories);
                var foundFilesAllowed = Directory.GetFiles(domain.InputsDirectory, allowedFileName, SearchOption.AllDirectories);

                // Kept files are taken off the delete list; Remove returns false for a path not in
                // it.
                foreach (string foundFileGrid in foundFilesGrid)
                {
                    inputFiles.Remove(foundFileGrid);
                }
                foreach (string foundFileAllowed in foundFilesAllowed)
                {
                    inputFiles.Remove(foundFileAllowed);
                }
                // Whatever matches neither kept pattern is deleted; folders stay in place.
                foreach (string inputFile in inputFiles)
                {
                    File.Delete(inputFile);
                }


                // Remove output files
                foreach (string outputFile in Directory.GetFiles(domain.OutputsDirectory, "*.*", SearchOption.AllDirectories))
                {
                    File.Delete(outputFile);
                }
            }

            // Zip back and save in database
            var zipFile = Path.Combine(Path.GetTempPath(), "Model.zip");
            // Built in the temp folder, outside modelDirectory, so the archive does not end up
            // inside itself.
            ZipHelper.ZipDirectory(zipFile, this.modelDirectory);
            this.swanModel.ZippedModel = File.ReadAllBytes(zipFile);
            File.Delete(zipFile);
        }

        /// <summary>
        /// Creates or updates a SwanDomain for each project domain in the order AllDomains gives,
        /// then deletes each stored domain under this model that the project no longer contains.
        /// </summary>
        private void ImportDomains()
        {
            Dictionary<string, SwanDomain> processedDomains = new Dictionary<string, SwanDomain>();
            this.swanDomains = new List<SwanDomain>();
            
            foreach (SwanProjectDomain child in this.swanProject.AllDomains)
            {
                SwanDomain parent = null;
                // The parent is found by relative path among domains already handled, so a parent
                // must precede its children in AllDomains, or the lookup throws
                // KeyNotFoundException.
                if (child.ParentDomain != null)
                    parent = processedDomains[child.ParentDomain.DomainRelativePath];

                // Create domain
                var domain = this.GetOrCreateSwanDomain(parent, child);
                // Throws ArgumentException if two project domains share a relative path.
                processedDomains.Add(child.DomainRelativePath, domain);
                this.swanDomains.Add(domain);
            }

            // Domain to remove
            var existingDomains = this.GetAllDomains();
            var processedDomainList = processedDomains.Values.ToArray();

            foreach (var domain in existingDomains)
            {
                // Matching is by Id against every level from GetAllDomains, so stale domains are
                // deleted at any depth.
                if (!processedDomainList.Any(d => d.Id == domain.Id))
                {
                    this.context.DeleteEntity(domain);
                }
            }
        }

        /// <summary>
        /// Finds the stored domain with this relative path under the same parent, creating it if
        /// absent. Top-level domains have the model as Parent, so they are searched by the model's
        /// Id.
        /// </summary>
        private SwanDomain GetOrCreateSwanDomain(SwanDomain parentDomain, SwanProjectDomain projectDomain)
        {
            SwanDomain result = null;
            if (parentDomain == null)
            {
                // SingleOrDefault throws if two stored domains match.
                result = this.context.AllEntities.OfType<SwanDomain>().SingleOrDefault(e => e.Parent != null && e.Parent.Id == this.swanModel.Id && e.RelativePath == projectDomain.DomainRelativePath);
                if (result == null)
                {
                    result = new SwanDomain
                    {
                        Name = projectDomain.DomainName,
                        Parent = this.swanModel,
                        Model = this.swanModel,
                        RelativePath = projectDomain.DomainRelativePath,
                        Grid = projectDomain.InfluxComputeGrid
                    };

                    this.context.AddEntity(result);
                }
                else
                {
                    // An existing domain is updated only for a missing grid, a different grid
                    // type, row or column count, or a different name; otherwise it is left as it
                    // is.
                    if ((result.Grid == null || result.Grid.GetType() != projectDomain.InfluxComputeGrid.GetType() || result.Grid.Rows != projectDomain.InfluxComputeGrid.Rows || result.Grid.Columns != projectDomain.InfluxComputeGrid.Columns || result.Name != projectDomain.DomainName))
                    {

                        if (result.Grid != null)
                        {
                            // The incoming grid takes the stored grid's Id before replacing it on
                            // the domain.
                            projectDomain.InfluxComputeGrid.Id = result.Grid.Id;
                        }

                        result.Grid = projectDomain.InfluxComputeGrid;
                        result.Name = projectDomain.DomainName;

                        this.context.UpdateEntity(result);
                    }
                }
            }
            else
            {
                // Same lookup, keyed on the parent domain's Id instead of the model's.
                result = this.context.AllEntities.OfType<SwanDomain>().SingleOrDefault(e => e.Parent != null && e.Parent.Id == parentDomain.Id && e.RelativePath == projectDomain.DomainRelativePath);
                if (result == null)
                {
                    result = new SwanDomain
                    {
                        Name = projectDomain.DomainName,
                        Parent = parentDomain,
                        Model = this.swanModel,
                        RelativePath = projectDomain.DomainRelativePath,
                        Grid = projectDomain.InfluxComputeGrid
                    };

                    this.context.AddEntity(result);
                }
                else
                {
                    if ((result.Grid == null || result.Grid.GetType() != projectDomain.InfluxComputeGrid.GetType() || result.Grid.Rows != projectDomain.InfluxComputeGrid.Rows || result.Grid.Columns != projectDomain.InfluxComputeGrid.Columns || result.Name != projectDomain.DomainName))
                    {
                        if (result.Grid != null)
                        {
                            projectDomain.InfluxComputeGrid.Id = result.Grid.Id;
                        }

                        result.Grid = projectDomain.InfluxComputeGrid;
                        result.Name = projectDomain.DomainName;

                        this.context.UpdateEntity(result);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets all the domains under the current model
        /// </summary>
        /// <returns></returns>
        private List<SwanDomain> GetAllDomains()
        {
            List<SwanDomain> result = new List<SwanDomain>();
            foreach (var domain in this.context.AllEntities.OfType<SwanDomain>().Where(e => e.Parent != null && e.Parent.Id == this.swanModel.Id))
            {
                this.PopulateDomains(domain, ref result);
            }
            return result;
        }

        /// <summary>
        /// Recusively popluates the Domains
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="list"></param>
        private void PopulateDomains(SwanDomain domain, ref List<SwanDomain> list)
        {
            // Adding before recursing gives depth-first preorder, so a parent always precedes its
            // children; each level rescans every entity in the context.
            list.Add(domain);
            foreach (var d in this.context.AllEntities.OfType<SwanDomain>().Where(e => e.Parent != null && e.Parent.Id == domain.Id))
            {
                this.PopulateDomains(d, ref list);
            }
        }


       
        #endregion

        #region Private Fields

        private SwanModel swanModel;
        private SwanProject swanProject;

        private IConfigurationImportContext context;
        /// <summary>
        /// Extraction folder of the current call, read by ZipProject and by the finally cleanup in
        /// Import.
        /// </summary>
        private string modelDirectory;

        private List<SwanDomain> swanDomains;

        #endregion
    }
}
