/*
 * Lets an element hold its owning UIWindow, its parent window, and whether a close animation is
 * running.
 */
using System.Windows;
using Zenlelio.WELVIREL.UI.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows
{
    internal interface IInverseWindowDependency
    {
        UIWindow Window { get; set; }

        Window ParentWindow { get; set; }

        bool IsCloseAnimationActive { get; set; }
    }
}
