using System;
using System.Collections.Generic;
using System.Reflection;

// A value that tells its observers when it changes. It reads as its value wherever a T is
// expected.
public class Observable<T>
{
    protected T value;
    Action observers;

    public Observable(T value)
    {
        this.value = value;
    }

    // Setting the value it already has notifies no one.
    public virtual T Value
    {
        get { return value; }
        set
        {
            if (EqualityComparer<T>.Default.Equals(this.value, value))
            {
                return;
            }

            this.value = value;

            if (observers != null)
            {
                observers();
            }
        }
    }

    public void AddObserver(Action observer)
    {
        observers += observer;
    }

    public void RemoveObserver(Action observer)
    {
        observers -= observer;
    }

    public static implicit operator T(Observable<T> observable)
    {
        return observable.Value;
    }

    // Finds an observable by a path such as "PlayerCurrency.Coins": a type with a static
    // Instance, and the property of that instance that holds the observable.
    public static Observable<T> Find(string path)
    {
        int dot = path.LastIndexOf('.');
        Type type = typeof(Observable<T>).Assembly.GetType(path.Substring(0, dot));
        object instance = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
        return (Observable<T>)type.GetProperty(path.Substring(dot + 1)).GetValue(instance);
    }
}
