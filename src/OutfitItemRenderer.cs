/*
 * Sets up the Spine character under this object to show a given outfit before the base camera
 * renderer captures it. SetupOutfitConfig fills in skeleton data when it is missing, applies the
 * suit, hand item and skin colour, then forces an animation update; Test runs that setup with
 * SuitName and then renders.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class OutfitItemRenderer : CameraRendererHelper
{
    private HumanAssetUpdater _updater;
    public string SuitName = "gardener";

    [ContextMenu("Test")]
    public void Test()
    {
        SetupOutfitConfig(SuitName);
        ExecuteRender();
    }

    public void SetupOutfitConfig(string suitName)
    {
        var spineController = GetComponentInChildren<SkeletonAnimation>();
        if (!spineController)
        {
            return;
        }

        if (spineController.skeletonDataAsset == null)
        {
            spineController.skeletonDataAsset = Game.Controller.StaticData.PeopleStaticData.HumanAssets.SkeletonData;
            // Reset rebuilds the skeleton after the data asset has been assigned.
            spineController.Reset();
        }

        var suitComponent = GetComponentInChildren<HumanSuitComponent>();
        if (suitComponent)
        {
            suitComponent.ChangeSuit(suitName, false);
            suitComponent.UpdateHandItem(); 
        }
        
        var colorComponent = GetComponentInChildren<HumanSkinColorComponent>();
        if (colorComponent)
        {
            colorComponent.UpdateSkinColor();
        }
        
        // Update and LateUpdate are called directly so the new suit and colour reach the skeleton
        // now rather than on the next frame.
        spineController.Update();
        spineController.LateUpdate();
    }
}
