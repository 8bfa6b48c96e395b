/*
 * When enabled, including in edit mode, sets the filter mode on the texture of this Text's font
 * material, which changes the font's texture itself.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SetFontFiltering : MonoBehaviour
{
    [SerializeField]
    private FilterMode filterMode;
    
    private void OnEnable()
    {
        Text text = GetComponent<Text>();

        if (text != null)
        {
            text.font.material.mainTexture.filterMode = filterMode;
        }
    }
}
