using System;

/// <summary>
/// A range of values set in the inspector.
/// </summary>
[Serializable]
public class MinMax
{
    public float min;
    public float max;
}
