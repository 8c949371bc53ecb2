/*
 * Turns the forcing inputs of a SWAN run (water level, wind and wave boundary parameters) into
 * text files under each domain's inputs directory, then records those files on the domain's
 * project file. WriteWaterLevel and WriteWind first choose a forcing for the domain: one bound to
 * that domain if present, otherwise one with no domain. They then either query samples between the
 * run's start and end times or build two constant samples. Each sample goes to its own file
 * through WriteSampleToFile, and the grid size for those files comes from GetGridForScalarInput or
 * GetGridForSpatialInput. Each method then writes a list file naming every sample file and sets a
 * SwanProjectForcing on the project file. WriteBoundSpec writes TPAR files for the root domain or
 * points nested domains at their parent's outputs, and aligns output intervals for domains that
 * have children.
 */
namespace BriraTra.Swip.Swan.Execution
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using OndeoSystems.Em2s;
    using OndeoSystems.Em2s.TimeSeries;
    using OndeoSystems.Influx;
    using OndeoSystems.Influx.Entities;
    using OndeoSystems.Influx.Execution;
    using OndeoSystems.Influx.Spatial;
    using OndeoSystems.Influx.TimeSeries;
    using BriraTra.Swip.Swan.Project;

    /// <summary>
    /// Implements a class for writing TimeSeries as Swan formatted files
    /// </summary>
    internal class TimeSeriesWriter
    {
        /// <summary>
        /// Default time to look back for data in time series
        /// </summary>
        private static readonly TimeSpan DefaultMaximumLookupPeriod = TimeSpan.FromDays(5);

        /// <summary>
        /// Source to send messages
        /// </summary>
        private static readonly TraceSource TraceSource = Consts.Create();

        /// <summary>
        /// folder for the wind information
        /// </summary>
        private const string FolderWind = "vent";

        /// <summary>
        /// folder for the waterlevel information
        /// </summary>
        private const string FolderWLevel = "wlev";

        /// <summary>
        /// file for the wind information
        /// </summary>
        private const string FileWind = "VentSWAN.vent";

        /// <summary>
        /// file for the water level information
        /// </summary>
        private const string FileWLevel = "WlevSWAN.wlev";

        /// <summary>
        /// The model definition
        /// </summary>
        private readonly SwanModel model;

        /// <summary>
        /// The configuration
        /// </summary>
        private readonly SwanRunStartInfo startInfo;

        /// <summary>
        /// The cancellation token
        /// </summary>
        private readonly CancellationToken cancellationToken;

        /// <summary>
        /// Progress indicator
        /// </summary>
        private readonly TaskProgress progress;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSeriesWriter"/> class.
        /// </summary>
        /// <param name="startInfo">Start information</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="progress">Progress object</param>
        public TimeSeriesWriter(SwanRunStartInfo startInfo, CancellationToken cancellationToken, TaskProgress progress)
        {
            // The model always comes from the start info, so a null startInfo fails here with a
            // NullReferenceException.
            this.model = startInfo.Model;
            this.startInfo = startInfo;
            this.cancellationToken = cancellationToken;
            this.progress = progress;
        }

        /// <summary>
        /// Writes the water level information
        /// </summary>
        /// <param name="domain">The input SWAN domain</param> 
        public void WriteWaterLevel(SwanDomains domain)
        {
            // A forcing bound to this domain's id takes precedence over a shared one; if several
            // match, the first in the list wins.
            var waterLevelForcing = this.model.Inputs.WaterLevel.FirstOrDefault(e => e.Domain != null && e.Domain.Id == domain.SwanDomain.Id);
            if (waterLevelForcing == null)
            {
                // Falls back to the first forcing that has no domain, meaning it applies to every
                // domain that has no forcing of its own.
                waterLevelForcing = this.model.Inputs.WaterLevel.FirstOrDefault(e => e.Domain == null);
            }

            if (waterLevelForcing == null)
            {
                // With no matching forcing, nothing is written: no folder, no list file, and the
                // project file's WaterLevel is left unchanged.
                return;
            }

            // Samples are requested from StartTime to EndTime at the forcing's own time step; the
            // five-day lookup period lets the query reach back that far for a best value.
            var influxQuery = new ModelInputDataQuery(this.startInfo.StartTime, this.startInfo.EndTime, waterLevelForcing.TimeStep, true) { MaximumLookpPeriodForBestData = DefaultMaximumLookupPeriod };
            // Water level samples are stamped at the start instant of their aggregation period,
            // while wind samples use the end instant.
            influxQuery.AggregatedDataSampleTimePosition = AggregatedDataSampleTimePositions.StartInstant;
            var outputFiles = new List<string>();
            RectangularRegularySpacedSpatialGrid forcingGrid = null;
            // Sample files go to inputs/wlev under the domain, and the folder is created on first
            // use.
            var folderName = Path.Combine(domain.ProjectDomain.InputsDirectory, FolderWLevel);
            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }

            if (waterLevelForcing.UseScalarTimeSeries)
            {
                // A scalar series holds one value per instant, so it is spread over the small 2x2
                // grid covering the compute grid.
                forcingGrid = this.GetGridForScalarInput(domain.ProjectDomain.SwanComputeGrid);
                var scalarSamples = waterLevelForcing.GetScalarDataSamples(influxQuery);
                foreach (var sample in scalarSamples)
                {
                    // Each file name is derived from the sample time, so two samples with the same
                    // formatted time write to the same file.
                    var samplePath = this.WriteSampleToFile(sample, folderName, FolderWLevel, forcingGrid.Rows, forcingGrid.Columns);
                    outputFiles.Add(samplePath);
                }
            }
            else if (waterLevelForcing.UseSpatialTimeSeries)
            {
                // The explicit cast throws InvalidCastException if the forcing's grid is not a
                // RectangularRegularySpacedSpatialGrid.
                var waterLevelSpatialGrid = (RectangularRegularySpacedSpatialGrid)waterLevelForcing.GetSpatialGrid();
                forcingGrid = this.GetGridForSpatialInput(waterLevelSpatialGrid);
                var fieldSamples = waterLevelForcing.GetSpatialDataSamples(influxQuery);
                foreach (var sample in fieldSamples)
                {
                    var samplePath = this.WriteSampleToFile(sample, folderName, FolderWLevel, forcingGrid.Rows, forcingGrid.Columns);
                    outputFiles.Add(samplePath);
                }
            }
            else
            {
                // Neither series type is set, so a constant DefaultValue is written as exactly two
                // samples, one at the run start and one at the run end.
                double defaultValue = waterLevelForcing.DefaultValue;
                var sampleFirst = InfluxDataSampleHelper.CreateRaw(this.startInfo.StartTime, defaultValue, true);
                var sampleSecond = InfluxDataSampleHelper.CreateRaw(this.startInfo.EndTime, defaultValue, true);
                var swanComputeGrid = domain.ProjectDomain.SwanComputeGrid;
                forcingGrid = this.GetGridForScalarInput(swanComputeGrid);

                var samplePathFirst = this.WriteSampleToFile(sampleFirst, folderName, FolderWLevel, forcingGrid.Rows, forcingGrid.Columns);
                var samplePathSecond = this.WriteSampleToFile(sampleSecond, folderName, FolderWLevel, forcingGrid.Rows, forcingGrid.Columns);

                outputFiles.Add(samplePathFirst);
                outputFiles.Add(samplePathSecond);
                // The time step becomes the whole run length so the two files line up with the two
                // instants; a 0h to 24h run gets a 24-hour step. This changes the forcing object
                // held by the model itself.
                waterLevelForcing.TimeStep = this.startInfo.EndTime - this.startInfo.StartTime;
            }

            // The list file WlevSWAN.wlev is overwritten on each call and holds one line per
            // sample file, in the order the samples were produced.
            using (var outputFileStream = new StreamWriter(Path.Combine(domain.ProjectDomain.InputsDirectory, FileWLevel)))
            {
                foreach (var sample in outputFiles)
                {
                    // Entries are relative paths with an inputs prefix, the same form as
                    // fileNameInput below, for example inputs/wlev/WLEV_ followed by the formatted
                    // time.
                    var file = Path.Combine("inputs", FolderWLevel, sample);
                    outputFileStream.WriteLine(file);
                }
            }

            var fileNameInput = Path.Combine("inputs", FileWLevel);
            // The project forcing ties together the grid used for every sample file, the run
            // period, the time step and the list file, tagged as a WLEV input.
            var projectForcing = new SwanProjectForcing(forcingGrid, this.startInfo.StartTime, this.startInfo.EndTime, waterLevelForcing.TimeStep, fileNameInput, SwanGridInputType.WLEV);
            domain.ProjectDomain.ProjectFile.WaterLevel = projectForcing;
            TraceSource.TraceVerbose(ExecutionResources.WriteWaterLevel, outputFiles.Count, domain.SwanDomain.Name);
        }

        /// <summary>
        /// Writes the wind forcing inputs
        /// </summary>
        /// <param name="domain">The input SWAN domain</param>
        /// <param name="forcing">Whether we should use a wind forcing</param> 
        public void WriteWind(SwanDomains domain, bool forcing)
        {
            // Works like WriteWaterLevel, except that a false forcing flag replaces any configured
            // wind with zero wind, and a missing forcing is an error only when forcing is true.
            var outputFiles = new List<string>();
            RectangularRegularySpacedSpatialGrid forcingGrid = null;
            var windForcing = this.model.Inputs.Wind.FirstOrDefault(e => e.Domain != null && e.Domain.Id == domain.SwanDomain.Id);
            if (windForcing == null)
            {
                windForcing = this.model.Inputs.Wind.FirstOrDefault(e => e.Domain == null);
            }

            var folderName = Path.Combine(domain.ProjectDomain.InputsDirectory, FolderWind);
            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }

            if (!forcing)
            {
                // Without wind forcing, a zero vector is written at start and end, whether or not
                // a wind forcing is configured.
                var defaultValue = new Vector2D(0, 0);
                var sampleFirst = InfluxDataSampleHelper.CreateRaw(this.startInfo.StartTime, defaultValue, true);
                var sampleSecond = InfluxDataSampleHelper.CreateRaw(this.startInfo.EndTime, defaultValue, true);
                var swanComputeGrid = domain.ProjectDomain.SwanComputeGrid;
                forcingGrid = this.GetGridForScalarInput(swanComputeGrid);
                var samplePathFirst = this.WriteSampleToFile(sampleFirst, folderName, FolderWind, forcingGrid.Rows, forcingGrid.Columns);
                var samplePathSecond = this.WriteSampleToFile(sampleSecond, folderName, FolderWind, forcingGrid.Rows, forcingGrid.Columns);

                outputFiles.Add(samplePathFirst);
                outputFiles.Add(samplePathSecond);
                if (windForcing == null)
                {
                    // A blank forcing is created only to carry the time step used at the end of
                    // the method.
                    windForcing = new SwanForcingInputVector2D();
                }

                // The two-sample case uses the full run length as its step; if a configured
                // forcing was found, its TimeStep is overwritten on the model.
                windForcing.TimeStep = this.startInfo.EndTime - this.startInfo.StartTime;
            }
            else
            {
                if (windForcing == null)
                {
                    // Requested wind forcing with no matching forcing for this domain and no
                    // shared one fails the whole call before any file is written.
                    throw new NotSupportedException("No time series for wind input");
                }

                var influxQuery = new ModelInputDataQuery(this.startInfo.StartTime, this.startInfo.EndTime, windForcing.TimeStep, true) { MaximumLookpPeriodForBestData = DefaultMaximumLookupPeriod };
                // Wind samples are stamped at the end instant of their aggregation period, unlike
                // water level.
                influxQuery.AggregatedDataSampleTimePosition = AggregatedDataSampleTimePositions.EndInstant;
                if (windForcing.UseScalarTimeSeries)
                {
                    var swanComputeGrid = domain.ProjectDomain.SwanComputeGrid;
                    forcingGrid = this.GetGridForScalarInput(swanComputeGrid);
                    var scalarSamples = windForcing.GetScalarDataSamples(influxQuery);
                    foreach (var sample in scalarSamples)
                    {
                        var samplePath = this.WriteSampleToFile(sample, folderName, FolderWind, forcingGrid.Rows, forcingGrid.Columns);
                        outputFiles.Add(samplePath);
                    }
                }
                else if (windForcing.UseSpatialTimeSeries)
                {
                    var windSpatialGrid = (RectangularRegularySpacedSpatialGrid)windForcing.GetSpatialGrid();
                    // The origin of the spatial grid is shifted by half a cell before files are
                    // written with its rows and columns.
                    forcingGrid = this.GetGridForSpatialInput(windSpatialGrid);
                    var fieldSamples = windForcing.GetSpatialDataSamples(influxQuery);
                    foreach (var sample in fieldSamples)
                    {
                        var samplePath = this.WriteSampleToFile(sample, folderName, FolderWind, forcingGrid.Rows, forcingGrid.Columns);
                        outputFiles.Add(samplePath);
                    }
                }
                else
                {
                    // Neither series type is set, so the configured default wind vector is written
                    // at start and end, as in the water level case.
                    Vector2D defaultValue = windForcing.DefaultValue;
                    var sampleFirst = InfluxDataSampleHelper.CreateRaw(this.startInfo.StartTime, defaultValue, true);
                    var sampleSecond = InfluxDataSampleHelper.CreateRaw(this.startInfo.EndTime, defaultValue, true);
                    var swanComputeGrid = domain.ProjectDomain.SwanComputeGrid;
                    forcingGrid = this.GetGridForScalarInput(swanComputeGrid);

                    var samplePathFirst = this.WriteSampleToFile(sampleFirst, folderName, FolderWind, forcingGrid.Rows, forcingGrid.Columns);
                    var samplePathSecond = this.WriteSampleToFile(sampleSecond, folderName, FolderWind, forcingGrid.Rows, forcingGrid.Columns);
                    outputFiles.Add(samplePathFirst);
                    outputFiles.Add(samplePathSecond);
                    if (windForcing == null)
                    {
                        windForcing = new SwanForcingInputVector2D();
                    }

                    windForcing.TimeStep = this.startInfo.EndTime - this.startInfo.StartTime;
                }
            }

            // Writes VentSWAN.vent listing each wind sample file, in order, relative to the inputs
            // prefix.
            using (var outputFileStream = new StreamWriter(Path.Combine(domain.ProjectDomain.InputsDirectory, FileWind)))
            {
                foreach (var sample in outputFiles)
                {
                    var file = Path.Combine("inputs", FolderWind, sample);
                    outputFileStream.WriteLine(file);
                }
            }

            var fileNameInput = Path.Combine("inputs", FileWind);
            // Registered as a WI input with the same grid that sized the sample files.
            var projectForcing = new SwanProjectForcing(forcingGrid, this.startInfo.StartTime, this.startInfo.EndTime, windForcing.TimeStep, fileNameInput, SwanGridInputType.WI);
            domain.ProjectDomain.ProjectFile.Wind = projectForcing;
            TraceSource.TraceVerbose(ExecutionResources.WriteWind, outputFiles.Count, domain.SwanDomain.Name);
        }

        /// <summary>
        /// Sets the boundary spectrum file names on the domain's project file. A nested domain
        /// reads them from outputs; the root domain writes TPAR files from the boundary time series
        /// when writeBounds is true and clears the list otherwise. When the domain has children,
        /// all spectrum outputs get one shared interval.
        /// </summary>
        internal void WriteBoundSpec(SwanDomains domain, bool writeBounds)
        {
            var boundParameters = domain.ProjectDomain.ProjectFile.BoundParameters;
            var outputTables = domain.ProjectDomain.ProjectFile.CurveNames;
            var outputData = domain.ProjectDomain.ProjectFile.DensitySpectrumOutput;
            if (domain.ProjectDomain.IsRootDomain == false)
            {
                // A nested domain whose parent is not named like the model reads each boundary
                // file from the parent's outputs folder one level up, under the file's original
                // name. If the parent's name equals the model name, the file names are left
                // untouched.
                if (domain.ProjectDomain.ParentDomain.DomainName != this.startInfo.Model.Name)
                {
                    foreach (var boundParameter in boundParameters)
                    {
                        boundParameter.FileNameUpdated = Path.Combine("..", "outputs", boundParameter.FileNameOriginal);
                    }
                }
            }
            else
            {
                if (writeBounds)
                {
                    var boundaryForcing = this.model.Inputs.BoundaryConditions;
                    // All four series use the same query, so for a consistent configuration they
                    // return samples at the same instants.
                    var influxQuery = new ModelInputDataQuery(this.startInfo.StartTime, this.startInfo.EndTime, boundaryForcing.TimeStep, true) { MaximumLookpPeriodForBestData = DefaultMaximumLookupPeriod };
                    var hs = boundaryForcing.WaveHeight.GetDataSamples(influxQuery);
                    var tps = boundaryForcing.PeriodEnergySpectrum.GetDataSamples(influxQuery);
                    var dir = boundaryForcing.WaveDirection.GetDataSamples(influxQuery);
                    var dd = boundaryForcing.CoefDirectionalSpreading.GetDataSamples(influxQuery);
                    var length = hs.Length;
                    // Rows are built by index across the four series, so a length mismatch in any
                    // of them aborts before any TPAR file is written.
                    if (tps.Length != length || dir.Length != length || dd.Length != length)
                    {
                        throw new InvalidOperationException(SwanResources.BoundaryInvalidConfiguration);
                    }

                    var index = 0;
                    // Each boundary parameter gets its own file, TPAR1.dat, TPAR2.dat and so on,
                    // but all files hold the same rows because the data does not depend on the
                    // parameter.
                    foreach (var boundParameter in boundParameters)
                    {
                        var fileName = string.Format("TPAR{0}.dat", index + 1);
                        using (var outputFileStream = new StreamWriter(Path.Combine(domain.ProjectDomain.InputsDirectory, fileName), false))
                        {
                            outputFileStream.WriteLine("TPAR");
                            for (int i = 0; i < hs.Length; i++)
                            {
                                // One row per instant: time, wave height, period, direction and
                                // spreading. The N formats use the invariant culture, so 1234.5
                                // with N6 becomes 1,234.500000, including the group separator.
                                outputFileStream.WriteLine(string.Format("{0}  {1} {2} {3} {4}",
                                    hs[i].Time.ToString(Consts.TimePattern),
                                    hs[i].Value.ToString("N6", CultureInfo.InvariantCulture),
                                    tps[i].Value.ToString("N5", CultureInfo.InvariantCulture),
                                    dir[i].Value.ToString("N6", CultureInfo.InvariantCulture),
                                    dd[i].Value.ToString("N5", CultureInfo.InvariantCulture)));
                            }
                        }

                        // The project file refers to each written file relative to the inputs
                        // prefix, replacing any earlier updated name.
                        boundParameter.FileNameUpdated = Path.Combine("inputs", fileName);
                        index++;
                    }
                }
                else
                {
                    // Without boundary writing, the root domain gets an empty parameter
                    // collection, so its project file lists no boundary files.
                    domain.ProjectDomain.ProjectFile.BoundParameters = new System.Collections.ObjectModel.Collection<SwanProjectBoundParameters>();
                }
            }

            // Applies only to domains with nested children; all density spectrum outputs are made
            // to match the first one.
            if (domain.ProjectDomain.ChildrenDomains.Length > 0)
            {
                var firstOut = outputData.FirstOrDefault();
                if (firstOut != null)
                {
                    // The first output's TimeInterval must have a value, otherwise reading Value
                    // throws InvalidOperationException.
                    var outputInterval = firstOut.TimeInterval.Value;
                    var outputIntervalDuration = firstOut.TimeIntervalDuration;
                    foreach (var swanOut in outputData)
                    {
                        swanOut.TimeInterval = outputInterval;
                        swanOut.TimeIntervalDuration = outputIntervalDuration;
                        // Every output starts its computation at the run start time, formatted
                        // with the shared time pattern.
                        swanOut.StartTimeCompute = this.startInfo.StartTime.ToString(Consts.TimePattern);
                    }
                }
            }

            // The count logged here comes from the collection read at the start of the method.
            TraceSource.TraceVerbose(ExecutionResources.WriteBounds, boundParameters.Count, domain.SwanDomain.Name);
        }

        /// <summary>
        /// Converts a double into swan format
        /// </summary>
        /// <param name="value">The input value</param>
        /// <returns>The converted value</returns>
        private static string DoubleToString(double value)
        {
            // Positive values get three leading spaces, while zero and negatives get two, so every
            // value has the same width in invariant N2 form. For example 1.5 gives "   1.50", -1.5
            // gives "  -1.50" and 0 gives "  0.00"; values of 1000 or more also gain a comma group
            // separator.
            if (value > 0)
            {
                return string.Format(CultureInfo.InvariantCulture, "   {0:N2}", value);
            }
            else
            {
                return string.Format(CultureInfo.InvariantCulture, "  {0:N2}", value);
            }
        }

        /// <summary>
        /// Writes the time series sample data to file
        /// </summary>
        /// <typeparam name="TSample">The data type of the sample</typeparam>
        /// <param name="sample">The sample</param>
        /// <param name="directoryName">The folder where to write</param>
        /// <param name="type">The data type, extension of the file</param>
        /// <param name="rows">The rows number</param>
        /// <param name="columns">The columns</param>
        /// <returns>The path of the output file</returns>
        private string WriteSampleToFile<TSample>(DataSample<TSample> sample, string directoryName, string type, int rows, int columns)
        {
            // The returned name is only the file name, for example WLEV_ followed by the time
            // formatted with Consts.TimePattern; callers add the folder themselves.
            var fileName = string.Format("{0}_{1}", type.ToUpper(), sample.Time.ToString(Consts.TimePattern));
            using (var outputFileStream = new StreamWriter(Path.Combine(directoryName, fileName)))
            {
                // The branch is chosen by the generic type argument; a TSample matching none of
                // the four handled types leaves an empty file.
                if (typeof(TSample) == typeof(double))
                {
                    // The scalar is formatted once and repeated rows times columns times. On a 2x2
                    // grid a value of 1.5 gives two lines of "   1.50   1.50".
                    var line = DoubleToString((double)Convert.ChangeType(sample.Value, typeof(double)));
                    for (int i = 0; i < rows; i++)
                    {
                        var lineWithValues = string.Empty;
                        for (int j = 0; j < columns; j++)
                        {
                            lineWithValues += line;
                        }

                        outputFileStream.WriteLine(lineWithValues);
                    }
                }
                else
                {
                    if (typeof(TSample) == typeof(Vector2D))
                    {
                        // A constant vector is written as a full block of X rows followed by a
                        // full block of Y rows, each line ending with two extra spaces.
                        var vector = (Vector2D)Convert.ChangeType(sample.Value, typeof(Vector2D));
                        var xValue = DoubleToString(vector.X);
                        var yValue = DoubleToString(vector.Y);
                        for (int i = 0; i < rows; i++)
                        {
                            var lineWithValues = string.Empty;
                            for (int j = 0; j < columns; j++)
                            {
                                lineWithValues += xValue;
                            }

                            lineWithValues += "  ";
                            outputFileStream.WriteLine(lineWithValues);
                        }

                        for (int i = 0; i < rows; i++)
                        {
                            var lineWithValues = string.Empty;
                            for (int j = 0; j < columns; j++)
                            {
                                lineWithValues += yValue;
                            }

                            lineWithValues += "  ";
                            outputFileStream.WriteLine(lineWithValues);
                        }
                    }
                    else
                    {
                        if (typeof(TSample) == typeof(SpatialField))
                        {
                            // A scalar field is written row by row, indexed as [column, row], so
                            // the field's first index runs along the columns.
                            var valueSample = (SpatialField)Convert.ChangeType(sample.Value, typeof(SpatialField));
                            for (int i = 0; i < rows; i++)
                            {
                                var lineWithValues = string.Empty;
                                for (int j = 0; j < columns; j++)
                                {
                                    var rowValue = DoubleToString(valueSample[j, i].Value);
                                    lineWithValues += rowValue;
                                }

                                outputFileStream.WriteLine(lineWithValues);
                            }
                        }
                        else
                        {
                            if (typeof(TSample) == typeof(SpatialVector2DField))
                            {
                                // A vector field follows the same layout, with all X rows first
                                // and all Y rows after.
                                var valueSample = (SpatialVector2DField)Convert.ChangeType(sample.Value, typeof(SpatialVector2DField));
                                for (int i = 0; i < rows; i++)
                                {
                                    var lineWithValues = string.Empty;
                                    for (int j = 0; j < columns; j++)
                                    {
                                        var rowValue = DoubleToString(valueSample[j, i].X);
                                        lineWithValues += rowValue;
                                    }

                                    outputFileStream.WriteLine(lineWithValues);
                                }

                                for (int i = 0; i < rows; i++)
                                {
                                    var lineWithValues = string.Empty;
                                    for (int j = 0; j < columns; j++)
                                    {
                                        var rowValue = DoubleToString(valueSample[j, i].Y);
                                        lineWithValues += rowValue;
                                    }

                                    outputFileStream.WriteLine(lineWithValues);
                                }
                            }
                        }
                    }
                }
            }

            // Only the name is returned, and it is the same name for any two samples whose times
            // format identically.
            return fileName;
        }

        /// <summary>
        /// Gets the grid in which to write to use for scalar inputs
        /// </summary>
        /// <param name="sourceGrid">The source grid</param>
        /// <returns>The resulting grid</returns>
        private RectangularRegularySpacedSpatialGrid GetGridForScalarInput(SwanGrid sourceGrid)
        {
            // The bounding box of the compute grid is taken from its edges; an empty Edges
            // collection makes Max throw InvalidOperationException.
            var maxLatitude = sourceGrid.Edges.Max(e => e.Latitude);
            var minLatitude = sourceGrid.Edges.Min(e => e.Latitude);
            var maxLongitude = sourceGrid.Edges.Max(e => e.Longitude);
            var minLongitude = sourceGrid.Edges.Min(e => e.Longitude);
            var totalLatitude = maxLatitude - minLatitude;
            var totalLongitude = maxLongitude - minLongitude;
            var forcingGrid = new RectangularRegularySpacedSpatialGrid();

            // reduced grid for less output files, 0.1 increment for each size and for borders, 2x2 grid
            forcingGrid.Rows = 2;
            forcingGrid.Columns = 2;
            // The grid starts 10% of the extent before the minimum, and its single increment of
            // 1.2 times the extent puts the second point 10% past the maximum. Longitudes from 0
            // to 10 give a first point of -1, an increment of 12 and a second point of 11.
            forcingGrid.HorizontalFirstPoint = minLongitude - (totalLongitude * 0.1);
            forcingGrid.VerticalFirstPoint = minLatitude - (totalLatitude * 0.1);
            forcingGrid.HorizontalIncrement = totalLongitude * 1.2;
            forcingGrid.VerticalIncrement = totalLatitude * 1.2;
            return forcingGrid;
        }

        /// <summary>
        /// Gets the grid to output the values on swan format for the spatial grid inputs
        /// </summary>
        /// <param name="sourceGrid">The spatial grid information</param>
        /// <returns>The output information</returns>
        private RectangularRegularySpacedSpatialGrid GetGridForSpatialInput(RectangularRegularySpacedSpatialGrid sourceGrid)
        {
            // the definition of the grid is passed as the center of the cell, so we need to add half of the resolution to the corner
            var forcingGrid = new RectangularRegularySpacedSpatialGrid();
            // Row count, column count and increments are copied unchanged, so the sample files
            // have exactly the source field's shape.
            forcingGrid.Rows = sourceGrid.Rows;
            forcingGrid.Columns = sourceGrid.Columns;
            // A first point of 5.0 with a 0.2 increment becomes 5.1; the vertical origin moves the
            // same way.
            forcingGrid.HorizontalFirstPoint = sourceGrid.HorizontalFirstPoint + (sourceGrid.HorizontalIncrement * 0.5);
            forcingGrid.VerticalFirstPoint = sourceGrid.VerticalFirstPoint + (sourceGrid.VerticalIncrement * 0.5);
            forcingGrid.HorizontalIncrement = sourceGrid.HorizontalIncrement;
            forcingGrid.VerticalIncrement = sourceGrid.VerticalIncrement;
            return forcingGrid;
        }
    }
}
