/*
 * Text fragments for news messages. EffectPath and PeriodPath are format strings filled with the
 * raise/drop and day/week texts, and StartPaths and EndPaths are paired by one random index.
 */
using System.Collections.Generic;

namespace Banners.Model
{
    public class NewsTextsStaticData
    {
        public string EffectPath;
        public string RaiseText;
        public string DropText;
        public string PeriodPath;
        public string WeekText;
        public string DayText;
        public List<string> StartPaths;
        public List<string> EndPaths;
        public string NewStrainStartText;
        public string NewStrainEffectText;
        public string NewStrainPeriodText;
        public string NewStrainEndText;
    }
}
