/*
 * Controls banners: reports changes in ad banner visibility and a news count, and can pause,
 * resume or hide all banners.
 */
using System;

public interface IBannersController
{
    event Action<bool> AdsBannerShownChanged;

    IReadOnlyProperty<int> NewsCount { get; }

    void Pause();

    void Resume();

    void HideAll();
}
