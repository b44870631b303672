/*
 * Shows one character in the collection grid. SetItem stores the character's thumbnail, required
 * world and ID, then Refresh adds the ID to the player's collectibles once it is earned and lights
 * the frame when the player's current world matches. A click raises this button's
 * CharacterSelected with its ID. When CollectionScreen's static CharacterSelected fires, each
 * subscribed button lights its frame only if the ID is its own.
 */
using Assets.Core.HyperEngine.Scripts.Meta;
using Assets.Scripts.UI;
using System;
using UnityEngine;
using UnityEngine.UI;
 
namespace Assets.Game.Scripts.UI {
    public class CharacterButton : MonoBehaviour {
        [SerializeField] private Image _thumbnail;
        [SerializeField] private TextAdapter _countText;
        [SerializeField] private GameObject _selectedFrame;
 
        private string _characterID;
        private int _requiredWorld;
        private bool _isAvailable;
 
        public event Action<string> CharacterSelected;
 
        private void Start() {
            GetComponent<Button>().onClick.AddListener(OnSelection);
            // The static event keeps a reference to this button until OnDestroy removes it, so the
            // two calls must stay paired or destroyed buttons would keep being called.
            CollectionScreen.CharacterSelected += OnAnyCharactedSelected;
        }
 
        private void OnSelection() {
            AnimationUtils.SafeInvoke(CharacterSelected, _characterID);
        }
 
        private void OnAnyCharactedSelected(string ID) {
            SetSelection(ID == _characterID);
        }
 
        public void SetSelection(bool selected) {
            _selectedFrame.SetActive(selected);
        }
 
        public void SetItem(Sprite characterThumb, Sprite collectionThumb, int world, string characterID, bool isSelected = false) {
  
            _thumbnail.sprite = characterThumb;
            _requiredWorld = world;
            _characterID = characterID;
            // The label is one-based: world 0 shows "1" and world 2 shows "3".
            _countText.text = $"{_requiredWorld + 1}";
 
            Refresh();
        }
 
        private void Refresh() {
            PlayerProgressData progress = PlayerProgression.GetPlayerProgress(true);
 
            // Find returns null when no entry has this ID, and the comparison is then false. World 0
            // characters are unlocked without any count.
            if(progress.CollectiblesProgression.Find(c => c.CharacterID == _characterID)?.CurrentAmount >= _requiredWorld || _requiredWorld == 0) {
                // The Contains check keeps the ID from being added twice when Refresh runs again
                // for the same button.
                if(!progress.Collectibles.Contains(_characterID)) {
                    progress.Collectibles.Add(_characterID);
                }
            }
 
            _thumbnail.color = Color.white;
 
            // This selection follows the player's world, not clicks. For example, a player in
            // world 2 highlights the button whose required world is 2.
            if(progress.World == _requiredWorld) {
                SetSelection(true);
            }
            else {
                SetSelection(false);
            }
        }
 
        private void OnDestroy() {
            CollectionScreen.CharacterSelected -= OnAnyCharactedSelected;
        }
    }
}
