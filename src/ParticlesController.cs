/*
 * Gates particle effects on the global particlesEnabled setting: Start turns off emission on this
 * object's system when particles are disabled, and the static helpers act only when the setting is
 * on and the system is non-null.
 */
using UnityEngine;

public class ParticlesController : MonoBehaviour {
  void Start() {
    if (Singleton<GameInfoManager>.Instance.GameSettings.particlesEnabled == false) {
      var tempModule = GetComponent<ParticleSystem>().emission;
      tempModule.enabled = false;
    }
  }

  public static void Play(ParticleSystem aParticleSystem) {
    if (Singleton<GameInfoManager>.Instance.GameSettings.particlesEnabled &&
      aParticleSystem != null) {
      // The object is activated first so that Play and Emit work on a system whose object was
      // turned off by Stop.
      aParticleSystem.gameObject.SetActive(true);
      aParticleSystem.Play();
    }
  }

  public static void Emit(ParticleSystem aParticleSystem, int aCount) {
    if (Singleton<GameInfoManager>.Instance.GameSettings.particlesEnabled &&
      aParticleSystem != null) {
      aParticleSystem.gameObject.SetActive(true);
      aParticleSystem.Emit(aCount);
    }
  }

  public static void Stop(ParticleSystem aParticleSystem) {
    if (Singleton<GameInfoManager>.Instance.GameSettings.particlesEnabled &&
      aParticleSystem != null) {
      // Stop also does nothing while particles are disabled, so such a system keeps its current
      // active state.
      aParticleSystem.gameObject.SetActive(false);
      aParticleSystem.Stop();
    }
  }

  public static void Clear(ParticleSystem aParticleSystem) {
    if (Singleton<GameInfoManager>.Instance.GameSettings.particlesEnabled &&
      aParticleSystem != null) {
      aParticleSystem.Clear();
    }
  }

  public static void StopAndClear(ParticleSystem aParticleSystem) {
    if (Singleton<GameInfoManager>.Instance.GameSettings.particlesEnabled &&
      aParticleSystem != null) {
      aParticleSystem.gameObject.SetActive(false);
      aParticleSystem.Stop();
      aParticleSystem.Clear();
    }
  }
}
