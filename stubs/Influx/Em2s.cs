// Stand-in for the Influx platform's Em2s framework (OndeoSystems.Em2s): the host that loads the plug-in.
// Only the types and members the plug-in calls, written from those callers.
namespace OndeoSystems.Em2s
{
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;

    /// <summary>Reads a named string from a generated resource class.</summary>
    internal static class ResourceReader
    {
        public static string Read(Type resourceType, string name) =>
            resourceType.GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null) as string;
    }

    /// <summary>Display name of a type or member, read from a resource class.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizableDisplayNameAttribute(Type resourceType, string resourceName) : Attribute
    {
        public string DisplayName => ResourceReader.Read(resourceType, resourceName);
    }

    /// <summary>Display name of an enumeration member, read from a resource class.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class LocalizableEnumMemberDisplayNameAttribute(Type resourceType, string resourceName) : Attribute
    {
        public string DisplayName => ResourceReader.Read(resourceType, resourceName);
    }

    /// <summary>A string resolved when it is shown.</summary>
    public sealed class LocalizableString(Func<string> resolve)
    {
        public static LocalizableString FromResource(Type resourceType, string name) => new(() => ResourceReader.Read(resourceType, name));

        public static LocalizableString FromResource(Func<string> resolve) => new(resolve);

        public override string ToString() => resolve();
    }

    /// <summary>A reference to an entity: its Id may be known without its instance.</summary>
    public class EntityReference<T> where T : OndeoSystems.Influx.InfluxEntity
    {
        private T instance;

        public Guid? Id { get; set; }

        public T Instance
        {
            get => this.instance;
            set
            {
                this.instance = value;
                this.Id = value?.Id;
            }
        }
    }

    public static class StringHelper
    {
        public static string FormatCurrentCulture(this string format, params object[] args) => string.Format(CultureInfo.CurrentCulture, format, args);
    }

    public static class TraceSourceExtensions
    {
        /// <summary>Listeners the host adds to every trace source it creates.</summary>
        public static List<TraceListener> SharedListeners { get; } = [];

        public static TraceSource Create(string name)
        {
            var source = new TraceSource(name, SourceLevels.Information);
            source.Listeners.AddRange(SharedListeners.ToArray());
            return source;
        }

        public static void TraceVerbose(this TraceSource source, string format, params object[] args) => source.TraceEvent(TraceEventType.Verbose, 0, format, args);

        public static void TraceError(this TraceSource source, string message) => source.TraceEvent(TraceEventType.Error, 0, message);
    }

    public static class DateTimeHelper
    {
        public static DateTime UtcNowInSeconds => DateTime.UtcNow.RoundDate(TimeSpan.FromSeconds(1));

        /// <summary>Rounds a date down to a multiple of the span, keeping its kind.</summary>
        public static DateTime RoundDate(this DateTime date, TimeSpan span) => new(date.Ticks - (date.Ticks % span.Ticks), date.Kind);

        public static bool IsLowerThanCurrentUtcTime(this DateTime date) => date.ToUniversalTime() < DateTime.UtcNow;
    }

    public static class ValidationHelper
    {
        public static void IsNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }

    public static class ServiceProviderExtensions
    {
        public static T GetService<T>(this IServiceProvider provider) => (T)provider.GetService(typeof(T));
    }

    public static class CollectionExtensions
    {
        public static void AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }

    public enum ObjectValidationErrorType
    {
        Error,
        Warning,
    }

    public class ObjectValidationError(ObjectValidationErrorType type, string message)
    {
        public ObjectValidationErrorType Type { get; } = type;

        public string Message { get; } = message;

        public override string ToString() => $"{this.Type}: {this.Message}";
    }

    public interface IObjectValidationContext
    {
        void AddError(ObjectValidationError error);
    }

    /// <summary>An object whose validation the platform calls when the entity holding it is validated.</summary>
    public interface IContextualValidatableObject
    {
        void Validate(IObjectValidationContext context);
    }

    public class Vector2D(double x, double y)
    {
        public double X { get; set; } = x;

        public double Y { get; set; } = y;

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###})", this.X, this.Y);
    }

    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class SpatialCell
    {
        public int Column { get; init; }

        public int Row { get; init; }

        public Location[] Vertices { get; init; }

        public Location Center { get; init; }
    }

    /// <summary>A grid of cells addressed by column and row.</summary>
    public abstract class SpatialGrid : OndeoSystems.Influx.InfluxEntity
    {
        public int Rows { get; set; }

        public int Columns { get; set; }

        public abstract IEnumerable<SpatialCell> Cells { get; }

        public OndeoSystems.Influx.Spatial.SpatialGridInflux CastToInfluxGrid() => new(this);
    }
}
