using System.Collections.Generic;
using Core.Data;
using Core.Serialization;
using UnityEngine;
using static GameConstants.BuildingConstants;

namespace Content.Building
{
    /// <summary>
    /// Static description of one building of the city (read from the city static data): what it
    /// is, where it stands, what it costs, from which level it can be bought and the behaviour
    /// state a new building starts with.
    /// </summary>
    public class BuildingType
    {
        public string Id;
        public GameConstants.BuildingConstants.BuildingType Type;
        public BuildingSize Size;
        public BuildingZone Zone;
        public int Price;
        public int UnlockLevel;
        public bool CanBeBought;
        public bool IsBoughtByDefault;
        public string DisplayName;
        public string Corporation;
        public string IconKey;
        public BuildingBehaviourState BehaviourDefaultState;
        public AudioSettings audioSettings;

        [SerializeIgnore]
        private Sprite _icon;

        [SerializeIgnore]
        public Sprite Icon
        {
            get
            {
                if (_icon == null && !string.IsNullOrEmpty(IconKey))
                    _icon = MonoSingleton<AppResources>.Instance.ResourceManager.Evaluate<Sprite>(IconKey);

                return _icon;
            }
        }

        /// <summary>
        /// Audio keys: the first of each list is played.
        /// </summary>
        public class AudioSettings
        {
            public List<string> OnSelect = new List<string>();
            public List<string> InsideMusicKeys = new List<string>();
            public List<string> InsideNoiseKeys = new List<string>();
        }
    }
}
