/*
 * Counter-based base for quest condition parameters, giving subclasses comparison, accumulation
 * and progress-ratio helpers over Count.
 */
using System;

namespace QuestsSystem
{
	public class BaseQuestParameter
	{
		public int Count;

		public BaseQuestParameter()
		{ }

		public BaseQuestParameter(int count)
		{
			Count = count;
		}

		protected int CompareTo(BaseQuestParameter other)
		{
			if (other == null)
			{
				// A missing other makes this parameter sort first.
				return -1;
			}
			return Count.CompareTo(other.Count);
		}

		protected void Update(BaseQuestParameter delta)
		{
			// Null, zero and negative deltas are ignored, so Count never goes down through Update.
			if (delta != null && delta.Count > 0)
			{
				Count += delta.Count;
			}
		}
		
		protected float GetProgressRelativeTo(BaseQuestParameter other)
		{
			if (other == null)
			{
				return 0.0f;
			}
			// A target of zero or less counts as already complete; otherwise the ratio is
			// unclamped, e.g. 30 of 120 gives 0.25 and 150 of 100 gives 1.5.
			if (other.Count <= 0)
			{
				return 1.0f;
			}
			return (float)Count / (float)other.Count;
		}

		public virtual string FormatDescription(string descrFormat)
		{
			return string.Format(descrFormat, Count);
		}
	}
}
