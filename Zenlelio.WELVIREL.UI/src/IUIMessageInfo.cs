namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Base for message data with a caption and an instruction.
    /// </summary>
    public interface IUIMessageInfo
    {
        /// <summary>
        /// Given caption for the corresponding environment, window or dialog. 
        /// </summary>
        /// <remarks>Can be bound.</remarks>
        string Caption
        {
            get;
        }

        /// <summary>
        /// Main message, should be user friendly, highlighted. 
        /// </summary>
        /// <remarks>Can be bound. Might be ignored if the message is displayed in a body area. Might contain formatted string.</remarks>
        string Instruction
        {
            get;
        }

    } // interface IUIMessageInfo

} // namespace Zenlelio.WELVIREL.UI
