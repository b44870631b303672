/*
 * Spawns items that fly along a Bezier segment and tracks them until they are released. StartAtoB
 * creates the items hidden at the segment's start point, records them in _allItems, and hands them
 * to AnimationUtils.StartAnimationProcesses with ReleaseItem as the callback for releasing each
 * item. StopAtoB stops all running coroutines and releases whatever is still tracked. CreateItem
 * and ReleaseItem are virtual, so subclasses can change how items are made and disposed of.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QuadeVo.AtoB
{
    public class AtoBFxController : MonoBehaviour
    {
        [SerializeField] private Camera _mainCamera;
        [SerializeField] private float _distanceFromCamera = 5;
        [SerializeField] private ItemsBodies _bodies;
        [SerializeField] private AtoBItem _itemBasePrefab;

        /// <summary>
        /// Every item created and not yet released; ReleaseItem removes entries from it.
        /// </summary>
        private List<AtoBItem> _allItems = new List<AtoBItem>();

        public Camera MainCamera => _mainCamera;
        public float DistanceFromCamera => _distanceFromCamera;

        public void StartAtoB(int count, string type, BezierSegment segment, MotionData motionData, bool reverse = false, System.Action onCompleteItem = null, System.Action onCompleteAllItems = null)
        {
            // The array may hold null entries when no body exists for the type.
            var items = GetItems(count, type, segment.PointA.Point, _itemBasePrefab);

            _allItems.AddRange(items.ToList());

            StartCoroutine(AnimationUtils.StartAnimationProcesses(
                items,
                segment, motionData,
                this,
                ReleaseItem,
                reverse,
                onCompleteItem, onCompleteAllItems));
        }

        public void StopAtoB()
        {

            this.StopAllCoroutines();
            // Loops over a copy because ReleaseItem removes entries from _allItems during the
            // loop.
            foreach (var item in _allItems.ToArray())
            {
                // Skips null entries from failed creation and objects that are already destroyed.
                if (item != null)
                {
                    ReleaseItem(item);
                }
            }
        }

        private AtoBItem[] GetItems(int count, string type, Vector3 pos, AtoBItem itemBasePrefab)
        {
            List<AtoBItem> items = new List<AtoBItem>();

            for (int i = 0; i < count; i++)
            {
                var item = CreateItem(itemBasePrefab, pos, type);
                // Items start inactive.
                if (item != null) item.gameObject.SetActive(false);
                items.Add(item);
            }

            return items.ToArray();
        }

        #region {OVERIDE_FUNCTIONS

        protected virtual AtoBItem CreateItem(AtoBItem itemBodyPrefab, Vector3 startPosition, string type)
        {
            var body = _bodies.GetBody(type);
            // An unknown type returns null and instantiates nothing.
            if (body == null)
            {
                return null;
            }
            // Created with no parent, so items sit at the scene root; their scale is reset to one.
            var itemObject = Instantiate(itemBodyPrefab.gameObject, startPosition, Quaternion.identity, null);
            itemObject.transform.localScale = Vector3.one;
            var item = itemObject.GetComponent<AtoBItem>();
            if (item != null)
            {
                item.InitBody(body);
            }
            return item;
        }

        protected virtual void ReleaseItem(AtoBItem item)
        {
            _allItems.Remove(item);
            // The item leaves the list at once, while Unity defers the actual Destroy to the end
            // of the frame.
            Destroy(item.gameObject);
        }

        #endregion
    }
}
