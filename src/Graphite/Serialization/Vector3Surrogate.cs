/*
 * Writes a Vector3 as float entries x, y and z, and on load builds a new Vector3 from them.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Graphite.Serialization
{
    public class Vector3Surrogate : ISerializationSurrogate
    {
        public void GetObjectData(object aObject, SerializationInfo aInfo, StreamingContext aContext)
        {
            Vector3 v = (Vector3)aObject;
            aInfo.AddValue("x", v.x);
            aInfo.AddValue("y", v.y);
            aInfo.AddValue("z", v.z);
        }

        public object SetObjectData(object aObject, SerializationInfo aInfo, StreamingContext aContext, ISurrogateSelector aSelector)
        {
            // All three names must match those written above, or GetSingle throws.
            return new Vector3(aInfo.GetSingle("x"), aInfo.GetSingle("y"), aInfo.GetSingle("z"));
        }
    }
}
