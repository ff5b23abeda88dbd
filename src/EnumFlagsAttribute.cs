using UnityEngine;

/// <summary>
/// The custom [EnumFlags] property attribute
/// Just a tag really, this doesn't do anything on its own, its just read by the drawer script.
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
    /// <summary>
    /// Takes no arguments. Only its presence on a field matters.
    /// </summary>
    public EnumFlagsAttribute() { }
}
