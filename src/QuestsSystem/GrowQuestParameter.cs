/*
 * The static constructor registers GrowStrainsProcessor as this parameter type's processor before
 * the type is first used. The processor then fires a parameter for each grow message. Update adds
 * such deltas to the count only when the strain name matches. Clone keeps the strain and either
 * copies the count or starts it at zero, giving either a fresh target or a copy of the progress.
 */
using System;

namespace QuestsSystem
{
	/// <summary>
	/// Amount of a strain to harvest into the jars.
	/// </summary>
	public class GrowQuestParameter : BaseQuestParameter,
		IQuestConditionParameter<GrowQuestParameter>
	{
		public string StrainName;

		public GrowQuestParameter()
		{
		}

		public GrowQuestParameter(string strainName, int count) : base(count)
		{
			StrainName = strainName;
		}

		static GrowQuestParameter()
		{
			// Runs once, before the type is first used, so the processor is known before any quest
			// needs it.
			QuestManager.EventProcessorFactory.RegisterType<GrowQuestParameter, GrowStrainsProcessor>();
		}

		int IQuestConditionParameter<GrowQuestParameter>.ProgressAbsolute
		{
			get { return Count; }
		}

		float IQuestConditionParameter<GrowQuestParameter>.GetProgressRelativeTo(GrowQuestParameter target)
		{
			return GetProgressRelativeTo(target);
		}

		public GrowQuestParameter Clone(bool emptyProgress)
		{
			return new GrowQuestParameter(StrainName, emptyProgress ? 0 : Count);
		}

		/// <summary>
		/// Only harvests of the same strain count.
		/// </summary>
		public void Update(GrowQuestParameter delta)
		{
			// A null delta is ignored, and the comparison is ordinal and case-sensitive, so "Haze"
			// does not match "haze".
			if (delta != null && string.Equals(delta.StrainName, StrainName, StringComparison.Ordinal))
			{
				base.Update(delta);
			}
		}

		public override string FormatDescription(string descrFormat)
		{
			// In the format, {0} is the count and {1} the strain name.
			return string.Format(descrFormat, Count, StrainName);
		}

		public override string ToString()
		{
			return Count + " of " + StrainName;
		}
	}
}
