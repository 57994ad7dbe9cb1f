/*
 * Strain name aliases and the text fragments used to compose news.
 */
using System.Collections.Generic;

namespace Banners.Model
{
    public class NewsBannerStaticData
    {
        public Dictionary<string, string> NewsAliases;
        public NewsTextsStaticData NewsTextsData;
    }
}
