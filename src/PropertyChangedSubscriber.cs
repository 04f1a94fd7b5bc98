using System;
using System.ComponentModel;

/// <summary>
/// Runs an action when UIElement raises PropertyChanged for one property name on a sender of type
/// T. Subscribers run in the order they were registered.
/// </summary>
public class PropertyChangedSubscriber<T> where T : UIElement
{
    private string propertyName;

    public PropertyChangedSubscriber(string propertyName)
    {
        this.propertyName = propertyName;
    }

    public PropertyChangedSubscriber<T> Do(Action<T> action)
    {
        string name = this.propertyName;

        UIElement.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
        {
            T x = sender as T;
            if (x != null && e.PropertyName == name)
                action(x);
        };

        return this;
    }
}
