using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog view with one or two buttons. The prefab's buttons call OnButton1Clicked and
/// OnButton2Clicked.
/// </summary>
public class AlertWindowPresenter : AlertPresenter
{
    [SerializeField] private Text _button1Label;
    [SerializeField] private Text _button2Label;
    [SerializeField] private GameObject _button2;

    public event Action Button1Clicked;
    public event Action Button2Clicked;

    /// <summary>
    /// A null second label hides the second button.
    /// </summary>
    public void SetButtons(string button1Label, string button2Label)
    {
        if (_button1Label)
        {
            _button1Label.text = button1Label;
        }
        if (_button2Label)
        {
            _button2Label.text = button2Label;
        }
        if (_button2)
        {
            _button2.SetActive(button2Label != null);
        }
    }

    public void OnButton1Clicked()
    {
        if (Button1Clicked != null)
        {
            Button1Clicked();
        }
    }

    public void OnButton2Clicked()
    {
        if (Button2Clicked != null)
        {
            Button2Clicked();
        }
    }
}
