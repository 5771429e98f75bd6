using System.ComponentModel;

public sealed class ValueChangedEventArgs : PropertyChangedEventArgs {
	private readonly object value;
	public ValueChangedEventArgs (object obj, string propertyName) : base (propertyName)
	{
		value = obj;
	}
	public object GetValue ()
	{
		return value;
	}
}
