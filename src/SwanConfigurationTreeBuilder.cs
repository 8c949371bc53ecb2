/*
 * Adds the Swan model container under the configuration tree's models node and declares which
 * entity types may sit beneath a Swan model and beneath a Swan domain. The models node is read
 * first because the new container is attached by that node's Id.
 */
using OndeoSystems.Em2s;
using Suez.Em2s.Configuration.Services;
using Suez.Em2s.Configuration.Services.ConfigurationTree;
using OndeoSystems.Em2s.TimeSeries;
using OndeoSystems.Influx.Configuration;
using System;
using BriraTra.Swip.Swan.Entities;

namespace BriraTra.Swip.Swan;

using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public class SwanConfigurationTreeBuilder : IConfigurationTreeServiceBuilder
{
    public void Configure(IConfigurationTreeService treeService)
    {
        // A null service fails here with ArgumentNullException, before any node is read or added.
        if (treeService == null)
        {
            throw new ArgumentNullException(nameof(treeService));
        }

        // Create Swan model node
        var baseNode = treeService.GetModelsNode();
        // Built as a flat container with hierarchical mode off. Its display name stays a
        // localizable resource, while its internal name takes the resource string in the culture
        // current at build time.
        var modelNode =
            EntityContainerNode.Create<SwanModel>()
                               .WithHierarchicalMode(false)
                               .WithDisplayName(LocalizableString.FromResource(() => SwanResources.LabelSwanModel))
                               .WithName(SwanResources.LabelSwanModel)
                               .Build();

        treeService.AddNode(modelNode, baseNode.Id);

        // Create hierarchies
        treeService.HierarchyForType<SwanModel>()
                   .AddChildInHierarchy<OndeoSystems.Influx.Entities.Folder>()
                   .AddChildInHierarchy<OndeoSystems.Influx.Entities.Station>()
                   .AddChildInHierarchy<OndeoSystems.Influx.Entities.MonitoringStation>()
                   .AddChildInHierarchy<SwanDomain>()
                   .AddChildInHierarchy<TimeSeriesBase>();

        // A domain may contain further domains as well as time series, so domains can be nested
        // inside domains.
        treeService.HierarchyForType<SwanDomain>()
                   .AddChildInHierarchy<SwanDomain>()
                   .AddChildInHierarchy<TimeSeriesBase>();
    }
}
