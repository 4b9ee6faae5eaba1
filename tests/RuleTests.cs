/*
 * Tests that replay play through the scene, checking the rules behind scoring, the gauge, card
 * unlocking, power-up rewards, event hookup and the SDK singleton. Each case drives public calls
 * or reflection, advances time with Host.Run so delayed effects land, then asserts on scene
 * objects, the shared G fields and the captured log.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules and branches that play rests on.</summary>
public class RuleTests : SceneTest
{
    [Fact]
    public void StarBandsAgreeOnTheGaugeTheWinPanelAndTheClearPanel()
    {
        // Gauge ranges map to stars and faces: 4 gives 1 star, 5 to 8 give 2, 9 to 12 give 3, 13
        // to 16 drop back to 2, and 17 gives 1, so both edges of each band are checked.
        var bands = new[] { (4, 1, "face0"), (5, 2, "face1"), (8, 2, "face1"), (9, 3, "face2"), (12, 3, "face2"), (13, 2, "face3"), (16, 2, "face3"), (17, 1, "face4") };
        foreach (var (gauge, stars, face) in bands)
        {
            UI.ChangeSliderTex(gauge);
            Assert.Equal(stars, Stars);
            Assert.Equal(face, UI.character.GetComponent<Image>().sprite.name);

            LevelManager.instance.Win();
            // The win panel is only checked after 0.6 s of simulated time has passed.
            Host.Run(0.6f);
            Assert.True(Find($"Canvas/win/{stars}star"));
            // Only the last log line is checked, so the win report must be the most recent entry.
            Assert.EndsWith($"Android: levelWon({stars})", log.ToString().TrimEnd());

            Press("Canvas/win/btn");
            Assert.Equal($"{stars}stars", Find("Canvas/clear/star").GetComponent<Animator>().state);
            Assert.Equal(face, Find("Canvas/clear/charecter").GetComponent<Image>().sprite.name);
        }
    }

    [Fact]
    public void CardCodesMoveOrSetTheGauge()
    {
        UnLock card = Scene.Card("a1").GetComponent<UnLock>();
        Scrollbar bar = UI.slider.GetComponent<Scrollbar>();
        // Starting from a gauge of 10, A3 adds to reach 13 and D5 subtracts to reach 8, while X, M
        // and N set 20, 10 and 1 whatever the previous value.
        var codes = new[] { ("A3", "13", 0.65f), ("D5", "8", 0.4f), ("X", "20", 1f), ("M", "10", 0.5f), ("N", "1", 0f) };
        foreach (var (code, gauge, value) in codes)
        {
            card.AddOrDel(code);
            Host.Run(0.3f);
            Assert.Equal(gauge, Gauge);
            Assert.Equal(value, bar.value, 3);
            Assert.Equal(int.Parse(gauge), G.fen);
        }

        // A second move within the first one's 0.22 s tween starts from the new readout.
        card.AddOrDel("A3");
        Host.Run(0.1f);
        card.AddOrDel("D2");
        Host.Run(0.3f);
        // Starting from 1, A3 reads 4 at once, so D2 lands on 4 - 2 = 2 and the bar settles at 0.1
        // instead of failing.
        Assert.False(G.isFail);
        Assert.Equal("2", Gauge);
        Assert.Equal(0.1f, bar.value, 3);
    }

    [Fact]
    public void GaugeLimitsPassAtOneAndTwentyAndFailOutside()
    {
        // 10 + 10 reaches the top limit of 20, then 20 - 19 reaches the bottom limit of 1; neither
        // fails.
        UI.ChangeSlider(10);
        Host.Run(0.3f);
        UI.ChangeSlider(-19);
        Host.Run(0.3f);
        Assert.Equal("1", Gauge);
        Assert.False(G.isFail);

        UI.ChangeSlider(-1);
        Assert.True(G.isFail);
        Assert.True(UI.Panel[1].transform.Find("Window/Tip/Tip1").gameObject.activeSelf);
        // The failure panel opens only after the 2 s delay.
        Host.Run(2f);
        Assert.True(Open(1));
        Assert.Equal("0", Gauge);

        // Restart puts the gauge back at 10, so +10 reaches 20 again and +1 makes 21, which fails
        // with the other tip.
        LevelManager.instance.restart();
        UI.ChangeSlider(10);
        Host.Run(0.3f);
        Assert.Equal("20", Gauge);
        Assert.False(G.isFail);
        UI.ChangeSlider(1);
        Assert.True(G.isFail);
        Assert.True(UI.Panel[1].transform.Find("Window/Tip/Tip0").gameObject.activeSelf);
    }

    private static object Call(UnLock card, string method, params object[] args)
    {
        // A misspelled method name makes GetMethod return null, so Invoke throws instead of the
        // test asserting.
        return typeof(UnLock).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(card, args);
    }

    [Fact]
    public void NameRules()
    {
        UnLock card = Scene.Card("c1_a1").GetComponent<UnLock>();
        Assert.Equal(new[] { "a", "b" }, (string[])Call(card, "UnLockName", "c3_a_b"));
        Assert.Empty((string[])Call(card, "UnLockName", "c3"));
        // The list must hold every required name; order and extra names do not matter.
        Assert.True((bool)Call(card, "ComparName", new List<string> { "b", "a", "x" }, new[] { "a", "b" }));
        Assert.False((bool)Call(card, "ComparName", new List<string> { "a" }, new[] { "a", "b" }));

        // Keys ending in ub and uy count into the first and second slots; a plain key like a1
        // counts nothing.
        card.AddKey("k1-ub");
        card.AddKey("h1-uy");
        card.AddKey("a1");
        Assert.Equal(new[] { 1, 1 }, G.bykey);
        // CanUnLock_by only checks, leaving the count at 1, while UnLock_by uses one up.
        Assert.True(card.CanUnLock_by("s1-lb"));
        Assert.Equal(1, G.bykey[0]);
        Assert.True(card.UnLock_by("s1-lb"));
        Assert.Equal(new[] { 0, 1 }, G.bykey);
        Assert.False(card.CanUnLock_by("s1-lb"));
        Assert.False(card.UnLock_by("s1-lb"));
        Assert.True(card.UnLock_by("j1-ly"));
        Assert.True(card.UnLock_by("a1"));
        Assert.Equal(new[] { 0, 0 }, G.bykey);

        Call(card, "OpenLockName", G.unlockname);
        Call(Scene.Card("k1-ub").GetComponent<UnLock>(), "OpenLockName", G.unlockname);
        // Both cards record their prefix under the shared g1 entry, in the order they were opened.
        Assert.Equal(new[] { "c1", "k1" }, G.unlockname["g1"]);
    }

    [Fact]
    public void SendPropMapsItsIdToAPowerUp()
    {
        // Ids are not used as indexes directly: 1 maps to 1, 2 to 0 and 0 to 2.
        foreach (var (id, kind) in new[] { (1, 1), (2, 0), (0, 2) })
        {
            SDKManager.instance.sendProp(id);
            Assert.Equal(kind, UI.daonum);
            Assert.Same(UI.daojuimg[kind], Find("Canvas/reward/cards").GetComponent<Image>().sprite);
        }
    }

    [Fact]
    public void AddEventTriggerNeedsATriggerAndSharesOneEntryPerType()
    {
        GameObject plain = Find("GameUI/Panel_Main/Title");
        // Without an EventTrigger component the call logs an error and adds none.
        UI.AddEventTrigger(plain.transform, EventTriggerType.PointerDown, b => { });
        Assert.Null(plain.GetComponent<EventTrigger>());
        Assert.Contains("Error: ", log.ToString());

        EventTrigger trigger = plain.AddComponent<EventTrigger>();
        int calls = 0;
        UI.AddEventTrigger(plain.transform, EventTriggerType.PointerDown, b => calls++);
        UI.AddEventTrigger(plain.transform, EventTriggerType.PointerDown, b => calls += 10);
        Assert.Single(trigger.triggers);
        trigger.OnPointerDown(new PointerEventData());
        // Both callbacks fire from the one PointerDown entry, giving 1 + 10.
        Assert.Equal(11, calls);
    }

    [Fact]
    public void SdkInstanceFindsAnInactiveOneOrMakesOne()
    {
        Host.Clear();
        GameObject holder = new GameObject("holder");
        holder.SetActive(false);
        SDKManager inactive = holder.AddComponent<SDKManager>();
        // An SDKManager on an inactive object is still returned.
        Assert.Same(inactive, SDKManager.Instance);

        Host.Clear();
        SDKManager made = SDKManager.Instance;
        // If none exists, one is made and named SDKManager.
        Assert.True(made);
        Assert.Equal("SDKManager", made.name);
    }
}
