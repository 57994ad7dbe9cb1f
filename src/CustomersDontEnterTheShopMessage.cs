/*
 * Message payload carrying a single count, which the constructor stores in ItemsCount.
 */
using UnityEngine;


public class CustomersDontEnterTheShopMessage : Core.Messaging.MessageBase
{
    public CustomersDontEnterTheShopMessage(int count)
    {
        ItemsCount = count;
    }

    public int ItemsCount { get; set; }
}
