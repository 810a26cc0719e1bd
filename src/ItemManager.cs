/*
 * Runs the three in-stage HUD items: it fills their counts from the user's item list, reacts to
 * SelectItem and UseItem notifications, and applies each item's effect. Selecting an item while
 * none is held stores it and at once calls UseItem, which sets a flag, starts a message coroutine,
 * spawns an effect object, or asks the current game state to change its next candidate. Time stop
 * lasts five units; with a time clear condition Update counts them down once per second, and
 * reaching zero through TimeStopCount calls ResetItem and restores the stage music. The message
 * coroutines hold a LockObject lock while they play and release it only in the Game phase.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class ItemManager : MonoBehaviour
{
    /// <summary>
    /// Number of HUD item slots; Awake looks up HUD_item01 to HUD_item03, and Setup pairs each slot
    /// with one item id by index.
    /// </summary>
    private const int ITEM_MAX = 3;
    /// <summary>
    /// Values are indexes into sprites for SetSprite, running 0 to 4 in order, so sprites needs at
    /// least five entries.
    /// </summary>
    public enum SpriteIds
    {
        Id_TimeStop = 0,
        Id_TurnLeft3,
        Id_TurnLeft2,
        Id_TurnLeft1,
        Id_DeleteBP,
    };

    private StageScene scene;
    /// <summary>
    /// Found once in Awake; when the scene has none, the TimeStopCount setter skips both the sprite
    /// update and the end-of-time-stop handling.
    /// </summary>
    private HUD_ClearConditon clearCondition = null;

    /// <summary>
    /// Set by UseItem for the KeshiKeshi item and cleared by ResetItem, which also hides the
    /// DeleteBP message while it is set.
    /// </summary>
    public bool IsKeshiKeshi
    {
        get; set;
    }
    public bool IsTimeStop
    {
        get; set;
    }

    /// <summary>
    /// Remaining time-stop units; the setter shows the matching digit sprite, so numberSprites must
    /// cover every value assigned, and at zero or below it ends time stop.
    /// </summary>
    public int TimeStopCount
    {
        get { return timeStopCount; }
        set
        {
            timeStopCount = value;
            if(clearCondition != null)
            {
                if (clearCondition.Type == ClearCondition.Type.Time)
                {
                    numberSpriteRenderer.sprite = numberSprites[value];
                }
                else
                {
                    numberSpriteRenderer.sprite = numberSprites[value];
                }

                // Example: with a time clear condition, five one-second ticks in Update take the
                // count from 5 to 0 and reach this branch, which clears the item, stops the timer
                // and switches the music back.
                if (timeStopCount <= 0)
                {
                    ResetItem();
                    IsTimeStop = IsTimerWorking = false;
                    elapsedTime = 0.0f;
                    // Stages whose current BP set id is 2031 return to BGM 5, every other stage to
                    // BGM 1.
                    if(Common.userData.currentBpSetId == 2031){
                        SoundManager.Instance.PlayBGM(5, true);
                    }else{
                        SoundManager.Instance.PlayBGM(1, true);
                    }
                }
            }
        }
    }

    /*
	 * Life cycle
	 */
    void Awake() 
    {
        elapsedTime = 0.0f;
        IsTimerWorking = false;
        // The renderer that SetSprite changes for ShowItemMessage.
        spriteRenderer = GetComponent<SpriteRenderer>();
        selectedItem = null;
        items = new Item[ITEM_MAX];
        for (int i = 0; i < ITEM_MAX; i++)
        {
            // Slots are found by name with a two-digit suffix, e.g. i = 0 gives HUD_item01; each
            // must exist and carry an Item component.
            items[i] = GameObject.Find("HUD_item" + (i + 1).ToString("d2")).GetComponent<Item>();
        }
        itemEffectCount = 0;
        scene = FindObjectOfType<StageScene>();
        clearCondition = FindObjectOfType<HUD_ClearConditon>();
    }

    void Start() 
    {
        // Subscribes to the SelectItem and UseItem notifications, which the public methods of the
        // same names below receive.
        NotificationCenter.DefaultCenter.AddObserver(this, "SelectItem");
        NotificationCenter.DefaultCenter.AddObserver(this, "UseItem");
    }

    void Update()
    {
        // Counting only starts once ShowItemMessage_TimeStop has finished its one-second intro in
        // time mode and set IsTimerWorking.
        if (IsTimerWorking)
        {
            // timestop
            if(IsTimeStop && clearCondition.Type == ClearCondition.Type.Time)
            {
                elapsedTime += Time.deltaTime;
                // Each full second of accumulated frame time removes one unit; time beyond 1.0 is
                // dropped because elapsedTime is reset to zero rather than reduced.
                if(elapsedTime >= 1.0f)
                {
                    TimeStopCount--;
                    elapsedTime = 0.0f;
                }
            }
        }
    }

    /*
	 * Methods
	 */
    public void Setup() 
    {
        // Slot order: index 0 is time stop, 1 KeshiKeshi, 2 BakeDanuki; the HUD objects found in
        // Awake are paired with these by index.
        Item.ItemId[] itemIds = new Item.ItemId[]
        {
            Item.ItemId.Id_TimeStop,
            Item.ItemId.Id_KeshiKeshi,
            Item.ItemId.Id_BakeDanuki,
        };
        for (int i = 0; i < ITEM_MAX; i++)
        {
            var itemData = from n in Common.userData.UserItemList where n.itemId == (int)itemIds[i] select n;
            int num = 0;
            // An item absent from the user's list shows 0; if it appears more than once, only the
            // first entry's count is used.
            if (itemData.Count() > 0)
            {
                num = itemData.First().num;
            }
            // Each slot's own Setup runs before its count is set; UpdateItemInfo below repeats
            // only the count refresh.
            items[i].Setup();
            items[i].SetNumber(num);
        }
    }

    /// <summary>
    /// Same lookup as Setup but without calling Item.Setup, so it only refreshes the displayed
    /// counts.
    /// </summary>
    public void UpdateItemInfo() {
        Item.ItemId[] itemIds = new Item.ItemId[]
        {
            Item.ItemId.Id_TimeStop,
            Item.ItemId.Id_KeshiKeshi,
            Item.ItemId.Id_BakeDanuki,
        };
        for (int i = 0; i < ITEM_MAX; i++)
        {
            var itemData = from n in Common.userData.UserItemList where n.itemId == (int)itemIds[i] select n;
            int num = 0;
            if (itemData.Count() > 0)
            {
                num = itemData.First().num;
            }
            items[i].SetNumber(num);
        }
    }

    /// <summary>
    /// Shows a sprite message for 0.7 s; for time stop it then hides for 0.3 s and shows the
    /// TurnLeft3 sprite for another 0.7 s, 1.7 s in total, and the object is hidden at the end.
    /// </summary>
    public IEnumerator ShowItemMessage(SpriteIds spriteId)
    {
        // The lock is taken first; if the phase has left Game by the end, it is not released here.
        SingletonMonoBehaviour<LockObject>.Instance.Lock();
        gameObject.SetActive(true);
        SetSprite(spriteId);
        yield return new WaitForSeconds(0.7f);
        if (spriteId == SpriteIds.Id_TimeStop)
        {
            // turn
            gameObject.SetActive(false);
            yield return new WaitForSeconds(0.3f);
            SetSprite(SpriteIds.Id_TurnLeft3);
            gameObject.SetActive(true);
            yield return new WaitForSeconds(0.7f);
        }
        gameObject.SetActive(false);
        if (scene.phase == StageScene.Phase.Game)
        {
            SingletonMonoBehaviour<LockObject>.Instance.Unlock();
        }
    }

    /// <summary>
    /// Only turns the DeleteBP message on; ResetItem turns it off again.
    /// </summary>
    public IEnumerator ShowItemMessage_DeleteBP()
    {
        GameObject message = gameObject.transform.FindChild("DeleteBP/message").gameObject;
        message.SetActive(true);
        yield break;
    }

    /// <summary>
    /// Plays a one-second intro and then leaves a counter visible, using the TimeStop_Time layout
    /// under a time clear condition and TimeStop_Turn otherwise.
    /// </summary>
    public IEnumerator ShowItemMessage_TimeStop()
    {
        SingletonMonoBehaviour<LockObject>.Instance.Lock();

        if(clearCondition.Type == ClearCondition.Type.Time)
        {
            var message = gameObject.transform.FindChild("TimeStop_Time/message").gameObject;
            var icon = gameObject.transform.FindChild("TimeStop_Time/icon").gameObject;
            message.SetActive(true);
            icon.SetActive(true);
            yield return new WaitForSeconds(1.0f);
            message.SetActive(false);
            icon.SetActive(false);

            var icon2 = gameObject.transform.FindChild("TimeStop_Time/icon2").gameObject;
            var number = gameObject.transform.FindChild("TimeStop_Time/number").gameObject;
            icon2.SetActive(true);
            number.SetActive(true);
            // Cached here so the TimeStopCount setter can update the same digit later.
            numberSpriteRenderer = number.GetComponent<SpriteRenderer>();
            numberSpriteRenderer.sprite = numberSprites[TimeStopCount];
            // Starts the per-second countdown in Update; the turn layout never sets this.
            IsTimerWorking = true;
        }
        else
        {
            var message = gameObject.transform.FindChild("TimeStop_Turn/message").gameObject;
            var icon = gameObject.transform.FindChild("TimeStop_Turn/icon").gameObject;
            message.SetActive(true);
            icon.SetActive(true);
            yield return new WaitForSeconds(1.0f);
            message.SetActive(false);
            icon.SetActive(false);

            var message2 = gameObject.transform.FindChild("TimeStop_Turn/message2").gameObject;
            var number = gameObject.transform.FindChild("TimeStop_Turn/number").gameObject;
            message2.SetActive(true);
            number.SetActive(true);
            numberSpriteRenderer = number.GetComponent<SpriteRenderer>();
            numberSpriteRenderer.sprite = numberSprites[TimeStopCount];
        }
        if (scene.phase == StageScene.Phase.Game)
        {
            SingletonMonoBehaviour<LockObject>.Instance.Unlock();
        }
    }

    /// <summary>
    /// The enum is cast straight to an array index, so sprites must be ordered to match SpriteIds.
    /// </summary>
    public void SetSprite(SpriteIds id)
    {
        spriteRenderer.sprite = sprites[(int)id];
    }

    /// <summary>
    /// Logs the consumption, sends the use request to the game API, yields one frame at a time
    /// until loading ends, pops the result by its connection id, and marks the stage result as
    /// penalised.
    /// </summary>
    public IEnumerator CoUseItem(int usedItemId) {
                
        GamePlayLog.WriteHistoryPlayItemConsume(scene.CurrentStage,usedItemId);

        int useItemConnectID = Common.instance.gameAPI.UseItem(usedItemId);

        while(Common.instance.gameAPI.IsLoading){
            // wait for connecting complete
            yield return 0;
        }
        Common.instance.gameAPI.PopResultCode(useItemConnectID);

        scene.Result.IsPenalty = true;
	}

    /*
     * Selector 
     */
    public void SelectItem(NotificationCenter.Notification param)
    {
        // A second selection is ignored while an item is still held; ResetItem clears
        // selectedItem.
        if (selectedItem != null)
        {
            return;
        }
        // The notification's sender must carry an Item component.
        selectedItem = param.sender.GetComponent<Item>();
        selectedItem.Select();
    
        // Each of the three known ids is used immediately; any other id stays selected without
        // being used.
        if(selectedItem.Id == Item.ItemId.Id_TimeStop) 
        {
            UseItem(param);
        }else if(selectedItem.Id == Item.ItemId.Id_KeshiKeshi) 
        {
            UseItem(param);
        } else if(selectedItem.Id == Item.ItemId.Id_BakeDanuki) 
        {
            UseItem(param);
        }
    }

    /// <summary>
    /// Applies the time-stop effect without a selected item or Item.Use; any other id only plays
    /// the sound.
    /// </summary>
    public void UseItemForTutorial(Item.ItemId itemId)
    {
        SoundManager.Instance.PlaySE_USEITEM();
        if (itemId == Item.ItemId.Id_TimeStop)
        {
            // Written to the field, bypassing the setter's digit update and zero check.
            timeStopCount = 5;
            IsTimeStop = true;
            StartCoroutine(ShowItemMessage_TimeStop());
            itemEffect = Utility.InstantiateResources("Effects/cult_EFFTIMESTOP002");
            itemEffect.transform.localPosition = new Vector3(0.0f, 0.0f, -0.45f);

            SoundManager.Instance.PlayBGM(3, true);
        }
    }

    public void UseItem(NotificationCenter.Notification param) 
    {
        if (selectedItem != null) 
        {
            // Item.Use runs before the effect is applied; selectedItem stays set until ResetItem.
            selectedItem.Use();
            SoundManager.Instance.PlaySE_USEITEM();
            
            if (selectedItem.Id == Item.ItemId.Id_TimeStop) 
            {
                Debug.Log("Use Item : TimeStop");
                // Five units, written to the field so the setter's digit update and end check are
                // skipped; ShowItemMessage_TimeStop draws the first digit.
                timeStopCount = 5;
                IsTimeStop = true;
                StartCoroutine(ShowItemMessage_TimeStop());
                itemEffect = Utility.InstantiateResources("Effects/cult_EFFTIMESTOP002");
                // Sets the effect's position relative to its parent, at z -0.45.
                itemEffect.transform.localPosition = new Vector3(0.0f, 0.0f, -0.45f);

                SoundManager.Instance.PlayBGM(3, true);
            }
            else if (selectedItem.Id == Item.ItemId.Id_KeshiKeshi)
            {
                Debug.Log("Use Item : KeshiKeshi");
                IsKeshiKeshi = true;
                StartCoroutine(ShowItemMessage_DeleteBP());
                itemEffect = Utility.InstantiateResources("Effects/cult_EFFKESHIKESHI");

                // The next candidate is changed only while the stage FSM is in StageScene_Game; in
                // other states only the flag, message and effect apply.
                if (scene.FSM.IsInState(Singleton.Instance<StageScene_Game>())) {
                    (scene.FSM.CurrentState as StageScene_Game).StopBlinkNextCandidate();
                }
            }
            else if (selectedItem.Id == Item.ItemId.Id_BakeDanuki)
            {
                Debug.Log("Use Item : BakeDanuki");

                // BakeDanuki has no message or effect object; it only converts the next candidate,
                // and only in the game state.
                if (scene.FSM.IsInState(Singleton.Instance<StageScene_Game>())) {
                    (scene.FSM.CurrentState as StageScene_Game).TurnNextCandidateToAlmightyBP();
                }
            }
        }
    }

    /// <summary>
    /// Ends any active item: unselects the slot, hides whichever message or counter is showing,
    /// clears both flags and the selection, and destroys the spawned effect; the clear condition
    /// type picks the same time-stop layout that ShowItemMessage_TimeStop showed.
    /// </summary>
    public void ResetItem()
    {
        // Unity's bool conversion is false both for null and for a destroyed object.
        if ((bool)selectedItem)
        {
            selectedItem.Unselect();
        }

        if (IsKeshiKeshi)
        {
            GameObject message = gameObject.transform.FindChild("DeleteBP/message").gameObject;
            message.SetActive(false);
        }
        if (IsTimeStop)
        {
            if(clearCondition != null)
            {
                if (clearCondition.Type == ClearCondition.Type.Time)
                {
                    GameObject icon2 = gameObject.transform.FindChild("TimeStop_Time/icon2").gameObject;
                    GameObject number = gameObject.transform.FindChild("TimeStop_Time/number").gameObject;
                    icon2.SetActive(false);
                    number.SetActive(false);
                }
                else
                {
                    GameObject message2 = gameObject.transform.FindChild("TimeStop_Turn/message2").gameObject;
                    GameObject number = gameObject.transform.FindChild("TimeStop_Turn/number").gameObject;
                    message2.SetActive(false);
                    number.SetActive(false);
                }
            }
        }
        // The flags are cleared only after the checks above have used them to choose what to hide.
        IsTimeStop = IsKeshiKeshi = false;
        selectedItem = null;
        DestroyItemEffect();
    }

    public void DestroyItemEffect()
    {
        // False for null or an already destroyed effect, so repeated calls do nothing.
        if ((bool)itemEffect)
        {
            Destroy(itemEffect);
            itemEffect = null;
        }
    }

    /*
	 * Members
	 */
    public Sprite[] sprites;
    public Sprite[] numberSprites;

    private SpriteRenderer spriteRenderer;
    private SpriteRenderer numberSpriteRenderer;

    private Item selectedItem;
    private Item[] items;

    /// <summary>
    /// Set only by the time-mode intro and cleared when the count reaches zero; gates the countdown
    /// in Update.
    /// </summary>
    private bool IsTimerWorking;

    private int timeStopCount;
    /// <summary>
    /// Seconds accumulated toward the next countdown tick.
    /// </summary>
    private float elapsedTime;

    private float itemEffectCount;
    private GameObject itemEffect;
}
