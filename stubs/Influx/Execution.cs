// Stand-in for the Influx platform's execution service (OndeoSystems.Influx.Execution and its sub-namespaces,
// OndeoSystems.Em2s.Execution): model executions, task contexts, progress and task registration, in memory.
namespace OndeoSystems.Influx.Execution
{
    using System.Xml.Linq;
    using OndeoSystems.Influx.Entities;
    using OndeoSystems.Influx.Execution.TasksManagement;
    using Suez.Em2s.Application.TimeSeries;

    public interface IExecutionEntityStore
    {
        IEnumerable<InfluxEntity> Entities { get; }

        IReadOnlyList<T> GetEntities<T>();
    }

    /// <summary>Marks a run made for a simulation rather than for production.</summary>
    public class InfluxExecutionSimulation
    {
    }

    /// <summary>One run of a model.</summary>
    public abstract class ModelExecution
    {
        private readonly string directoryName;

        protected ModelExecution(string directoryName) => this.directoryName = directoryName;

        public int Id { get; set; }

        public string Name { get; set; }

        public Model ModelEntity { get; set; }

        public DateTime ForecastTime { get; set; }

        public TimeSpan Hindcast { get; set; }

        public TimeSpan Forecast { get; set; }

        public int? PreviousRunId { get; set; }

        public string Errors { get; set; }

        public string Messages { get; set; }

        public bool? Success { get; private set; }

        public virtual string RunDirectory => Path.Combine(InfluxEnvironment.DataDirectory, this.directoryName, this.Id.ToString("00000000"));

        public virtual void SerializeExtraInformation(XElement element)
        {
        }

        public virtual void DeserializeExtraInformation(XElement element)
        {
        }

        public void ExecutionEnd(bool success) => this.Success = success;
    }

    public abstract class ModelExecution<TModel>(string directoryName) : ModelExecution(directoryName) where TModel : Model
    {
        public TModel Model => (TModel)this.ModelEntity;
    }

    public class ModelExecutionCriteria(Model model, DateTime from, DateTime to, bool successfulOnly)
    {
        public bool Matches(ModelExecution execution) =>
            execution.ModelEntity.Id == model.Id
            && execution.ForecastTime >= from && execution.ForecastTime <= to
            && (!successfulOnly || execution.Success == true);
    }

    public interface IModelExecutionRepository
    {
        T CreateNewModelExecution<T>(Model model, string name, DateTime forecastTime) where T : ModelExecution, new();

        void Save(ModelExecution execution);

        IEnumerable<T> GetModelExecution<T>(ModelExecutionCriteria criteria) where T : ModelExecution;

        void DeleteHistory<T>(DateTime before, Model model) where T : ModelExecution;
    }

    /// <summary>A task's progress and its sub-tasks.</summary>
    public class TaskProgress(string name, double weight)
    {
        public string Name { get; } = name;

        public double Weight { get; } = weight;

        public double Progress { get; private set; }

        public List<string> Operations { get; } = [];

        public List<TaskProgress> SubTasks { get; } = [];

        public TaskProgress CreateSubTask(string subTaskName, double subTaskWeight)
        {
            var subTask = new TaskProgress(subTaskName, subTaskWeight);
            this.SubTasks.Add(subTask);
            return subTask;
        }

        public void ReportOperation(string operation) => this.Operations.Add(operation);

        public void ReportProgress(double progress) => this.Progress = progress;

        public void ReportProgress(double progress, string operation)
        {
            this.ReportProgress(progress);
            this.ReportOperation(operation);
        }

        public void ReportEnd() => this.Progress = 100;
    }

    public interface IInfluxTaskExecutionContext
    {
        DateTime CurrentTime { get; }

        TaskUserParameters Parameters { get; }

        IExecutionEntityStore EntityStore { get; }

        IModelExecutionRepository ModelExecutionRepository { get; }

        TaskProgress Progress { get; }

        CancellationToken CancellationToken { get; }

        bool IsUserCancelled { get; }

        IComputeDispatcherFactory ComputeDispatcherFactory { get; }

        InfluxExecutionSimulation Simulation { get; }
    }

    /// <summary>What the execution service hands a task when it runs it.</summary>
    public class InfluxTaskExecutionContext : IInfluxTaskExecutionContext
    {
        public DateTime CurrentTime { get; init; } = DateTime.UtcNow;

        public TaskUserParameters Parameters { get; init; }

        public IExecutionEntityStore EntityStore { get; init; }

        public IModelExecutionRepository ModelExecutionRepository { get; init; }

        public TaskProgress Progress { get; } = new("Task", 100);

        public CancellationToken CancellationToken { get; init; }

        public bool IsUserCancelled { get; init; }

        public IComputeDispatcherFactory ComputeDispatcherFactory { get; init; } = new ComputeDispatcherFactory();

        public InfluxExecutionSimulation Simulation { get; init; }
    }
}

namespace OndeoSystems.Influx.Execution.Services
{
    using OndeoSystems.Influx.Entities;

    /// <summary>Model executions kept in memory, numbered in order of creation.</summary>
    public class ModelExecutionRepository : IModelExecutionRepository
    {
        private readonly List<ModelExecution> executions = [];

        public T CreateNewModelExecution<T>(Model model, string name, DateTime forecastTime) where T : ModelExecution, new()
        {
            var execution = new T { Id = this.executions.Count + 1, Name = name, ModelEntity = model, ForecastTime = forecastTime };
            this.executions.Add(execution);
            return execution;
        }

        public void Save(ModelExecution execution)
        {
            if (!this.executions.Contains(execution))
            {
                this.executions.Add(execution);
            }
        }

        public IEnumerable<T> GetModelExecution<T>(ModelExecutionCriteria criteria) where T : ModelExecution =>
            this.executions.OfType<T>().Where(criteria.Matches).OrderBy(e => e.ForecastTime).ThenBy(e => e.Id).ToList();

        public void DeleteHistory<T>(DateTime before, Model model) where T : ModelExecution =>
            this.executions.RemoveAll(e => e is T && e.ModelEntity.Id == model.Id && e.ForecastTime < before);
    }
}

namespace OndeoSystems.Influx.Execution.TasksManagement
{
    /// <summary>The parameters a user gives when running a task by hand.</summary>
    public class TaskUserParameters
    {
    }

    public interface IInfluxTask
    {
        void Execute(IInfluxTaskExecutionContext context);
    }

    public interface ITaskWithUserOptions : IInfluxTask
    {
        TaskUserParameters GetUserRunDefaultOptions();
    }
}

namespace OndeoSystems.Em2s.Execution
{
    using OndeoSystems.Influx;
    using OndeoSystems.Influx.Execution.TasksManagement;

    /// <summary>How the scheduler runs a task: its period and its extra triggers.</summary>
    public class TaskConfiguration(InfluxSchedulerConfiguration scheduler)
    {
        public InfluxSchedulerConfiguration Scheduler { get; } = scheduler;

        public List<PeriodSpan> Triggers { get; } = [];

        public bool RunImmediatelyAfterStartup { get; set; }

        public bool AllowConcurrentExecution { get; set; }

        public bool SkipNonExecutedPeriodicActions { get; set; }

        public void AppendTrigger(PeriodSpan period) => this.Triggers.Add(period);
    }

    public interface ITaskRegistrationService
    {
        void RegisterTask(string name, IInfluxTask task, TaskConfiguration configuration);
    }

    public class TaskRegistrationService : ITaskRegistrationService
    {
        public List<(string Name, IInfluxTask Task, TaskConfiguration Configuration)> Tasks { get; } = [];

        public void RegisterTask(string name, IInfluxTask task, TaskConfiguration configuration) => this.Tasks.Add((name, task, configuration));
    }
}
