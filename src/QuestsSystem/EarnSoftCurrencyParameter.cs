/*
 * Quest condition parameter counting soft currency earned. It exposes the base counter helpers
 * through IQuestConditionParameter and IComparable, and registers itself with
 * EarnSoftCurrencyProcessor so the quest system can build the processor that feeds it.
 */
using System;

namespace QuestsSystem
{
	public class EarnSoftCurrencyParameter : BaseQuestParameter,				
		IQuestConditionParameter<EarnSoftCurrencyParameter>,
		IComparable<EarnSoftCurrencyParameter>
	{
		public EarnSoftCurrencyParameter()
		{
		}

		public EarnSoftCurrencyParameter(int count) : base(count)
		{}
		
		/// <summary>
		/// Runs once, before the first instance is created or a static member is used, so the
		/// pairing with EarnSoftCurrencyProcessor exists only after this type has been touched.
		/// </summary>
		static EarnSoftCurrencyParameter()
		{	
			QuestManager.EventProcessorFactory.RegisterType<EarnSoftCurrencyParameter, EarnSoftCurrencyProcessor>();
		}
		
		int IQuestConditionParameter<EarnSoftCurrencyParameter>.ProgressAbsolute
		{
			get
			{
				return Count;
			}
		}

		float IQuestConditionParameter<EarnSoftCurrencyParameter>.GetProgressRelativeTo(EarnSoftCurrencyParameter target)
		{
			return GetProgressRelativeTo(target);
		}
		
		public EarnSoftCurrencyParameter Clone(bool emptyProgress)
		{
			// A true emptyProgress gives a zero count; false copies Count.
			return new EarnSoftCurrencyParameter(emptyProgress ? 0 : Count);
		}

		public int CompareTo(EarnSoftCurrencyParameter other)
		{
			return base.CompareTo(other);
		}
		
		public void Update(EarnSoftCurrencyParameter delta)
		{
			base.Update(delta);
		}
		
		public override string FormatDescription(string descrFormat)
		{
			return string.Format(descrFormat, Count);
		}
		
		public override string ToString()
		{
			// Produces text such as 250 of SC.
			return string.Format(Count + " of SC");
		}
	}
}
