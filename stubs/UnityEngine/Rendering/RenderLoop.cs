// Stand-in for the engine's render step, not the engine: nothing is drawn, but the messages the
// render step sends (OnBecameVisible/OnBecameInvisible, camera OnPreCull/OnPreRender/OnPostRender)
// are sent once per frame. The pass runs on the next frame's PreUpdate hook, so it follows the
// frame's Start/Update/LateUpdate as the engine's rendering does.
namespace UnityEngine
{
    internal static class RenderLoop
    {
        static bool hooked;
        internal static void Ensure()
        {
            if (hooked) return;
            hooked = true;
            EngineHost.PreUpdate += Pass;
            EngineHost.Resetting += () => { UI.Selectable.allSelectables.Clear(); EventSystems.EventSystem.current = null; };
        }
        static void Pass()
        {
            var cams = Camera.allCameras;
            foreach (var c in cams)
            {
                if (!c.seen) { c.seen = true; continue; }
                c.gameObject.SendMessage("OnPreCull", SendMessageOptions.DontRequireReceiver);
                c.gameObject.SendMessage("OnPreRender", SendMessageOptions.DontRequireReceiver);
                c.gameObject.SendMessage("OnPostRender", SendMessageOptions.DontRequireReceiver);
            }
            foreach (var r in Object.FindObjectsOfType<Renderer>())
            {
                if (r == null) continue;
                bool vis = r.VisibleTo(cams);
                if (!r.seen) { r.seen = true; r.wasVisible = false; if (vis) continue; }
                if (vis == r.wasVisible) continue;
                r.wasVisible = vis;
                r.gameObject.SendMessage(vis ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
