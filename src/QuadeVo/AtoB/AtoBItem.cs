/*
 * An item shell whose visible body is swapped by InitBody: it destroys the old children under
 * BodyHolder and places a new copy of the prefab at the holder's position and rotation.
 */
using UnityEngine;

namespace QuadeVo.AtoB
{
    public class AtoBItem : MonoBehaviour
    {
        public Transform RotationOffset;
        public Transform BodyHolder;

        public void InitBody(GameObject prefab)
        {
            ClearHolder();
            Instantiate(prefab, BodyHolder.position, BodyHolder.rotation, BodyHolder);
        }

        private void ClearHolder()
        {
            // Counts down from the last child. Destroy is deferred, so the old children stay until
            // the end of the frame alongside the new body.
            for (int i = BodyHolder.childCount - 1; i >= 0; i--)
            {
                Destroy(BodyHolder.GetChild(i).gameObject);
            }
        }
    }
}
