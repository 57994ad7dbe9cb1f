/*
 * Panel for a warehouse linking item. It attaches in world space to the item's building icon, and
 * its button applies LinkUiData.Link. _isLink tracks the item's linked state and drives the button
 * label through the helper. A click first raises OnLinkingButtonEvent. A sell-houses link whose
 * source building is delivering asks for confirmation before linking.
 */
using System;
using UnityEngine;

public class LinkingUsePanelPresenter : BaseUseRemovePanelPresenter
{
        #region Events

        public event Action<WarehouseLinkingItemPresenter> OnLinkingButtonEvent;

        #endregion

        #region Fields

        [SerializeField] private UILabelPresenter _buttonText;

        private WarehouseLinkingItemPresenter _linkingItem;
        private LinkingWindowHelper _helper;
        /// <summary>
        /// This is refreshed from LinkUiData.IsLinked after each attach and after each Link. Its
        /// ValueChanged handler rewrites the button label.
        /// </summary>
        private Property<bool> _isLink = new Property<bool>(false);

        #endregion

        #region Properties

        public bool IsVisible
        {
                get { return _linkingItem != null; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// This overload only stores the helper. The button subscription happens in Awake.
        /// </summary>
        public void Init(LinkingWindowHelper helper)
        {
                _helper = helper;
        }

        public override void Hide()
        {
                base.Hide();
                _linkingItem = null;
        }

        /// <summary>
        /// Hide(false) hides the panel but keeps the item, so IsVisible stays true.
        /// </summary>
        public void Hide(bool removeItem)
        {
                base.Hide();
                if (removeItem)
                        _linkingItem = null;
        }

        public void AttachToLinkingElement(WarehouseLinkingItemPresenter itemPresenter)
        {
	        _linkingItem = itemPresenter;
	        // The state is read before Show so the label matches the item.
	        _isLink.Set(_linkingItem.LinkUiData.IsLinked.Value);
                AttachToRectTransform(itemPresenter.BuildingIcon.GetComponent<RectTransform>(), true);
                Show();
        }

        protected override void OnButtonClicked(ViewPresenter button)
        {
                if (OnLinkingButtonEvent != null)
                        OnLinkingButtonEvent(_linkingItem);

                // Without SellHousesLinking data, the link is applied at once with no delivery
                // check.
                if (_linkingItem.LinkUiData.SellHousesLinking == null)
                {
                	_linkingItem.LinkUiData.Link();
	                _isLink.Set(_linkingItem.LinkUiData.IsLinked.Value);
                        return;
                }

                var deliveryState = _linkingItem.LinkUiData.SellHousesLinking.BuildingLinkFrom.DeliveryState;

                // Only a sell-houses link whose source is mid-delivery needs confirmation. The
                // second callback passed to ShowAlert performs the link and updates _isLink, so
                // nothing changes until it runs.
                if (_linkingItem.LinkUiData.LinkingBuildingType ==
                    LinkingBuildingType.Sellhouses &&
                    deliveryState.Value == DeliverySystem.HarvestDeliveryStates.DeliveryInProgress)
                {
                        var alertTitle = "Alert";
                        var alertDescription =
                                "Current jar will be delivered to the previously assigned building. Next ones will go to the newly linked place.";
                        var alertController = new AlertWindowController(MonoSingleton<WindowsPool>.Instance);
                        var alertType = BaseAlertController.AlertType.BtnNoYesRed;
                        alertController.ShowAlert(alertTitle, alertDescription, null, () =>
                        {
                        	_linkingItem.LinkUiData.Link();
	                        _isLink.Set(_linkingItem.LinkUiData.IsLinked.Value);
                        }, alertType);
                }
                else
                {
	                _linkingItem.LinkUiData.Link();
	                _isLink.Set(_linkingItem.LinkUiData.IsLinked.Value);
                }
        }
        
        private void Awake()
        {
	        _isLink.ValueChanged += IsLink_ValueChanged;
	        // Removing before adding leaves exactly one OnButtonClicked subscription at this
	        // point.
	        _button.Command().Clicked -= OnButtonClicked;
	        _button.Command().Clicked += OnButtonClicked;
        }

        private void OnDestroy()
        {
	        _isLink.ValueChanged -= IsLink_ValueChanged;
        }

        private void IsLink_ValueChanged(bool obj)
        {
	        // Without a helper from Init(helper), the label is left unchanged.
	        if (_helper == null)
		        return;
	        
	        _buttonText.SetText(_helper.GetActionText(obj));
        }

        #endregion
}
