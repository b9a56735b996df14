/*
 * Extensions of the engine's Transform used by the game.
 */
using UnityEngine;

namespace Framework.Extends
{
    public static class TransformExtends
    {
        /// <summary>
        /// Destroys every child object; as with any Destroy, they go at the end of the frame.
        /// </summary>
        public static void DisposeChildren(this Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
