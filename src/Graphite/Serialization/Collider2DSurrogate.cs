namespace Graphite.Serialization
{
    /// <summary>Saves a reference to a Collider2D (see ObjectReferenceSurrogate).</summary>
    public class Collider2DSurrogate : ObjectReferenceSurrogate
    {
    }
}
