/// <summary>
/// Base class holding a ColumnBuilder that derived constructors set once.
/// </summary>
internal abstract class ComponentHolderBase
{
    protected readonly ColumnBuilder Component;

    internal ComponentHolderBase(ColumnBuilder component) 		{ 
    	Component = component; 
    }
}
