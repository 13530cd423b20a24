namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Group of a navigation step. The main window shows Secondary steps apart from the primary
    /// ones and leaves Final steps out of navigation; System steps are backstage items. First,
    /// Second and Third carry a group header of their own.
    /// </summary>
    public enum StepGroup
    {
        First,
        Second,
        Third,
        StartPage,
        Steps,
        ALL,
        Both,
        Changeable,
        Favorites,
        Management,
        Login,
        Account,
        Settings,
        Support,
        Secondary,
        System,
        Final,
    }
}
