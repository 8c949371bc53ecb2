/*
 * Runs one model execution end to end: the record, input preparation, a per-domain remote process,
 * and reading the results. The first constructor creates and saves a new execution record, creates
 * its run directory, and writes that directory back into the start info. The second constructor
 * only reuses an existing record. Execute reports three weighted sub-tasks in order: it writes the
 * inputs, runs each domain in sequence and polls it until it exits, then reads the outputs. On any
 * exception it stores the error, marks the execution failed, and records the fault state before
 * rethrowing.
 */
using System.Diagnostics;
using OndeoSystems.ComputeManager.Client;
using OndeoSystems.Em2s;
using OndeoSystems.Influx;
using OndeoSystems.Influx.Entities;
using OndeoSystems.Influx.Execution;
using BriraTra.Swip.Swan.Project;

namespace BriraTra.Swip.Swan.Execution;

internal class SwanRun
{
    private static readonly TraceSource TraceSource = Consts.Create();
    private readonly SwanModel model;
    private readonly SwanRunStartInfo startInfo;
    private readonly IInfluxTaskExecutionContext context;
    /// <summary>
    /// Passed to input preparation and left unset by the constructor that reuses an existing
    /// execution.
    /// </summary>
    private readonly SwanProject previousSwanProjectRun;
    private readonly SwanModelExecution modelExecution;

    public SwanRun(SwanRunStartInfo startInfo, IInfluxTaskExecutionContext context, int? previousRunId,
        SwanProject previousSwanProjectRun)
    {
        this.model = startInfo.Model;
        this.startInfo = startInfo;
        this.context = context;
        this.previousSwanProjectRun = previousSwanProjectRun;

        // The record is saved before the directory is used, because the run directory path comes
        // from the execution record.
        this.modelExecution =
            this.context.ModelExecutionRepository.CreateNewModelExecution<SwanModelExecution>
            (
                this.model,
                this.model.Name,
                startInfo.TimeOfForecast
            );
        this.modelExecution.Hindcast = startInfo.Hindcast;
        this.modelExecution.Forecast = startInfo.Forecast;
        this.modelExecution.PreviousRunId = previousRunId;

        this.context.ModelExecutionRepository.Save(this.modelExecution);

        if (!Directory.Exists(this.modelExecution.RunDirectory))
        {
            Directory.CreateDirectory(this.modelExecution.RunDirectory);
        }

        // The start info must carry the run directory, because ExecuteRun and the input and output
        // helpers locate their files through it.
        this.startInfo.RunDirectory = this.modelExecution.RunDirectory;
    }

    /// <summary>
    /// Reuses a record that already exists: nothing is saved, no directory is created, and
    /// startInfo.RunDirectory is used as already set.
    /// </summary>
    public SwanRun(SwanRunStartInfo startInfo, IInfluxTaskExecutionContext context,
        SwanModelExecution existingModelExecution)
    {
        this.model = startInfo.Model;
        this.startInfo = startInfo;
        this.context = context;
        this.modelExecution = existingModelExecution;
    }

    /// <summary>
    /// Each step is checked against the cancellation token in turn. If ExecuteRun returns false,
    /// the success block is skipped and the method returns without ending or saving the execution
    /// record.
    /// </summary>
    public void Execute()
    {
        try
        {
            TraceSource.TraceInformation(StringHelper.FormatCurrentCulture(
                ExecutionResources.StartingSwanRun,
                this.model.Name,
                this.startInfo.TimeOfForecast,
                this.startInfo.Hindcast.TotalHours,
                this.startInfo.Forecast.TotalHours,
                this.startInfo.ColdStart));

            this.context.Progress.ReportOperation(StringHelper.FormatCurrentCulture(
                ExecutionResources.RunTimesInformation,
                this.startInfo.TimeOfForecast,
                this.startInfo.Hindcast.TotalHours,
                this.startInfo.Forecast.TotalHours));

            // Sub-task weights of 5, 100 and 5 make the remote execution dominate the overall
            // progress.
            TaskProgress taskInitialization =
                this.context.Progress.CreateSubTask(ExecutionResources.Initialization, 5.0);
            TaskProgress taskExecute = this.context.Progress.CreateSubTask(ExecutionResources.Execute, 100.0);
            TaskProgress taskSavingResults = this.context.Progress.CreateSubTask(ExecutionResources.Saving, 5.0);

            this.PrepareInputFiles(taskInitialization);
            // Run information is saved only after the input files have been written, so that it
            // describes inputs that actually exist.
            this.modelExecution.SaveRunInformation();
            taskInitialization.SubTasks.Clear();
            taskInitialization.ReportEnd();
            this.context.CancellationToken.ThrowIfCancellationRequested();
            if (this.ExecuteRun(taskExecute))
            {
                taskExecute.ReportEnd();
                this.context.CancellationToken.ThrowIfCancellationRequested();
                this.SaveResults(taskSavingResults);
                taskSavingResults.ReportEnd();
                // The record is marked as successful and saved only after the outputs have been
                // read, so a failure while saving results goes to the catch block instead.
                this.modelExecution.ExecutionEnd(true);
                this.context.ModelExecutionRepository.Save(this.modelExecution);
                // save fault state
                this.model.SaveModelFaultTimeSeries(DateTimeHelper.UtcNowInSeconds, false,
                    this.context.ComputeDispatcherFactory);
                TraceSource.TraceInformation(
                    StringHelper.FormatCurrentCulture(ExecutionResources.EndOfSwanRun, this.model.Name));
            }
        }
        catch (Exception e)
        {
            // The full exception text, including the stack trace, is kept on the record before it
            // is ended as failed and saved.
            this.modelExecution.Errors = e.ToString();
            this.modelExecution.ExecutionEnd(false);
            this.context.ModelExecutionRepository.Save(this.modelExecution);
            // save fault state
            if (!this.context.CancellationToken.IsCancellationRequested)
            {
                // A fault is flagged only for real failures; cancellations do not flag the model
                // as faulted.
                this.model.SaveModelFaultTimeSeries(DateTimeHelper.UtcNowInSeconds, true,
                    this.context.ComputeDispatcherFactory);
            }

            // A bare throw rethrows the exception with its original stack trace after the failure
            // has been recorded.
            throw;
        }
    }

    private void PrepareInputFiles(TaskProgress initializationTask)
    {
        initializationTask.ReportProgress(0.0);
        TraceSource.TraceInformation(ExecutionResources.StartInputPreparation);
        SwanRunInputFiles preparation =
            new(this.startInfo, context.CancellationToken, initializationTask, this.previousSwanProjectRun);
        preparation.WriteInputFiles();
    }

    /// <summary>
    /// Domains run one after another; any failed domain stops the loop with an exception. The
    /// method returns false only when cancellation is requested and the context does not report a
    /// user cancel.
    /// </summary>
    private bool ExecuteRun(TaskProgress progress)
    {
        SwanProject swanProject = new(this.startInfo.RunDirectory);
        var index = 0;
        foreach (SwanProjectDomain domain in swanProject.AllDomains)
        {
            this.context.CancellationToken.ThrowIfCancellationRequested();

            var output = string.Empty;

            var computerName = "localhost";
            var runDirectory = domain.DomainAbsoluteDirectory;
            if (this.startInfo.Options.UseRemoteExecution)
            {
                computerName = this.startInfo.Options.RemoteNodeName;
                // A remote node sees the run files through the network share, so the data
                // directory prefix of the path is swapped for the share path.
                runDirectory =
                    domain.DomainAbsoluteDirectory.Replace(InfluxEnvironment.DataDirectory,
                        InfluxEnvironment.NetShareDataDirectory);
            }

            TraceSource.TraceInformation(StringHelper.FormatCurrentCulture(ExecutionResources.StartingSwanProcess,
                this.startInfo.Options.ExecutableProfileName,
                runDirectory));

            RemoteProcessInformation process = new(
                computerName,
                this.startInfo.Options.ExecutableProfileName,
                runDirectory);

            var urlTemplate = SwanEnvironment.RemoteNodeUseSsl ? "https://{0}" : "http://{0}";

            if (!String.IsNullOrEmpty(SwanEnvironment.RemoteNodePort))
            {
                urlTemplate += ":" + SwanEnvironment.RemoteNodePort + "/";
            }
            else
            {
                urlTemplate += SwanEnvironment.RemoteNodeUseSsl ? string.Empty : ":8252/";
            }

            // ConnectionUrlTemplate is static, so it is set before each RemoteProcess is created
            // and affects every remote connection.
            RemoteProcess.ConnectionUrlTemplate = urlTemplate;

            process.MaxExecutingDelay = TimeSpan.FromDays(1.0);

            if (this.startInfo.Options.UseRemoteExecution)
            {
                process.UserName = SwanEnvironment.RemoteNodeUserName;
                process.Password = SwanEnvironment.RemoteNodePassword;
            }

            using (RemoteProcess remoteProcess = new(process))
            {
                // Spaces are removed from the model name: model "North Sea" and domain "D1" give
                // "NorthSea_D1_SWAN".
                var jobName = string.Format("{0}_{1}_SWAN", this.startInfo.Model.Name.Replace(" ", string.Empty).Trim(),
                    domain.DomainName);
                var jobStatus = remoteProcess.StartRemoteExecution(jobName,
                    string.Format("Swan {0} [{1}]", this.startInfo.Model.Name, Environment.MachineName), "Cowama");
                var message = StringHelper.FormatCurrentCulture(ExecutionResources.SwanProcessStarted,
                    computerName,
                    jobStatus.Id);
                TraceSource.TraceInformation(message);
                progress.ReportOperation(message);
                // The job id and machine are saved right after start, before polling, so the
                // record identifies the running job.
                this.modelExecution.JobIdentifier = jobStatus.Id;
                this.modelExecution.ExecutionMachine = computerName;
                this.context.ModelExecutionRepository.Save(this.modelExecution);
                while (!remoteProcess.HasExited)
                {
                    if (this.context.CancellationToken.IsCancellationRequested)
                    {
                        // A user cancel stops the remote job and then throws. Any other
                        // cancellation returns false immediately and leaves the remote job
                        // running.
                        if (this.context.IsUserCancelled)
                        {
                            remoteProcess.StopRemoteExecution();
                        }
                        else
                        {
                            return false;
                        }

                        this.context.CancellationToken.ThrowIfCancellationRequested();
                    }

                    // Each domain gets an equal share of 99%: with 2 domains, the second at 40%
                    // reports 49.5 + 19.8 = 69.3.
                    var rate = (99.0 * index) / swanProject.AllDomains.Length;
                    progress.ReportProgress(Math.Round(rate + (0.99 * remoteProcess.PercentProgress) / swanProject.AllDomains.Length, 1));

                    // Polls every 500 ms; waiting on the token's handle ends the wait early when
                    // cancellation is requested.
                    this.context.CancellationToken.WaitHandle.WaitOne(500);
                }

                output += remoteProcess.GetOutput();
            }

            // The process output is stored per domain before the success check, so the log is kept
            // even when the run fails.
            this.modelExecution.SaveSwanLog(output, domain.DomainName);

            // The domain's own files decide success. On failure the print content is saved on the
            // record, and the error content goes into the exception that Execute records.
            if (!domain.CheckSwanRunSuccessful())
            {
                var error = domain.GetErrorContent();
                var messages = domain.GetPrintContent();
                this.modelExecution.Messages = messages;
                this.context.ModelExecutionRepository.Save(this.modelExecution);
                throw new ApplicationException(string.Format(ExecutionResources.SwanExecutionFailed, error));
            }

            // The domain index advances only after a successful domain, because it sets the
            // progress offset for the next domain.
            index++;
            var text = string.Format(SwanResources.SwanRunFinished, domain.DomainName);
            progress.ReportOperation(text);
            TraceSource.TraceInformation(text);
        }

        return true;
    }

    private void SaveResults(TaskProgress progress)
    {
        SwanRunOutputFile outputFile = new(this.startInfo, this.context, progress);
        outputFile.ReadOutputs();
    }
}
