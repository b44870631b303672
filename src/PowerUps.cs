/*
 * Tracks three power-up counts stored in the player's progression under their enum names, shows
 * them in labels, and applies owned ones to the player at start. Start subscribes to
 * Player.PowerupTriggered, seeds all three keys with zero when the dictionary is empty and saves.
 * ConsumeIfAvailable then applies each type with a positive count to Player.instance and shows its
 * icon. When the player triggers one, ConsumePowerup lowers its count, plays a delayed icon bump
 * with rings and redraws the numbers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Core.HyperEngine.Scripts.Meta;
using Assets.Core.HyperEngine.Scripts.UnityObjects;
using Assets.Game.Scripts.Data;
using Assets.Scripts.UI;
using Assets.Game.Scripts.UI;
using Assets.Game.Scripts.Logic;
 
public class PowerUps : HyperBehaviour<JumpPoleConfig> {
    /// <summary>
    /// Each member's ToString is its dictionary key, so renaming a member would look up a different
    /// key than saved progress holds.
    /// </summary>
    public enum PowerUpTypes { SecondChance, HyperJump, RedsBreaker }
 
    /// <summary>
    /// Assigned in OnHyperAwake; a later instance overwrites it.
    /// </summary>
    public static PowerUps instance;
 
    [SerializeField] private TextAdapter _secondChanceAmountText;
    [SerializeField] private TextAdapter _hyperJumpAmountText;
    [SerializeField] private TextAdapter _redsBreakerAmountText;
 
    [SerializeField] private HitScaler _secondChancePoint;
    [SerializeField] private HitScaler _hyperJumpPoint;
    [SerializeField] private HitScaler _redsBreakerPoint;
 
    [SerializeField] private GameObject _ringPrefab;
 
    private int _secondChanceAmount;
    private int _hyperJumpAmount;
    private int _RedsBreakerAmount;
 
    protected override void OnHyperAwake() {
        instance = this;
    }
 
    protected override void OnHyperDestroy() {
    }
 
    private void Start() {
        Player.PowerupTriggered += ConsumePowerup;
 
        //CheckProgression
        Dictionary<string, int> playerPowerups = Progression.PowerUps;
        // HandleAvailability indexes all three keys directly, so they must exist before
        // ConsumeIfAvailable runs. Seeding only happens when the dictionary is completely empty.
        if (playerPowerups.Count == 0) {
            playerPowerups.Add(PowerUpTypes.SecondChance.ToString(), 0);
            playerPowerups.Add(PowerUpTypes.HyperJump.ToString(), 0);
            playerPowerups.Add(PowerUpTypes.RedsBreaker.ToString(), 0);
 
            PlayerProgression.SavePlayerProgress(Progression);
        }
 
        //EndProgression
 
        ConsumeIfAvailable();
    }
 
    /// <summary>
    /// No count is lowered here. Counts drop only in ConsumePowerup, reached through
    /// PowerupTriggered.
    /// </summary>
    public void ConsumeIfAvailable() {
        HandleAvailability(PowerUpTypes.SecondChance, _secondChancePoint.gameObject);
        HandleAvailability(PowerUpTypes.HyperJump, _hyperJumpPoint.gameObject);
        HandleAvailability(PowerUpTypes.RedsBreaker, _redsBreakerPoint.gameObject);
 
        Refresh();
    }
 
    private void HandleAvailability(PowerUpTypes powerup, GameObject objectToHide) {
        // The indexer throws KeyNotFoundException if this key is missing.
        bool hasPowerup = Progression.PowerUps[powerup.ToString()] > 0;
 
        if (hasPowerup) {
            ApplyPowerup(powerup);
            objectToHide.SetActive(true);
        }
        else {
            // hasPowerup is always false in this branch, so the icon is hidden.
            objectToHide.SetActive(hasPowerup);
        }
    }
 
    private void ApplyPowerup(PowerUpTypes powerup) {
        Player.instance.ApplyPowerup(powerup);
        // Progression is saved after each applied type. ConsumePowerup changes the count only in
        // memory; within this class, saving happens only here and in Start.
        PlayerProgression.SavePlayerProgress(Progression);
        Refresh();
    }
 
    public void ConsumePowerup(PowerUpTypes powerup) {
        Progression.PowerUps[powerup.ToString()]--;
 
        switch (powerup) {
            case PowerUpTypes.SecondChance:
                StartCoroutine(CreateAnimationRings(_secondChancePoint));
                break;
            case PowerUpTypes.HyperJump:
                StartCoroutine(CreateAnimationRings(_hyperJumpPoint));
                break;
            case PowerUpTypes.RedsBreaker:
                StartCoroutine(CreateAnimationRings(_redsBreakerPoint));
                break;
        }
 
        Refresh();
    }
 
    /// <summary>
    /// Timing in scaled time: 0.3 s wait, icon bump, then three rings 0.1 s apart, so the last ring
    /// appears at 0.6 s. Each ring is destroyed 5 s after it is created.
    /// </summary>
    private IEnumerator CreateAnimationRings(HitScaler iconScaler, int ringsAmount = 3) {
        yield return new WaitForSeconds(0.3f);
 
        iconScaler.Hit();
 
        for (int i = 0; i < ringsAmount; i++) {
            yield return new WaitForSeconds(0.1f);
 
            // Parenting to the icon makes the ring follow it. Its world position is then set to
            // the icon's centre.
            GameObject ring = Instantiate(_ringPrefab, iconScaler.transform);
            ring.transform.position = iconScaler.transform.position;
            Destroy(ring, 5);
        }
    }
 
    /// <summary>
    /// DEBUG
    /// </summary>
    public void DebugAddPowerups() {
        // These increments are not saved here, only redrawn.
        Progression.PowerUps[PowerUpTypes.SecondChance.ToString()]++;
        Progression.PowerUps[PowerUpTypes.HyperJump.ToString()]++;
        Progression.PowerUps[PowerUpTypes.RedsBreaker.ToString()]++;
 
        Refresh();
    }
 
    private void Refresh() {
        // TryGetValue leaves the field at 0 when a key is missing, so the label shows 0 instead of
        // throwing.
        Progression.PowerUps.TryGetValue(PowerUpTypes.SecondChance.ToString(), out _secondChanceAmount);
        Progression.PowerUps.TryGetValue(PowerUpTypes.HyperJump.ToString(), out _hyperJumpAmount);
        Progression.PowerUps.TryGetValue(PowerUpTypes.RedsBreaker.ToString(), out _RedsBreakerAmount);
 
        _secondChanceAmountText.text = _secondChanceAmount.ToString();
        _hyperJumpAmountText.text = _hyperJumpAmount.ToString();
        _redsBreakerAmountText.text = _RedsBreakerAmount.ToString();
    }
 
    private void OnDestroy() {
        Player.PowerupTriggered -= ConsumePowerup;
    }
}
