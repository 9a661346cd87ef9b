/*
 * Holds named, untyped values passed to a dialog, stored in a dictionary keyed by name. Add and
 * the indexer setter overwrite an existing name instead of failing on duplicates. Get throws
 * KeyNotFoundException for an unknown name, while TryGet returns default or false.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace miteRen.Common.UI.Services.Dialog.Model
{
    public class SDialogParameters
        : IEnumerable<KeyValuePair<string, object>>
    {
        internal Dictionary<string, object> _parameters;

        public SDialogParameters()
        {
            _parameters = new Dictionary<string, object>();
        }

        public void Add(string parameterName, object value)
        {
            _parameters[parameterName] = value;
        }

        public T Get<T>(string parameterName)
        {
            if (_parameters.TryGetValue(parameterName, out var value))
            {
                // The cast does not convert, so a stored int read as long throws
                // InvalidCastException.
                return (T)value;
            }

            throw new KeyNotFoundException($"{parameterName} does not exist in Dialog parameters");
        }

        public T TryGet<T>(string parameterName)
        {
            if (_parameters.TryGetValue(parameterName, out var value))
            {
                return (T)value;
            }
            return default(T);
        }

        public bool TryGet(string parameterName, Type targetType, out object value)
        {
            if (_parameters.TryGetValue(parameterName, out var raw))
            {
                if (raw == null)
                {
                    value = null;
                    // A stored null counts as found only if the target type can hold null:
                    // reference types and Nullable<T> give true, and plain value types such as int
                    // give false.
                    return !targetType.IsValueType || Nullable.GetUnderlyingType(targetType) != null;
                }
                // For int? the underlying int is used, so a stored string "5" converts through
                // Convert.ChangeType to 5. A value that cannot be converted lands in the catch and
                // returns false.
                var underlying = Nullable.GetUnderlyingType(targetType) ?? targetType;
                if (underlying.IsInstanceOfType(raw))
                {
                    value = raw;
                    return true;
                }
                try
                {
                    value = Convert.ChangeType(raw, underlying);
                    return true;
                }
                catch
                {
                    value = null;
                    return false;
                }
            }
            value = null;
            return false;
        }

        public int Count => _parameters.Count;

        public object this[string parameterName]
        {
            // Reading goes through Get<object>, so a missing name throws instead of returning
            // null.
            get => this.Get<object>(parameterName);
            set => _parameters[parameterName] = value;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _parameters.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _parameters.GetEnumerator();
    }
}
