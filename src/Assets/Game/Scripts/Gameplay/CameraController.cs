/*
 * Moves the camera upward after the player and adds the offsets produced by a Shakeable component.
 * Each frame it picks a target height, smooths the move with SmoothDamp, then adds the shake
 * movement and z rotation on top. Lobby's StartScreenOn event switches the vertical offset between
 * a start-screen value and the plain starting height. Awake subscribes to that event and OnDestroy
 * unsubscribes.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Gameplay
{
    /// <summary>
    /// 控制游戏画面移动和摇摆
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the last CameraController to wake is the one stored.
        /// </summary>
        public static CameraController instance;

        public Transform target;
        private Player _player;
        [SerializeField] private Shakeable shake;

        /// <summary>
        /// Added to the player's height to get the camera's target. It equals the camera's starting
        /// y, lowered by 2.5 while the start screen shows.
        /// </summary>
        private float yOffset;

        private float startScreenOffset = -2.5f;
        private float initOffset;
        private Vector3 smoothedPos;
        private Vector3 vel;
        private bool inStartMode = true;

        private void Awake()
        {
            instance = this;
            _player = FindObjectOfType<Player>();
            Lobby.Lobby.StartScreenOn += SetGameStartedOffset;
        }

        private void Start()
        {
            target = _player.transform;
            // Must be read before SetGameStartedOffset runs, because yOffset is built from
            // initOffset.
            initOffset = transform.position.y;
            SetGameStartedOffset(true);
            foreach(Transform t in GetComponentsInChildren<Transform>())
            {
                Debug.Log("相机="+t.name);
            }
        }

        private void Update()
        {
            // Skips movement while time is paused (timeScale 0), so the camera freezes along with
            // the game.
            if (target == null || Time.timeScale == 0)
            {
                return;
            }

            UpdatePosition();
        }

        private void UpdatePosition()
        {
            if (Player.instance == null)
            {
                return;
            }
            Vector3 offsetedPos = new Vector3();
            // While the player is invincible, the camera tracks the player's height directly, both
            // up and down, with no stepping.
            if (Player.instance.IsInvinsible)
            {
                offsetedPos = new Vector3(0, target.position.y + yOffset, transform.position.z);
            }
            else
            {
                // Follows only upward: the goal moves when the player rises above the camera
                // height minus the offset and the current shake. Otherwise the camera holds its y.
                if (target.position.y > transform.position.y - yOffset - shake.outputMovement.y)
                {
                    // Snaps the goal to steps of 5 units. For example, player y 12 with offset 3
                    // gives 12 + 3 - 2 + 5 = 18.
                    offsetedPos = new Vector3(0, target.position.y + yOffset - target.transform.position.y % 5f+ 5f , transform.position.z);
                }
                else
                {
                    offsetedPos = new Vector3(0, transform.position.y, transform.position.z);
                }
            }

            // 0.23 is the SmoothDamp smoothing time in seconds; vel carries the velocity from one
            // frame to the next.
            smoothedPos = Vector3.SmoothDamp(transform.position, offsetedPos, ref vel, 0.23f);

            // Shake is added after smoothing, so the next frame smooths from the shaken position.
            transform.position = smoothedPos + shake.outputMovement;
            var rot = transform.rotation;
            // Copies only the z component of the shake quaternion into the current rotation; x, y
            // and w keep their current values.
            rot.z = shake.outputRotation.z;
            transform.rotation = rot;
        }

        public void ShakeCanera(float force = 1f)
        {
            shake.Shake(force);
        }

        private void SetGameStartedOffset(bool show)
        {
            yOffset = show ? initOffset + startScreenOffset : initOffset;
        }

        private void OnDestroy()
        {
            Lobby.Lobby.StartScreenOn -= SetGameStartedOffset;
        }
    }
}
