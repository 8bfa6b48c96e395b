/*
 * Caches this GameObject's Image at Awake so other code can reach it through the image field.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HiveJump.Campaign
{
    public class ConnectorNode : MonoBehaviour
    {
        [HideInInspector]
        public Image image;

        private void Awake()
        {
            image = GetComponent<Image>();
        }
    }
}
