/*
 * Loads the output files of a finished SWAN run into the time series that store them. For each
 * model output, ReadOutputs selects its domains: every project domain when the output has no
 * domain, or only the named domain, skipping the output if that domain is absent. In each domain
 * it reads the Output_<type> file with SwanResultsReader. It then finds the entity-store time
 * series matching the domain, output type and grid, saves the samples, and passes the observed and
 * forecast parts to a compute dispatcher. A missing file or time series stops the run with
 * InvalidOperationException. Progress and cancellation are checked once per output-domain pair.
 */
namespace BriraTra.Swip.Swan.Execution
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using OndeoSystems.Em2s;
    using OndeoSystems.Em2s.TimeSeries;
    using OndeoSystems.Influx.Execution;
    using OndeoSystems.Influx.Spatial;
    using Project;
    using Suez.Em2s.Application.TimeSeries;

    /// <summary>
    /// Class to encapsulate capability to save output of run 
    /// </summary>
    public class SwanRunOutputFile
    {
        private static readonly System.Diagnostics.TraceSource TraceSource = Consts.Create();

        private readonly SwanModel model;

        private readonly SwanRunStartInfo startInfo;

        /// <summary>
        /// Provides the dispatcher factory, entity store, simulation and cancellation token used by
        /// ReadOutputs.
        /// </summary>
        private readonly IInfluxTaskExecutionContext context;

        private readonly CancellationToken cancellationToken;

        private readonly TaskProgress progress;

        /// <summary>
        /// All outputs
        /// </summary>
        private readonly SwanProject swanProject;

        /// <summary>
        /// Initializes a new instance of the <see cref="SwanRunOutputFile"/> class.
        /// </summary>
        /// <param name="startInfo">A run information</param>
        /// <param name="context">Context to save timeseries</param>
        /// <param name="progress">Track progress</param>
        public SwanRunOutputFile(SwanRunStartInfo startInfo, IInfluxTaskExecutionContext context, TaskProgress progress)
        {
            this.model = startInfo.Model;
            this.context = context;
            this.startInfo = startInfo;
            this.cancellationToken = context.CancellationToken;
            this.progress = progress;
            // Opens the run directory as a project, so the run's domain folders must already be in
            // place.
            this.swanProject = new SwanProject(this.startInfo.RunDirectory);
        }

        /// <summary>
        /// Read outputs of a run to a Timeseries
        /// </summary>
        public void ReadOutputs()
        {
            // One dispatcher per call, disposed when the method returns.
            using var computeDispatcher = context.ComputeDispatcherFactory.Create(model.Name);
            var counter = 0;
            var domainCount = model.Outputs.Outputs.Count(e => e.Domain == null);
            var locationCount = model.Outputs.Outputs.Count - domainCount;
            // Progress denominator: domainless outputs count once per project domain, the rest
            // once each; 2 domainless and 1 located output over 3 domains gives 2*3+1=7.
            var swanProjectDomainCount = (domainCount * swanProject.AllDomains.Length) + locationCount;
            foreach (var output in model.Outputs.Outputs)
            {
                SpatialGrid grid = null;
                // An exact type check, so subclasses are not matched; frame outputs use their own
                // grid, while plain SwanOutput takes the domain grid further down.
                if (output.GetType() == typeof(SwanFrameOutput))
                {
                    grid = ((SwanFrameOutput)output).Grid;
                }

                var name = output.OutputType.ToString();
                var nameAttrs = typeof(SwanOutputType).GetField(name)
                    .GetCustomAttributes(typeof(LocalizableEnumMemberDisplayNameAttribute), false);
                // Falls back to the enum member name when the display attribute has no name.
                if (nameAttrs != null && ((LocalizableEnumMemberDisplayNameAttribute)nameAttrs[0]).DisplayName != null)
                {
                    name = ((LocalizableEnumMemberDisplayNameAttribute)nameAttrs[0]).DisplayName;
                }

                // For example, output type FOR is read from a file named Output_FOR.
                var fileName = string.Format("Output_{0}", output.OutputType);
                var domainList = new List<SwanProjectDomain>();
                if (output.Domain == null)
                {
                    domainList.AddRange(this.swanProject.AllDomains);
                }
                else
                {
                    // Matches by domain name; SingleOrDefault throws if two project domains share
                    // the name.
                    var outputDomain = this.swanProject.AllDomains.SingleOrDefault(e => e.DomainName == output.Domain.Name);
                    if (outputDomain == null)
                    {
                        continue;
                    }

                    domainList.Add(outputDomain);
                }

                foreach (var projectDomain in domainList)
                {
                    var domain = this.startInfo.Domains.Single(d => d.RelativePath == projectDomain.DomainRelativePath);
                    if (output.GetType() == typeof(SwanOutput))
                    {
                        grid = domain.Grid;
                    }

                    // Uses the counter before incrementing it, so with 7 pairs the reported values
                    // are 0, 14.1, and so on up to 84.9, and this method never reports 99.
                    var thisProgress = (99d * counter++) / swanProjectDomainCount;
                    this.progress.ReportProgress(thisProgress, string.Format(SwanResources.ProcessingResults, name, projectDomain.DomainName));
                    TraceSource.TraceInformation(string.Format(SwanResources.ProcessingResults, name, projectDomain.DomainName));
                    // Checked after progress is reported and before the file is read, so
                    // cancelling stops the run between pairs.
                    this.cancellationToken.ThrowIfCancellationRequested();

                    var file = Path.Combine(projectDomain.OutputsDirectory, fileName);
                    if (!File.Exists(file))
                    {
                        var message = string.Format(ExecutionResources.NoOutputFile, domain.Name, output.OutputType);
                        TraceSource.TraceError(message);
                        throw new InvalidOperationException(message);
                    }

                    var results = new SwanResultsReader(projectDomain.SwanComputeGrid, this.startInfo.StartTime, this.model.Outputs.Timestep, this.cancellationToken);
                    // FOR yields vector data and is matched by grid reference; every other type
                    // yields scalar data and is matched by grid Id.
                    if (output.OutputType == SwanOutputType.FOR)
                    {
                        var timeSeries = this.context.EntityStore.Entities
                            .OfType<SpatialVector2DTimeSeries>()
                            .FirstOrDefault(t =>
                                t.Parent == domain &&
                                t.Source != null && t.Source is SwanSpatialVector2DDataSource &&
                                ((SwanSpatialVector2DDataSource)t.Source).OutputType == output.OutputType &&
                                t.SpatialGrid == grid);
                        if (timeSeries == null)
                        {
                            var message = string.Format(ExecutionResources.NoOutputTimeSeries, domain.Name, output.OutputType);
                            TraceSource.TraceError(message);
                            throw new InvalidOperationException(message);
                        }

                        var outputValues = results.GetVectorFromFile(file, timeSeries.SpatialGrid.CastToInfluxGrid());
                        // Samples are saved first; then the dispatcher is called twice with the
                        // same set, split by time.
                        timeSeries.Source.SaveDataSamples(outputValues, this.startInfo.TimeOfForecast);
                        computeDispatcher.AppendObservedCompute(outputValues.Where(d => d.Time <= this.startInfo.TimeOfForecast), timeSeries);
                        // Both filters include the forecast time, so a sample at exactly that time
                        // goes to the observed and forecast computes.
                        computeDispatcher.AppendForecastCompute(outputValues.Where(d => d.Time >= this.startInfo.TimeOfForecast), this.startInfo.TimeOfForecast, timeSeries);
                    }
                    else
                    {
                        var timeSeries = this.context.EntityStore.Entities
                            .OfType<SpatialTimeSeries>()
                            .FirstOrDefault(t =>
                                t.Parent == domain &&
                                t.Source != null && t.Source is SwanSpatialDataSource &&
                                ((SwanSpatialDataSource)t.Source).OutputType == output.OutputType &&
                                t.SpatialGrid != null && t.SpatialGrid.Id == grid.Id);
                        if (timeSeries == null)
                        {
                            var message = string.Format(ExecutionResources.NoOutputTimeSeries, domain.Name, output.OutputType);
                            TraceSource.TraceError(message);
                            throw new InvalidOperationException(message);
                        }
                        
                        // The scalar reader also receives the context's simulation, unlike the
                        // vector reader.
                        var outputValues = results.GetSpatialFromFile(file, timeSeries.SpatialGrid.CastToInfluxGrid(), this.context.Simulation);
                        timeSeries.Source.SaveDataSamples(outputValues, this.startInfo.TimeOfForecast);
                        computeDispatcher.AppendObservedCompute(outputValues.Where(d => d.Time <= this.startInfo.TimeOfForecast), timeSeries);
                        computeDispatcher.AppendForecastCompute(outputValues.Where(d => d.Time >= this.startInfo.TimeOfForecast), this.startInfo.TimeOfForecast, timeSeries);
                    }
                }
            }
        }
    }
}
