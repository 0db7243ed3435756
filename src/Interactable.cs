using UnityEngine;

namespace CosmicIntern
{
    public abstract class Interactable : MonoBehaviour
    {
        public abstract string Prompt { get; }
        public abstract void Interact(PlayerInteractor player);
        /// <summary>
        /// Each point counts as 0.15 units nearer when several points compete; the default is 0.
        /// </summary>
        public virtual int Priority => 0;
        /// <summary>
        /// Zero by default; overriding types may set their own reach.
        /// </summary>
        public virtual float Reach => 0f;
    }
}
