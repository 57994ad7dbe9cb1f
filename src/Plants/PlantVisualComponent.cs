/*
 * Linking to a plant, either directly or through IPresenter.Init when the target is an IPlant,
 * first drops any subscription to an earlier plant. It then finds the child
 * PlantAnimationComponent, gives it the strain's sprites and binds to the grow controller's state.
 * Each state change activates the model whose index is the state's integer value. Destroying the
 * component drops the subscription.
 */
using GameConstants;
using PlantsModels;
using UnityEngine;

namespace Plants
{
    /// <summary>
    /// Shows the plant's model in its current growth state.
    /// </summary>
    public class PlantVisualComponent : MonoBehaviour, IPresenter<IPlant>
    {
        private IPlant _plant;
        private PlantAnimationComponent _animation;

        int IPresenter.LinkPriority
        {
            // Priority 0 places this after presenters with a higher LinkPriority when
            // InitPresenters links them.
            get { return 0; }
        }

        void IPresenter.Init(object target)
        {
            // The grow controller is offered to the same presenters and is ignored here.
            var plant = target as IPlant;
            if (plant != null)
            {
                Init(plant);
            }
        }

        public void Init(IPlant plant)
        {
            if (_plant != null)
            {
                // The earlier plant's state must stop driving this model once another plant is
                // linked.
                _plant.GrowController.State.ValueChanged -= OnStateChanged;
            }
            _plant = plant;
            _animation = GetComponentInChildren<PlantAnimationComponent>();
            if (_animation != null)
            {
                _animation.SetStrain(plant.Strain);
            }
            _plant.GrowController.State.Bind(OnStateChanged);
        }

        private void OnStateChanged(Plant.GrowthStates state)
        {
            if (_animation != null)
            {
                // The state's integer value is the index of the one model object left active.
                _animation.Setup((int) state);
            }
        }

        private void OnDestroy()
        {
            if (_plant != null)
            {
                _plant.GrowController.State.ValueChanged -= OnStateChanged;
            }
        }
    }
}
