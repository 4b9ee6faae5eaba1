/*
 * Plays short scripted games on the scene that Scene.Load builds, through the same Tap, Drag,
 * Press and Send calls the console start uses. Each test checks the labels, cards, power-up
 * counts, saved PlayerPrefs values and Android log lines that follow. Cards carry the names given
 * in Scene.Load and are renamed in play, so a locked card such as s1_c1-lb is later found as
 * s1_c1. Several tests call Host.Run between steps, so a timed panel, a hint or a key still in
 * flight is caught in the state under test. Panel indexes here follow the Canvas order: 0 win, 1
 * fail, 2 red packet, 3 reward, 4 clear.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>What the player and the Android side do, one short test each.</summary>
public class PlayTests : SceneTest
{
    [Fact]
    public void StartLaysOutLevelOne()
    {
        // Level one starts at gauge 10 with three stars, no max power-up and its add button shown.
        // c1_a1 lies face down because a1, which its name lists, is still in play.
        Assert.Equal("1", UI.textLevel.text);
        Assert.Equal("10", Gauge);
        Assert.Equal(3, Stars);
        Assert.Equal("0", Text(UI.daoju[1], "Text_MaxNum"));
        Assert.True(UI.daoju[1].transform.Find("Btn_minadd").gameObject.activeSelf);
        // Scene.Load puts six level-one cards in g1 and four in g2.
        Assert.Equal(10, G.gamedict["g1"].Count + G.gamedict["g2"].Count);
        Assert.True(FaceDown("c1_a1"));
        Assert.False(FaceDown("a1"));
        Assert.Contains("Android: unityLoadead()", log.ToString());
    }

    [Fact]
    public void TapCollectsMovesTheGaugeAndUnlocks()
    {
        // a1 (code A3) takes the gauge from 10 to 13 and reveals c1_a1, whose code child plays
        // "cards". a1 is looked up through d1's parent because Scene.Card skips hidden cards.
        Tap("a1");
        Assert.False(Scene.Card("d1").transform.parent.Find("a1").gameObject.activeSelf);
        Assert.Equal("13", Gauge);
        Assert.False(FaceDown("c1_a1"));
        Assert.Equal("cards", Scene.Card("c1_a1").transform.GetChild(0).GetComponent<Animator>().state);

        // k1-ub adds a b key, which comes to rest on its slot, while s1_c1-lb stays face down.
        Tap("k1-ub");
        Assert.Equal(1, G.bykey[0]);
        Assert.Equal(UI.bykeypos[0].transform.position, G.bykeyobj[0].transform.position);
        Assert.True(FaceDown("s1_c1-lb"));

        // Revealing s1_c1-lb spends the key, hides the key object and renames the card s1_c1. Over
        // a1, k1-ub, c1_a1 and s1_c1 the gauge runs 10 + 3 - 1 + 1 - 2 = 11.
        Tap("c1_a1");
        Assert.Equal(0, G.bykey[0]);
        Assert.False(G.bykeyobj[0].activeSelf);
        Assert.False(FaceDown("s1_c1"));
        Host.Run(0.5f);
        Tap("s1_c1");
        Assert.Equal("11", Gauge);

        // A second key, tapped while the first still flies, goes to the other locked card.
        Scene.Send("gotoLevel", "2");
        Scene.Tap("h1-uy");
        Host.Run(0.3f);
        Tap("w1-uy");
        Assert.NotNull(Scene.Card("j1"));
        Assert.NotNull(Scene.Card("e1"));
    }

    [Fact]
    public void FailThenRestart()
    {
        // x1 then a1 ends the game with the lose_20 animation. The fail panel shows only after the
        // two seconds run here.
        Tap("x1", "a1");
        Assert.True(G.isFail);
        Assert.Equal("lose_20", UI.character.GetComponent<Animator>().state);
        Host.Run(2f);
        Assert.True(Open(1));
        Assert.Equal("1", Text(UI.Panel[1], "Window/Level/Text_level"));

        // Restart closes the panel, clears the fail flag and lays level one out again from gauge
        // 10.
        Press("Canvas/fail/Buttons/restart");
        Assert.False(Open(1));
        Assert.False(G.isFail);
        Assert.Equal("10", Gauge);
        Assert.NotNull(Scene.Card("x1"));
    }

    [Fact]
    public void FailThenRevive()
    {
        // n1 then d1 also fails, but with lose_1.
        Tap("n1", "d1");
        Assert.Equal("lose_1", UI.character.GetComponent<Animator>().state);
        Host.Run(2f);
        Assert.True(Open(1));

        // Revive keeps play going: the gauge and fen return to 10, n1 stays collected, and a1
        // still adds 3.
        Press("Canvas/fail/Buttons/revive");
        Assert.False(Open(1));
        Assert.Equal("10", Gauge);
        Assert.Equal(10, G.fen);
        Assert.Throws<System.ArgumentException>(() => Scene.Card("n1"));
        Tap("a1");
        Assert.Equal("13", Gauge);
    }

    [Fact]
    public void WinWithStarsThenNextLevel()
    {
        // All ten level-one cards in this order win with three stars. r1, tapped last, opens the
        // reward panel, which btn_close dismisses before the checks.
        Tap("x1", "n1", "m1", "a1", "d1", "k1-ub", "c1_a1", "t1_a1~zd", "s1_c1", "r1");
        Press("Canvas/reward/btn_close");
        Assert.True(G.IfWin());
        Assert.True(Open(0));
        Assert.True(Find("Canvas/win/3star"));
        Assert.Contains("Android: levelWon(3)", log.ToString());

        // The star button leads to the clear panel, which shows the finished level 1 and plays
        // 3stars. btn_lingqu then loads level 2 with every panel from 0 to 4 closed.
        Press("Canvas/win/3star/btn");
        Assert.False(Open(0));
        Assert.True(Open(4));
        Assert.Equal("1", Text(UI.Panel[4], "Text_level"));
        Assert.Equal("3stars", Find("Canvas/clear/star").GetComponent<Animator>().state);

        Press("Canvas/clear/btn_lingqu");
        Assert.Equal("2", UI.textLevel.text);
        Assert.NotNull(Scene.Card("p1"));
        for (int i = 0; i <= 4; i++) Assert.False(Open(i));
    }

    [Fact]
    public void StagingParksACardThatATapCollects()
    {
        // Staging a1 parks it on the target, disables its UnLock and already reveals c1_a1. The
        // gauge stays at 10 until a tap collects the card for 13.
        Scene.Drag("a1", "staging");
        Host.Run(0.6f);
        GameObject a1 = Scene.Card("a1");
        Assert.Equal(UI.Staging.transform.position, a1.transform.position);
        Assert.Same(a1, G.Stagingobj);
        Assert.False(a1.GetComponent<UnLock>().enabled);
        Assert.False(FaceDown("c1_a1"));
        Assert.Equal("10", Gauge);

        Tap("a1");
        Assert.False(a1.activeSelf);
        Assert.Null(G.Stagingobj);
        Assert.Equal("13", Gauge);

        // Staging c1_a1 spends the held key on s1_c1-lb, which a tap then collects.
        Tap("k1-ub");
        Scene.Drag("c1_a1", "staging");
        Host.Run(0.6f);
        // s1_c1 is looked up before the tap, since a collected card is no longer found.
        GameObject s1 = Scene.Card("s1_c1");
        Tap("s1_c1");
        Assert.False(s1.activeSelf);

        // A key tapped while a staged key still flies goes to the other locked card.
        Scene.Send("gotoLevel", "2");
        Scene.Drag("h1-uy", "staging");
        Scene.Tap("h1-uy");
        Host.Run(0.3f);
        Tap("w1-uy");
        Assert.NotNull(Scene.Card("e1"));
    }

    [Fact]
    public void DeleteSpendsAPowerUpAndIsRefusedWithoutOne()
    {
        // Without a delete power-up the drop is refused: d1 stays active and goes back to where it
        // started.
        GameObject d1 = Scene.Card("d1");
        Vector3 start = d1.transform.position;
        Scene.Drag("d1", "delete");
        Assert.True(d1.activeSelf);
        Assert.Equal(start, d1.transform.position);

        // Once a power-up is added, deleting d1 hides it and saves 0 under "del". The gauge stays
        // at 10, so d1's D2 never applies.
        Press("GameUI/Panel_Main/Delete/Btn_minadd");
        Assert.Equal(1, G.daoju[2]);
        Scene.Drag("d1", "delete");
        Assert.False(d1.activeSelf);
        Assert.Equal(0, G.daoju[2]);
        Assert.Equal(0, PlayerPrefs.GetInt("del", -1));
        Assert.Equal("10", Gauge);

        // A key deleted while another key flies goes to the other locked card.
        Press("GameUI/Panel_Main/Delete/Btn_minadd");
        Scene.Send("gotoLevel", "2");
        Scene.Tap("h1-uy");
        Host.Run(0.3f);
        Scene.Drag("w1-uy", "delete");
        Host.Run(0.6f);
        Assert.NotNull(Scene.Card("e1"));
    }

    [Fact]
    public void MaxAndMinUseAPowerUpWhenOneIsHeld()
    {
        // With none held, Btn_max leaves the gauge at 10. After an add it takes the gauge to 20
        // and the scrollbar to 1, and Btn_min then takes them to 1 and 0.
        Press("GameUI/Panel_Main/Btn_max");
        Assert.Equal("10", Gauge);

        Press("GameUI/Panel_Main/Btn_max/Btn_minadd");
        Press("GameUI/Panel_Main/Btn_max");
        Assert.Equal("20", Gauge);
        Assert.Equal(1f, UI.slider.GetComponent<Scrollbar>().value);
        Assert.Equal(0, G.daoju[1]);
        Assert.Equal(0, PlayerPrefs.GetInt("max", -1));

        Press("GameUI/Panel_Main/Btn_min/Btn_minadd");
        Press("GameUI/Panel_Main/Btn_min");
        Assert.Equal("1", Gauge);
        Assert.Equal(0f, UI.slider.GetComponent<Scrollbar>().value);
        Assert.Equal(1, G.fen);
    }

    [Fact]
    public void AddButtonsGiveAPowerUpThatIsSaved()
    {
        // An add saves the count under "min" and hides the add button while one is held.
        Press("GameUI/Panel_Main/Btn_min/Btn_minadd");
        Assert.Equal("1", Text(UI.daoju[0], "Text_MaxNum"));
        Assert.False(UI.daoju[0].transform.Find("Btn_minadd").gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("min"));

        // Loading again keeps the PlayerPrefs values, so the count reads back as 1 after the first
        // frames.
        Scene.Load();
        Host.Run(0.3f);
        Assert.Equal(1, G.daoju[0]);
        Assert.Equal("1", Text(UI.daoju[0], "Text_MaxNum"));
    }

    [Fact]
    public void FastTapsOpenTheRedPacketAndAcceptClosesIt()
    {
        // Four presses a second apart do not open the red packet. Twelve presses with no time
        // between them open its panel and tell Android.
        for (int i = 0; i < 4; i++)
        {
            Scene.Press("GameUI/Panel_Main/hongbao/Btn_hongbao");
            Host.Run(1f);
        }
        Assert.False(Open(2));

        for (int i = 0; i < 12; i++) Press("GameUI/Panel_Main/hongbao/Btn_hongbao");
        Assert.True(Open(2));
        Assert.Contains("Android: openRedPacket()", log.ToString());

        Press("Canvas/redpacket/Window/accept");
        Assert.False(Open(2));
    }

    [Fact]
    public void UnknownCodeOpensTheRewardPanel()
    {
        // r1 opens the reward panel with the picture for power-up daonum. Claiming adds one of
        // that kind and saves it under its key, with the key array indexed like daoju: min, max,
        // del.
        Tap("r1");
        Assert.True(Open(3));
        int kind = UI.daonum;
        Assert.Same(UI.daojuimg[kind], Find("Canvas/reward/cards").GetComponent<Image>().sprite);
        Press("Canvas/reward/btn_lingqu");
        Assert.False(Open(3));
        Assert.Equal(1, G.daoju[kind]);
        Assert.Equal(1, PlayerPrefs.GetInt(new[] { "min", "max", "del" }[kind]));

        // sendProp reopens the panel, and closing it with btn_close grants nothing, so daoju[1] is
        // 1 only if the claimed kind was 1.
        Scene.Send("sendProp", "1");
        Press("Canvas/reward/btn_close");
        Assert.False(Open(3));
        Assert.Equal(kind == 1 ? 1 : 0, G.daoju[1]);
    }

    [Fact]
    public void IdleHintThenARevealedRewardCard()
    {
        // Five idle seconds bring the hand hint over a1.
        Host.Run(5f);
        Assert.True(UI.hand.activeSelf);
        Assert.Equal(Scene.Card("a1").transform.position, UI.hand.transform.position);

        // Tapping a1 hides the hint and reveals t1_a1~zd. Its reward adds one max power-up and
        // shows hand2 and the greyed min button.
        Tap("a1");
        Assert.False(UI.hand.activeSelf);
        Assert.Equal(1, G.daoju[1]);
        Assert.True(UI.hand2.activeSelf);
        Assert.True(UI.min_no.activeSelf);
    }

    [Fact]
    public void AndroidMessages()
    {
        // The revive message works like the button: the fail flag is cleared and the gauge is back
        // to 10, and d1 then takes it to 8.
        Tap("x1", "a1");
        Scene.Send("revive", "");
        Assert.False(G.isFail);
        Assert.Equal("10", Gauge);
        Tap("d1");
        Assert.Equal("8", Gauge);

        // After restar, frames must run before the level shows again at 10 with x1 back.
        Scene.Send("restar", "");
        Host.Run(0.3f);
        Assert.Equal("10", Gauge);
        Assert.NotNull(Scene.Card("x1"));

        Scene.Send("openRedPacket", "");
        Assert.True(Open(2));
        Scene.Send("closeRedPacket", "");
        Assert.False(Open(2));

        // A text that is not a number is logged and opens nothing, while "2" opens the reward
        // panel.
        Scene.Send("sendProp", "abc");
        Assert.False(Open(3));
        Assert.Contains("sendProp 无效信息 abc", log.ToString());
        Scene.Send("sendProp", "2");
        Assert.True(Open(3));

        // A bad level number is ignored, and "2" loads level two.
        Scene.Send("gotoLevel", "x");
        Assert.Equal("1", UI.textLevel.text);
        Scene.Send("gotoLevel", "2");
        Assert.Equal("2", UI.textLevel.text);
        Assert.NotNull(Scene.Card("p1"));

        // showRedPacket 0 hides the title and the red packet button, and 1 shows them again.
        Scene.Send("showRedPacket", "0");
        Assert.False(Find("GameUI/Panel_Main/Title"));
        Assert.False(Find("GameUI/Panel_Main/hongbao"));
        Scene.Send("showRedPacket", "1");
        Assert.True(Find("GameUI/Panel_Main/Title"));
        Assert.True(Find("GameUI/Panel_Main/hongbao"));
    }
}
