/*
 * Empty message signalling that the stock has no free space.
 */
using Core.Messaging;

public class NoFreeSpaceInStockMessage : MessageBase
{
}
