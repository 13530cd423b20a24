/*
 * Marker attribute for interfaces. GetFromType returns the attribute declared directly on a type,
 * or null when the type is null or not marked.
 */
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Interface)]
    public class ExcludeFromUIContractsAttribute : Attribute
    {
        public static ExcludeFromUIContractsAttribute? GetFromType(Type type)
        {
            return type?.GetCustomAttributes(typeof(ExcludeFromUIContractsAttribute), false).SingleOrDefault() as ExcludeFromUIContractsAttribute;
        }
    }
}
