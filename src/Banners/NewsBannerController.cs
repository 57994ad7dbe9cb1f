/*
 * Builds the market news banner: a per-strain list of current market shares and one headline about
 * the strain whose share changed most. Content is rebuilt from the market demands journal in two
 * cases. At construction it uses the saved update type and text variant. On each market update it
 * picks a new random variant. The headline is assembled from configured fragments, with the strain
 * name and share colored green for a rise and red for a drop, and GetState saves what is needed to
 * rebuild it.
 */
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using System;
using Banners.Model;
using UnityEngine;
using Core;

namespace Banners
{
    public class NewsBannerController : BaseBannerController
    {
        /// <summary>
        /// Rebuilt on every content update. It holds one entry per journal strain that still has a
        /// market demand, with its current share and display alias.
        /// </summary>
        public readonly List<Entry> DemandList = new List<Entry>();

        private readonly IntProperty _newsCount = new IntProperty();
        private readonly Dictionary<string, string> _aliases;
        private NewsTextsStaticData _newsTextsData;

        public NewsBannerController(NewsBannerState state, NewsBannerStaticData data)
        {
            // A null state leaves every restored value at its default.
            if (state != null)
            {
                LastGeneratedTextID = state.LastGeneratedTextID;
                LastUpdateType = state.LastUpdateType;
                LastUnlockedStrainLevel = state.LastUnlockedStrainLevel;
                _newsCount.Set(state.UnreadedStrainsNewsCount, false);
            }
            
            _newsTextsData = data.NewsTextsData;
            _aliases = data.NewsAliases;

            // Passing false keeps the restored LastGeneratedTextID instead of drawing a new one.
            // It also makes a NewStrainUnlocked rebuild check the saved LastUnlockedStrainLevel.
            UpdateContent(LastUpdateType, false);
        }

        /// <summary>
        /// Keeps its previous value when no journal entry qualifies, and stays null until a first
        /// headline is built.
        /// </summary>
        public string Message { get; private set; }

        public IReadOnlyProperty<int> NewsCount
        {
            get { return _newsCount; }
        }

        /// <summary>
        /// BannersController sets this to true for market-driven shows and false for the manual
        /// toggle; this class only stores it.
        /// </summary>
        public bool IsAutoHideEnabled { get; set; }
        
        public int LastGeneratedTextID { get; private set; }

        public int LastUnlockedStrainLevel { get; private set; }

        public MarketDemandUpdateType LastUpdateType { get; private set; }

        private static readonly Color PositiveColor = Color.green;
        private static readonly Color NegativeColor = Color.red;

        public event Action OnNewsBannerHided;

        public NewsBannerState GetState()
        {
            return new NewsBannerState
            {
                UnreadedStrainsNewsCount = _newsCount.Value,
                LastGeneratedTextID = LastGeneratedTextID,
                LastUpdateType = LastUpdateType,
                LastUnlockedStrainLevel = LastUnlockedStrainLevel
            };
        }

        public void OnMarketDemandsUpdated(MarketDemandUpdateType updateType)
        {
            // None leaves the stored update type and the content unchanged.
            if(updateType == MarketDemandUpdateType.None)
            {
                return;
            }
            // Stored before rebuilding so that GetState saves it and a restart can rebuild the
            // same kind of headline.
            LastUpdateType = updateType;
            UpdateContent(LastUpdateType, true);
        }

        /// <summary>
        /// The base class calls this after ShownChanged(false) and before the queued hide
        /// callbacks.
        /// </summary>
        public override void OnHided()
        {
            if (OnNewsBannerHided != null)
            {
                OnNewsBannerHided();
            }
        }

        private void UpdateContent(MarketDemandUpdateType updateType, bool shouldGenerateNewText = true)
        {
            var journal = Game.Controller.MarketDemandsJournal;
            IEnumerable<Journaling.MarketDemandEntry> mdes = journal.GetAverageMarketShare();
            // Cleared and refilled in place, so anyone holding this list sees the new entries.
            DemandList.Clear();
            DemandList.AddRange(CreateEntryList(mdes));

            bool isNewStrainUnlocked = updateType == MarketDemandUpdateType.NewStrainUnlocked;
            int levelNeededToCheck;
            if (!shouldGenerateNewText && isNewStrainUnlocked)
            {
                // При переходе на следующий левел по глобальному таймеру - используем сохранённый левел в журнале.
                levelNeededToCheck = LastUnlockedStrainLevel;
            }
            else
            {
                levelNeededToCheck = Game.Controller.User.Experience.CurrentLevel.Value;
            }
            // With the unlock check, only strains unlocked at exactly that level compete; for
            // example, level 5 picks among strains with UnlockLevel 5.
            var satisfiedMDE = GetMaxDemand(mdes, isNewStrainUnlocked, levelNeededToCheck);
            if (satisfiedMDE != null)
            {
                Message = GetNewsMessageText(satisfiedMDE, updateType, shouldGenerateNewText);
            }
        }

        private List<Entry> CreateEntryList(IEnumerable<Journaling.MarketDemandEntry> mdes)
        {
            var res = new List<Entry>();
            foreach (var mde in mdes)
            {
                // Each journal strain is matched to the user's market demand by name, and strains
                // without one are left out.
                var demand = Game.Controller.User.Demands.MarketDemands.Find(d => d.Strain.StrainName == mde.Strain);
                if (demand == null)
                {
                    continue;
                }
                // Up follows the delta truncated to an int. 2.4 gives true and -1.2 gives false,
                // but any delta between -1 and 1, such as -0.7, truncates to 0 and keeps true.
                bool shouldRaise = true;
                if ((int)mde.MarketShareDelta > 0)
                {
                    shouldRaise = true;
                }
                else if ((int)mde.MarketShareDelta < 0)
                {
                    shouldRaise = false;
                }
                // Value comes from the live demand, not from the journal entry.
                res.Add(new Entry { Value = demand.MarketShare.Value, Alias = ConvertName(mde.Strain), StrainName = mde.Strain, Up = shouldRaise });
            }

            return res;
        }

        /// <summary>
        /// Without an alias table, or for a name missing from it, the original strain name is used.
        /// </summary>
        private string ConvertName(string original)
        {
            if (_aliases == null)
                return original;

            string res;
            return (_aliases.TryGetValue(original, out res)) ? res : original;
        }

        /// <summary>
        /// Returns the entry with the largest absolute delta among strains that have a market
        /// demand, and ties keep the earlier entry. With
        /// the unlock check, only strains whose UnlockLevel equals needStrainLevel qualify. Returns
        /// null when none qualify.
        /// </summary>
        private Journaling.MarketDemandEntry GetMaxDemand(IEnumerable<Journaling.MarketDemandEntry> demandList, bool checkStrainUnlockLevel = false, int needStrainLevel = 0 )
        {
            if (demandList == null)
            {
                return null;
            }

            Journaling.MarketDemandEntry maxEntry = null;
            foreach (var mde in demandList)
            {
                if (Game.Controller.User.Demands.MarketDemands.Find(d => d.Strain.StrainName == mde.Strain) == null)
                {
                    continue;
                }
                if (checkStrainUnlockLevel)
                {
                    PlantsModels.PlantStrain strainInfo = Game.Controller.User.Planting.GetStrain(mde.Strain);
                    if (strainInfo.UnlockLevel != needStrainLevel)
                    {
                        continue;
                    }
                    // Recorded for each entry that passes the check, so the saved state can
                    // restore the level for a NewStrainUnlocked rebuild.
                    LastUnlockedStrainLevel = needStrainLevel;
                }

                if (maxEntry == null)
                {
                    maxEntry = mde;
                }
                else if (Mathf.Abs(mde.MarketShareDelta) > Mathf.Abs(maxEntry.MarketShareDelta))
                {
                    maxEntry = mde;
                }
            }
            return maxEntry;
        }

        private string GetNewsMessageText(Journaling.MarketDemandEntry demand, MarketDemandUpdateType updateType, bool shouldGenerateNewText = true)
        {
            if (shouldGenerateNewText)
            {
                int textCount = _newsTextsData.StartPaths.Count;
                // Range with int bounds excludes the maximum, so the index runs from 0 to
                // StartPaths.Count-1. EndPaths is read with the same index and needs at least as
                // many entries.
                LastGeneratedTextID = UnityEngine.Random.Range(0, textCount);
            }

            // A zero delta counts as a rise and gets the positive color.
            var isRaised = demand.MarketShareDelta >= 0;
            Color color = isRaised ? PositiveColor : NegativeColor;
            string start = GetStartPathText(updateType);
            string end = GetEndPathText(updateType);
            string strainName = GetColoredRichText(demand.Strain, color);
            // This finds a demand because GetMaxDemand returns only strains that have one.
            var strainDemand = Game.Controller.User.Demands.MarketDemands.Find(d => d.Strain.StrainName == demand.Strain);
            string marketShare = GetColoredRichText(strainDemand.MarketShare.Value.ToString() + "%", color);
            string effect = GetEffectPathText(updateType, isRaised);
            string period = GetPeriodPathText(updateType);
            // The result is the start text, the colored strain name, the effect, the colored share
            // with %, the period, a full stop, and then the end text.
            string text =
                start + " " + strainName + " " + effect + " " +
                marketShare + " " + period + ". " + end;
            return text;
        }

        /// <summary>
        /// A strain unlock uses fixed fragments for all four parts, while other types use the
        /// variant chosen by LastGeneratedTextID.
        /// </summary>
        private string GetStartPathText(MarketDemandUpdateType updateType)
        {
            if (updateType == MarketDemandUpdateType.NewStrainUnlocked)
            {
                return _newsTextsData.NewStrainStartText;
            }

            return _newsTextsData.StartPaths[LastGeneratedTextID];
        }

        private string GetEndPathText(MarketDemandUpdateType updateType)
        {
            if (updateType == MarketDemandUpdateType.NewStrainUnlocked)
            {
                return _newsTextsData.NewStrainEndText;
            }

            return _newsTextsData.EndPaths[LastGeneratedTextID];
        }

        private string GetEffectPathText(MarketDemandUpdateType updateType, bool isEffectRaise)
        {
            if (updateType == MarketDemandUpdateType.NewStrainUnlocked)
            {
                return _newsTextsData.NewStrainEffectText;
            }

            string effectPath = _newsTextsData.EffectPath;
            string effectText = isEffectRaise ? _newsTextsData.RaiseText : _newsTextsData.DropText;

            // EffectPath is a format string whose {0} receives RaiseText or DropText.
            return string.Format(effectPath, effectText);
        }

        private string GetPeriodPathText(MarketDemandUpdateType updateType)
        {
            if (updateType == MarketDemandUpdateType.NewStrainUnlocked)
            {
                return _newsTextsData.NewStrainPeriodText;
            }

            string periodPath = _newsTextsData.PeriodPath;
            string periodText = string.Empty;
            // Only Daily and Weekly have a period word; any other type fills {0} with an empty
            // string.
            switch (updateType)
            {
                case MarketDemandUpdateType.Daily:
                    periodText = _newsTextsData.DayText;
                    break;
                case MarketDemandUpdateType.Weekly:
                    periodText = _newsTextsData.WeekText;
                    break;
            }

            return string.Format(periodPath, periodText);
        }

        /// <summary>
        /// Returns a delay in real seconds: the days in the period times OneDayInRealTimeSeconds.
        /// With 600 seconds per day and seven days per week, Weekly gives 4200, Daily 600 and other
        /// types 0.
        /// </summary>
        private int GetPeriod(MarketDemandUpdateType updateType)
        {
            int daysCount;
            switch (updateType)
            {
                case MarketDemandUpdateType.Daily:
                    daysCount = 1;
                    break;
                case MarketDemandUpdateType.Weekly:
                case MarketDemandUpdateType.NewStrainUnlocked:
                    daysCount = Game.Controller.StaticData.GameTime.DaysInWeek;
                    break;
                default:
                    daysCount = 0;
                    break;
            }
            int delayTime = Game.Controller.StaticData.GameTime.OneDayInRealTimeSeconds * daysCount;
            return delayTime;
        }

        private string GetColoredRichText(string text, Color color)
        {
            // The color travels in PlaceholderParams, and RichTextConverter turns it into rich
            // text.
            var ph = new PlaceholderParams()
            {
                OverrideText = text,
                TextColor = color
            };
            return RichTextConverter.ConvertToRichText(ph);
        }

        /// <summary>
        /// Row of DemandList; Up is a nullable bool, but CreateEntryList always sets it.
        /// </summary>
        public class Entry
        {
            public string StrainName;
            public string Alias;
            public int Value;
            public bool? Up;
        }
    }
}
