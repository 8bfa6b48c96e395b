namespace Graphite.Serialization
{
    /// <summary>Saves a reference to a State (and its subclasses) (see ObjectReferenceSurrogate).</summary>
    public class StateSurrogate : ObjectReferenceSurrogate
    {
    }
}
