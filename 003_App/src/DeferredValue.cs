/// <summary>
/// Runs the factory at most once on first read, or never if a value is assigned first.
/// </summary>
public sealed class DeferredValue<T>
{
    public delegate T ValueFactory();

    private ValueFactory factory;
    private T value;

    private bool isValueCreated;

    public DeferredValue(ValueFactory init)
    {
        this.SetValueCreated(false);

        // Initialize initialization function
        this.factory = init;
    }

    public T Value
    {
        get
        {
            // A factory returning the default of T still counts as created, so it is not called
            // again.
            if (!this.IsValueCreated())
            {
                this.value = this.factory();
            }

            // Once an initialization function is called, 
            // the result will be reused next time the property is accessed
            this.SetValueCreated(true);
            return this.value;
        }

        private set
        {
            this.value = value;
            this.SetValueCreated(true);
        }
    }

    // Allows library users to set a value directly
    public void Assign(T initValue)
    {
        this.Value = initValue;
    }

    // Similar to Lazy<T>
    public bool IsValueCreated()
    {
        return this.isValueCreated;
    }

    private void SetValueCreated(bool value)
    {
        this.isValueCreated = value;
    }
}
