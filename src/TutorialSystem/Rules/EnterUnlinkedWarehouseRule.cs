/*
 * Tutorial rule that completes when the player is inside a warehouse with a conveyor not linked in
 * ConveyorToSellhouse, and the city has a bought sell house that is itself unlinked. It checks in
 * OnStart and on each city look change until satisfied, then unsubscribes and clears the city
 * reference.
 */
using System.Linq;
using UnityEngine;
using DependecyInjection;

namespace TutorialSystem.Rules
{
    public class EnterUnlinkedWarehouseRule : BaseTutorialRule
    {
        private ICityController _city;
        private ICityDeliveryController _delivery;
        private bool _isDone;

        protected override void OnStart()
        {
            _city = Game.Controller.City;
            _delivery = DependencyResolver<ICityDeliveryController>.Resolve();

            _isDone = UpdateState();
            if (!_isDone)
            {
                _city.Look.ValueChanged += Game_Controller_City_Look_ValueChanged;
            }
        }
        
        public override bool Update()
        {
            return _isDone;
        }

        protected override void OnStop()
        {
            if (_city != null)
            {
                _city.Look.ValueChanged -= Game_Controller_City_Look_ValueChanged;
            }
            _city = null;
            _delivery = null;
        }

        private void Game_Controller_City_Look_ValueChanged(LocationStates look)
        {
            _isDone = UpdateState();
            if (_isDone)
            {
                _city.Look.ValueChanged -= Game_Controller_City_Look_ValueChanged;
                _city = null;
            }
        }

        private bool UpdateState()
        {
            if (_city.Look.Value == LocationStates.City)
            {
                return false;
            }

            if (!(_city.CurrentInterrior.Value.Behaviour is IWarehouseBehaviour))
            {
                return false;
            }
            IWarehouseBehaviour warehouse = _city.CurrentInterrior.Value.Behaviour as IWarehouseBehaviour;

            // isLinked is set true as soon as any conveyor is found unlinked; with no conveyors,
            // or all of them linked, it stays false and the rule is not met.
            bool isLinked = false;
            foreach (var c in warehouse.Conveyors)
            {
                if(!_delivery.ConveyorToSellhouse.IsLinked(c))
                {
                    isLinked = true;
                    break;
                }
            }
            if (!isLinked)
            {
                return false;
            }
            
            // Buildings are filtered by type Sell, and only bought ones are cast to
            // ISellHouseBehaviour; the first bought, unlinked sell house completes the check. For
            // example, two bought sell houses that are both linked give false, and an unbought one
            // is skipped whatever its links.
            var sellhouses = _city.Buildings.Where(b => b.Type.Type == GameConstants.BuildingConstants.BuildingType.Sell);
            foreach (var building in sellhouses)
            {
                if (!building.IsBought.Value)
                {
                    continue;
                }
                ISellHouseBehaviour sellhouse = (ISellHouseBehaviour)building.Behaviour;
                if (!_delivery.ConveyorToSellhouse.IsLinked(sellhouse))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
