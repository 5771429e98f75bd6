using System.Collections.Generic;

public interface IItemCollection
{
    void AddItems(IEnumerable<ImageHolderBase> items);
    void Clear();
    void RemoveItems(IEnumerable<ImageHolderBase> items);
}
