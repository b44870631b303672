/*
 * Runs a collection screen where the player spends coins, or a free timed bonus, to open a box
 * that grants a weighted random reward, earns coins from rewarded videos, and picks a ball from a
 * grid built from _data.Balls. Start wires the buttons, creates progression entries when there are
 * none, builds the grid, sets Time.timeScale to 0 and starts the bonus countdown. RefreshData is
 * the shared resync step: it updates the wallet and price labels, decides whether a box can be
 * opened, saves that, and swaps the box button's listener between OnClickedUnlock and OnNoMoney.
 * GiveReward sets _isOpeningBox, which blocks further opens and delayed animator triggers until
 * OnRewardCollected clears it. Closing waits 0.7 realtime seconds before restoring time scale and
 * unloading the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Core.HyperEngine.Scripts.Engine;
using Assets.Core.HyperEngine.Scripts.Engine.Config;
using Assets.Core.HyperEngine.Scripts.Meta;
using Assets.Core.HyperEngine.Scripts.UnityObjects;
using Assets.Game.Scripts.Logic;
using Assets.Game.Scripts.UI;
using Assets.Scripts.UI;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using Timer = Assets.Scripts.Utils.Timer;

public class CollectionScreen : HyperBehaviour<BaseGameConfiguration>
{
    /// <summary>
    /// One instance per ball is created under _itemContainer by CreateData.
    /// </summary>
    [SerializeField] private CharacterButton _collectionItemPrefab;
    [SerializeField] private RectTransform _itemContainer;
    [SerializeField] private TextAdapter _unlockPriceText;
    /// <summary>
    /// Each label gets "+ " followed by _rvPrize, set once in Start.
    /// </summary>
    [SerializeField] private TextAdapter[] _rvAmountText;
    [SerializeField] private TextAdapter _walletCoinsText;
    [SerializeField] private GameObject _rewardContainer;
    /// <summary>
    /// Shown or hidden once in Start from IronSourceManager.IsRVAvailable; later changes in
    /// availability are not picked up here.
    /// </summary>
    [SerializeField] private GameObject[] _RVObjects;
    [SerializeField] private Sprite _coinSprite;
    [SerializeField] private TextAdapter _bonusTimeText;
    [SerializeField] private BallsData _data;
    [SerializeField] private Button _buyBoxBtn;
    [SerializeField] private Button[] _rvBtn;
    [SerializeField] private Button _rewardCollectedBtn;
    [SerializeField] private Button[] _closeBtn;
    [SerializeField] private Image _rewardThumbnail;
    [SerializeField] private TextAdapter _rewardAmountText;
    [SerializeField] private Animator _animator;
    [SerializeField] private GameObject _missingCoinsPopup;
    /// <summary>
    /// Coins added per successful rewarded video.
    /// </summary>
    [SerializeField] private int _rvPrize = 100;
    /// <summary>
    /// Compared with Random.value in 0..1; with 0.1, about one roll in ten multiplies the amount by
    /// the reward's EpicMultiplier.
    /// </summary>
    [SerializeField] private float _epicRewardChance = .1f;

    /// <summary>
    /// Countdown to the next timed bonus; replaced on each RefreshClaimBonusButtonStatus and
    /// disposed on completion or close.
    /// </summary>
    private Timer _timer;
     /// <summary>
     /// Kept so OnHyperDestroy can detach OnClickedItem from every button CreateData made.
     /// </summary>
     private readonly List<CharacterButton> _items = new List<CharacterButton>();
    /// <summary>
    /// Result of the latest GiveReward, read right after to fill the reward thumbnail and amount
    /// label.
    /// </summary>
    private Reward _selectedReward;
    private int _rewardAmount;
    private Color _rewardThumbnailColor;
    /// <summary>
    /// True from GiveReward until OnRewardCollected; while set, OnClickedUnlock returns at once and
    /// SetAnimationTriggerDelayed skips its trigger.
    /// </summary>
    private bool _isOpeningBox;
    /// <summary>
    /// Set when the countdown reaches zero; makes the next open free and changes the price label.
    /// Only OnClickedUnlock clears it.
    /// </summary>
    private bool isTimedBonusReady;
    /// <summary>
    /// Stops OnClose from running again during the 0.7 s unload delay.
    /// </summary>
    private bool _isClosing;

    /// <summary>
    /// While true, OnClose only hides the missing-coins popup and leaves the screen open.
    /// </summary>
    private bool _missingCoinsPopupOn;

    /// <summary>
    /// Weighted reward table; GiveReward ignores entries whose MinPlayerLevel is above
    /// Progression.Level.
    /// </summary>
    [SerializeField] private Reward[] _rewards;
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private AudioClip _openPanelClip;
    [SerializeField] private AudioClip _shakeClip;
    [SerializeField] private AudioClip _giftOpenClip;

    /// <summary>
    /// Raised with the chosen ball's ID.
    /// </summary>
    public static event Action<string> CharacterSelected;
    /// <summary>
    /// Raised after a video reward or a paid open changes the currency.
    /// </summary>
    public static event Action CoinsChanged;

    void Start()
    {

        // RefreshData later removes all listeners from this button and adds OnClickedUnlock or
        // OnNoMoney, so this binding is only temporary.
        _buyBoxBtn.onClick.AddListener(OnClickedUnlock);

        foreach (var rvBtn in _rvBtn)
        {
            rvBtn.onClick.AddListener(OnClickedRV);
        }

        _rewardCollectedBtn.onClick.AddListener(OnRewardCollected);

        foreach (var closeBtn in _closeBtn)
        {
            closeBtn.onClick.AddListener(OnClose);
        }

        foreach (var rvObject in _RVObjects)
        {
            rvObject.SetActive(IronSourceManager.IsRVAvailable);
        }

        // RefreshData, called below, overwrites this label.
        _unlockPriceText.text = Config.CollectiblePrice.ToString("N0");
        
        foreach (var textAdapter in _rvAmountText)
        {
            textAdapter.text = "+ " + _rvPrize.ToString("N0");
        }
        //get the first collectibles if they are null
        if (Progression.CollectiblesProgression.Count == 0)
        {
            //initialize the progression
            InitProgression();
        }

        _rewardThumbnailColor = _rewardThumbnail.color;

        // The grid is built first, then RefreshData sets the labels, starts the bonus countdown
        // and saves progression.
        CreateData();
        RefreshData();
        Show(true);
        // Scaled time stops while the screen is open; the waits here use WaitForSecondsRealtime so
        // they still run, and DelayedUnload sets the scale back to 1.
        Time.timeScale = 0;
        // Runs the bonus check again; the running timer is disposed and replaced, so one countdown
        // stays active.
        RefreshClaimBonusButtonStatus();


        // Searches every descendant of the reward container, inactive ones included, by exact
        // name: "Amount" objects are hidden and the "Collect Text" label gets fixed text. A
        // renamed child is simply not matched.
        Transform[] ts = _rewardContainer.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < ts.Length; i++)  //遍历  
        {
            Debug.Log("收集=" + ts[i].name);
            if (ts[i].name == "Amount")
            {
                ts[i].gameObject.SetActive(false);
            }

            if (ts[i].name == "Collect Text") {
                ts[i].GetComponent<TextAdapter>().text = "继续";
            }

          
        }
        SDK.showInters();
    }

    /// <summary>
    /// Hides the reward view, resets the animator to Normal, and rebuilds the grid and labels.
    /// _isOpeningBox is cleared only afterwards, and the delayed trigger RefreshData starts checks
    /// it a second later, by which time it is false, so that trigger fires.
    /// </summary>
    private void OnRewardCollected()
    {
        _rewardContainer.SetActive(false);
        _animator.SetTrigger("Normal");
        CreateData();
        RefreshData();
        _isOpeningBox = false;
    }

    /// <summary>
    /// Waits one realtime second, which still passes while timeScale is 0, then asks RateGame for
    /// its rating prompt.
    /// </summary>
    IEnumerator OpenRateUs()
    {
        yield return new WaitForSecondsRealtime(1f);
        RateGame.instance.TriggerRating();
    }

    /// <summary>
    /// bool.ToString gives "True" or "False", so the animator needs triggers with exactly those
    /// names.
    /// </summary>
    public void Show(bool show)
    {
        _animator.SetTrigger(show.ToString());
    }

    /// <summary>
    /// Time left is BonusManager's next bonus time minus local DateTime.Now; zero or less marks the
    /// bonus ready without starting a timer.
    /// </summary>
    void RefreshClaimBonusButtonStatus()
    {
        TimeSpan timeOfClaim = BonusManager.GetNextBonusTime() - DateTime.Now;
        if (timeOfClaim.TotalSeconds <= 0)
        {
            SetBonusReady();
            return;
        }

        // Rounds up so a wait of 0.2 s still counts as 1 s and does not show 0 while the bonus is
        // not yet ready. A timer from an earlier refresh is stopped first.
        _timer?.Dispose();
        _timer = new Timer(
            Mathf.CeilToInt((float)timeOfClaim.TotalSeconds),
            OnBonusTickCallback, true,
            OnCompleteBonusTimerCallback);
    }

    /// <summary>
    /// If BonusManager rejects the claim, it logs and returns without refreshing. On success the
    /// refresh restarts the countdown toward the next bonus.
    /// </summary>
    private void OnClickedClaimBonus()
    {
        if (!BonusManager.TryClaimBonus())
        {
            Debug.LogWarning("Tried to claim bonus, but bonus manager rejected our request.");
            return;
        }

        RefreshData();
        RefreshClaimBonusButtonStatus();
    }

    /// <summary>
    /// Sets the label to fixed text and raises the flag read by RefreshData and OnClickedUnlock.
    /// </summary>
    void SetBonusReady()
    {
        _bonusTimeText.text = "开!";
        isTimedBonusReady = true;
    }

    /// <summary>
    /// Unity's == also treats a destroyed object as null, so a tick after the label is gone does
    /// nothing.
    /// </summary>
    void OnBonusTickCallback(int remainingSeconds)
    {
        if (_bonusTimeText == null) return;
        _bonusTimeText.text = TimeSpanUtil.GetFormattedTime(TimeSpanUtil.AsTimeSpanFromSeconds(remainingSeconds));
    }

    /// <summary>
    /// The finished timer is disposed and cleared before the bonus is marked ready, so the next
    /// refresh starts a new one.
    /// </summary>
    void OnCompleteBonusTimerCallback()
    {
        _timer.Dispose();
        _timer = null;
        SetBonusReady();
    }

    /// <summary>
    /// With the missing-coins popup open, the first call only hides the popup; a later call closes
    /// the whole screen.
    /// </summary>
    void OnClose()
    {
        if (_isClosing) return;

        // close panel
        if (_missingCoinsPopupOn)
        {
            _missingCoinsPopup.SetActive(false);
            _missingCoinsPopupOn = false;
            return;
        }

        _isClosing = true;
        Show(false);

        // Stops the countdown so no ticks run after the screen unloads.
        _timer?.Dispose();
        PowerUps.instance.ConsumeIfAvailable();
        StartCoroutine(DelayedUnload());
    }

    /// <summary>
    /// A realtime wait is needed because scaled time is at 0; the time scale is restored before the
    /// screen unloads.
    /// </summary>
    IEnumerator DelayedUnload()
    {
        yield return new WaitForSecondsRealtime(.7f);
        Time.timeScale = 1;
        _isClosing = false;
        SharedUi.instance.UnloadCollection();
    }

    private void OnClickedRV()
    {
        // The coins are granted later in OnRVCompleted. If the missing-coins popup is open,
        // OnClose below hides only the popup.
        IronSourceManager.instance.ShowRV(OnRVCompleted);

        if (_missingCoinsPopupOn)
        {
            OnClose();
        }
    }

    /// <summary>
    /// A failed video changes nothing. On success the coins are added, saved and announced, and
    /// RefreshData may enable the box: with 50 coins, a price of 120 and a prize of 100, the new
    /// balance of 150 is enough.
    /// </summary>
    private void OnRVCompleted(bool success)
    {
        if (!success) return;

        Progression.Currency += _rvPrize;
        PlayerProgression.SavePlayerProgress(Progression);
        AnimationUtils.SafeInvoke(CoinsChanged);
        RefreshData();
    }

    public void OnClickedUnlock()
    {
        if (_isOpeningBox) return;

        // The normal price, replaced by 0 when the timed bonus is ready.
        int requirement = Config.CollectiblePrice;

        if (isTimedBonusReady)
        {
            requirement = 0;
            // Claiming first runs RefreshData while the flag is still true, so that refresh keeps
            // the box enabled; the flag is cleared afterwards.
            OnClickedClaimBonus();
            isTimedBonusReady = false;
        }

        //NOT ENOUGH MONEY!!!!!!!11
        if (PlayerProgression.GetPlayerProgress().Currency < requirement) return;

        // With 250 coins and a price of 100, 150 remain; a free bonus open leaves the balance
        // unchanged.
        Progression.Currency -= requirement;
        // The delayed trigger started here is skipped, because GiveReward sets _isOpeningBox
        // before the one second passes, so the Reward animation is not overridden.
        RefreshData();
        AnimationUtils.SafeInvoke(CoinsChanged);
        //give random reward
        GiveReward();
        // GiveReward has already saved once; this save follows it.
        PlayerProgression.SavePlayerProgress(Progression);
        SharedUi.instance.UpdateCurrency(true);


    
    }

    void GiveReward()
    {
        // Blocks further opens until OnRewardCollected.
        _isOpeningBox = true;

        _audioSource.PlayOneShot(_shakeClip);
        _animator.SetTrigger("Reward");

        // Collects the rewards unlocked at the player's level and sums their weights for the roll.
        var availableRewards = new List<Reward>();
        var totalWeight = 0;
        foreach (Reward reward in _rewards)
        {
            if (Progression.Level < reward.MinPlayerLevel) continue;
            availableRewards.Add(reward);
            totalWeight += reward.Weight;
        }

        // The upper bound is exclusive, so the roll is in 0..totalWeight-1. With weights 5 and 5,
        // a roll of 0..4 picks the first entry and 5..9 the second.
        var randomNumber = UnityEngine.Random.Range(0, totalWeight);
        foreach (var reward in availableRewards)
        {
            randomNumber -= reward.Weight;
            if (randomNumber < 0)
            {
                _selectedReward = reward;
                // The integer Random.Range excludes its upper bound, so a range of 10 to 20 gives
                // 10..19; an epic roll with multiplier 3 turns 15 into 45.
                _rewardAmount = UnityEngine.Random.Range(reward.RewardMinAmount, reward.RewardMaxAmount);
                if (UnityEngine.Random.value < _epicRewardChance)
                {
                    _rewardAmount *= _selectedReward.EpicMultiplier;
                }
                break;
            }
        }

        switch (_selectedReward.RewardType)
        {
            case RewardType.SecondChance:
                // The power-up dictionary is keyed by the enum name as a string, and the amount is
                // added to the stored count.
                Progression.PowerUps[PowerUps.PowerUpTypes.SecondChance.ToString()] += _rewardAmount;
                break;
            case RewardType.HyperJump:
                Progression.PowerUps[PowerUps.PowerUpTypes.HyperJump.ToString()] += _rewardAmount;
                break;
            case RewardType.RedsBreaker:
                Progression.PowerUps[PowerUps.PowerUpTypes.RedsBreaker.ToString()] += _rewardAmount;
                break;
            case RewardType.Coins:
                // Coins are rounded down to a multiple of 5: 47 becomes 45, and 4 becomes 0.
                _rewardAmount -= _rewardAmount % 5;
                Progression.Currency += _rewardAmount;
                break;
        }

        //show new prize in UI
        _rewardThumbnail.sprite = _selectedReward.Icon;
        // The label holds the reward name, then a line break and "X" with the amount formatted
        // with group separators.
        _rewardAmountText.text = _selectedReward.Name + "\n\rX" + _rewardAmount.ToString("N0");
        PlayerProgression.SavePlayerProgress(Progression);
    }

    /// <summary>
    /// Plays the panel-open clip once on the shared audio source.
    /// </summary>
    public void PlayOpenPanel()
    {
        _audioSource.PlayOneShot(_openPanelClip);
    }

    public void PlayOpenGift()
    {
        _audioSource.PlayOneShot(_giftOpenClip);
    }

    /// <summary>
    /// Adds one progression entry per ball in _data.Balls order, selects the first ball and saves.
    /// _data.Balls must not be empty, since First throws on an empty sequence.
    /// </summary>
    private void InitProgression()
    {
        foreach (var collectible in _data.Balls)
        {
            CollectiblesProgression p = new CollectiblesProgression();
            p.CharacterID = collectible.ID;
            Progression.CollectiblesProgression.Add(p);
        }
        Progression.SelectedBall = _data.Balls.First().ID;
        PlayerProgression.SavePlayerProgress(Progression);
    }
    void CreateData()
    {
        // remove previous children
        foreach (Transform child in _itemContainer)
        {
            // Destroy takes effect at the end of the frame, so the old items still exist for that
            // frame while the new ones are added.
            Destroy(child.gameObject);
        }
        _items.Clear();

        // Sorted by WorldIndex ascending, so the items appear in world order.
        foreach (var currentCollectible in _data.Balls.OrderBy(c => c.WorldIndex))
        {
            //是否选择
            var selected = false;
            if (currentCollectible.ID == Progression.SelectedBall)
            {
                selected = true;
            }

            var collectionItem =
                Instantiate(_collectionItemPrefab, _itemContainer);
            var worldThumbnail = currentCollectible.WorldThumbnailAvailable;
            // With Progression.World at 2, a ball with WorldIndex 3 uses the unavailable thumbnail
            // and one with WorldIndex 2 the available one.
            if (Progression.World < currentCollectible.WorldIndex)
            {
                worldThumbnail = currentCollectible.WorldThumbnailUnavailable;
            }

            collectionItem.SetItem(worldThumbnail, currentCollectible.CollectibleThumbnail, currentCollectible.WorldIndex,
                currentCollectible.ID, selected);

            _items.Add(collectionItem);

            // Picks on the new item are routed to OnClickedItem.
            collectionItem.CharacterSelected += OnClickedItem;
        }

        ConfigManager.GetLoadedConfig<BaseGameConfiguration>();

    }

    /// <summary>
    /// Called after every change to coins, bonus state or selection, so the labels, the saved
    /// BoxAvailable flag and the box button's handler always come from the current state.
    /// </summary>
    void RefreshData()
    {
        _walletCoinsText.text = Progression.Currency.ToString("N0");
        // Restarts the countdown and may set isTimedBonusReady before the label and button checks
        // below read it.
        RefreshClaimBonusButtonStatus();

        if (isTimedBonusReady)
        {
            _unlockPriceText.text = "开";
        }
        else
        {
            _unlockPriceText.text = Config.CollectiblePrice.ToString("N0");
        }

        //button will be enabled if we have any reward already claimed as farmed or we have enough money
        var buttonEnabled = isTimedBonusReady ? true : Progression.Currency >= Config.CollectiblePrice;
        
        // Saved on every refresh so the stored box availability matches the screen.
        Progression.BoxAvailable = buttonEnabled;
        PlayerProgression.SavePlayerProgress(Progression);

    

        if (buttonEnabled)
        {
            //change scale and make it noticeable
            StartCoroutine(SetAnimationTriggerDelayed("NewBox"));
            //set open method to callback if we have enough money
            _buyBoxBtn.onClick.RemoveAllListeners();
            // Listeners are removed first, so the box button has exactly one handler.
            _buyBoxBtn.onClick.AddListener(OnClickedUnlock);
        }
        else
        {
            StartCoroutine(SetAnimationTriggerDelayed("Normal"));
            //call popup to inform the player won't be able to open boxes without coins
            _buyBoxBtn.onClick.RemoveAllListeners();
            // Without enough coins the same button opens the missing-coins popup instead.
            _buyBoxBtn.onClick.AddListener(OnNoMoney);
        }
    }

    /// <summary>
    /// Waits one realtime second and gives up while a box is opening. Each refresh starts its own
    /// coroutine, so several refreshes within a second fire several triggers.
    /// </summary>
    IEnumerator SetAnimationTriggerDelayed(string trigger)
    {
        yield return new WaitForSecondsRealtime(1f);
        if (_isOpeningBox) yield break;
        _animator.SetTrigger(trigger);
    }

    void OnNoMoney()
    {
        // Searches the popup's descendants, inactive ones included, and hides those named exactly
        // "Title" or "No videos" before the popup is shown; the flag makes OnClose hide only this
        // popup.
        Transform[] children = _missingCoinsPopup.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < children.Length; i++)  //遍历  
        {
            Debug.Log("收集没钱=" + children[i].name);
            if (children[i].name == "Title"|| children[i].name == "No videos")
            {
                children[i].gameObject.SetActive(false);
            }

       
        }
        _missingCoinsPopup.SetActive(true);
        _missingCoinsPopupOn = true;
    }

    /// <summary>
    /// Stores the pick, saves the cached progress, announces the ID and refreshes the labels; the
    /// grid is not rebuilt here.
    /// </summary>
    void OnClickedItem(string ID)
    {
        Progression.SelectedBall = ID;
        PlayerProgression.SaveCachedPlayerProgress();
        AnimationUtils.SafeInvoke(CharacterSelected, ID);
        RefreshData();
    }

    /// <summary>
    /// Detaches OnClickedItem from each item made by the latest CreateData and OnClose from each
    /// close button.
    /// </summary>
    protected override void OnHyperDestroy()
    {
        foreach (var item in _items)
        {
            item.CharacterSelected -= OnClickedItem;
        }

        foreach (var btn in _closeBtn)
        {
            btn.onClick.RemoveListener(OnClose);
        }
    }

    protected override void OnHyperAwake()
    {

    }

    /// <summary>
    /// Serializable so the _rewards entries can be edited in the inspector. Weight only counts
    /// relative to the other unlocked entries. The amount lies from RewardMinAmount up to
    /// RewardMaxAmount minus one, and EpicMultiplier applies only on an epic roll.
    /// </summary>
    [Serializable]
    public class Reward
    {
        public RewardType RewardType;
        public string Name;
        public int RewardMinAmount;
        public int RewardMaxAmount;
        public int EpicMultiplier;
        public int MinPlayerLevel;
        public int Weight;
        public Sprite Icon;
    }

    /// <summary>
    /// In GiveReward the first three values add to the power-up of the same name, and Coins adds
    /// currency.
    /// </summary>
    public enum RewardType
    {
        SecondChance,
        HyperJump,
        RedsBreaker,
        Coins
    }
}
