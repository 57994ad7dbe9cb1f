/*
 * Wraps a WeedContainerController held on a warehouse conveyor, passing on its delivery and
 * removal requests as its own events and removing itself once the container empties. Instances
 * come from Create, either from saved state or from an existing container. Init subscribes to
 * three container events, which DeInit removes. GetCurrentDemand reads the market share for the
 * container's strain from the demand controller.
 */
using System;
using System.Collections.Generic.Extensions;
using DependecyInjection;
using Core.Serialization;
using UnityEngine;

    public class ConveyorContainer : IDeInitializable, IPositionable, IController<ConveyorContainerState>
    {
        public event Action<ConveyorContainer> DeliveryRequested;
        public event Action<ConveyorContainer> RemovingRequested;

        public WeedContainerController WeedContainer { get; private set; }

        /// <summary>
        /// Set once in Init from the container's IsDelivering; no handler here updates it later.
        /// </summary>
        public BoolProperty Locked = new BoolProperty(false);
        
        private readonly Vector3Property _position = new Vector3Property();
        public Vector3Property Position { get { return _position; } }

        /// <summary>
        /// Saved and restored through isHoldState, and cleared by RemoveContainer.
        /// </summary>
        public bool IsHold { get; set; }

        ConveyorContainer(){ }

        /// <summary>
        /// Lets generic IController code initialise the object through the same path as
        /// Create(state).
        /// </summary>
        void IController<ConveyorContainerState>.Init(ConveyorContainerState state)
        {
            Init(state);
        }

        public static ConveyorContainer Create(ConveyorContainerState state)
        {
            var item = new ConveyorContainer();
            item.Init(state);
            return item;
        }
        
        public static ConveyorContainer Create(WeedContainerController container)
        {
            var item = new ConveyorContainer();
            item.Init(container);
            return item;
        }

        /// <summary>
        /// The container is rebuilt from saved state and tagged as a warehouse-conveyor container
        /// before being wired up; the hold flag is restored last.
        /// </summary>
        private void Init(ConveyorContainerState state)
        {
            var container = WeedContainerController.Create(state.ContainerState);
            container.SetBuildingType(WeedContainerBuildingTypes.WarehouseConveyor);
            Init(container);

            IsHold = state.isHoldState;
        }

        /// <summary>
        /// Manual delivery starts disabled; EnableDelivery switches it to a given type later.
        /// </summary>
        private void Init(WeedContainerController weedContainer)
        {
            WeedContainer = weedContainer;
            WeedContainer.DeliveryRequested += Controller_DeliveryRequested;
            WeedContainer.RemovingRequested += Controller_RemovingRequested;
            WeedContainer.Changed += Controller_Changed;

            Locked.Set(WeedContainer.IsDelivering, false);

            WeedContainer.SetManualDeliveringType(WeedContainerDeliveryTypes.Disable);
        }

        public void DeInit()
        {
            WeedContainer.DeliveryRequested -= Controller_DeliveryRequested;
            WeedContainer.RemovingRequested -= Controller_RemovingRequested;
            WeedContainer.Changed -= Controller_Changed;
        }

        public ConveyorContainerState GetState()
        {
            return new ConveyorContainerState
            {
                ContainerState = WeedContainer.GetState(),
                isHoldState = IsHold
            };
        }

        /// <summary>
        /// Returns 0 when there is no container, no strain, or no market demand entry for the
        /// strain; otherwise returns that entry's MarketShare.
        /// </summary>
        public int GetCurrentDemand()
        {
            if (WeedContainer == null || WeedContainer.PlantStrain.Value == null)
            {
                return 0;
            }

            var dControl = DependencyResolver<IDemandController>.Resolve();
            var md = dControl.MarketDemands.Find(d => d.Strain == WeedContainer.PlantStrain.Value);
            if (md != null)
            {
                return md.MarketShare.Value;
            }
            return 0;
        }

        /// <summary>
        /// Listeners are told before any cleanup. With removeController true the wrapped container
        /// is cleaned up too; when the container itself asks for removal, false is passed.
        /// </summary>
        public void RemoveContainer(bool removeController)
        {
            if (RemovingRequested != null)
            {
                RemovingRequested(this);
            }

            IsHold = false;
            if (removeController)
            {
                WeedContainer.CleanUp();
            }
        }

        public void EnableDelivery(WeedContainerDeliveryTypes type)
        {
            if (WeedContainer != null)
            {
                WeedContainer.SetManualDeliveringType(type);
            }
        }

        public Harvest AsHarvest()
        {
            return WeedContainer.AsHarvest();
        }

        private void Controller_RemovingRequested(WeedContainerController obj)
        {
            RemoveContainer(false);
        }

        private void Controller_DeliveryRequested(WeedContainerController container)
        {
            if (DeliveryRequested != null)
            {
                DeliveryRequested(this);
            }
        }

        /// <summary>
        /// An empty container removes itself with cleanup unless it is reserved; a reserved empty
        /// container stays.
        /// </summary>
        private void Controller_Changed(WeedContainerController obj)
        {
            if (WeedContainer.IsEmpty && !WeedContainer.Reserved.Value)
            {
                RemoveContainer(true);
            }
        }
    }
