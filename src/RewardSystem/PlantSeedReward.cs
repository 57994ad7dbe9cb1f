/*
 * Gives Count seeds of one strain. Apply resolves the planting controller when it is called and
 * adds Count seeds of Strain.
 */
using Core.Serialization;
using DependecyInjection;
using PlantsModels;

namespace RewardSystem
{
    /// <summary>
    /// Saved by strain name; the strain is looked up in the planting controller on first use.
    /// </summary>
    public class PlantSeedReward : CountableReward
    {
        [SerializeProperty("StrainName")]
        private string _strainName;

        private PlantStrain _strain;

        private PlantSeedReward() : base(0) { }

        public PlantSeedReward(PlantStrain strain, int count) : base(count)
        {
            _strain = strain;
            // A null strain leaves the name null, so Strain stays null and Apply passes null to
            // AddSeed.
            _strainName = strain == null ? null : strain.StrainName;
        }

        public PlantStrain Strain
        {
            get
            {
                // The lookup runs again on every read until it yields a strain.
                if (_strain == null && !string.IsNullOrEmpty(_strainName))
                    _strain = DependencyResolver<IPlantingController>.Resolve().GetStrain(_strainName);
                return _strain;
            }
        }

        public override void Apply()
        {
            DependencyResolver<IPlantingController>.Resolve().AddSeed(Strain, Count);
        }
    }
}
