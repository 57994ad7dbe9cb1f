/*
 * Adds a typed OnChanged event; subclasses call Fire, which raises it for every subscriber and
 * does nothing when there are none.
 */
using System;

namespace QuestsSystem
{
  public abstract class ParameterEventsProcessor<TParam> : ParameterEventsProcessor where TParam : IQuestConditionParameter<TParam>
  {
    protected ParameterEventsProcessor()
    {
    }

    public event Action<TParam> OnChanged;

    protected void Fire(TParam arg)
    {
      if (OnChanged != null)
        OnChanged(arg);
    }
  }
}
