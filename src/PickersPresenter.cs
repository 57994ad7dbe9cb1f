/*
 * Numeric picker whose plus and minus buttons step an IntProperty within _minValue.._maxValue,
 * with the label showing prefix plus value. Each click steps by one. With _shouldUseExtraRising,
 * StartHolding schedules an auto-repeat after a delay, and StopHolding cancels it. The click that
 * ends an auto-repeat is swallowed, so a release does not add an extra step. _isRoundedValue wraps
 * past either end instead of stopping.
 */
using System;
using System.Collections;
using UnityEngine;

public class PickersPresenter : UIPanelPresenter
{
    [SerializeField]
    private UIButtonPresenter _plusButton = null;
    [SerializeField]
    private UIButtonPresenter _minusButton = null;
    [SerializeField]
    private UILabelPresenter _valueLabel = null;
    [SerializeField]
    private string _valuePreffix = null;
    [SerializeField]
    private int _maxValue = 100;
    [SerializeField]
    private int _minValue = 0;
    [SerializeField]
    private bool _isRoundedValue = false;
    [SerializeField]
    private bool _shouldUseExtraRising = false;

    /// <summary>
    /// These are the delay before auto-repeat and the interval between repeated steps. With 1 and
    /// 0.1, holding for 2 s gives about ten repeated steps.
    /// </summary>
    private float _holdingTimeBeforeExtra = 1f;
    private float _updateTime = .1f;
    /// <summary>
    /// This is the scheduler handle from StartHolding. StopHolding uses it to cancel a repeat that
    /// has not started yet.
    /// </summary>
    private uint _extraRisingHandler = 0;
    private Coroutine _extraRisingCoroutine = null;

    private IntProperty _value = new IntProperty();
    private bool _useExtraRising = false;
    private Action _onButtonClick = null;

    public IReadOnlyProperty<int> PickerValue
    {
        get { return _value; }
    }

    /// <summary>
    /// The scheduled callback starts the repeat coroutine only if StopHolding has not cancelled it
    /// before the delay.
    /// </summary>
    public void StartHolding(bool isPlusButton)
    {
        if (!_shouldUseExtraRising)
            return;

        if (isPlusButton)
            _extraRisingHandler = MonoSingleton<Director>.Instance.Scheduler.Schedule(StartPlusExtraRising, _holdingTimeBeforeExtra);
        else
            _extraRisingHandler = MonoSingleton<Director>.Instance.Scheduler.Schedule(StartMinusExtraRising, _holdingTimeBeforeExtra);
    }

    public void StopHolding(bool isPlusButton)
    {
        // This cancels a pending start and stops a running repeat. _useExtraRising stays set, so
        // the next click is still swallowed.
        if (_shouldUseExtraRising)
             MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_extraRisingHandler);

        if (_extraRisingCoroutine != null)
        {
            StopCoroutine(_extraRisingCoroutine);
            _extraRisingCoroutine = null;
        }
    }

    /// <summary>
    /// The value is set directly, without checking it against min or max.
    /// </summary>
    public void SetDefaultValue(int defaultValue)
    {
        _value.Set(defaultValue);
    }

    /// <summary>
    /// Changing the bounds does not move the current value.
    /// </summary>
    public void SetMinValue(int minValue)
    {
        _minValue = minValue;
    }

    public void SetMaxValue(int maxValue)
    {
        _maxValue = maxValue;
    }

    public void SubscibeOnButtonClick(Action action)
    {
        _onButtonClick += action;
    }

    public void UnSubscibeOnButtonClick(Action action)
    {
        _onButtonClick -= action;
    }

    public void AdditionalCheck()
    {
        // Clearing the flag ends a running repeat at its next check, and the next click then
        // counts as a normal step.
        if (_useExtraRising)
        {
            _useExtraRising = false;

            StopCoroutine(ExtraRising(true));
            StopCoroutine(ExtraRising(false));
        }
    }

    private void Awake()
    {
        _value.ValueChanged += HandleOnValueChanged;
        // The value starts at the serialized minimum. A later SetMinValue does not change it.
        _value.Set(_minValue);
        // Unsubscribing first keeps a handler from being added twice.
        UnsubscribeButtons();
        SubscribeButtons();
    }

    private void OnDestroy()
    {
        _value.ValueChanged -= HandleOnValueChanged;
        UnsubscribeButtons();
    }

    private void HandlePlusButton(ViewPresenter button)
    {
        if (_onButtonClick != null)
        {
            _onButtonClick();
        }

        // The flag is read and cleared. Only a click without a repeat behind it steps the value,
        // while _onButtonClick fires in both cases.
        var useExtraBeforeSetFlag = _useExtraRising;
        _useExtraRising = false;

        if (useExtraBeforeSetFlag) return;
        AddValue();
    }

    private void HandleMinusButton(ViewPresenter button)
    {
        if (_onButtonClick != null)
        {
            _onButtonClick();
        }

        var useExtraBeforeSetFlag = _useExtraRising;
        _useExtraRising = false;

        if (useExtraBeforeSetFlag) return;
        SubstructValue();
    }

    private void AddValue(int step = 1)
    {
        int newValue = _value.Value + step;

        // Wrapping example with min 0 and max 100: plus from 100 becomes 0. Without wrapping, a
        // step past max is ignored.
        if (_isRoundedValue == true)
        {
            if (newValue > _maxValue)
            {
                newValue = _minValue;
            }

            _value.Set(newValue);
        }
        else
        {
            if (newValue > _maxValue) return;
            _value.Set(newValue);
        }
    }

    private void SubstructValue(int step = 1)
    {
        int newValue = _value.Value - step;

        // Wrapping example: minus from 0 becomes 100. Without wrapping, a step below min is
        // ignored.
        if (_isRoundedValue == true)
        {
            if (newValue < _minValue)
            {
                newValue = _maxValue;
            }
            _value.Set(newValue);
        }
        else
        {
            if (newValue < _minValue) return;
            _value.Set(newValue);
        }
    }

    private void HandleOnValueChanged(int newValue)
    {
        // With prefix "x" and value 5, the label reads x5. A null prefix adds nothing.
        string newString = string.Format("{0}{1}", _valuePreffix, newValue.ToString());
        _valueLabel.SetText(newString);
    }

    private void StartPlusExtraRising()
    {
        _extraRisingCoroutine = StartCoroutine(ExtraRising(true));
    }

    private void StartMinusExtraRising()
    {
        _extraRisingCoroutine = StartCoroutine(ExtraRising(false));
    }

    /// <summary>
    /// Setting the flag makes the release click be swallowed. The loop steps the value each
    /// _updateTime until a click or AdditionalCheck clears the flag, or StopHolding stops the
    /// coroutine.
    /// </summary>
    private IEnumerator ExtraRising(bool _useAdding)
    {
        _useExtraRising = true;

        while (true)
        {
            if (!_useExtraRising)
            {
                Debug.LogFormat("{0}.ExtraRising - {1}, stopped", GetType().ToString(), _useAdding ? "Plus" : "Minus");
                yield break;
            }

            // The wait comes before each step, so the first repeated step lands one interval after
            // the hold delay.
            yield return new WaitForSeconds(_updateTime);

            if (_useAdding)
            {
                AddValue();
            }
            else
            {
                SubstructValue();
            }
        }
    }

    private void SubscribeButtons()
    {
        // Either button may be unassigned, and then it is simply not wired.
        if (_minusButton != null)
        {
            _minusButton.Command().Clicked += HandleMinusButton;
        }

        if (_plusButton != null)
        {
            _plusButton.Command().Clicked += HandlePlusButton;
        }
    }

    private void UnsubscribeButtons()
    {
        if (_minusButton != null)
        {
            _minusButton.Command().Clicked -= HandleMinusButton;
        }

        if (_plusButton != null)
        {
            _plusButton.Command().Clicked -= HandlePlusButton;
        }
    }
}
