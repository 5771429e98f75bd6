using System;

namespace LorroZo.Models
{
    /// <summary>
    /// A folder of the workspace's asset tree. It holds assets of one type only.
    /// </summary>
    public class WorkspaceFolder : NamedRecord
    {
        public WorkspaceFolder(Type assetType, string name)
        {
            AssetType = assetType;
            Name = name;
        }

        public Type AssetType { get; }
    }
}
