/*
 * Picks an ad for a selected object id and applies a per-id cooldown. The constructor indexes the
 * configured rule tuples by every id they list. ProcessSelectedObject takes the first tuple for
 * the id and checks when that id last produced an ad. If the ad may show, it records the new time
 * and copies the tuple's texts and links into the public properties.
 */
using System.Collections.Generic;
using Banners.Model;

namespace Banners
{
    public class AdsBannerController : BaseBannerController
    {
        /// <summary>
        /// Maps each id to the tuples that list it, in AdsData order. Example: A with ids x,y and B
        /// with id y give x:[A] and y:[A,B].
        /// </summary>
        private Dictionary<string, List<AdsBannerRuleInfoTuple>> _dataDic;
        /// <summary>
        /// This is the state's own LastShowedDates dictionary, not a copy, so times recorded here
        /// appear in that AdsBannerState.
        /// </summary>
        private Dictionary<string, System.DateTime> _lastShowedDates;
        private AdsBannerStaticData _data;

        public AdsBannerController(AdsBannerState state, AdsBannerStaticData data)
        {
            _data = data;

            _lastShowedDates = state.LastShowedDates;

            _dataDic = new Dictionary<string, List<AdsBannerRuleInfoTuple>>();
            foreach (var item in _data.AdsData)
            {
                foreach (var itemId in item.Rule.Ids)
                {
                    List<AdsBannerRuleInfoTuple> list = null;
                    if (!_dataDic.TryGetValue(itemId, out list))
                    {
                        list = new List<AdsBannerRuleInfoTuple>();
                        _dataDic.Add(itemId, list);
                    }
                    list.Add(item);
                }
            }
        }

        /// <summary>
        /// Only UpdateData sets these, so they hold the last accepted ad and stay null or default
        /// until an ad is accepted.
        /// </summary>
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string ImageUrl { get; private set; }
        public string RefUrl { get; private set; }
        public System.DateTime ExpDate { get; private set; }

        /// <summary>
        /// Process banner item id if possible
        /// </summary>
        /// <param name="id"></param>
        /// <returns> true if banner can be shown</returns>
        public bool ProcessSelectedObject(string id)
        {
            var satisfiedItem = GetFirstSatisfied(id);
            if (satisfiedItem != null)
            {
                if (ShouldShowAdsBanner(id, satisfiedItem))
                {
                    _lastShowedDates[id] = System.DateTime.Now;
                    UpdateData(satisfiedItem);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the first tuple for the id is considered; with y:[A,B] above, y always yields A.
        /// </summary>
        private AdsBannerRuleInfoTuple GetFirstSatisfied(string id)
        {
            List<AdsBannerRuleInfoTuple> list;
            if (_dataDic.TryGetValue(id, out list))
            {
                return (list != null && list.Count > 0) ? list[0] : null ;
            }
            return null;
        }

        /// <summary>
        /// The cooldown is kept per selected id, not per tuple, and a CooldownHours of zero
        /// disables it.
        /// </summary>
        private bool ShouldShowAdsBanner(string id, AdsBannerRuleInfoTuple satisfiedItem)
        {
            if (satisfiedItem.Info.CooldownHours == 0)
            {
                return true;
            }

            var shouldShow = false;

            // Example: last shown at 10:00 with CooldownHours 1.5 gives a cooldown end of 11:30,
            // and the ad shows again from 11:30 on. An id never shown passes at once.
            if (_lastShowedDates.ContainsKey(id))
            {
                var lastDate = _lastShowedDates[id];
                var cooldownEndDate = lastDate.AddHours(satisfiedItem.Info.CooldownHours);
                if (System.DateTime.Compare(System.DateTime.Now, cooldownEndDate) >= 0)
                {
                    shouldShow = true;
                }
            }
            else
            {
                shouldShow = true;
            }

            return shouldShow;
        }

        private void UpdateData(AdsBannerRuleInfoTuple info)
        {
            Title = info.Info.Title;
            Description = info.Info.Description;
            ImageUrl = info.Info.ImgUrl;
            RefUrl = info.Info.Url;
            // Expiry is always thirty days from acceptance, whatever the tuple says.
            ExpDate = System.DateTime.Now.AddDays(30);
        }
    }
}
