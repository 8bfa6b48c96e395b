/*
 * Writes a Color as four float entries named r, g, b and a, and on load builds a new Color from
 * the same four names.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Graphite.Serialization
{
    public class ColorSurrogate : ISerializationSurrogate
    {
        public void GetObjectData(object aObject, SerializationInfo aInfo, StreamingContext aContext)
        {
            Color c = (Color)aObject;
            aInfo.AddValue("r", c.r);
            aInfo.AddValue("g", c.g);
            aInfo.AddValue("b", c.b);
            aInfo.AddValue("a", c.a);
        }

        public object SetObjectData(object aObject, SerializationInfo aInfo, StreamingContext aContext, ISurrogateSelector aSelector)
        {
            // The names must match the ones written above; a missing entry makes GetSingle throw,
            // and the passed aObject is ignored in favour of the new value.
            return new Color(aInfo.GetSingle("r"), aInfo.GetSingle("g"), aInfo.GetSingle("b"), aInfo.GetSingle("a"));
        }
    }
}
