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
        Steps = 4,
        ALL,
        Both,
        Changeable,
        Favorites,
        Login = 10,
        Account,
        Settings,
        Support,
        Secondary,
        System,
        Final,

        // Other names of Secondary: the login step (StartPage) and the licence step (Management)
        // show in the secondary list through their IHeadered views. They come last, as a member
        // after an alias would continue from the alias's value.
        StartPage = Secondary,
        Management = Secondary,
    }
}
