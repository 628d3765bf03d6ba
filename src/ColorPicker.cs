/*
 * Shows the current color and a pop-up grid of color slots built from ShopData's picker list, and
 * writes the chosen color ID into SaveGameData. OnButtonClicked rebuilds the slots and toggles the
 * Show/Hide animation, and while the grid is open a touch outside any UI element hides it. Slot i
 * maps to pickerItems[i], and slots at or past the picker count are shown locked.
 */
using CyreVex;
using UnityEngine;
using UnityEngine.UI;

public class ColorPicker : MonoBehaviour
{
    public ShopData shopData;
    public SaveGameData gameData;
    public ColorPickerItem[] items;
    public Animator animator;
    public RawImage SelectedColor;
    public GameObject NewItem;
    /// <summary>
    /// Slot currently marked selected, or -1 before any refresh or click has found one.
    /// </summary>
    private int selectedIndex = -1;

    private bool isPickerShowed = false;
    
    private void OnEnable()
    {
        NewItem.SetActive(shopData.HasNewItems());
        var colorItem = shopData.GetColorItemFromColorID(gameData.ColorIndex);
        // GetColorItemFromColorID returns null for an unknown ID, so the saved ColorIndex must
        // match the ID of a listed color.
        SelectedColor.color = colorItem.color;
        SelectedColor.texture = colorItem.texture;
    }

    public void RefreshColorItems()
    {
        int targetCount = shopData.ColorPickerCount;
        for (int i = 0, n = items.Length; i < n; i++)
        {
            // For example, with 6 slots and 4 picker entries, slots 4 and 5 are locked.
            bool isLocked = i >= targetCount;
            items[i].SetLocked(isLocked);
            items[i].ClickCallback = OnItemClicked;
            items[i].SetID(i);
            if (!isLocked)
            {
                var colorItem = shopData.GetColorItemFromPickerIndex(i);
                bool isSelected = gameData.ColorIndex == colorItem.ID;
                items[i].SetColor(colorItem.color);
                items[i].SetTexture(colorItem.texture);
                items[i].SetSelected(isSelected);
                items[i].SetNewItem(colorItem.isNew);
                // The new badge is shown once, because the flag is cleared as soon as the slot
                // displays it.
                colorItem.isNew = false;

                if (isSelected)
                {
                    selectedIndex = i;
                    SelectedColor.color = colorItem.color;
                    SelectedColor.texture = colorItem.texture;
                }
            }
            else
            {
                items[i].SetNewItem(false);
            }
        }
    }
    
    private void OnItemClicked(ColorPickerItem item)
    {
        if (!item.IsLocked())
        {
            // unselect old
            if (selectedIndex != -1)
            {
                items[selectedIndex].SetSelected(false);
            }
            // Set the new color
            selectedIndex = item.Index;
            var selectedColorData = shopData.GetColorItemFromPickerIndex(selectedIndex);
            // Only the in-memory data changes here; storing it is left to SaveGameData.SaveLocal.
            gameData.SetColor(selectedColorData.ID);
            SelectedColor.color = selectedColorData.color;

            SelectedColor.texture = selectedColorData.texture;
            item.SetSelected(true);
            item.SetNewItem(false);
        }
    }

    public void ClosePicker()
    {
        if (isPickerShowed)
        {
            animator.SetTrigger("Hide");
            isPickerShowed = false;
        }
    }

    public void OnButtonClicked()
    {
        if (shopData.HasNewItems())
        {
            NewItem.SetActive(false);
            // Any button click clears the shop-wide new marker, while the per-color badges are
            // still drawn by RefreshColorItems.
            shopData.ResetNewItem();
        }

        RefreshColorItems();
        
        isPickerShowed = !isPickerShowed;
        animator.SetTrigger(isPickerShowed ? "Show" : "Hide");
    }

    private void Update()
    {
        if (isPickerShowed)
        {
            // A touch that lands on UI, the picker itself included, keeps the grid open.
            if (!InputWrapper.IsPointerOverGameObject(0) && InputWrapper.GetTouchDown(0))
            {
                ClosePicker();
            }
        }
    }
}
