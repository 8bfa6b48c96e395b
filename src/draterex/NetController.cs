/*
 * Boots the networking core from a Unity component: the first controller to start runs Init,
 * MP.main, the core handler's init and Setup, survives scene loads, then passes each Update and
 * application quit to the core handler.
 */
using System;
using UnityEngine;

namespace draterex
{
	public class NetController : MonoBehaviour
	{
		#region Main

		public NetController()
		{
			started = false;
		}

		public static void main ()
		{
		}

		#endregion

		public bool started;

		public virtual void Start ()
		{
			if (!started)
			{
				started = true;
				var go = gameObject;
				var existing = UnityEngine.Object.FindObjectsOfType(typeof(NetController));
				// The found array includes this controller, so more than one means another already
				// exists and this game object is destroyed instead.
				if (existing.Length <= 1)
				{
					Init();
					MP.main();
					core.Handle.init();
					DontDestroyOnLoad(go);
					Setup();
				}
				else
				{
					Destroy(go);
				}
			}
		}

		public virtual void Setup()
		{
		}

		public virtual void Init()
		{
		}

		public virtual void OnApplicationQuit()
		{
			if (core.Debug.state)
				core.Debug.log("State", "Shutting down...");
			core.Handle.exit();
		}

		public virtual void Update()
		{
			core.Handle.update();
		}
	}
}
