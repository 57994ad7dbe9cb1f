/*
 * Carries one harvest shipment from a source to a destination as a timed game process, and saves
 * and rebuilds it across sessions. On begin, the source must accept the delivery before the
 * destination is told. On a finish that was not cancelled, the destination reports how much it
 * took, that amount is subtracted from the source, and Finished fires. HarvestDeliveryTokenState
 * snapshots an unfinished token, and RegisterForRestore hands a wrapper to the resolved restorer,
 * which later calls back to build a new token.
 */
using System;
using DependecyInjection;
using GameProcessTokens;
using UnityEngine;

namespace DeliverySystem
{
  public class HarvestDeliveryToken : GameProcessToken
  {
    #region Fields

    public readonly IHarvestDeliverySource Source;
    public readonly IHarvestDeliveryDestination Destination;

    #endregion

    /// <summary>
    /// Rejects a null source or destination and an empty harvest, meaning a null strain or a zero
    /// amount.
    /// </summary>
    public HarvestDeliveryToken(IHarvestDeliverySource source, IHarvestDeliveryDestination destination, Harvest harvest)
      : base(false)
    {
      if (source == null)
      {
        throw new ArgumentNullException("source");
      }

      if (destination == null)
      {
        throw new ArgumentNullException("destination");
      }

      if (harvest.Empty)
      {
        throw new ArgumentException("Delivering harvest cannot be empty", "harvest");
      }

      HarvestSent = harvest;
      Source = source;
      Destination = destination;
    }

    public event Action<HarvestDeliveryToken> Finished;

    public Harvest HarvestSent { get; private set; }

    public Harvest HarvestDelivered { get; private set; }

    public bool RestoreDelivery(DateTime startTime, TimeSpan duration, float leftTime, bool isPause)
    {
      return Restore(startTime, duration, leftTime, isPause);
    }

    protected override bool BeginProcess()
    {
      // The source is asked first; if it refuses, the destination is never notified. If the
      // destination refuses after the source has begun, the result is still false.
      var sourceResult = Destination != null && Source != null && Source.BeginDelivery(this);

      if (!sourceResult)
      {
        return false;
      }

      return Destination.DeliveryBegan(this);
    }

    protected sealed override void OnFinished()
    {
      if (Cancelled)
      {
        return;
      }

      // The delivered amount comes from the destination and may differ from HarvestSent; only that
      // amount is taken from the source.
      HarvestDelivered = Destination.DeliveryFinished(this);
      Source.SubtractDeliveredHarvest(HarvestDelivered);

      if (Finished != null)
      {
        Finished(this);
      }
    }
  }

  /// <summary>
  /// The new fields hide the base fields with typed references to the same objects. Code that holds
  /// the base type reads the base fields.
  /// </summary>
  public class HarvestDeliveryToken<TSource, TDestination> : HarvestDeliveryToken
    where TSource : class, IHarvestDeliverySource
    where TDestination : class, IHarvestDeliveryDestination
  {
    #region Fields

    public readonly new TSource Source;
    public readonly new TDestination Destination;

    #endregion

    public HarvestDeliveryToken(TSource source, TDestination destination, Harvest harvest)
      : base(source, destination, harvest)
    {
      Source = source;
      Destination = destination;
    }
  }

  [Serializable]
  public class HarvestDeliveryTokenState
  {
    #region Fields

    public CityObjectIdentifier DeliveryDestination;

    public DateTime StartTime;
    public TimeSpan Duration;
    public bool IsPaused;
    public float LeftTime;

    public string HarvestStrainName;
    public int HarvestAmount;

    #endregion


    public static HarvestDeliveryTokenState CreateState(HarvestDeliveryToken token)
    {
      // Returns null for a null token, a finished token, or one that has no timer.
      if (token == null || token.HasFinished || token.Timer == null)
      {
        return null;
      }

      // StartTime is derived from the finish time; for example, a finish at 10:30 with a 30-minute
      // duration saves 10:00.
      var state = new HarvestDeliveryTokenState
      {
        DeliveryDestination = token.Destination.GetCityIdentifier(),
        StartTime = token.FinishTime - token.TotalDuration,
        Duration = token.TotalDuration,
        HarvestStrainName = token.HarvestSent.PlantStrain.StrainName,
        HarvestAmount = token.HarvestSent.Amount,
        IsPaused = token.IsPaused.Value,
        LeftTime = token.Timer.RemainingTime
      };
      return state;
    }

    private HarvestDeliveryToken Restore(IHarvestDeliverySource source)
    {
      var logisticsController = DependencyResolver<IPlantingController>.Resolve();
      var cityController = DependencyResolver<ICityController>.Resolve();

      // The waiting flag is cleared first, so the source is released even when a later step fails
      // and null is returned.
      source.IsWaitingForRestore = false;

      var strain = logisticsController.GetStrain(HarvestStrainName);

      if (strain == null)
      {
        return null;
      }

      var harvest = new Harvest(strain, HarvestAmount);

      // Checked here because the token constructor throws on an empty harvest.
      if (harvest.Empty)
      {
        return null;
      }

      var destination = DeliveryDestination.ResolveCityObjectAs<IHarvestDeliveryDestination>(cityController);

      if (destination == null)
      {
        return null;
      }

      var token = new HarvestDeliveryToken(source, destination, harvest);

      if (!token.RestoreDelivery(StartTime, Duration, LeftTime, IsPaused))
      {
        return null;
      }

      return token;
    }

    public void RegisterForRestore(IHarvestDeliverySource source)
    {
      // If no restorer resolves, nothing is registered and this delivery is not rebuilt.
      var controller = DependencyResolver<IHarvestDeliveryRestorer>.Resolve();
      if (controller != null)
      {
        controller.RegisterForRestore(new RestoreToken(source, this));
      }
    }

    /// <summary>
    /// Defers the rebuild until the restorer calls RestoreHarvestDelivery, keeping the source and
    /// the saved state together.
    /// </summary>
    private class RestoreToken : IRestoreableHarvestDelivery
    {
      private readonly HarvestDeliveryTokenState _state;
      private readonly IHarvestDeliverySource _source;

      #region Constructors

      public RestoreToken(IHarvestDeliverySource source, HarvestDeliveryTokenState state)
      {
        _source = source;
        _state = state;
      }

      #endregion

      public HarvestDeliveryToken RestoreHarvestDelivery()
      {
        return _state.Restore(_source);
      }
    }
  }
}
