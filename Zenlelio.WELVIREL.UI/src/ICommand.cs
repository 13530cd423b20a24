/*
 * Typed command interfaces with one, two or three parameters. Each extends the untyped ICommand,
 * so it fits wherever that is expected, and adds typed Execute and CanExecute overloads. The type
 * parameters are contravariant.
 */
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI
{
    public interface ICommand<in T> : ICommand
    {
        void Execute(T param);
        bool CanExecute(T param);
    }

    public interface ICommand<in T, in S> : ICommand
    {
        void Execute(T param1, S param2);
        bool CanExecute(T param1, S param2);
    }

    public interface ICommand<in T, in S, in Q> : ICommand
    {
        void Execute(T param1, S param2, Q param3);
        bool CanExecute(T param1, S param2, Q param3);
    }
}
