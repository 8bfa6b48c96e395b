namespace Graphite.Serialization
{
    /// <summary>Saves a reference to a BoxCollider2D (see ObjectReferenceSurrogate).</summary>
    public class BoxCollider2DSurrogate : ObjectReferenceSurrogate
    {
    }
}
