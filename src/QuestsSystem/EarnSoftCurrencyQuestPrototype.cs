/*
 * Quest prototype whose condition is an amount of soft currency earned, adding nothing to
 * QuestPrototype.
 */
namespace QuestsSystem
{
    public sealed class EarnSoftCurrencyQuestPrototype : QuestPrototype<EarnSoftCurrencyParameter>
    {        
    }
}
