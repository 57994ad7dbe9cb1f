/*
 * Links each delivery source to one destination, which GetLink returns, and sends harvest boxes
 * along that link as tokens. LinkChanged reports the source whose link changed, and
 * DeliveryFinished reports the token of a finished delivery.
 */
using System;

namespace DeliverySystem
{
  public interface ICityDeliveryLinkage<TLinkSource, TDestination>
  {
    event Action<TLinkSource> LinkChanged;

    event Action<HarvestDeliveryToken> DeliveryFinished;

    TDestination GetLink(TLinkSource source);

    bool IsLinked(TLinkSource source);

    bool IsLinked(TDestination destination);

    bool CanDeliver(TLinkSource source);

    bool Link(TLinkSource source, TDestination destination);

    bool Unlink(TLinkSource source);

    HarvestDeliveryToken Deliver(TLinkSource linkSource, IHarvestDeliverySource source, Harvest box);
  }
}
