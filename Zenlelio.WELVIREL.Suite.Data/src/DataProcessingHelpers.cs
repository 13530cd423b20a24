/*
 * Checks that a stage type is assignable to the stage interface T and returns it unchanged; null
 * throws ArgumentNullException, any other mismatch throws ArgumentException.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Linq;

namespace Zenlelio.WELVIREL.Suite.Data
{
    internal static class DataProcessingHelpers
    {
        public static Type StageTypeSettingValidation<T>(Type type)
            where T : IDataProcessingStage
        {
            ArgumentNullException.ThrowIfNull(type);
            if (!typeof(T).IsAssignableFrom(type))
            {
                throw new ArgumentException($"The type must be an interface and be derived from the {typeof(T)}");
            }
            return type;
        }
    }
}
