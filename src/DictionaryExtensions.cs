/*
 * Extension helpers for reading a dictionary entry with a fallback and for accumulating integer
 * counts per key.
 */
using System.Collections.Generic;

public static class DictionaryExtensions
{
    #region static methods

    // like in Ruby: key = time
    // time = dict[key, Time.now]
    public static TValue GetValueOrDefault<TKey,TValue>(this Dictionary<TKey,TValue> dictionary, TKey key, TValue defaultValue)
    {
        return (dictionary.ContainsKey(key)) ? dictionary[key] : defaultValue;
    }

    // like in Ruby: 
    // silenced_quests = dict[id_merc, 0]
    // silenced_quests += 1
    public static void SetOrIncrementValue<TKey>(this Dictionary<TKey, int> dictionary, TKey key, int nValue)
    {
        // A missing key is stored with nValue itself. An existing one has nValue added, so a
        // negative nValue decrements.
        if (dictionary.ContainsKey(key))
        {
            dictionary[key] += nValue;
        }
        else
        {
            dictionary.Add(key, nValue);
        }
    }

    #endregion
}
