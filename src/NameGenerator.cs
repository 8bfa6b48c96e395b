using System;
using System.Collections.Generic;
using UnityEngine;

// A simple script that, when attached to a GameObject, will pull a random name from the .txt files that
//  are also imported into Unity (the example in Unity editor: "Female Names")
// To function properly each contained .txt must only have one name listed per line.
public class NameGenerator : MonoBehaviour
{


    [SerializeField]
    private string femaleNamesPath;

    [SerializeField]
    private string maleNamesPath;

    [SerializeField]
    private string unisexNamesPath;

    [SerializeField]
    private string robotNamesPath;

    private Dictionary<int, string[]> allNames;
    private HashSet<string> usedNames;
    private bool initialized;

    public void InitializeNamesList()
    {
        if (!this.initialized)
        {
            this.initialized = true;

            this.allNames = new Dictionary<int, string[]>();

            // The files are split on '\n' only, so a trailing newline gives an empty entry and
            // Windows line endings leave '\r' on each name.
            this.allNames.Add((int)Sex.female, (Resources.Load(this.femaleNamesPath) as TextAsset).text.Split('\n'));
            this.allNames.Add((int)Sex.male, (Resources.Load(this.maleNamesPath) as TextAsset).text.Split('\n'));
            this.allNames.Add((int)Sex.unisex, (Resources.Load(this.unisexNamesPath) as TextAsset).text.Split('\n'));
            this.allNames.Add((int)Sex.robot, (Resources.Load(this.robotNamesPath) as TextAsset).text.Split('\n'));

            this.usedNames = new HashSet<string>();
        }
    }

    /// <summary>
    /// aPlayerSex must be one of the Sex values added in InitializeNamesList, and that method must
    /// have run first.
    /// </summary>
    public string GetRandomName(int aPlayerSex)
    {
        string name = string.Empty;

        string[] nameArray = this.allNames[aPlayerSex];

        // Once every name of that sex is used, they are all free again; then it rerolls until an
        // unused name comes up.
        if (Array.TrueForAll(nameArray, n => this.usedNames.Contains(n)))
            this.usedNames.ExceptWith(nameArray);

        do
        {
            name = nameArray[NetRandom.Range(0, nameArray.Length)];
        }
        while (this.usedNames.Contains(name));

        this.usedNames.Add(name);

        return name;
    }
}
