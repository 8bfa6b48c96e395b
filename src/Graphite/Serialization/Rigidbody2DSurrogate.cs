namespace Graphite.Serialization
{
    /// <summary>Saves a reference to a Rigidbody2D (see ObjectReferenceSurrogate).</summary>
    public class Rigidbody2DSurrogate : ObjectReferenceSurrogate
    {
    }
}
