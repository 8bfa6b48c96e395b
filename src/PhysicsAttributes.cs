/*
 * Holds inspector-editable movement settings for a Rigidbody2DExtended: the friction applied while
 * in vertical contact, the circle-cast radius, a per-axis velocity cap, and whether straight
 * movement also linecasts for ricochet hits against its own layer mask.
 */
using UnityEngine;

public class PhysicsAttributes : MonoBehaviour
{
    [SerializeField]
    private Settings _settings;

    public Settings settings
    {
        get
        {
            return _settings;
        }
    }

    [System.Serializable]
    public class Settings
    {
        [SerializeField]
        private float friction = 9f;

        [Tooltip("Radius for physics 2D based circle casts")]
        [SerializeField]
        private float radius = 0.1f;
        [SerializeField]
        private Vector2 terminalVelocity;

        [SerializeField]
        private bool ricochets = false;
        [SerializeField]
        private LayerMask ricochetLayerMask = new LayerMask();


        public Settings()
        {
            // Terminal velocity defaults to 25 on each axis; AddForce and UpdateForce clamp each
            // component to plus or minus these values.
            terminalVelocity = new Vector2(25f, 25f);
        }

        public float Friction
        {
            get
            {
                return friction;
            }
        }

        public float Radius
        {
            get
            {
                return radius;
            }
        }
        
        public Vector2 TerminalVelocity
        {
            get
            {
                return terminalVelocity;
            }
        }

        public bool Ricochets
        {
            get
            {
                return ricochets;
            }
        }

        public LayerMask RicochetLayerMask
        {
            get
            {
                return ricochetLayerMask;
            }
        }
       
        /// <summary>
        /// Rigidbody2DExtended copies the component's values into its own Settings on Awake, so
        /// later UpdateRadius calls on that copy leave the component's settings unchanged.
        /// </summary>
        public void Copy(Settings aOther)
        {
            friction = aOther.Friction;
            radius = aOther.Radius;
            terminalVelocity = aOther.TerminalVelocity;

            ricochets = aOther.Ricochets;
            ricochetLayerMask = aOther.RicochetLayerMask;
        }

        public void UpdateRadius(float aRadius)
        {
            radius = aRadius;
        }
    }
}
