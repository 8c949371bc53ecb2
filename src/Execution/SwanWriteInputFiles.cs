/*
 * Writes the SWAN input files for each domain of a run, and the constructor does the whole write.
 * Domains are handled in list order: cancellation is checked, then forcings are written through
 * the TimeSeriesWriter, output blocks and compute periods are set, a hot file is referenced if
 * present, and the project file is saved. The first failure is rethrown with the domain's name,
 * and domains already processed stay saved.
 */
using OndeoSystems.Em2s;
using BriraTra.Swip.Swan.Project;

namespace BriraTra.Swip.Swan.Execution;

internal class SwanWriteInputFiles
{
    public SwanWriteInputFiles(TimeSeriesWriter timeSeriesWriter, List<SwanDomains> swanDomains,
        CancellationToken cancellationToken, SwanRunStartInfo startInfo)
    {
        StartInfo = startInfo;
        TimeSeriesWriter = timeSeriesWriter;
        SwanDomains = swanDomains;
        CancellationToken = cancellationToken;

        // All properties must be assigned before this call because the write happens during
        // construction.
        WriteInputFiles();
    }

    private TimeSeriesWriter TimeSeriesWriter { get; }
    private SwanRunStartInfo StartInfo { get; }
    private List<SwanDomains> SwanDomains { get; }
    private CancellationToken CancellationToken { get; }

    private void WriteInputFiles()
    {
        foreach (var domain in SwanDomains)
        {
            // Cancellation is checked only between domains, never while one domain is being
            // written.
            CancellationToken.ThrowIfCancellationRequested();
            try
            {
                var projectFile = domain.ProjectDomain.ProjectFile;

                WriteForcings(domain);
                WriteOutputSection(domain);
                WriteRunParameters(domain);
                WriteInitialParameters(domain);

                projectFile.Save();
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException(
                    ExecutionResources.DomainWriteInputFilesException.FormatCurrentCulture(
                        domain.ProjectDomain.DomainName,
                        exception.Message),
                    exception);
            }
        }
    }

    private void WriteInitialParameters(SwanDomains domain)
    {
        // The hot file is referenced only if it already exists in the domain's inputs directory;
        // the project stores the relative path under "inputs".
        var hotFile = Path.Combine(domain.ProjectDomain.InputsDirectory, "HotFile");
        if (File.Exists(hotFile))
        {
            var hotFilePath = Path.Combine("inputs", "HotFile");
            domain.ProjectDomain.ProjectFile.SetHotFile(hotFilePath);
        }
    }

    private void WriteRunParameters(SwanDomains domain)
    {
        // The time step is read from the first existing compute element before the list is
        // cleared; First throws when there is none, and the catch above reports that with the
        // domain name.
        var compute = domain.ProjectDomain.ProjectFile.ComputeElements.First();
        var timeInterval = compute.TimeInterval.Value;
        var timeUnit = compute.TimeIntervalDuration;
        var timeStep = new SwanTimeSpan(timeInterval, timeUnit).ToTimeSpan();

        domain.ProjectDomain.ProjectFile.ComputeElements.Clear();

        var computes = new List<SwanProjectFileCompute>();
        // The first compute covers the hindcast, from StartTime to the forecast time, and is the
        // one marked to create a hot file.
        var firstCompute = new SwanProjectFileCompute(StartInfo.StartTime, StartInfo.TimeOfForecast, timeStep);
        firstCompute.CreateHotFile = true;
        computes.Add(firstCompute);

        // A zero forecast, as set for an already-forecast schedule slot, leaves only the hindcast
        // compute.
        if (StartInfo.Forecast.TotalSeconds > 0)
        {
            computes.Add(new SwanProjectFileCompute(
                StartInfo.TimeOfForecast,
                StartInfo.EndTime,
                timeStep));
        }

        domain.ProjectDomain.ProjectFile.ComputeElements.AddRange(computes);
    }

    private void WriteOutputSection(SwanDomains domain)
    {
        var outputs = StartInfo.Model.Outputs;
        var outputBlocks = new List<SwanProjectFileBlockParameters>();


        foreach (var output in outputs.Outputs)
        {
            // Outputs with no domain apply to every domain; outputs tied to another domain are
            // skipped.
            if (output.Domain != null && output.Domain.Id != domain.SwanDomain.Id)
            {
                continue;
            }

            // Only the first output of each type is kept, so duplicate types give one COMPGRID
            // block.
            if (outputBlocks.Count(e => e.OutputType == output.OutputType) != 0)
            {
                continue;
            }

            var block = new SwanProjectFileBlockParameters("COMPGRID", output.OutputType, StartInfo.StartTime, outputs.Timestep);
            outputBlocks.Add(block);
        }

        // Existing frames and blocks are removed so the project holds only the blocks built here.
        domain.ProjectDomain.ProjectFile.Frame.Clear();
        domain.ProjectDomain.ProjectFile.Block.Clear();

        domain.ProjectDomain.ProjectFile.Block.AddRange(outputBlocks);
    }

    private void WriteForcings(SwanDomains domain)
    {
        var forcings = StartInfo.Model.ForcingOptions;

        TimeSeriesWriter.WriteBoundSpec(domain, forcings.BoundaryConditions);
        TimeSeriesWriter.WriteWind(domain, forcings.Wind);

        if (forcings.WaterLevel)
        {
            TimeSeriesWriter.WriteWaterLevel(domain);
        }
        else
        {
            // When water level forcing is off, any water level entry already in the project file
            // is removed.
            domain.ProjectDomain.ProjectFile.WaterLevel = null;
        }
    }
}
