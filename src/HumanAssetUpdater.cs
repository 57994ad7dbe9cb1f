/*
 * Create is the only way to build one, since the constructor is private. If the prefab or its
 * animation is missing, SkeletonData stays null and UpdateHumanRenderer leaves every renderer as
 * it is.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// The skeleton that every human wears, taken from the DUMMY human prefab, and put on each human's
/// Spine renderer.
/// </summary>
public class HumanAssetUpdater
{
	private const string DummyPrefabPath = "DUMMY";

	private HumanAssetUpdater(SkeletonDataAsset skeletonData)
	{
		SkeletonData = skeletonData;
	}

	public SkeletonDataAsset SkeletonData { get; private set; }

	public SkeletonData Skeleton
	{
		get { return SkeletonData != null ? SkeletonData.GetSkeletonData(true) : null; }
	}

	public static HumanAssetUpdater Create()
	{
		var dummy = Resources.Load<GameObject>(DummyPrefabPath);
		// Inactive children are searched too, so a disabled skeleton in the prefab still counts.
		var animation = dummy != null ? dummy.GetComponentInChildren<SkeletonAnimation>(true) : null;
		return new HumanAssetUpdater(animation != null ? animation.skeletonDataAsset : null);
	}

	public void UpdateHumanRenderer(HumanPresenter presenter)
	{
		var animation = presenter.GetComponentInChildren<SkeletonAnimation>(true);
		// Renderers that already use this asset are skipped, so they are not reset without need.
		if (animation != null && SkeletonData != null && animation.skeletonDataAsset != SkeletonData)
		{
			animation.skeletonDataAsset = SkeletonData;
			animation.Reset();
		}
	}
}
