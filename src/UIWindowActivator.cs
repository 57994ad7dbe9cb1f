/*
 * A MonoBehaviour with no members; attaching it adds no behaviour.
 */
using IXRIRA.UI;
using UnityEngine;

public class UIWindowActivator : MonoBehaviour
{
}
