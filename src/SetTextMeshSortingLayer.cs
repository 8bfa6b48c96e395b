/*
 * On start, assigns sortingLayerName to the renderer of this object's TextMesh, when one is
 * present.
 */
using UnityEngine;

public class SetTextMeshSortingLayer : MonoBehaviour
{
    public string sortingLayerName;

    private void Start()
    {
        if (GetComponent<TextMesh>())
        {
            GetComponent<TextMesh>().GetComponent<Renderer>().sortingLayerName = sortingLayerName;
        }
    }
}
