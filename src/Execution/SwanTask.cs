/*
 * Prepares and launches runs of a SWAN wave model, either on a schedule or with options a user
 * supplies. Execute first deletes executions older than the retention period, then calls
 * ExecuteRun inside the model's wrapper that saves execution and fault time series.
 * GetRunStartInfo sets the forecast time, the hindcast and forecast lengths and the run options
 * from configuration defaults, from user parameters, or from earlier executions in the repository.
 * ExecuteRun then looks for an earlier run directory to supply hot-start files, and it fails if
 * the run is not a cold start and no such directory loads. A per-model options file is shared by
 * the default-options path and the user-run path.
 */
using OndeoSystems.Em2s;
using OndeoSystems.Influx;
using OndeoSystems.Influx.Entities;
using OndeoSystems.Influx.Execution;
using OndeoSystems.Influx.Execution.TasksManagement;
using BriraTra.Swip.Swan.Project;

namespace BriraTra.Swip.Swan.Execution
{
    /// <inheritdoc />
    public class SwanTask : ITaskWithUserOptions
    {
        private readonly SwanModel model;
        private readonly List<SwanDomain> domains;
        private readonly SwanRunConfiguration runConfiguration;
        private readonly IModelExecutionRepository modelExecutionRepository;
        /// <summary>
        /// Per-model path under the data directory's Swan folder; GetDefaultRunOptions reads it and
        /// user-parameterised runs overwrite it.
        /// </summary>
        private readonly string optionsFileName;

        /// <summary>
        /// Initializes a new instance of the <see cref="SwanTask" /> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="domains">The domains.</param>
        /// <param name="modelExecutionRepository">The model execution repository.</param>
        public SwanTask(SwanModel model, IEnumerable<SwanDomain> domains, IModelExecutionRepository modelExecutionRepository)
        {
            this.model = model;
            // Copied to a list so the sequence is enumerated once and every SwanRunStartInfo gets
            // the same domains.
            this.domains = domains.ToList();
            runConfiguration = model.RunConfiguration;
            this.modelExecutionRepository = modelExecutionRepository;
            optionsFileName = Path.Combine(InfluxEnvironment.DataDirectory, "Swan", this.model.Name.GetValidStringForFileName(), "Swan.config");

            // Ensures the folder exists so the options file can be written later.
            if (!Directory.Exists(Path.GetDirectoryName(optionsFileName)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(optionsFileName));
            }
        }

        /// <inheritdoc />
        public void Execute(IInfluxTaskExecutionContext context)
        {
            // History is pruned relative to the context's current time before the new run is
            // recorded.
            CleanupHistory(context);
            // The lambda ignores its argument and uses the outer context.
            model.ExecuteModelAndSaveExecutionAndFaultTimeSeries(
                context,
                c => ExecuteRun(context));
        }

        /// <inheritdoc />
        public TaskUserParameters GetUserRunDefaultOptions()
        {
            // The current time is rounded to a one-hour step and moved back by the hindcast
            // offset; e.g. a rounded 11:00 with an offset of 3 gives 08:00, and ForecastHours
            // grows by 3 so the forecast still ends at the same time.
            var now = DateTime.UtcNow.RoundDate(TimeSpan.FromHours(1)).AddHours(-model.HindcastOffsetHours);
            var options = new SwanRunUserParameters
            {
                TimeOfForecast = now,
                HindcastHours = runConfiguration.SpinupPeriodHours,
                ForecastHours = runConfiguration.ForecastHours + model.HindcastOffsetHours,
                ForcingOptions = model.ForcingOptions,
                Options = GetDefaultRunOptions()
            };

            // Most recent execution from the ten days before the forecast time, up to one second
            // before it; "most recent" relies on the repository's ordering, since LastOrDefault
            // takes the final item.
            var lastExecution =
                modelExecutionRepository
                    .GetModelExecution<SwanModelExecution>(
                        new ModelExecutionCriteria(
                            model,
                            now.AddDays(-10),
                            now.AddSeconds(-1),
                            true))
                    .LastOrDefault();

            if (lastExecution != null)
            {
                // The hindcast spans the gap since the last forecast time, rounded up: forecast
                // 08:00 and a previous ForecastTime of 02:30 gives 5.5 hours, which becomes 6.
                options.HindcastHours = Convert.ToInt32(Math.Ceiling((options.TimeOfForecast - lastExecution.ForecastTime).TotalHours));
                options.MinimalHindcastHours = options.HindcastHours;
            }
            else
            {
                // With no earlier execution in the window there is no state to continue from, so
                // the run starts cold with the full spin-up period.
                options.ColdStart = true;
                options.HindcastHours = runConfiguration.SpinupPeriodHours;
            }

            options.MinimalHindcastHours = options.HindcastHours;
            return options;
        }

        private SwanRunOptions GetDefaultRunOptions()
        {
            var properties = new SwanRunOptions();

            // Without a saved file, a freshly constructed SwanRunOptions is the default.
            if (File.Exists(optionsFileName))
            {
                properties = SwanRunOptions.LoadFromFile(optionsFileName);
            }

            return properties;
        }

        /// <summary>
        /// A directory counts as valid when a SwanProject can be built from it; only invalid-data
        /// and file-not-found errors are mapped to false, and any other exception propagates.
        /// </summary>
        private bool IsSwanProjectValid(string path)
        {
            try
            {
                _ = new SwanProject(path);
                return true;
            }
            catch (InvalidDataException)
            {
                return false;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }

        private SwanRunStartInfo GetRunStartInfo(IInfluxTaskExecutionContext context)
        {
            // Scheduled runs take the context time rounded to one hour, with the same hindcast
            // offset shift as the default options.
            var eventTime = context.CurrentTime.RoundDate(TimeSpan.FromHours(1));
            var timeOfForecast = eventTime.AddHours(-model.HindcastOffsetHours);
            var startInfo = new SwanRunStartInfo(model, domains)
            {
                TimeOfForecast = timeOfForecast,
                Options = GetDefaultRunOptions(),
                Hindcast = TimeSpan.FromHours(runConfiguration.SpinupPeriodHours),
                Forecast = TimeSpan.FromHours(runConfiguration.ForecastHours + model.HindcastOffsetHours)
            };

            // Only user-launched runs carry SwanRunUserParameters; any other parameter type, or
            // none, takes the scheduled branch.
            var parameters = context.Parameters as SwanRunUserParameters;

            if (parameters != null)
            {
                startInfo.Hindcast = TimeSpan.FromHours(parameters.HindcastHours);
                startInfo.Forecast = TimeSpan.FromHours(parameters.ForecastHours);
                startInfo.ColdStart = parameters.ColdStart;
                startInfo.Options = parameters.Options;
                startInfo.TimeOfForecast = parameters.TimeOfForecast.ToUniversalTime();

                // Saving here makes the user's choices the defaults that GetDefaultRunOptions
                // returns for later runs.
                SwanRunOptions.SaveToFile(optionsFileName, parameters.Options);
            }
            else
            {
                // For scheduled runs the hindcast is replaced by the rounded-up gap since the last
                // earlier execution's forecast time, so consecutive runs join without overlap;
                // with no earlier execution the spin-up length stays.
                var previousExecution = GetPreviousModelExecution(timeOfForecast);

                if (previousExecution != null)
                {
                    var hindcastHours = Convert.ToInt32(
                        Math.Ceiling((startInfo.TimeOfForecast - previousExecution.ForecastTime).TotalHours));
                    startInfo.Hindcast = TimeSpan.FromHours(hindcastHours);
                }

                // The scheduler period and offset are applied to local time to find the forecast
                // time of the current schedule slot, which is then rounded to an hour, converted
                // to UTC and shifted by the hindcast offset.
                if (runConfiguration.ContiniousSchedule.Enable)
                {
                    var lastForecast = context.CurrentTime
                        .ToLocalTime()
                        .Subtract(runConfiguration.InfluxScheduler.Period.Offset)
                        .RoundDate(runConfiguration.InfluxScheduler.Period.TimeSpan)
                        .Add(runConfiguration.InfluxScheduler.Period.Offset)
                        .RoundDate(TimeSpan.FromHours(1))
                        .ToUniversalTime()
                        .AddHours(-model.HindcastOffsetHours);

                    // Only executions longer than one hour of forecast count as having already
                    // produced this slot's forecast.
                    var result = modelExecutionRepository.GetModelExecution<SwanModelExecution>(
                            new ModelExecutionCriteria(
                                model,
                                lastForecast,
                                context.CurrentTime,
                                true))
                        .Where(r => r.Forecast.TotalHours > 1)
                        .LastOrDefault();

                    if (result != null)
                    {
                        // The slot's forecast already exists, so this run only advances the
                        // hindcast; if the hindcast is also zero, ExecuteRun returns without
                        // running.
                        startInfo.Forecast = TimeSpan.Zero;
                    }
                }
            }

            return startInfo;
        }

        private void ExecuteRun(IInfluxTaskExecutionContext context)
        {
            var startInfo = GetRunStartInfo(context);
            SwanProject previousProject = null;
            int? previousExecutionId = null;

            if (!startInfo.ColdStart)
            {
                // The candidate is the highest-Id execution from the last ten days whose simulated
                // start (ForecastTime minus Hindcast) is before the new run's StartTime, so its
                // output may hold state for that start time.
                var result =
                    modelExecutionRepository
                        .GetModelExecution<SwanModelExecution>(
                            new ModelExecutionCriteria(
                                model,
                                startInfo.TimeOfForecast.AddDays(-10),
                                startInfo.TimeOfForecast,
                                true))
                        .Where(r => r.ForecastTime - r.Hindcast < startInfo.StartTime)
                        .OrderBy(r => r.Id)
                        .LastOrDefault();

                // Hot-start files for the new StartTime are read from the earlier project only
                // when its directory loads as a SwanProject.
                if (result != null && IsSwanProjectValid(result.RunDirectory))
                {
                    previousExecutionId = result.Id;
                    previousProject = new SwanProject(result.RunDirectory);
                    startInfo.HotStartupFiles = SwanHotStartupFiles.LoadFromProject(
                        previousProject,
                        startInfo.StartTime);
                }
            }

            // A warm start without a usable earlier project is an error; it is not turned into a
            // cold start.
            if (!startInfo.ColdStart && previousProject == null)
            {
                throw new InvalidOperationException(ExecutionResources.UnableToLoadPreviousRun);
            }

            // No hindcast and no forecast means there is nothing to simulate.
            if (startInfo.Hindcast == TimeSpan.Zero &&
                startInfo.Forecast == TimeSpan.Zero)
            {
                return;
            }

            startInfo.TimeOfForecast.IsLowerThanCurrentUtcTime();

            // The earlier execution's id and project go to the run along with the start info.
            var run = new SwanRun(startInfo, context, previousExecutionId, previousProject);
            run.Execute();
        }

        private SwanModelExecution GetPreviousModelExecution(DateTime timeOfForecast)
        {
            // Same window as the default-options lookup: ten days back, ending one second before
            // the forecast time.
            var criteria = new ModelExecutionCriteria(model,
                timeOfForecast.AddDays(-10),
                timeOfForecast.AddSeconds(-1),
                true);
            return modelExecutionRepository
                .GetModelExecution<SwanModelExecution>(criteria)
                .LastOrDefault();
        }

        private void CleanupHistory(IInfluxTaskExecutionContext context)
        {
            // Uses the context's repository, not the one passed to the constructor.
            context.ModelExecutionRepository.DeleteHistory<SwanModelExecution>(
                context.CurrentTime.AddDays(-model.RunHistoryRetentionDays), model);
        }
    }
}
