/*
 * Exercises a full SWAN run through SwanPlatform: each test imports and configures the sample
 * project, starts the module to get its task, runs that task, then checks either the files written
 * in the run directory or the exception thrown together with what was recorded in the execution.
 * All tests share the sample project and differ only in the options passed to ImportAndConfigure
 * or in how the project, store or executable is altered beforehand.
 */
using BriraTra.Swip.Swan.Execution;
using OndeoSystems.ComputeManager.Client;
using OndeoSystems.Em2s.TimeSeries;
using Xunit;

namespace BriraTra.Swip.Swan.Tests;

/// <summary>
/// The forcing files a run writes, and the ways a run fails.
/// </summary>
public class RunTests
{
    [Fact]
    public void WindOffWritesCalmWindAndWaterLevelOffWritesNone()
    {
        using var platform = new SwanPlatform();
        platform.ImportAndConfigure(wind: false, waterLevel: false);
        var task = platform.Start();

        // Passing the task's default user options makes this a user run; without them the run is
        // treated as scheduled and needs an earlier execution.
        var execution = platform.Run(task, DateTime.UtcNow, (SwanRunUserParameters)task.GetUserRunDefaultOptions());

        var main = Path.Combine(execution.RunDirectory, "Main");
        var input = File.ReadAllText(Path.Combine(main, "INPUT"));
        // The INPUT file names a list file for the wind series, while turning water level off
        // leaves out every WLEV command.
        Assert.Contains("SERIES 'inputs/VentSWAN.vent'", input);
        Assert.DoesNotContain("WLEV", input);
        // VentSWAN.vent holds one wind file name per line, relative to the domain folder.
        var windFiles = File.ReadAllLines(Path.Combine(main, "inputs", "VentSWAN.vent"));
        Assert.Equal(2, windFiles.Length);
        // Each wind file, split on spaces and newlines, must reduce to the single token 0.00, so
        // the (8, -3) wind configured on the model is ignored when wind forcing is off.
        Assert.All(windFiles, f => Assert.Equal(["0.00"], File.ReadAllText(Path.Combine(main, f)).Split([' ', '\n'], StringSplitOptions.RemoveEmptyEntries).Distinct()));
    }

    [Fact]
    public void BoundarySeriesOfUnequalLengthsFailTheInputFiles()
    {
        using var platform = new SwanPlatform();
        // Starting wave height at hour -2 gives 51 hourly values (hours -2 to 48), while the other
        // boundary series start at -48 and give 97.
        platform.ImportAndConfigure(boundaryFromHour: -2);
        var task = platform.Start();

        var exception = Assert.Throws<InvalidOperationException>(() => platform.Run(task, DateTime.UtcNow, (SwanRunUserParameters)task.GetUserRunDefaultOptions()));

        Assert.Equal("Unable to write the input files of domain Main: The boundary condition series do not give the same number of values.", exception.Message);
    }

    [Fact]
    public void SwanErrorIsSavedInTheExecutionAndSetsTheFaultState()
    {
        using var platform = new SwanPlatform();
        // Renames the nested domain's nest file in its INPUT so that SWAN fails on a file that
        // does not exist.
        var model = platform.ImportAndConfigure(folder: platform.CopySample(null, "Main/Nested/INPUT", "NEST.SP2", "MISSING.SP2"));
        var task = platform.Start();

        var exception = Assert.Throws<ApplicationException>(() => platform.Run(task, DateTime.UtcNow, (SwanRunUserParameters)task.GetUserRunDefaultOptions()));

        var execution = platform.LastExecution();
        Assert.StartsWith("SWAN execution failed: ** Error            : file '../outputs/MISSING.SP2' does not exist", exception.Message);
        // A failed run is still saved as an execution, with SWAN's error in Errors, the echoed
        // INPUT lines in Messages, and the model's fault state set.
        Assert.Equal(false, execution.Success);
        Assert.Contains(exception.Message, execution.Errors);
        Assert.Contains("BOUNDNEST1 NEST '../outputs/MISSING.SP2' CLOSED", execution.Messages);
        Assert.True(model.FaultState.Value);
    }

    [Fact]
    public void MissingOutputFileOrSeriesFailsTheRun()
    {
        using var platform = new SwanPlatform();
        platform.ImportAndConfigure();
        var task = platform.Start();
        var options = (SwanRunUserParameters)task.GetUserRunDefaultOptions();
        // Removing the Nested domain's spatial series makes the run fail before it can store the
        // HS output for that domain.
        platform.Store.DeleteEntity(platform.Store.GetEntities<SpatialTimeSeries>().Single(s => s.Parent.Name == "Nested"));

        var exception = Assert.Throws<InvalidOperationException>(() => platform.Run(task, DateTime.UtcNow, options));
        Assert.Equal("No output time series for domain Nested and output HS.", exception.Message);

        // A SWAN that ends normally but writes no block.
        var silentSwan = Path.Combine(Path.GetTempPath(), $"silent-swan-{Guid.NewGuid():N}.sh");
        // The script writes only the norm_end file, so the run ends normally but produces no
        // output block for Main.
        File.WriteAllText(silentSwan, "#!/bin/sh\necho end > norm_end\n");
        File.SetUnixFileMode(silentSwan, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        // The empty key selects the default executable; every new SwanPlatform sets this entry
        // again in its constructor.
        RemoteProcess.ExecutableProfiles[string.Empty] = silentSwan;
        try
        {
            exception = Assert.Throws<InvalidOperationException>(() => platform.Run(task, DateTime.UtcNow, options));
            Assert.Equal("No output file for domain Main and output HS.", exception.Message);
        }
        finally
        {
            File.Delete(silentSwan);
        }
    }

    [Fact]
    public void ScheduledRunNeedsAPreviousRun()
    {
        using var platform = new SwanPlatform();
        platform.ImportAndConfigure();
        var task = platform.Start();

        // No parameters makes this a scheduled run, and with no earlier execution of the model it
        // fails before any execution is recorded.
        var exception = Assert.Throws<InvalidOperationException>(() => platform.Run(task, DateTime.UtcNow));

        Assert.Equal(ExecutionResources.UnableToLoadPreviousRun, exception.Message);
        Assert.Null(platform.LastExecution());
    }
}
