namespace Graphite.Serialization
{
    /// <summary>Saves a reference to a StateMachine (see ObjectReferenceSurrogate).</summary>
    public class StateMachineSurrogate : ObjectReferenceSurrogate
    {
    }
}
