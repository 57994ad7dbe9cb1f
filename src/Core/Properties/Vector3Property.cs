/*
 * Vector3 property starting at the zero vector, with no members of its own.
 */
using UnityEngine;

public class Vector3Property : Property<Vector3>
{
}
