// Stand-in for System.Windows.Interactivity (Blend SDK behaviors), which no registry here
// serves. Small enough to work for real: a behavior added to an element's collection is
// attached to that element at once, and detached when it is removed.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        internal abstract void Attach(DependencyObject associatedObject);

        internal abstract void Detach();
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }

        internal override void Attach(DependencyObject associatedObject)
        {
            // Wrong type: InvalidCastException here, InvalidOperationException in Blend.
            AssociatedObject = (T)associatedObject;
            OnAttached();
        }

        /// <summary>
        /// Blend's Behavior&lt;T&gt; calls OnDetaching first; this stub has none.
        /// </summary>
        internal override void Detach()
        {
            AssociatedObject = null;
        }
    }

    public sealed class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject associatedObject;

        internal BehaviorCollection(DependencyObject associatedObject)
        {
            this.associatedObject = associatedObject;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(associatedObject);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }
    }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "Behaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            BehaviorCollection behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
