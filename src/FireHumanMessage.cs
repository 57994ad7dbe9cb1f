/*
 * A message that carries one human, set when it is built.
 */
using Core.Messaging;

public class FireHumanMessage : MessageBase
{
    public FireHumanMessage(IHuman human)
    {
        Human = human;
    }

    public IHuman Human { get; private set; }
}
