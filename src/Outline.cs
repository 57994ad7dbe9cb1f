using UnityEngine;

/// <summary>
/// Highlights its object while Active.
/// </summary>
public class Outline : MonoBehaviour
{
    public bool Active { get; set; }
}
