/*
 * Declares three ways to obtain an ICodeMeterWrapper: with no argument, for a container type, or
 * for a serial.
 */
using Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Contracts;

public interface ICodeMeterWrapperFactoryContract
{

    #region Methods

    ICodeMeterWrapper Create();
    ICodeMeterWrapper Create(JsonCmContainerType cmContainerType);
    ICodeMeterWrapper Create(string cmContainerSerial);

    #endregion Methods
}
