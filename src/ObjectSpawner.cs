using UnityEngine;

// Generic object spawner.  Attach to any object to spawn another object.
// Object needs to call Spawn().
public class ObjectSpawner : MonoBehaviour
{
    [SerializeField]
    protected GameObject prefab;

    public GameObject Prefab
    {
        get { return this.prefab; }
    }

    public virtual GameObject Spawn()
    {
        // The copy is placed at this spawner with no rotation and is always activated, even if the
        // prefab is stored inactive.
        GameObject gameObject = Instantiate(this.prefab, this.transform.position, Quaternion.identity) as GameObject;
        gameObject.SetActive(true);
        return gameObject;
    }
}
