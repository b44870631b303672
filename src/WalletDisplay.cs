/*
 * Redraws the coin label whenever GameManager.CoinsChanged fires, with group separators ("N0":
 * 1234567 shows as "1,234,567" in an English culture), and gives it a small scale bump.
 */
using Assets.Game.Scripts.Logic;
using Assets.Scripts.UI;
using UnityEngine;
 
public class WalletDisplay : MonoBehaviour {
    [SerializeField] private TextAdapter _adapter;
 
    void Start(){
        GameManager.CoinsChanged += OnCoinsChanged;  
    }
 
    private void OnCoinsChanged(int coins) {
        _adapter.text = coins.ToString("N0");
        
        GenericAnimations.ScaleBump(gameObject, 1.2f, 0.14f);
    }
 
    private void OnDestroy() {
        GameManager.CoinsChanged -= OnCoinsChanged;
    }
 
    void Update(){
    }
}
