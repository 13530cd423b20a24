/*
 * Initializes a target that implements ILazyInitialization<T>, where T is a tuple type. Callers
 * add one argument per tuple element, in element order, and then call LazyInitialize. That call
 * builds the tuple and invokes the target's LazyInitialize(T) through reflection.
 * _SetParametersCount counts the filled slots and is set to -1 once initialization has run. After
 * that, both AddLazyParameter and LazyInitialize do nothing and only return.
 */
using System;
using System.Linq;
using System.Reflection;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Common;

public static class LazyBuilder
{
    public static ILazyBuilder<TTarget> Create<TTarget>(TTarget target)
        where TTarget : class
    {
        return new LazyBuilder<TTarget>(target);
    }
}

public sealed class LazyBuilder<TTarget>
    : ILazyBuilder<TTarget>
    where TTarget : class
{
    private int _SetParametersCount;
    private readonly Pair<Type, object>[] _Parameters;
    private readonly TTarget _Target;
    private readonly Type _TupleType;

    internal LazyBuilder(TTarget target)
    {
        _Target = target ?? throw new ArgumentNullException(nameof(target));

        // If several ILazyInitialization<> interfaces are implemented, the last one returned is
        // used.
        Type lazyInitializationGenericInterfaceType =
            _Target.GetType()
                .GetInterfaces()
                .LastOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ILazyInitialization<>));

        _TupleType = lazyInitializationGenericInterfaceType?.GetGenericArguments().FirstOrDefault()
            ?? throw new ArgumentException($"Should support {typeof(ILazyInitialization<>)}.", nameof(target));

        // There is one slot per tuple type argument: a Tuple<string, int> gives the slots (string,
        // null) and (int, null).
        _Parameters = _TupleType.GenericTypeArguments.Select(type => Pair.Create(type, (object)null)).ToArray();
    }

    public ILazyBuilder<TTarget> AddLazyParameter<TParameter>(TParameter parameter)
    {
        if (_SetParametersCount >= 0)
        {
            if (_SetParametersCount >= _Parameters.Length)
            {
                throw new InvalidOperationException("Too many parameters are added.");
            }

            // The check uses the static TParameter, so a derived type fits a base-typed slot.
            if (!_Parameters[_SetParametersCount].First.IsAssignableFrom(typeof(TParameter)))
            {
                throw new ArgumentException($"Wrong type, expected {_Parameters[_SetParametersCount].First}, actual {typeof(TParameter)}", nameof(parameter));
            }

            _Parameters[_SetParametersCount].Second = parameter;
            _SetParametersCount++;
        }

        return this;
    }

    public TTarget LazyInitialize()
    {
        if (_SetParametersCount >= 0)
        {
            if (_SetParametersCount != _Parameters.Length)
            {
                throw new InvalidOperationException("Not enough parameters are added.");
            }

            // Values are passed in slot order, which must match the tuple constructor's
            // parameters.
            object tuple = Activator.CreateInstance(_TupleType, _Parameters.Select(pair => pair.Second).ToArray());
            // The lookup matches the method name and the exact tuple parameter type, whether the
            // method is public or non-public.
            MethodInfo method = _Target.GetType().GetMethod("LazyInitialize", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, new Type[] { _TupleType });
            if (method == null)
            {
                throw new Exception($"{_Target.GetType()} does not contains {nameof(LazyInitialize)} method.");
            }

            method.Invoke(_Target, new object[] { tuple });
            // Setting -1 makes a repeated call return the target without invoking LazyInitialize
            // again.
            _SetParametersCount = -1;
        }

        return _Target;
    }
}
