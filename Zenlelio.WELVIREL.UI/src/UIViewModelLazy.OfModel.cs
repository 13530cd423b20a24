/*
 * Gives a UIViewModelLazy a model that must not be default and bases equality on it. Instances are
 * equal only when their runtime types match and their models are Equal. The hash code is the XOR
 * of the type's hash and the model's hash, so equal instances hash alike.
 */
using System;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI
{
    public abstract class UIViewModelLazy<TModel> : UIViewModelLazy, IEquatable<UIViewModelLazy<TModel>>
    {
        private readonly TModel _Model;

        protected UIViewModelLazy(TModel model)
        {
            // A value-type model equal to its default, such as 0, is rejected too.
            if (EqualityComparer<TModel>.Default.Equals(model, default(TModel)))
            {
                throw new ArgumentNullException("model");
            }
            _Model = model;
        }
        public static bool operator ==(UIViewModelLazy<TModel> left, UIViewModelLazy<TModel> right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            // The casts to object keep these null checks from calling this operator again.
            if ((object)left == null || (object)right == null)
            {
                return false;
            }
            // Different subclasses that wrap the same model compare unequal.
            if (left.GetType() == right.GetType())
            {
                // _Model cannot be null here, because the constructor rejected null.
                return left._Model.Equals(right._Model);
            }
            return false;
        }
        public static bool operator !=(UIViewModelLazy<TModel> left, UIViewModelLazy<TModel> right)
        {
            return !(left == right);
        }
        public bool Equals(UIViewModelLazy<TModel> other)
        {
            return this == other;
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as UIViewModelLazy<TModel>);
        }
        public override int GetHashCode()
        {
            return GetType().GetHashCode() ^ _Model.GetHashCode();
        }
        protected TModel Model
        {
            get { return _Model; }
        }
    }
}
