/*
 * Binds a view model to one model that must not be default, and makes equality follow that model.
 * Two instances are equal when they have the same runtime type and their models are Equal, and the
 * hash code is built from those same two parts.
 */
using System;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI
{
    public abstract class UIViewModel<TModel> : UIViewModel, IEquatable<UIViewModel<TModel>>
    {
        private readonly TModel _Model;

        protected UIViewModel(TModel model)
        {
            // A value-type model equal to its default, such as 0 for int, is rejected here as well
            // as a null reference.
            if (EqualityComparer<TModel>.Default.Equals(model, default(TModel)))
            {
                throw new ArgumentNullException("model");
            }
            _Model = model;
        }
        public static bool operator ==(UIViewModel<TModel> left, UIViewModel<TModel> right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            // The casts to object make these null checks skip this operator, so they do not call
            // it again.
            if ((object)left == null || (object)right == null)
            {
                return false;
            }
            // Two different subclasses that wrap the same model are still unequal.
            if (left.GetType() == right.GetType())
            {
                return left._Model.Equals(right._Model);
            }
            return false;
        }
        public static bool operator !=(UIViewModel<TModel> left, UIViewModel<TModel> right)
        {
            return !(left == right);
        }
        public bool Equals(UIViewModel<TModel> other)
        {
            return this == other;
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as UIViewModel<TModel>);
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
