/*
 * Reads and writes whole strings over a stream, synchronously or asynchronously with cancellation.
 */
namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

public interface IStreamString
{
    String Read();
    
    Task<String> ReadAsync(CancellationToken cancellationToken);

    Int32 Write(String message);
    
    Task<Int32> WriteAsync(String message, CancellationToken cancellationToken);
}
