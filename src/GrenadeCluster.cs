/*
 * A grenade that releases several child grenades from a pool when it explodes, then runs the
 * normal explosion. Children follow the parent's direction of travel if it still has horizontal
 * speed; if not, they scatter with a random upward force. Each child starts its own countdown.
 */
using UnityEngine;
using TNetSdk;

public class GrenadeCluster : LaunchThrownWeaponProjectile
{
    [SerializeField] private ClusterAttributes clusterAttributes;

    public override void Explode()
    {
        // The pool is looked up once, on the first explosion, and kept in the attributes object
        // for later ones.
        if (clusterAttributes.Pool == null)
        {
            clusterAttributes.Pool = HiveManager.Instance.GetPool(clusterAttributes.Prefab);
        }

        for (int i = 0; i < clusterAttributes.Amount; i++)
        {
            LaunchThrownWeaponProjectile grenade = clusterAttributes.Pool.GetObjectComponent<LaunchThrownWeaponProjectile>();
            grenade.gameObject.SetActive(true);
            grenade.transform.position = transform.position;

            Fixed32 angleVariance;
            Fixed32 angle;
            FixedVector2 direction;
            FixedVector2 randomVector;
            FixedVector2 velocity = Rigidbody.Velocity;
            // Only horizontal speed matters here: a grenade moving straight up or down has
            // velocity.x of 0 and takes the scatter branch.
            if (velocity.x != 0)
            {
                // AngleVariance is given in degrees and converted to radians to match Atan2; e.g.
                // 20 allows a random spread around the direction of travel.
                angleVariance = NetRandom.Spread(clusterAttributes.AngleVariance * FixedMath.Deg2Rad);
                angle = FixedMath.Atan2(Rigidbody.Velocity.y, Rigidbody.Velocity.x) + angleVariance;
                direction = FixedVector2.InDirection(angle);
                grenade.Rigidbody.AddForce(direction * clusterAttributes.DirectionalForce);
            }
            else
            {
                randomVector = clusterAttributes.RandomForce;
                // The vertical force is drawn between max(y - 50, 0) and y: a RandomForce.y of 200
                // gives 150 to 200, and 30 gives 0 to 30.
                grenade.Rigidbody.AddForce(new FixedVector2(NetRandom.Spread(randomVector.x), NetRandom.Range(FixedMath.Clamp(randomVector.y - 50, 0, randomVector.y), randomVector.y)));
            }

            grenade.BeginCountdown();
        }

        // The base explosion runs last, after all the children have used this grenade's position
        // and velocity.
        base.Explode();
    }

    [System.Serializable]
    private class ClusterAttributes
    {
        [SerializeField] private GameObject prefab;
        [SerializeField, Tooltip("Force used when the primary grenade is moving and we want the cluster grenades to move in the same direction")] private float directionalForce;
        [SerializeField, Tooltip("Angle range the cluster grenades will go if the primary grenade is still moving")] private float angleVariance;
        [SerializeField, Tooltip("Force used when the primary grenade is not moving")] private Vector2 randomForce;
        [SerializeField] private int amount = 4;

        private ObjectPool pool;

        public int Amount {get { return amount; }}
        public GameObject Prefab { get { return prefab; } }
        public ObjectPool Pool { get { return pool; } set { pool = value; } }
        public Vector2 RandomForce { get { return randomForce; } }
        public float DirectionalForce { get { return directionalForce; } }
        public float AngleVariance { get { return angleVariance; } }
    }
}
