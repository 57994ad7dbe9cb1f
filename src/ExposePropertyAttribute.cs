using System;

/// <summary>
/// Marks a property that the editor shows in the inspector.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class ExposePropertyAttribute : Attribute
{
}
