/*
 * Writes a Vector2 as float entries x and y, and on load builds a new Vector2 from them.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Graphite.Serialization
{
    public class Vector2Surrogate : ISerializationSurrogate
    {
        public void GetObjectData(object aObject, SerializationInfo aInfo, StreamingContext aContext)
        {
            Vector2 v = (Vector2)aObject;
            aInfo.AddValue("x", v.x);
            aInfo.AddValue("y", v.y);
        }

        public object SetObjectData(object aObject, SerializationInfo aInfo, StreamingContext aContext, ISurrogateSelector aSelector)
        {
            // Both names must match those written above, or GetSingle throws.
            return new Vector2(aInfo.GetSingle("x"), aInfo.GetSingle("y"));
        }
    }
}
