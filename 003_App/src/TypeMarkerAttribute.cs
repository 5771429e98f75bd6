/// <summary>
/// Marker attribute with no data. It can be applied once to a class, struct, enum, interface or
/// delegate and is not inherited.
/// </summary>
[System.AttributeUsage(
    System.AttributeTargets.Class 
    | System.AttributeTargets.Struct 
    | System.AttributeTargets.Enum 
    | System.AttributeTargets.Interface 
    | System.AttributeTargets.Delegate, 
    Inherited = false, 
    AllowMultiple = false)]
public sealed class TypeMarkerAttribute : System.Attribute
{ 
    public TypeMarkerAttribute() 	{ 
    }
}
