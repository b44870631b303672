/*
 * Forwards text and color to the TextMeshProUGUI on the same object, found anew on each access.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Text and colour of the TextMeshProUGUI on this object.
    /// </summary>
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TextAdapter : MonoBehaviour
    {
        public string text
        {
            get { return GetComponent<TextMeshProUGUI>().text; }
            set { GetComponent<TextMeshProUGUI>().text = value; }
        }

        /// <summary>
        /// The color setter writes straight through; RequireComponent keeps the component present
        /// for these lookups.
        /// </summary>
        public Color color
        {
            get { return GetComponent<TextMeshProUGUI>().color; }
            set { GetComponent<TextMeshProUGUI>().color = value; }
        }
    }
}
