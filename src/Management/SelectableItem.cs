/*
 * Button for one item in the management shop. RenderItemInfo draws its icon, price or equipped
 * marker, and request marker from GameManager state. A press either sends the item to
 * ManagementCanvas.SetItemSlot or tries to buy it, then redraws. Hovering shows or hides the item
 * tooltip through the management canvas. It expects child objects named Image, Price, Equipped and
 * Required.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Management
{
    public class SelectableItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Item buttonItem;

        public void RenderItemInfo(Item item)
        {
            // The item is stored even when null, so an empty button still forwards null to
            // SetItemSlot on press.
            if (buttonItem != item)
            {
                buttonItem = item;
            }

            // With a null item nothing is redrawn, so the child objects keep whatever state they
            // last had.
            if (item == null)
            {
                return;
            }

            //////////   Setup Item Render  ///////////
            Image buttonImage = transform.Find("Image").GetComponent<Image>();
            buttonImage.sprite = item.icon;

            GameObject priceObject = transform.Find("Price").gameObject;
            GameObject equippedObject = transform.Find("Equipped").gameObject;
            GameObject requiredObject = transform.Find("Required").gameObject;

            if (item == null)
            {
                return;
            }

            //Not Unlocked -> Buy it
            if (!GameManager.Instance.unlockedItems.Contains(item))
            {
                //Hard coded to gray. If ever adding UI buttons, differentiate between in-game items to color.
                buttonImage.color = Color.gray;

                // A locked item is tinted gray and shows its unlock price with a dollar sign.
                priceObject.GetComponentInChildren<TextMeshProUGUI>().text = item.itemUnlockPrice.ToString() + "$";
                priceObject.SetActive(true);
            }
            else //Unlocked --> Equip it
            {
                if(item != null)
                {
                    buttonImage.color = Color.white;
                }

                // An unlocked item hides the price, and its equipped marker shows if any slot in
                // GameManager.equippedItems holds it.
                priceObject.SetActive(false);

                //Highlight Equipped Items
                if (GameManager.Instance.equippedItems.Find(x => x.item == item) != null)
                {
                    equippedObject.SetActive(true);
                }
                else
                {
                    equippedObject.SetActive(false);
                }
            }

            //Highlight Requested Items
            if (GameManager.Instance.requests.Find(x => x.itemsRequired.Contains(item)))
            {
                // The required marker shows when any current request lists this item among its
                // required items, whether or not it is unlocked.
                requiredObject.SetActive(true);
            }
            else
            {
                requiredObject.SetActive(false);
            }
        }

        /// <summary>
        /// Acts on press rather than on full click, so releasing elsewhere does not cancel the
        /// action.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            UnlockEquipItem();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            
        }

        void UnlockEquipItem()
        {
            //Unlocked --> Equip it
            if (buttonItem == null || GameManager.Instance.unlockedItems.Contains(buttonItem))
            {
                // A null item or an unlocked one goes straight to the management canvas's slot
                // logic.
                GameManager.Instance.ManagementPhase.ManagementCanvas.SetItemSlot(buttonItem);
            }
            else //Not Unlocked -> Buy it
            {
                if (GameManager.Instance.PurchaseItem(buttonItem))
                {
                    // Redraws only when PurchaseItem reports success, so the gray tint and price
                    // give way to the unlocked look; a failed purchase changes nothing here.
                    RenderItemInfo(buttonItem);
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The button's RectTransform is passed so the tooltip can be positioned against it.
            GameManager.Instance.ManagementPhase.ManagementCanvas.ShowItemTooltip(GetComponent<RectTransform>(), buttonItem);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            GameManager.Instance.ManagementPhase.ManagementCanvas.HideItemTooltip();
        }
    }
}
