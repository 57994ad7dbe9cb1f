/*
 * Base for banners driven by an IBannerPresenter. Show and Hide queue an optional completion
 * callback and ask the presenter to animate. The presenter's completion events then run the queued
 * callbacks once, call the OnShowed or OnHided hook and raise ShownChanged. A request for the
 * state the banner is already in runs its callback immediately.
 */
using System;
using Banners.Model;

namespace Banners
{
    public abstract class BaseBannerController
    {
        private Action _hided;
        private Action _showed;

        protected BaseBannerController()
        {
        }

        protected IBannerPresenter Presenter { get; private set; }

        public event Action<bool> ShownChanged;

        public bool Shown
        {
            // Without a presenter, the banner counts as hidden.
            get { return Presenter != null && Presenter.Shown; }
        }

        /// <summary>
        /// Must run before Show or Hide can reach a presenter; nothing here unsubscribes these
        /// handlers.
        /// </summary>
        public void SetPresenter(IBannerPresenter presenter)
        {
            Presenter = presenter;
            Presenter.ShowCompleted += OnPresenterShowCompleted;
            Presenter.HideCompleted += OnPresenterHideCompleted;
        }

        public virtual void OnShowed()
        {
        }

        public void Show(Action onFinish = null)
        {
            if (Shown == true)
            {
                if (onFinish != null)
                {
                    onFinish();
                }
                return;
            }

            if (onFinish != null)
            {
                _showed += onFinish;
            }

            if (Presenter != null)
            {
                Presenter.Show();
            }
        }

        public virtual void OnHided()
        {
        }

        public void Hide(Action onFinish = null)
        {
            if (Shown == false)
            {
                if (onFinish != null)
                {
                    onFinish();
                }
                return;
            }

            if (onFinish != null)
            {
                _hided += onFinish;
            }

            if (Presenter != null)
            {
                Presenter.Hide();
            }
        }

        private void OnPresenterHideCompleted()
        {
            // On hide, listeners and the hook run before the queued callbacks, so a callback that
            // shows another banner comes after ShownChanged(false).
            RaiseShowChanged(false);
            OnHided();
            if (_hided != null)
            {
                _hided();
                _hided = null;
            }
        }

        private void OnPresenterShowCompleted()
        {
            // On show the order is reversed: queued callbacks first, then OnShowed, then
            // ShownChanged(true).
            if (_showed != null)
            {
                _showed();
                _showed = null;
            }
            OnShowed();
            RaiseShowChanged(true);
        }

        private void RaiseShowChanged(Boolean state)
        {
            if (ShownChanged != null)
            {
                ShownChanged(state);
            }
        }
    }
}
