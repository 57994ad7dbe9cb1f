/*
 * Marker attribute for classes that declares no members or data.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Class)]
public class SortableListElementAttribute : Attribute
{


}
