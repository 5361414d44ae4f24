/*
 * Converts JSON text into HashObject graphs and back using Newtonsoft.Json. ToHashObject and
 * ToHashObjectArray deserialize, then ExpandValues checks each value's text against table strings
 * it starts with, ends with or contains. A match replaces the value with a nested HashObject
 * array, a nested HashObject, a string array or an empty HashObject, recursing through the two To
 * methods.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Updater.DORNEVIO
{
    public static class JsonStl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T FromJsonTo<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static HashObject[] ToHashObjectArray(string json)
        {
            // Each element is expanded in place and the same array is returned.
            var objs = FromJsonTo < HashObject[]>(json);
            foreach (HashObject obj  in objs)
            {
                ExpandValues(obj);
            }
            return objs;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static HashObject ToHashObject (string json)
        {
            var obj = FromJsonTo<HashObject>(json);
            // A null or empty object is returned without expansion.
            if(obj !=null && obj.Count > 0)
            {
                ExpandValues(obj);
            }
            return obj;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ExpandValues(HashObject obj)
        {
            if (obj == null)
            {
                return;
            }
            // Each value's ToString text picks its conversion; the checks run in order and the
            // first match wins.
            for (int i = 0; i < obj.Keys.Count; i++)
            {
                var key = obj.GetKey(i);
                object itemObject = obj.GetValue<object>(key);
                if (itemObject == null)
                {
                    obj[key] = null; continue;
                }
                string itemString = itemObject.ToString();
                // A JsonSerializationException from nested parsing leaves this value unchanged and
                // moves on to the next key.
                try
                {
                    // This test must come before the one at 69, because text with the same bounds
                    // but without the 1268 string is treated as a plain string array instead.
                    if (itemString.StartsWith(StringResources.Table.wWrsEXe9hG(1256))
                        &&itemString.EndsWith(StringResources.Table.wWrsEXe9hG(1262))
                        && itemString.Contains(StringResources.Table.wWrsEXe9hG(1268)))
                    {
                        obj[key] = ToHashObjectArray(itemString);
                        continue;
                    }
                    if (itemString.StartsWith(StringResources.Table.wWrsEXe9hG(1268))
                        && itemString.EndsWith(StringResources.Table.wWrsEXe9hG(1274))
                        && itemString.Contains(StringResources.Table.wWrsEXe9hG(952)))
                    {
                        obj[key] = ToHashObject(itemString);
                        continue;
                    }
                    if (itemString.StartsWith(StringResources.Table.wWrsEXe9hG(1256)) && itemString.EndsWith(StringResources.Table.wWrsEXe9hG(1262))){
                        try
                        {
                            // If the text does not parse as a string array, the raw text is kept.
                            obj[key] = FromJsonTo<string[]>(itemString);
                        }
                        catch
                        {
                            obj[key] = itemString;
                        }
                        continue;
                    }
                    if (itemString.Equals(StringResources.Table.wWrsEXe9hG(1280)))
                    {

                        obj[key] = new HashObject();
                        continue;
                    }
                }
                catch (JsonSerializationException)
                {
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToJson<T>(T item)
        {
            return JsonConvert.SerializeObject(item);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToJson(object item)
        {
            // Routes to the generic overload with T as object.
            return ToJson<object>(item);
        }
    }
}
