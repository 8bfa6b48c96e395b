/*
 * A serializable snapshot of one ObjectIdentifier's transform, taken when the object is built. Its
 * components list starts empty, and the constructor does not fill it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Graphite.Serialization
{
    /// <summary>
    /// The saved state of one identified object: its ID, local transform and packed components.
    /// </summary>
    [Serializable]
    public class SceneObject
    {
        private string id;
        private Vector3 position;
        private Vector3 localScale;
        private Quaternion rotation;
        private List<ObjectComponent> components = new List<ObjectComponent>();

        /// <summary>
        /// aIdentifier must be non-null, since its transform and ID are read directly.
        /// </summary>
        public SceneObject(ObjectIdentifier aIdentifier)
        {
            Transform transform = aIdentifier.transform;
            id = aIdentifier.ID;
            // Position and scale are taken in local space.
            position = transform.localPosition;
            localScale = transform.localScale;
            // Rotation is taken in world space, not the local rotation.
            rotation = transform.rotation;
        }

        public string ID { get { return id; } }
        public Vector3 Position { get { return position; } }
        public Vector3 LocalScale { get { return localScale; } }
        public Quaternion Rotation { get { return rotation; } }
        /// <summary>
        /// The getter returns the live list, so callers add components to it in place.
        /// </summary>
        public List<ObjectComponent> Components { get { return components; } }
    }
}
