/*
 * A banner view that shows and hides, reporting when each completes.
 */
using System;

namespace Banners
{
    public interface IBannerPresenter
    {
        event Action ShowCompleted;

        event Action HideCompleted;

        bool Shown { get; }

        void Show();

        void Hide();
    }
}
