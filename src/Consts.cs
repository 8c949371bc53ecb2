/*
 * Constants shared across the Swan types: the data contract namespace their attributes use, a
 * timestamp pattern, a numeric sentinel and a trace source factory.
 */
namespace BriraTra.Swip.Swan
{
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using OndeoSystems.Em2s;

    [ExcludeFromCodeCoverage]
    internal static class Consts
    {
        public const string DataContractNamespace = "http://schemas.BriraTra.com/swan/1.0.0";
        public const string TimePattern = "yyyyMMdd.HHmmss";
        public const double ExceptionValue = -999;

        /// <summary>
        /// The trace source is named after this class's namespace.
        /// </summary>
        public static TraceSource Create() => TraceSourceExtensions.Create(typeof(Consts).Namespace);
    }
}
