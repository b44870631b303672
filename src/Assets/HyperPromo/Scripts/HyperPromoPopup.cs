/*
 * Shows a promo as a singleton popup holding either a downloaded image or a streamed video, plus
 * text and buttons that open the store page. Show creates the popup from Resources when needed.
 * InternalInit hides it and records its base size. A coroutine then loads the content, sizes the
 * panel and activates it with a scale-up tween. Hide shrinks and destroys it, and destruction also
 * removes the separately created video player.
 */
using System.Collections;
using Assets.HyperPromo.Scripts.Data;
using JellyTools.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Assets.HyperPromo.Scripts
{
    public class HyperPromoPopup : MonoSingleton<HyperPromoPopup>
    {
        [SerializeField]
        private RawImage _image;
        [SerializeField]
        private TextMeshProUGUI _text;
        [SerializeField]
        private Button _playButton;
        [SerializeField]
        private Button _imageButton;
        [SerializeField]
        private RenderTexture _videoRenderTexture;
        [SerializeField]
        private RectTransform _popupRectTransform;

        private Vector2 _originalSize;
        private VideoPlayer _videoPlayer;
        private PromoData _loadedPromo;

        public static void Show(PromoData data, Rect? displaySettings, int maxWidth = 400)
        {
            if (instance == null) Instantiate(Resources.Load<HyperPromoPopup>("Hyper Promo Popup"));
            instance.ShowInternal(data, displaySettings, maxWidth);
        }

        private void ShowInternal(PromoData data, Rect? displaySettings, int maxWidth = 400)
        {
            // Runs on the helper, because this popup's object stays inactive until LoadPopup shows it.
            JBMonoHelper.HelperGameObject.StartCoroutine(LoadPopup(data, displaySettings, maxWidth));
        }

        IEnumerator LoadPopup(PromoData data, Rect? displaySettings, int maxWidth = 400)
        {
            if (instance.gameObject == null)
            {
                yield break;
            }
            // A Rect with positive width and height overrides the content-based size; otherwise
            // the panel is sized from the content.
            bool hasSpecificSize = displaySettings.HasValue && displaySettings.Value.width > 0 && displaySettings.Value.height > 0;

            if (data.ContentType == PromoContentType.Image)
            {
                var textureLoader = UnityWebRequestTexture.GetTexture(HyperPromoController.GetCdnContentUrl(data), true);
                Debug.Log(HyperPromoController.GetCdnContentUrl(data));
                textureLoader.timeout = 10;
                yield return textureLoader.SendWebRequest();
                // On a network or HTTP error the popup is destroyed and never shown.
                if (textureLoader.isNetworkError || textureLoader.isHttpError)
                {
                    Destroy(gameObject);
                    yield break;
                }
                _image.texture = ((DownloadHandlerTexture) textureLoader.downloadHandler).texture;
                if (!hasSpecificSize)
                {
                    // The factor maps the texture width onto maxWidth. An 800x400 image with
                    // maxWidth 400 gives a factor of 2, so the width becomes the larger of the
                    // base width and 400, and the height becomes the base height plus 200.
                    float widthAdjusmentFactor = _image.texture.width/(float)maxWidth;
                    _popupRectTransform.sizeDelta = new Vector2(Mathf.Max(_originalSize.x, _image.texture.width / widthAdjusmentFactor), _originalSize.y + _image.texture.height / widthAdjusmentFactor);
                }
            }
            else if(data.ContentType == PromoContentType.Movie)
            {
                _image.texture = _videoRenderTexture;
                var loadedPrefab = Resources.Load<VideoPlayer>("Video Player");
                _videoPlayer = Instantiate(loadedPrefab);
                _videoPlayer.targetTexture = _videoRenderTexture;
                
                _videoPlayer.url =  HyperPromoController.GetCdnContentUrl(data);
                _videoPlayer.Prepare();
                // Waits frame by frame until preparation completes, before playing and reading the
                // video size.
                while (!_videoPlayer.isPrepared)
                {
                    yield return null;
                }
                
                _videoPlayer.Play();
                
                if (!hasSpecificSize)
                {
                    // Scales the video to maxWidth, as the image above.
                    float widthAdjusmentFactor = ((float) _videoPlayer.width)/maxWidth;
                    _popupRectTransform.sizeDelta = new Vector2(Mathf.Max(_originalSize.x, _videoPlayer.width / widthAdjusmentFactor),
                        _originalSize.y + _videoPlayer.height / widthAdjusmentFactor);
                }
            }
            // Text and promo are assigned only after the content loaded, so the store buttons open
            // this promo's links.
            _text.text = data.Text;
            _loadedPromo = data;

            
            if (hasSpecificSize)
            {
                // The Rect's x and y become the anchored position, so Debugger's default places
                // the panel at 50, -50 with a size of 400 by 300.
                _popupRectTransform.anchoredPosition = new Vector2(displaySettings.Value.x, displaySettings.Value.y);
                _popupRectTransform.sizeDelta = new Vector2(displaySettings.Value.width, displaySettings.Value.height);   
            }
            
            // Starting from zero scale lets the tweens grow the panel; the slightly longer
            // vertical tween staggers the pop, and ignoring time scale keeps it animating while
            // the game is paused.
            _popupRectTransform.localScale = Vector3.zero;
            
            LeanTween.scaleX(_popupRectTransform.gameObject, 1f, 0.3f).setEaseOutBack().setIgnoreTimeScale(true);
            LeanTween.scaleY(_popupRectTransform.gameObject, 1f, 0.34f).setEaseOutBack().setIgnoreTimeScale(true);

            if(gameObject != null)
            {
                gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            LeanTween.cancel(_popupRectTransform.gameObject);
            LeanTween.scale(_popupRectTransform.gameObject, Vector3.zero, 0.2f)
                     .setEaseOutCubic()
                     .setIgnoreTimeScale(true);
            // The 0.3 second delay outlasts the 0.2 second shrink, so the animation finishes
            // before the object is destroyed.
            Destroy(gameObject, 0.3f);
        }

        protected override void InternalInit()
        {
            // Keeps the popup hidden until LoadPopup activates it, and stores the prefab's size as
            // the base for content-based sizing.
            gameObject.SetActive(false);
            _playButton.onClick.AddListener(this.OnClickedPlay);
            _imageButton.onClick.AddListener(this.OnClickedPlay);
            _originalSize = _popupRectTransform.sizeDelta;
        }

        private void OnClickedPlay()
        {
            // Android opens the Google Play link; every other platform opens the App Store link.
            if (Application.platform == RuntimePlatform.Android)
            {
                Application.OpenURL(_loadedPromo.GooglePlayLink);
            }
            else
            {
                Application.OpenURL(_loadedPromo.AppStoreLink);
            }
        }

        protected override void InternalOnDestroy()
        {
            // The video player was instantiated on its own object, not as part of the popup, so it
            // must be destroyed here.
            if(_videoPlayer != null)
            {
                Destroy(_videoPlayer.gameObject);
            }
        }
    }
}
