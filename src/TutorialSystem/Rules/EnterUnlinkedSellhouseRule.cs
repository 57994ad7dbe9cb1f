/*
 * Tutorial rule that completes when the player is inside a sell house not linked in
 * ConveyorToSellhouse while at least one warehouse conveyor is also unlinked. Warehouses are
 * collected from the city buildings on the first OnStart. The check runs at start and on each city
 * look change until it passes; then the handler unsubscribes and clears the city reference.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DependecyInjection;

namespace TutorialSystem.Rules
{
    public class EnterUnlinkedSellhouseRule : BaseTutorialRule
    {
        private ICityController _city;
        private ICityDeliveryController _delivery;
        private List<IWarehouseBehaviour> _warehouses;
        private bool _isDone;

        protected override void OnStart()
        {
            _city = Game.Controller.City;
            _delivery = DependencyResolver<ICityDeliveryController>.Resolve();
            // The list is filled only when null and OnStop doesn't clear it, so a restarted rule
            // keeps the list from its first start.
            if (_warehouses == null)
            {
                _warehouses = _city.Buildings.Where(b => b.Behaviour is IWarehouseBehaviour).Select(b => b.Behaviour as IWarehouseBehaviour).ToList();
            }
            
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

            if (!(_city.CurrentInterrior.Value.Behaviour is SellHouseBehaviourController))
            {
                return false;
            }
            SellHouseBehaviourController sellhouse = _city.CurrentInterrior.Value.Behaviour as SellHouseBehaviourController;

            if (_delivery.ConveyorToSellhouse.IsLinked(sellhouse))
            {
                return false;
            }

            // A free conveyor must exist somewhere: two warehouses whose conveyors are all linked
            // give false, while one unlinked conveyor gives true. No warehouses at all also gives
            // false.
            foreach (var warehouse in _warehouses)
            {
                foreach (var conveyor in warehouse.Conveyors)
                {
                    if (!_delivery.ConveyorToSellhouse.IsLinked(conveyor))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
