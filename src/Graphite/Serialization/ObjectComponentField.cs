using System;

namespace Graphite.Serialization
{
    /// <summary>
    /// One saved field of a component: the field name and its value.
    /// </summary>
    [Serializable]
    public class ObjectComponentField
    {
        private string key;
        private object value;

        public ObjectComponentField(string aKey, object aValue)
        {
            key = aKey;
            value = aValue;
        }

        public string Key { get { return key; } }
        public object Value { get { return value; } }
    }
}
