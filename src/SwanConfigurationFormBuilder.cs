/*
 * Tells the configurator's form metadata service which properties of each Swan configuration type
 * appear in edit forms. Each type is first registered with all fields hidden, so only the
 * properties listed after it are shown. A property added to one of these types stays invisible in
 * forms until it is listed here.
 */
using OndeoSystems.Em2s;
using OndeoSystems.Em2s.Configuration;
using Suez.Em2s.Configuration.Services;
using OndeoSystems.Influx;
using System.Diagnostics.CodeAnalysis;

namespace BriraTra.Swip.Swan;

[ExcludeFromCodeCoverage]
public class SwanConfigurationFormBuilder
    : IFormMetadataBuilder
{
    public void Configure(
        IFormMetadataService metadataService
    )
    {
        // Checks the service argument before any type is registered; the second argument is passed
        // as null.
        ValidationHelper.IsNotNull(metadataService, null);

        metadataService.ForType<SwanModel>(AllFieldsBehavior.NotVisible)
            .Show(e => e.ForcingOptions)
            .Show(e => e.Inputs)
            .Show(e => e.Outputs);

        // Domain properties are displayed but cannot be edited in the form.
        metadataService.ForType<SwanDomain>(AllFieldsBehavior.NotVisible)
            .ShowReadOnly(e => e.RelativePath)
            .ShowReadOnly(e => e.Name)
            .ShowReadOnly(e => e.Parent)
            .ShowReadOnly(e => e.Grid);

        metadataService.ForType<SwanRunConfiguration>(AllFieldsBehavior.NotVisible)
            .Show(e => e.InfluxScheduler)
            .Show(e => e.ContiniousSchedule)
            .Show(e => e.ForecastHours)
            .Show(e => e.SpinupPeriodHours);

        metadataService.ForType<SwanOutputs>(AllFieldsBehavior.NotVisible)
            .Show(e => e.Timestep)
            .Show(e => e.Outputs);

        // Scalar and two-dimensional vector forcing inputs expose the same pair, Domain and
        // TimeStep, while the boundary input instead shows its time step and four wave parameters.
        metadataService.ForType<SwanForcingInputDouble>(AllFieldsBehavior.NotVisible)
            .Show(e => e.Domain)
            .Show(e => e.TimeStep);

        metadataService.ForType<SwanForcingInputBoundary>(AllFieldsBehavior.NotVisible)
            .Show(e => e.TimeStep)
            .Show(e => e.WaveHeight)
            .Show(e => e.PeriodEnergySpectrum)
            .Show(e => e.WaveDirection)
            .Show(e => e.CoefDirectionalSpreading);

        metadataService.ForType<SwanForcingInputVector2D>(AllFieldsBehavior.NotVisible)
            .Show(e => e.Domain)
            .Show(e => e.TimeStep);
    }
}
