using System;
using System.Collections.Generic;

namespace Graphite.Serialization
{
    /// <summary>
    /// One save file: its name and the packed state of every identified object.
    /// </summary>
    [Serializable]
    public class SaveGame
    {
        private string name;
        public List<SceneObject> sceneObjects = new List<SceneObject>();

        public SaveGame(string aName)
        {
            name = aName;
        }

        public string Name
        {
            get { return name; }
        }
    }
}
