// Stand-in for the Unity engine: UnityEvent, the UI components, TextMeshPro text and the video
// player. They keep their values only: nothing is drawn, laid out or decoded.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Calls its listeners in the order they were added; copies start with none.</summary>
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] readonly List<UnityAction> m_Calls;

        public UnityEvent() { m_Calls = new List<UnityAction>(); }

        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction call) => m_Calls.Remove(call);
        public void RemoveAllListeners() => m_Calls.Clear();

        public void Invoke()
        {
            foreach (var call in m_Calls.ToArray())
                call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>Host: a tap, as the UI delivers it; ignored unless interactable, active and enabled.</summary>
        public void Press()
        {
            if (interactable && isActiveAndEnabled)
                onClick.Invoke();
        }

        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }
    }

    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }
}

namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public string text;
    }

    public class TextMeshProUGUI : TMP_Text { }
}

namespace UnityEngine.Video
{
    /// <summary>Prepare loads its url, prepared once that succeeds; Play makes it play; its size is the target texture's.</summary>
    public class VideoPlayer : Behaviour
    {
        public string url;
        public RenderTexture targetTexture;
        [NonSerialized] public bool isPlaying;
        WWW m_Load;

        public bool isPrepared => m_Load != null && m_Load.isDone && m_Load.error == null;
        public uint width => isPrepared && targetTexture != null ? (uint)targetTexture.width : 0;
        public uint height => isPrepared && targetTexture != null ? (uint)targetTexture.height : 0;

        public void Prepare() => m_Load = new WWW(url);

        public void Play() => isPlaying = true;
    }
}
