using System;
using System.Linq;
using OndeoSystems.Influx.Configuration;

namespace BriraTra.Swip.Swan.Configuration;

/// <summary>
/// Defines a service for update of metadata extracted from Swan result file
/// </summary>
public interface ISwanImportService
{
    /// <summary>
    /// Updates parameters of the EM2S configuration with values from the specified file 
    /// </summary>
    /// <param name="context">Context of the operation</param>
    /// <param name="entityTargetId">Target EM2S entity in the configuration</param>
    /// <param name="fileContent">File content</param>
    void Update(IConfigurationImportContext context, Guid entityTargetId, byte[] fileContent);
}
