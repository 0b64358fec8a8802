using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <see cref="CountDisplay"/>를 지원하는 스킬 컨트롤 버튼, 주어진 특정 아이템으로만 한정된다.
/// </summary>
public abstract class SkillItemBase : MonoBehaviour
{
    /// <summary>
    /// 버튼이 눌렸을 때 스킬 사용 플로우를 시작하는 함수
    /// </summary>
    protected abstract void ExecuteItem();


    /// <summary>
    /// 아이템 ID
    /// </summary>
    protected abstract string GetItemId();


    /// <summary>
    /// 아이템 사용 가능한지 판단
    /// </summary>
    protected abstract bool IsAvailable();


    [SerializeField]
    private EvledorButton button;


    [SerializeField]
    private CountDisplay countDisplay;


    private PlayerStateManager playerStateManager_;


    private PlayerInventoryService inventoryService_;


    protected PlayerInventoryService InventoryService { get { return inventoryService_; } }


    private void Awake()
    {
        // The inventory service is resolved in Awake so that it is ready before Start reads the
        // item.
        playerStateManager_ = Backpack.Locator.Resolve<PlayerStateManager>();
        inventoryService_ = playerStateManager_.GetService<PlayerInventoryService>();
    }


    private void Start()
    {
        var itemId = GetItemId();
        itemState_ = inventoryService_.GetItem(itemId);
        // The count display refreshes, with a tween, each time the item state reports a change.
        itemState_.Listen(OnItemUpdate);
        // The first count is shown without a tween.
        UpdateCount(false);

        button.SetClickHandler(OnButtonClick);
        OnInitialize();
    }


    /// <summary>
    /// 초기화 루틴 이후 하위 클래스들이 처리할 필요가 있는 초기화가 있다면 구현.
    /// </summary>
    protected virtual void OnInitialize()
    {

    }


    private void OnDestroy()
    {
        if (itemState_ != null)
        {
            itemState_.Unlisten(OnItemUpdate);
            itemState_ = null;
        }
    }


    /// <summary>
    /// 아이템 보유량 변경되면 호출됨
    /// </summary>
    private void OnItemUpdate()
    {
        UpdateCount(true);
    }


    private void UpdateCount(bool tween)
    {
        if (itemState_ == null) return;

        countDisplay.SetCount(itemState_.safeCount.UnsafeValue, tween, true);
    }


    protected void SetCounterActive(bool active)
    {
        countDisplay.gameObject.SetActive(active);
    }


    private bool lastAvailable_ = true;

    private void Update()
    {
        var available = IsAvailable();
        // The button is touched only when availability changes. The starting value of true means
        // nothing is written until the first frame reports false.
        if (available == lastAvailable_) return;
        lastAvailable_ = available;
        button.interactable = available;
    }


    private void OnButtonClick()
    {
        // With no item state the click is ignored.
        if (itemState_ == null) return;
        if (itemState_ != null)
        {
            var count = itemState_.safeCount.UnsafeValue;
            // An empty stock opens the shop on its item category in place of using the skill.
            if (count <= 0)
            {
                Popup<ShopPopup, ShopPopupProp>.Create(null).SetActiveCategory(ShopPopup.Category.ITEM).Open();
                return;
            }
        }

        // Availability is checked again on the click because Update may not have run since the
        // state changed.
        if (!IsAvailable())
            return;

        ExecuteItem();
    }


    private PlayerItemState itemState_ = null;
}
