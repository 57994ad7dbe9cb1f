/*
 * A message that carries one human, set when the message is constructed.
 */
using Core.Messaging;

public class HireHumanMessage : MessageBase
{
    public HireHumanMessage(IHuman human)
    {
        Human = human;
    }

    public IHuman Human { get; private set; }
}
