/*
 * Shows the serialized activity indicator once at Start; Update does nothing.
 */
using UnityEngine;

public class TestActivityIndicator : MonoBehaviour
{
    [SerializeField]
    private ActivityIndicator _indicator;

    private void Start()
    {
        _indicator.Show();
    }

    private void Update()
    {
    }
}
