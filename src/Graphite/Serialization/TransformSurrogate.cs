namespace Graphite.Serialization
{
    /// <summary>Saves a reference to a Transform (see ObjectReferenceSurrogate).</summary>
    public class TransformSurrogate : ObjectReferenceSurrogate
    {
    }
}
