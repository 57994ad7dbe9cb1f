/*
 * Holds an inspector-set Transform that planters use as their alert-button anchor.
 */
using UnityEngine;

public class PlanterAlertButtonPlace : MonoBehaviour
{
    [SerializeField]
    public Transform AlertButtonPlace; 
}
