/*
 * Disposable request message abstraction that also exposes the HttpRequestMessage it wraps.
 */
using System;
using System.Net.Http;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

internal interface ISuiteHttpRequestMessageExt : ISuiteHttpRequestMessage, IDisposable
{
    HttpRequestMessage InnerObject { get; }
}
