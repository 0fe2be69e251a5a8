/*
 * Makes a fresh copy of each configured particle emitter under this object and fires each copy
 * once.
 */
using UnityEngine;

public class BloodEmitter : MonoBehaviour {
    public ParticleEmitter[] emitters;

    public void Emit() {
        foreach (ParticleEmitter emitter in emitters)
        {
            // Passing false keeps the prefab's local position and rotation relative to this
            // transform, so the copies follow this object.
            ParticleEmitter newEmitter = Instantiate(emitter, transform, false);
            newEmitter.Emit();
        }
    }
}
