using System.Collections.Generic;
using Core.Data;

namespace Core.Localization
{
    /// <summary>
    /// Localized strings by term, read from the "localization" resource (a JSON object of term to
    /// text). Without that resource it holds nothing, so every lookup falls through to the other
    /// contexts.
    /// </summary>
    public class LocalizationContext : DynamicContext
    {
        private const string kResourceKey = "localization";

        public LocalizationContext()
        {
            var json = AppResources.Exists ? AppResources.Instance.ResourceManager.Evaluate<string>(kResourceKey) : null;
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            var terms = Serialization.Serialization.Serializer.DeSerializeFromString<Dictionary<string, string>>(json);
            foreach (var term in terms)
            {
                Set(term.Key, term.Value);
            }
        }
    }
}
