/*
 * Writes a Quaternion as its four raw components x, y, z and w, and on load builds a new
 * Quaternion from them.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Graphite.Serialization
{
    public class QuaternionSurrogate : ISerializationSurrogate
    {
        public void GetObjectData(object aObject, SerializationInfo aInfo, StreamingContext aContext)
        {
            Quaternion q = (Quaternion)aObject;
            aInfo.AddValue("x", q.x);
            aInfo.AddValue("y", q.y);
            aInfo.AddValue("z", q.z);
            aInfo.AddValue("w", q.w);
        }

        public object SetObjectData(object aObject, SerializationInfo aInfo, StreamingContext aContext, ISurrogateSelector aSelector)
        {
            // The components are restored as stored, with no normalisation, so the loaded value
            // equals the saved one exactly.
            return new Quaternion(aInfo.GetSingle("x"), aInfo.GetSingle("y"), aInfo.GetSingle("z"), aInfo.GetSingle("w"));
        }
    }
}
