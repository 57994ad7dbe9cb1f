/*
 * Window presenter whose show and hide methods simply forward to its serialized activity
 * indicator.
 */
using UnityEngine;

public class ActivityIndicatorWindowPresenter : ViewPresenter
{
    [SerializeField]
    private ActivityIndicator _indicator;

    public void ShowIndicator()
    {
        _indicator.Show();
    }

    public void HideIndicator()
    {
        _indicator.Hide();
    }
}
