/*
 * Multiplies the scale of an effect object and of its nested particle systems, inactive ones
 * included, by a per-axis factor.
 */
using UnityEngine;

namespace client_unity_utils
{
    /// <summary>
    /// 特效用
    /// </summary>
    public class GameObjectScaler
    {
        /// <summary>
        /// 特效缩放:
        /// 1,将scaleValue应用到所有子级粒子的localScale上
        /// 2,将scaleValue应用到自身的localScale上
        /// </summary>
        public static void ProportionalScale(GameObject obj,Vector3 scaleValue)
        {
            var particleSystems = obj.GetComponentsInChildren<ParticleSystem>(true);
            var particleSystemCount = particleSystems.Length;
            Transform curTsf = null;
            Vector3 newScale;
            for (var i = 0; i < particleSystemCount; i++)
            {
                curTsf = particleSystems[i].transform;
                // A particle system on the root itself is left to the root's own step below.
                if (curTsf == obj.transform)
                {
                    continue;
                }
                // Each scale is taken into world space, multiplied per axis by scaleValue, and
                // mapped back to local space. Children go before the root so that their
                // conversions use the root's unchanged transform.
                newScale = curTsf.TransformVector(curTsf.localScale);
                newScale.Scale(scaleValue);
                curTsf.localScale = curTsf.InverseTransformVector(newScale);
            }

            curTsf = obj.transform;
            newScale = curTsf.TransformVector(curTsf.localScale);
            newScale.Scale(scaleValue);
            curTsf.localScale = curTsf.InverseTransformVector(newScale);
        }
    }
}
