/*
 * Persistable item entity with a name, an assignment, buffs, an icon, an optional outfit config
 * and a lifetime countdown. CollectData and OnDataReceived convert the item to and from a
 * string-keyed dictionary, while Write and Read store only the start time of use. Read depends on
 * StartTimeToLive, which only OnDataReceived sets, so data must be received before Read runs.
 * StartUse, ContinueUse and the timer handlers count the remaining seconds down in TimeToLive and
 * raise EndedUse at the end, and Create builds an entity from a data file path.
 */
using System;
using System.Collections.Generic;
using DataLayer;
using GameConstants;
using UnityEngine;
using Object = UnityEngine.Object;

namespace InventorySystem.Models
{
    [Obsolete]
    public class GeneralItem: DataEntity<GeneralItem>, IDataOwner, IStateSerializableComponent
    {
        private string _iconPath;
        private bool _using;
        private DateTime _startTime;
        private DateTime _endime;
        /// <summary>
        /// Replaced by a fresh, resubscribed timer on each StartUse.
        /// </summary>
        private GameTimer _gameTimer;
        private Sprite _outfitItemSprite;

        public GeneralItem()
        {
            _gameTimer = new GameTimer();
            _gameTimer.OnTimerEndedEvent += Timer_OnTimerEndedEvent;
            _gameTimer.OnTimeChangedEvent += Timer_OnTimeChangedEvent;
            TimeToLive = new FloatProperty();
            Buffs = new Dictionary<BuffTypes, float>();
        }

        public event Action<GeneralItem> EndedUse;

        public ItemAssignment Assignment { get; private set; }
        public Dictionary<BuffTypes, float> Buffs { get; private set; }
        /// <summary>
        /// Remaining lifetime in seconds; StartTimeToLive keeps the full lifetime it counts down
        /// from.
        /// </summary>
        public FloatProperty TimeToLive { get; private set; }
        public float StartTimeToLive { get; private set; }
        public bool Usable { get; private set; }
        public Sprite Icon { get; private set; }

        public void StartUse()
        {
            // Runs only for items with a positive saved lifetime that are not already in use.
            if (Usable && !_using)
            {
                _gameTimer = new GameTimer();
                _gameTimer.OnTimerEndedEvent += Timer_OnTimerEndedEvent;
                _gameTimer.OnTimeChangedEvent += Timer_OnTimeChangedEvent;
                _startTime = DateTime.Now;
                _endime = _startTime.AddSeconds(StartTimeToLive);
                _using = true;
                var timeInterval = GameTimer.GetRemainingTime(_startTime, StartTimeToLive);
                _gameTimer.Start(timeInterval);
            }
        }
        
        public void ContinueUse()
        {
            if (Usable && _using)
            {
                var timeInterval = GameTimer.GetRemainingTime(_startTime, StartTimeToLive);
                // When the lifetime has already passed, the countdown is zeroed and use ends at
                // once; otherwise the timer restarts for the time left.
                if (timeInterval.TotalMilliseconds < 0)
                {
                    TimeToLive.Set(0f);
                    _gameTimer.Stop();
                    if (EndedUse != null) EndedUse(this);
                }
                else
                {
                    _gameTimer.Stop();
                    _gameTimer.Start(timeInterval);
                }
            }
        }

        private void Timer_OnTimeChangedEvent(float time)
        {
            // Remaining seconds are measured against the stored end time, for example 15 for a
            // tick 45 seconds into a 60 second lifetime; values at or below zero are left to the
            // ended handler.
            var timeInterval = _endime - DateTime.Now;
            if (timeInterval.TotalSeconds > 0)
            {
                TimeToLive.Set((float) timeInterval.TotalSeconds);
            }
        }

        private void Timer_OnTimerEndedEvent()
        {
            TimeToLive.Set(0f);
            _gameTimer.Stop();
            if (EndedUse != null) EndedUse(this);
        }

        // IStateSerializableComponent

        public DataLayer.RawData CollectData()
        {
            // Buff values and ttl are written with ToString and read back with float.Parse, both
            // under the current culture.
            var data = new Dictionary<string, object>();

            data["name"] = Name;

            data["assignment"] = Assignment.Code;
            foreach (var buff in Buffs)
            {
                // Each buff is stored under its enum name.
                data[buff.Key.ToString()] = buff.Value.ToString();
            }

            // The starting lifetime is saved, and on load it becomes StartTimeToLive, so a reloaded
            // item counts down from its saved start time.
            data["ttl"] = StartTimeToLive.ToString();
            data["iconPath"] = _iconPath;

            // The outfit key is written only when a config is set, and OnDataReceived treats it as
            // optional.
            if (!string.IsNullOrEmpty(OutfitItemConfig))
            {
                data["outfitDataConfig"] = OutfitItemConfig;
            }
            
            // ObjectId is the item name, the same value stored under "name".
            return new RawData
            {
                OriginData = data,
                ObjectId = Name,
                CreateAt = DateTime.Now
            };
        }

        public void OnDataReceived(RawData data)
        {
            var originData = data.OriginData;
            if (originData.ContainsKey("name"))
            {
                Name = (string) originData["name"];
            }

            if (originData.ContainsKey("assignment"))
            {
                // Two assignment formats are accepted. If a building or human assignment key is
                // present, "assignment" is an enum name and is parsed with the other two, each
                // defaulting to Undefined when absent; otherwise "assignment" holds an int array
                // passed straight to ItemAssignment.
                if (originData.ContainsKey("buildingAssignment") || originData.ContainsKey("humanAssignment"))
                {
                    var assignment = (Items.Assignment) Enum.Parse(typeof(Items.Assignment), (string) originData["assignment"]);
                    var humanAssignment = (Items.HumanAssignment) (originData.ContainsKey("humanAssignment")
                        ? Enum.Parse(typeof(Items.HumanAssignment), (string) originData["humanAssignment"])
                        : Items.HumanAssignment.Undefined);
                    var buildingAssignment = (Items.BuildingAssignment) (originData.ContainsKey("buildingAssignment")
                        ? Enum.Parse(typeof(Items.BuildingAssignment), (string) originData["buildingAssignment"])
                        : Items.BuildingAssignment.Undefined);

                    Assignment = new ItemAssignment(assignment, buildingAssignment, humanAssignment);
                }
                else
                {
                    var value = ((int[]) originData["assignment"]);
                    Assignment = new ItemAssignment(value);
                }
            }

            object outfitConfig;
            if (originData.TryGetValue("outfitDataConfig", out outfitConfig))
            {
                OutfitItemConfig = (string)outfitConfig;
                // Resets the held outfit sprite whenever a config is received.
                _outfitItemSprite = null;
            }
            
            if (originData.ContainsKey("ttl"))
            {
                // A ttl of 0 or less makes the item unusable; the parsed value also becomes the
                // full lifetime in StartTimeToLive.
                TimeToLive.Set(float.Parse((string) originData["ttl"]));
                Usable = TimeToLive.Value > 0;
                StartTimeToLive = TimeToLive.Value;
            }

            if (originData.ContainsKey("iconPath"))
            {
                _iconPath = (string) originData["iconPath"];
                // Resources.Load returns null when no sprite exists at that path, which leaves
                // Icon null.
                Icon = Resources.Load<Sprite>(_iconPath);
            }

            // Only these four buff types are read back, each looked up by its enum name.
            if (originData.ContainsKey(BuffTypes.Item_AddCharisma.ToString()))
            {
                Buffs[BuffTypes.Item_AddCharisma] = float.Parse((string) originData[BuffTypes.Item_AddCharisma.ToString()]);
            }

            if (originData.ContainsKey(BuffTypes.Item_AddIntelligence.ToString()))
            {
                Buffs[BuffTypes.Item_AddIntelligence] = float.Parse((string) originData[BuffTypes.Item_AddIntelligence.ToString()]);
            }

            if (originData.ContainsKey(BuffTypes.Item_GrowSpeedBuff.ToString()))
            {
                Buffs[BuffTypes.Item_GrowSpeedBuff] = float.Parse((string) originData[BuffTypes.Item_GrowSpeedBuff.ToString()]);
            }

            if (originData.ContainsKey(BuffTypes.Item_SaleBonus.ToString()))
            {
                Buffs[BuffTypes.Item_SaleBonus] = float.Parse((string) originData[BuffTypes.Item_SaleBonus.ToString()]);
            }
        }

        public string GetComponentName()
        {
            return "GeneralItem";
        }

        public void Read(Dictionary<string, object> data)
        {
            // A start time of DateTime.MinValue means the item was never started; any other value
            // resumes the countdown through ContinueUse. DateTime.Parse uses the current culture,
            // like the ToString in Write.
            _startTime = DateTime.Parse((string) data["startTime"]);
            _using = _startTime != DateTime.MinValue;
            _endime = _startTime.AddSeconds(StartTimeToLive);
            ContinueUse();
        }

        public void Write(Dictionary<string, object> data)
        {
            data["startTime"] = _startTime.ToString();
        }

        // DataEntity

        protected override string GetDataPath()
        {
            // Entity data lives in a UserData folder under Unity's persistent data path.
            var path = System.IO.Path.Combine(Application.persistentDataPath, "UserData");
            return path;
        }

        protected override IDataOwner GetDataOwner()
        {
            return this;
        }
        
        public static GeneralItem Create(string itemEntityDataFilePath)
        {
            // For a path such as items/hat.json, the entity is named hat and initialised from the
            // items folder.
            var name = System.IO.Path.GetFileNameWithoutExtension(itemEntityDataFilePath);
            var entity = new GeneralItem();
            entity.Name = name;
            entity.InitInstance(System.IO.Path.GetDirectoryName(itemEntityDataFilePath));
            return entity;
        }
        
        public string OutfitItemConfig { get; private set; }
        public Sprite OutfitItemSprite { get { return _outfitItemSprite; } }
    }
}
