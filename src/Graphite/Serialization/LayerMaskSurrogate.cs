/*
 * Saves a LayerMask as its single int bit field under "value" and restores it by setting that
 * field on a fresh mask.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Graphite.Serialization
{
    public class LayerMaskSurrogate : ISerializationSurrogate
    {
        public void GetObjectData(object aObject, SerializationInfo aInfo, StreamingContext aContext)
        {
            aInfo.AddValue("value", ((LayerMask)aObject).value);
        }

        public object SetObjectData(object aObject, SerializationInfo aInfo, StreamingContext aContext, ISurrogateSelector aSelector)
        {
            // A new mask starts at 0, so assigning value sets every layer bit at once.
            LayerMask mask = new LayerMask();
            mask.value = aInfo.GetInt32("value");
            return mask;
        }
    }
}
