// Stand-in for UnityEngine's object model, not the engine. Skeleton: each type is partial so its members can live in several files.
namespace UnityEngine
{
    public partial class Object { }
    public partial class Component : Object { }
    public partial class Behaviour : Component { }
    public partial class MonoBehaviour : Behaviour { }
    public sealed partial class GameObject : Object { }
    public partial class Transform : Component { }
}
