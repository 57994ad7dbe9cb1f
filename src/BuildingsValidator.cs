/*
 * Empty MonoBehaviour that runs in edit mode and defines no members or behaviour.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BuildingsValidator : MonoBehaviour
{
}
