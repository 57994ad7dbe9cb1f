/*
 * Builds the scene object for a plant. Create makes a GameObject named after the strain, attaches
 * this presenter and calls Init. Init stores the plant, makes sure an avatar component bound to
 * the shared plant avatar exists, and initialises the object's presenters for the plant and its
 * grow controller.
 */
using Plants;
using UnityEngine;
using PlantsModels;
using Core.Messaging;

[RequireComponent(typeof(PlantVisualComponent))]
public class PlantPresenter : MonoBehaviour, IControllable
{
    AvatarComponent _avatarComponent;

	object IControllable.Controller { get { return Controller; } }

    public IPlant Controller
    {
        get { return _controller; }
    }

    IPlant _controller;

    public static PlantPresenter Create(IPlant controller)
    {
        var go = new GameObject(controller.Strain.StrainName);
        // A new GameObject has only a Transform, so the presenter gets added here. Adding it also
        // adds PlantVisualComponent through RequireComponent.
        var presenter = go.GetComponent<PlantPresenter>();
        if (presenter == null) presenter = go.AddComponent<PlantPresenter>();
        presenter.Init(controller);
        return presenter;
    }

    public void Init(IPlant controller)
    {
        _controller = controller;
        _avatarComponent = GetComponent<AvatarComponent>();
        // An existing avatar component is reused as is, without its avatar being reassigned or
        // Init being called again.
        if (_avatarComponent == null) {
            _avatarComponent = gameObject.AddComponent<AvatarComponent>();
            _avatarComponent.AvatarGameObject = MonoSingleton<AvatarHolderPresenter>.Instance.PlantAvatar;
			_avatarComponent.Init();
        }
        
        gameObject.InitPresenters(controller);
		gameObject.InitPresenters(controller.GrowController);
    }

    public AvatarComponent GetAvatarComponent(){
        return _avatarComponent;
    }
}
