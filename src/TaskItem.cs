/*
 * Drives one row of a looping scroll list of tasks. The list calls OnUpdate with a TaskData, which
 * fills in the level badge or icon, the description and the reward. A Check method for the task's
 * type then sets the progress text, the slider and one of three button states. Clicking claim
 * marks the task claimed in InitScript, adds the reward coins, shows the coins page and redraws
 * the row through UpdateSelf.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskItem : MonoBehaviour,LoopScrollView.UILoopItem
{
    public Transform Lv;
    public Text LvText;
    public Transform Icon;
    public Image IconImage;
    public Transform complete;
    public Button claim;
    public Text description;
    public Text rewardText;
    public Text processText;
    public Slider slider;
    public Sprite CoinIcon;

    /// <summary>
    /// Task shown by this row. OnUpdate sets it, it is null until then, and the click handler does
    /// nothing while it is null.
    /// </summary>
    private TaskData data = null;

    #region implement ILoopScrollViewItem

    public int index { get; private set; }

    #endregion

    void Start()
    {
        // The listener is added once; OnUpdate can point the same row at other tasks by replacing
        // data.
        claim.onClick.AddListener(OnClaimClick);
    }

    private void OnClaimClick()
    {
        if(data == null) return;

        // The claimed flag is checked and set before coins are added, so a click on an already
        // claimed task pays nothing. Progress is not rechecked here; the button is interactable
        // only in the complete-but-unclaimed state.
        if (InitScript.IsTaskRewardClaim(data.taskID))
        {
            return;
        }

        InitScript.SetTaskRewardClaim(data.taskID,true);
        AppFacade.Instance.GetManager<IAPManager>("IAPManager").AddCoins(data.reward);
        PribeZa.UI.GetPropPage.ShowGetCoinsPage(data.reward);

        // Redraws the row with its own type, so the button gives way to the complete marker.
        UpdateSelf(data.type);
    }

    public void OnIndex()
    {
    }

    /// <summary>
    /// For DestroyItem, userdata is cast directly, so it is expected to be a
    /// FruitGarden.BaseItemData or null. Null makes CheckDestoryItem return without drawing
    /// anything.
    /// </summary>
    public void UpdateSelf(TaskType type)
    {
        switch (type)
        {
            case TaskType.PassLevel:
                CheckPassLevel(data);
                break;
            case TaskType.DestroyItem:
                CheckDestoryItem(data, (FruitGarden.BaseItemData)data.userdata);
                break;
            case TaskType.PurchaseTime:
                CheckPurchaseTime(data);
                break;
        }
    }

    public void OnUpdate(int index, GameObject item, object userdata)
    {
        this.index = index;
        data = userdata as TaskData;
        // A non-TaskData item returns early, and the row keeps showing its previous content.
        if(data == null) return;

        switch (data.type)
        {
            case TaskType.PassLevel:
                Lv.gameObject.SetActive(true);
                LvText.text = data.condition.ToString();
                Icon.gameObject.SetActive(false);
                description.text = $"Pass {data.condition} Levels";
                CheckPassLevel(data);
                break;
            case TaskType.DestroyItem:
                Lv.gameObject.SetActive(false);
                Icon.gameObject.SetActive(true);
                // If userdata is not item data, the icon and progress are left unset, but the
                // reward text below is still written.
                if(!(data.userdata is FruitGarden.BaseItemData itemData))break;
                IconImage.overrideSprite = FruitGarden.ItemFactory.Instance.GetItemSprite(itemData.id, itemData.color);
                IconImage.rectTransform.sizeDelta = new Vector2(48.0f,48.0f);
                // Item id 8 gets its own description instead of the color name lookup.
                if (itemData.id == 8)
                {
                    description.text = $"Collect {data.condition} Colorful candy";
                }
                else
                {
                    description.text = $"Collect {data.condition} {FruitGarden.Item.COLOR[itemData.color]} candies";
                }
                CheckDestoryItem(data, itemData);
                break;
            case TaskType.PurchaseTime:
                Lv.gameObject.SetActive(false);
                Icon.gameObject.SetActive(true);
                IconImage.overrideSprite = CoinIcon;
                IconImage.SetNativeSize();
                description.text = $"Buy gold coin {data.condition} times";
                CheckPurchaseTime(data);
                break;
        }

        rewardText.text = data.reward.ToString();
    }

    private void CheckPassLevel(TaskData data)
    {
        if (data == null)
        {
            return;
        }

        // Current level minus one counts the levels passed, and the value is capped at the
        // condition. For current level 8 with condition 5, progress is 7, capped to 5, so the row
        // shows 5/5 and is claimable unless already claimed.
        int progress = InitScript.GetCurrentLevel() - 1;
        if (progress > data.condition)
        {
            progress = data.condition;
        }

        // The claimed flag takes priority over progress. Otherwise, equal means claimable and less
        // means in progress. After the cap, progress never exceeds the condition, so one branch
        // always applies.
        if (InitScript.IsTaskRewardClaim(data.taskID))
        {
            SetCompleteAndClaimed();
        }
        else if (progress == data.condition)
        {
            SetCompleteNotClaim();
        }
        else if (progress < data.condition)
        {
            SetNotComplete();
        }
        
        processText.text = string.Format("{0}/{1}", progress, data.condition);
        // Both values are cast to float so the slider gets a fraction; for example, 3/10 gives 0.3
        // instead of the integer result 0.
        slider.value = (float)progress / (float)data.condition;
    }

    private void CheckDestoryItem(TaskData data, FruitGarden.BaseItemData itemData)
    {
        if (data == null || itemData == null)
        {
            return;
        }

        // Progress is the stored destroy count for this item's id and color, looked up with
        // ItemDestroyData's key.
        int progress = InitScript.GetItemDestroyCount(ItemDestroyData.GetKey(itemData.id, itemData.color));
        if (progress > data.condition)
        {
            progress = data.condition;
        }

        if (InitScript.IsTaskRewardClaim(data.taskID))
        {
            SetCompleteAndClaimed();
        }
        else if (progress == data.condition)
        {
            SetCompleteNotClaim();
        }
        else if (progress < data.condition)
        {
            SetNotComplete();
        }

        processText.text = string.Format("{0}/{1}", progress, data.condition);
        slider.value = (float)progress / (float)data.condition;
    }

    private void CheckPurchaseTime(TaskData data)
    {
        if (data == null)
        {
            return;
        }

        // Progress is the total purchase count, the same counter the pay events in
        // TapperEventManager read.
        int progress = InitScript.GetTotalPayTimes();
        if (progress > data.condition)
        {
            progress = data.condition;
        }

        if (InitScript.IsTaskRewardClaim(data.taskID))
        {
            SetCompleteAndClaimed();
        }
        else if (progress == data.condition)
        {
            SetCompleteNotClaim();
        }
        else if (progress < data.condition)
        {
            SetNotComplete();
        }

        processText.text = string.Format("{0}/{1}", progress, data.condition);
        slider.value = (float)progress / (float)data.condition;
    }
    /// <summary>
    /// These are three mutually exclusive row states. Claimed hides the button and shows the
    /// complete marker, claimable shows an active button, and in progress shows the button
    /// disabled.
    /// </summary>
    private void SetCompleteAndClaimed()
    {
        claim.gameObject.SetActive(false);
        complete.gameObject.SetActive(true);
    }

    private void SetCompleteNotClaim()
    {
        claim.gameObject.SetActive(true);
        claim.interactable = true;
        complete.gameObject.SetActive(false);
    }
    
    private void SetNotComplete()
    {
        claim.gameObject.SetActive(true);
        claim.interactable = false;
        complete.gameObject.SetActive(false);
    }
}
