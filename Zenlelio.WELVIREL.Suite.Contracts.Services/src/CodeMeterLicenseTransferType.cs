namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Specifies the types of license transfer operations supported by CodeMeter.
/// </summary>
/// <remarks>Use this enumeration to indicate the role or direction of a license transfer between a server and
/// client, such as borrowing, moving, or using standard licensing. The selected transfer type determines how the
/// client and server coordinate license allocation and return.</remarks>
public enum CodeMeterLicenseTransferType
{
    /// <summary>
    /// Represents a standard CodeMeter license transfer type.
    /// </summary>
    StandardLicense,

    /// <summary>
    /// Specifies that the license transfer type is borrowing at the server side.
    /// </summary>
    BorrowServer,

    /// <summary>
    /// Specifies the type of license transfer used when borrowing from the client side.
    /// </summary>
    BorrowClient,

    /// <summary>
    /// Specifies the type of license transfer operation that moves a license from the sender container.
    /// </summary>
    MoveSender,

    /// <summary>
    /// Represents the storage container used to store WibuCmRaU files during a license move operation.
    /// </summary>
    MoveTarget,

    /// <summary>
    /// Represents the storage container used during intermediate steps of a license transfer operation.
    /// </summary>
    MoveIntermediate,
}
