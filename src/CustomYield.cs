using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a coroutine inside another one: each poll advances the nested routine, and nested
/// enumerators it yields, until it waits for a frame or an unfinished AsyncOperation.
/// </summary>
public class CustomYield : CustomYieldInstruction
{
    private readonly Stack<IEnumerator> _routines = new Stack<IEnumerator>();
    private AsyncOperation _operation;

    public CustomYield(IEnumerator routine)
    {
        _routines.Push(routine);
    }

    public override bool keepWaiting
    {
        get
        {
            if (_operation != null && !_operation.isDone)
            {
                return true;
            }

            _operation = null;
            while (_routines.Count > 0)
            {
                var routine = _routines.Peek();
                if (!routine.MoveNext())
                {
                    _routines.Pop();
                    continue;
                }

                var nested = routine.Current as IEnumerator;
                if (nested != null)
                {
                    _routines.Push(nested);
                    continue;
                }

                _operation = routine.Current as AsyncOperation;
                return true;
            }

            return false;
        }
    }
}
