using GameConstants;

namespace PlantsModels
{
    /// <summary>
    /// Static description of a strain, as loaded from plant static data. GrowTime is in seconds.
    /// </summary>
    public class PlantStrainType
    {
        public string StrainName;
        public string SubTitle;
        public Rarity Rarity;
        public int Strength;
        public int GrowTime;
        public int Successful;
        public CureEffects Effect;
        public int SeedPrice;
        public float ProductBasePrice;
        public int UnlockLevel;
        public int PatternId;
        public int PrimaryColorId;
        public int SecondaryColorId;
        public int BudId;
        public int JarFillMainColorId;
        public int JarFillTopColor1Id;
        public int JarFillTopColor2Id;
        public int JarFillTopColor3Id;
    }
}
