// SaveGameData's heart rules and ShopData's unlock and picker rules, on the assets the boot scene holds.
using System;
using System.Collections.Generic;
using CyreVex;
using UnityEngine;
using Xunit;

public class HeartsAndColoursTests
{
    [Fact]
    public void RefreshHeartStopsAtTheCapAndClearsTheCountdown()
    {
        // Each test boots its own Game inside using, so that Game is disposed when the test ends
        // and the next test boots afresh.
        using (var game = new Game().Boot())
        {
            SaveGameData data = Assets.SaveGameData;
            data.LocalData.Hearts = 0;
            // The deadline is ten bonus intervals in the past, more hearts than a cap of 5 can
            // take, so RefreshHeart has to stop at MaxHearts instead of adding one heart per
            // elapsed interval.
            data.LocalData.CountDownTime = DateTime.Now.AddSeconds(-10 * GameSettings.BonusHeartTime).ToString();
            data.RefreshHeart();
            Assert.Equal(GameSettings.MaxHearts, data.Hearts);
            // With the hearts full no countdown runs, so the saved deadline becomes empty rather
            // than keeping an old time.
            Assert.Equal(string.Empty, data.CountDownTime);
        }
    }

    [Fact]
    public void ATargetReachedUnlocksItsColourAndAFullPickerDropsItsLast()
    {
        using (var game = new Game().Boot())
        {
            ShopData shop = Assets.ShopData;
            // A full picker of four ids: an unlock is expected to put the new colour's id in front
            // and push 13 off the end.
            shop.pickerItems = new List<int> { 0, 11, 12, 13 };
            int red = shop.colorItems.FindIndex(c => c.targetGroup == TargetGroup.FINISH_LEVEL && c.targetAmount == 3);

            // The two calls differ only in the second argument: for 3 to 5, where Red's target of
            // 3 was already met, the asserts expect nothing; for 2 to 5, where the target is
            // crossed, they expect Red's index.
            Assert.Equal(-1, shop.GetUnlockedNewItem(TargetGroup.FINISH_LEVEL, 3, 5));
            Assert.Equal(red, shop.GetUnlockedNewItem(TargetGroup.FINISH_LEVEL, 2, 5));
            Assert.True(shop.colorItems[red].isNew);
            // unlockedItem.value holds the colour as '#' followed by the six-digit RGB hex.
            Assert.Equal("#" + ColorUtility.ToHtmlStringRGB(shop.colorItems[red].color), shop.unlockedItem.value);
            Assert.Equal(new List<int> { shop.colorItems[red].ID, 0, 11, 12 }, shop.pickerItems);
        }
    }

    [Fact]
    public void ThePickerIsSavedAndReadBackThroughOfflineData()
    {
        using (var game = new Game().Boot())
        {
            ShopData shop = Assets.ShopData;
            shop.pickerItems = new List<int> { 5, 2, 9 };
            shop.SaveLocal();
            Assert.Equal("5,2,9", OfflineData.GetString("COLOR_PICKER", ""));

            game.Launch();
            // Read back through Assets.ShopData after Launch, so the list has to be parsed from
            // the stored comma-joined string in the same order.
            Assets.ShopData.LoadLocal();
            Assert.Equal(new List<int> { 5, 2, 9 }, Assets.ShopData.pickerItems);
        }
    }
}
