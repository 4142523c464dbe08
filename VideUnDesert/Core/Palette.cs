/*
 * Declares a ScriptableObject of named colours, created from the asset menu and edited in the
 * inspector; other code reads the fields of a shared asset.
 */
using UnityEngine;

namespace VideUnDesert.Core
{
    // One source of truth for the art direction: scene, particles and interface
    // borrow from the same handful of values instead of carrying their own copies.
    [CreateAssetMenu(menuName = "Vide un désert/Palette", fileName = "Palette")]
    public sealed class Palette : ScriptableObject
    {
        /// <summary>
        /// Public fields are serialized by Unity and stay transparent black until set on the asset.
        /// </summary>
        public Color sandLit;
        public Color sandCrest;
        public Color rock;
        public Color rockLit;
        public Color slate;
        public Color wood;
        public Color brass;
        public Color skyHorizon;
        public Color skyZenith;
        public Color sunLight;
        public Color shadowTint;
        public Color groundBounce;
        public Color ambientSky;
        public Color ambientEquator;
        public Color ambientGround;
        public Color chalk;
        public Color ink;
        public Color accent;
        public Color accentWarm;
        public Color glass;
        public Color card;
        public Color clear;
    }
}
