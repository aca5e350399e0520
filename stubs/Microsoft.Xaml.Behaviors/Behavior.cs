// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served here): only what MotorSimulator uses,
// Behavior<T> and the attached collection Interaction.Behaviors.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// Adds behaviour to the element it is attached to, through OnAttached and OnDetaching.
/// </summary>
public abstract class Behavior
{
    #region Properties
    protected DependencyObject? AssociatedObjectBase { get; private set; }
    #endregion

    #region Methods
    public void Attach(DependencyObject associatedObject)
    {
        AssociatedObjectBase = associatedObject;
        OnAttached();
    }

    public void Detach()
    {
        OnDetaching();
        AssociatedObjectBase = null;
    }

    protected virtual void OnAttached()
    {
    }

    protected virtual void OnDetaching()
    {
    }
    #endregion
}

/// <summary>
/// A behavior for elements of type T.
/// </summary>
public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    protected T AssociatedObject => (T)AssociatedObjectBase!;
}

/// <summary>
/// The behaviors of one element: each one added is attached to that element, each one removed is
/// detached.
/// </summary>
public class BehaviorCollection : Collection<Behavior>
{
    private readonly DependencyObject _owner;

    public BehaviorCollection(DependencyObject owner)
    {
        _owner = owner;
    }

    protected override void InsertItem(int index, Behavior item)
    {
        base.InsertItem(index, item);
        item.Attach(_owner);
    }

    protected override void RemoveItem(int index)
    {
        this[index].Detach();
        base.RemoveItem(index);
    }
}

/// <summary>
/// Holds the attached property Interaction.Behaviors.
/// </summary>
public static class Interaction
{
    private static readonly DependencyProperty ShadowBehaviorsProperty =
        DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

    /// <summary>
    /// XAML adds to the collection returned here; it is made on first use.
    /// </summary>
    public static BehaviorCollection GetBehaviors(DependencyObject obj)
    {
        if (obj.GetValue(ShadowBehaviorsProperty) is not BehaviorCollection behaviors)
        {
            behaviors = new BehaviorCollection(obj);
            obj.SetValue(ShadowBehaviorsProperty, behaviors);
        }
        return behaviors;
    }
}
