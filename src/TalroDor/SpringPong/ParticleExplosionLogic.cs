using UnityEngine;

namespace TalroDor.SpringPong
{
    /// <summary>
    /// The burst shown when the ball bounces on a matching dot; cc is the colour it is given.
    /// </summary>
    public class ParticleExplosionLogic : MonoBehaviour
    {
        public Color cc;
        public Color ccFirst;
        public Color ccSecond;
        public int particles = 30;
        public float lifeTime = 1f;

        public void Do()
        {
            ParticleSystem ps = GetComponent<ParticleSystem>();
            ps.startColor = cc;
            ps.Emit(particles);
            Destroy(gameObject, lifeTime);
        }
    }
}
