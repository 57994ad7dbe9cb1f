/*
 * Tutorial rule that is ready when a building is bought. With an empty BuildingKey, any city
 * building matching Type counts: it is checked at start and then through BuildingBoughtMessage on
 * the global bus. With a key, only that building counts, watched through its IsBought value.
 * OnStop unsubscribes from both sources and drops the building reference.
 */
using System;
using System.Linq;
using UnityEngine;
using Core.Messaging;
using static GameConstants.BuildingConstants;

namespace TutorialSystem.Rules
{
    public class BuildingBoughtRule : BaseTutorialRule,  IHandleMessage<BuildingBoughtMessage>
    {
        public string BuildingKey;
        public BuildingType Type;

        private IBuildingController _building;
        private bool _isReady;

        protected override void OnStart()
        {
            if (string.IsNullOrEmpty(BuildingKey))
            {
                _isReady = Game.Controller.City.Buildings.Any(b => IsBought(b));

                if (!_isReady)
                {
                    Messaging.GlobalMessageBus.Subscribe(this);
                }
            }
            else
            {
                _building = Game.Controller.City.GetBuilding(BuildingKey);

                _isReady = IsBought(_building);
                if (!_isReady)
                {
                    _building.IsBought.ValueChanged += Building_IsBought_ValueChanged;
                }
            }
        }
        
        public override bool Update()
        {
            return _isReady;
        }
        
        protected override void OnStop()
        {
            Messaging.GlobalMessageBus.Unsubscribe(this);

            if (_building != null)
            {
                _building.IsBought.ValueChanged -= Building_IsBought_ValueChanged;
            }
            _building = null;
        }

        /// <summary>
        /// Matches Type against the building's behaviour interface (Manufacture to grow house, Sell
        /// to sell house, Warehouse to warehouse) and returns its bought flag; Unknown accepts any
        /// building, and a mismatch gives false. For example, Type Sell on a bought grow house
        /// gives false.
        /// </summary>
        private bool IsBought(IBuildingController building)
        {
            if (Type == BuildingType.Manufacture && building.Behaviour is IGrowHouseBehaviour)
            {
                return building.IsBought.Value;
            }
            else if (Type == BuildingType.Sell && building.Behaviour is ISellHouseBehaviour)
            {
                return building.IsBought.Value;
            }
            else if (Type == BuildingType.Warehouse && building.Behaviour is IWarehouseBehaviour)
            {
                return building.IsBought.Value;
            }
            else if (Type == BuildingType.Unknown)
            {
                return building.IsBought.Value;
            }
            return false;
        }

        /// <summary>
        /// The new value is taken directly, without the Type check in IsBought, so in keyed mode
        /// the building counts once it becomes bought even if its behaviour doesn't match Type.
        /// </summary>
        private void Building_IsBought_ValueChanged(bool value)
        {
            _isReady = value;
        }
        
        #region IHandleMessage
        public void Handle(object sender, BuildingBoughtMessage message)
        {
            var building = sender as IBuildingController;
            if (building == null)
            {
                return;
            }
            
             _isReady = IsBought(building);
        }
        #endregion
    }
}
