namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Contravariant, so a button for a base owner type also serves derived owners.
    /// </summary>
    public interface IUIGenericButton<in TOwnerType> where TOwnerType : class
    {
        // Can be EUIButtonObjectIcons, EUIButtonUnitIcons or EUIButtonIcons
        System.Enum Icon
        {
            get;
        }

        string Instruction
        {
            get;
        }

        string Text
        {
            get;
        }

        /// <summary>
        /// The command is typed to the owner, so it gets that owner as its argument.
        /// </summary>
        ICommand<TOwnerType> Command
        {
            get;
        }

    } // interface IUIGenericButton

} // namespace Zenlelio.WELVIREL.UI
