/*
 * MEF-exported factory that hands out CodeMeterWrapper instances, all sharing the one imported
 * ICodeMeterApiContract. The overload called sets the wrapper's mode: unfiltered, filtered by
 * container type, or bound to a container serial.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.CodeMeterApi.Contracts;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi
{
    [ExcludeFromCodeCoverage]
    [Export(typeof(ICodeMeterWrapperFactoryContract))]
    internal sealed class CodeMeterWrapperFactory : ICodeMeterWrapperFactoryContract
    {
        private readonly ICodeMeterApiContract _CodeMeterApi;

        [ImportingConstructor]
        public CodeMeterWrapperFactory([Import] ICodeMeterApiContract codeMeterApi)
        {
            _CodeMeterApi = codeMeterApi ?? throw new ArgumentNullException(nameof(codeMeterApi));
        }

        public ICodeMeterWrapper Create()
        {
            return new CodeMeterWrapper(_CodeMeterApi);
        }

        /// <summary>
        /// A null type leaves the wrapper with no filter, the same as the parameterless overload.
        /// </summary>
        public ICodeMeterWrapper Create(JsonCmContainerType? cmContainerType)
        {
            return new CodeMeterWrapper(_CodeMeterApi, cmContainerType!);
        }

        public ICodeMeterWrapper Create(string? cmContainerSerial)
        {
            return new CodeMeterWrapper(_CodeMeterApi, cmContainerSerial!);
        }
    }
}
