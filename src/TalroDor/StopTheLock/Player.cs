using UnityEngine;

namespace TalroDor.StopTheLock
{
    /// <summary>
    /// The lock game's pick. firstMove is set when play may take its first move again.
    /// </summary>
    public class Player : MonoBehaviour
    {
        public bool firstMove = true;
    }
}
