using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Prime31;

namespace Mimenia.SDK
{
    public static class JSONHelper
    {
        public static TResult Get<TResult>(this JsonObject _obj, string _key, [Optional] TResult _default)
        {
            if (_obj == null || !_obj.ContainsKey(_key))
                return _default;

            return _obj[_key].Cast(_default);
        }

        public static void Get<TResult>(this JsonObject _obj, string _key, ref TResult _value)
        {
            if (_obj == null || !_obj.ContainsKey(_key))
                return;

            _value = _obj[_key].Cast(_value);
        }

        /// <summary>
        /// Returns value from JSON storage with specified key or create new value instead. Never returns null.
        /// </summary>
        /// <typeparam name="TResult">Value type. Must be reference and have default constructor</typeparam>
        /// <param name="_obj">Serialization</param>
        /// <param name="_key">Key of writed object</param>
        /// <returns>Singleton of TResult, newInstance otherwise</returns>
        [NotNull]
        public static TResult GetForced<TResult>(this JsonObject _obj, string _key) where TResult : new()
        {
            if (_obj == null || !_obj.ContainsKey(_key))
                return default(TResult) != null ? default(TResult) : new TResult();

            return _obj[_key].CastNew<TResult>();
        }
    }
}
