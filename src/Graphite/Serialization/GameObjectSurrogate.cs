namespace Graphite.Serialization
{
    /// <summary>Saves a reference to a GameObject (see ObjectReferenceSurrogate).</summary>
    public class GameObjectSurrogate : ObjectReferenceSurrogate
    {
    }
}
