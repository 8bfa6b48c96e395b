using UnityEngine;
using UnityEngine.SceneManagement;

public class NPCNode : MonoBehaviour {

    [Tooltip("If randomizeNPC is false, this specific NPC will be placed at node")]
    [SerializeField]
    private NPCSupplier.eNPC specificNPC;

    [SerializeField]
    private bool randomizeNPC = true;

    private GameObject spawnedNPC;

    void Awake() {
        // The node marker sprite is visible only in the editor scene.
        string mySceneName = SceneManager.GetActiveScene().name;
        if (!mySceneName.Equals("EditorScene")) {
            GetComponentInChildren<SpriteRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// We need to spawn the NPC in by either taking a random one or using the one we chose (passed in parameter)
    /// </summary>
    /// <param name="aNPC">If null, the node's specificNPC is used, or with randomizeNPC the system autopicks</param>
    public void Initialize(GameObject aNPC = null) {
        // A given prefab is always used. Otherwise, with randomizeNPC, the supplier may return null,
        // and then no crew member is spawned.
        if (aNPC != null) {
            spawnedNPC = (GameObject)Instantiate(aNPC, this.transform.position, Quaternion.identity);
        }
        else {
            GameObject npc = this.randomizeNPC ? NPCSupplier.GetNPC() : NPCSupplier.GetNPC(this.specificNPC);
            if (npc != null){
                spawnedNPC = (GameObject)Instantiate(npc, this.transform.position, Quaternion.identity);
            }
        }

        if (spawnedNPC != null) {
            PositionNPC();
        }
    }

    void PositionNPC(){
        // The crew member is parented to the node, so it is destroyed along with the node.
        spawnedNPC.transform.SetParent(this.transform, false);
        spawnedNPC.transform.localPosition = Vector3.zero;
    }

    void OnDestroy() {         
        // The spawned crew member is destroyed explicitly, and it can be null here.
        Destroy(spawnedNPC);          
    }
}
