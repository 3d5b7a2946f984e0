/*
 * A generic Xamarin.Forms behavior base that remembers the element it is attached to and keeps its
 * own BindingContext matched to that element's, so bindings set on the behavior use the same
 * context. Attaching stores the element, copies any existing context and subscribes to its
 * BindingContextChanged; detaching unsubscribes and clears the stored element.
 */
using System;
using Xamarin.Forms;

namespace TaxiApp.Behaviors
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        private T associatedObject;
        public T AssociatedObject
        {
            get
            {
                return this.associatedObject;
            }
            private set
            {
                // Skips the assignment and the change notification when the same element is set
                // again.
                if (object.Equals(this.associatedObject, value))
                {
                    return;
                }
                this.associatedObject = value;
                this.OnPropertyChanged("AssociatedObject");
            }
        }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            this.AssociatedObject = bindable;
            if (bindable.BindingContext != null)
            {
                this.BindingContext = bindable.BindingContext;
            }
            bindable.BindingContextChanged += new EventHandler(OnBindingContextChanged);
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            // A new delegate still removes the earlier handler, because delegates compare equal by
            // target and method.
            bindable.BindingContextChanged -= new EventHandler(OnBindingContextChanged);
            this.AssociatedObject = default(T);
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            this.OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Reads the element's current context, so this depends on AssociatedObject being set
            // by OnAttachedTo.
            this.BindingContext = this.AssociatedObject.BindingContext;
        }
    }
}
