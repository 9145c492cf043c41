/*
 * Converts between a NameValueElement configuration collection and a string dictionary, in either
 * direction, keyed by each element's Name.
 */
using System.Collections.Generic;

namespace Nornenia.Config
{
    public static class ConfigurationElementCollectionNameValueElementExtension
    {
        public static IDictionary<string, string> CopyToDictionary(this ConfigurationElementCollection<NameValueElement> configCollection)
        {
            var res = new Dictionary<string, string>();

            for (int i = 0; i < configCollection.Count; i++)
            {
                var el = configCollection[i];
                // Indexer assignment lets a later element overwrite an earlier one with the same
                // Name, so the dictionary keeps the last value seen.
                res[el.Name] = el.Value;
            }

            return res;
        }

        public static void CopyFromDictionary(this ConfigurationElementCollection<NameValueElement> configCollection, Dictionary<string, string> dict)
        {
            foreach (var kv in dict)
            {
                configCollection.Add(new NameValueElement(kv.Key, kv.Value));
            }
        }
    }
}
