/*
 * Tutorial rule that completes when the player is inside a grow house that the delivery's
 * GrowhouseToWarehouse does not report as linked. The state is checked in OnStart and, if not met,
 * on every city look change; once met, the handler unsubscribes and drops the city, so the flag
 * stays true.
 */
using DependecyInjection;
using UnityEngine;

namespace TutorialSystem.Rules
{
    public class EnterUnlinkedGrowhouseRule : BaseTutorialRule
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
            // The handler nulls _city once done, so this guard avoids touching a cleared
            // reference.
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

        /// <summary>
        /// Any look other than City counts as being inside a building; then the current interior's
        /// behaviour must be a GrowHouseBehaviourController.
        /// </summary>
        private bool UpdateState()
        {
            if (_city.Look.Value == LocationStates.City)
            {
                return false;
            }

            if (!(_city.CurrentInterrior.Value.Behaviour is GrowHouseBehaviourController))
            {
                return false;
            }
            GrowHouseBehaviourController growhouse = _city.CurrentInterrior.Value.Behaviour as GrowHouseBehaviourController;

            if (_delivery.GrowhouseToWarehouse.IsLinked(growhouse))
            {
                return false;
            }

            return true;
        }
    }

}
