using System;
using LorroZo.Models;

/// <summary>
/// Tells that a hardness layer changed: the layer's bottom type and what changed (the name of the
/// changed setting, passed on from the layer to the track's hardness source).
/// </summary>
public sealed class HardnessUpdatedArgs : EventArgs
{
    private eBottomType bottomType;
    private string data;

    public eBottomType GetBottomType()
    {
        return bottomType;
    }

    public void SetBottomType(eBottomType value)
    {
        bottomType = value;
    }

    public string GetData()
    {
        return data;
    }

    public void SetData(string value)
    {
        data = value;
    }
}
