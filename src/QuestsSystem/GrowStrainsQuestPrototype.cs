/*
 * Quest prototype for growing strains that decides, per user, whether the series entry at a given
 * index is available.
 */
using PlantsModels;
using UnityEngine;

namespace QuestsSystem
{
    public sealed class GrowStrainsQuestPrototype : QuestPrototype<GrowQuestParameter>, IUserDependableQuestPrototype
    {
		public bool IsValidForUser(IUserController user, int nextSerisIndex)
		{	
			// No Series, or an index outside it (e.g. 3 with three entries), makes the quest
			// invalid.
			if (Series == null || nextSerisIndex < 0 || nextSerisIndex >= Series.Count)
			{	
				return false;
			}

			var nextGrowingSeria = Series[nextSerisIndex];
			var nextGrowingStrainName = nextGrowingSeria.ConditionParameter.StrainName;
			
			var strain = user.Planting.GetStrain(nextGrowingStrainName);

			if (strain == null)
			{				
				return false;
			}

			// Valid only when the user's planting has a strain with the series' StrainName and
			// that strain is not locked.
			return !strain.IsLocked.Value;
		}
    }
}
