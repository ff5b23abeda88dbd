/*
 * Plain state for one tire's marks and particle effects; index and time start at -1.
 */
using UnityEngine;

namespace EVP
{
    public class TireFxData {
        public TireMarksRenderer lastRenderer;
        public float marksDelta;
        public TireParticleEmitter lastEmitter;
        public float slipTime;
        public int lastMarksIndex = -1;
        public float lastParticleTime = -1f;
    }
}
