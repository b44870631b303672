/*
 * Shows the helmet model and hides the listed objects while the player wears a helmet. It matches
 * the player's state at start and switches on when Player.HelmetOn fires.
 */
using UnityEngine;

public class HelmetWear : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _objectsToHide;

    [SerializeField]
    private GameObject _helmet;


    private void Start() {
        Player.HelmetOn += OnHelmetPut;
        WearHelmet(false);
        if (Player.instance.IsWearingHelmet()) {
            WearHelmet(true);

        } else {
            WearHelmet(false);
        }
    }

    private void OnHelmetPut() {
        WearHelmet(true);
    }
    
    private void WearHelmet(bool wear) {
        _helmet.SetActive(wear);
        
        foreach (var itemToHide in _objectsToHide) {
            itemToHide.SetActive(!wear);
        }
    }

    

    private void OnDestroy()
    {
        Player.HelmetOn -= OnHelmetPut;

    }
}
