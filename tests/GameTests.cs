/*
 * Drives the example game through Host with text commands ("click", "wait", "drag", "key") and
 * checks the returned screen text together with the GameManager's ship, sailors and UI. Voyage
 * starts a seeded run on a chosen difficulty, and SailUntil keeps sailing until a wanted line
 * appears. Tests share static engine state, so each one begins by calling Host.Start or Voyage.
 * Several tests compute one frame's expected change from Host.Step and then run "wait 0.1", so
 * they expect that command to advance exactly one frame.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// Each test plays the scenes of example/ with the commands a player types.
public class GameTests
{
    /// <summary>
    /// Refilled before every command in SailUntil, so afterwards it holds each sailor's morale just
    /// before the frame that showed the text; RobbingAShipAddsGoldAndMorale compares against it.
    /// </summary>
    static float[] moraleBefore;

    /// <summary>
    /// Seeding Random with 7 makes the events and rolls repeat on every run; Single also asserts
    /// that exactly one GameManager exists.
    /// </summary>
    static GameManager Voyage(string difficulty = "Normal")
    {
        Random.InitState(7);
        Host.Start();
        Host.Do("click " + difficulty);
        return Object.FindObjectsOfType<GameManager>().Single();
    }

    // Sails frame by frame, passing ports, until the screen shows the text.
    static string SailUntil(string text)
    {
        var gm = GameManager.get();
        var screen = "";
        // The screen starts empty, so at least one command always runs; the 5000 cap stops the
        // loop even if the text never shows up.
        for (int i = 0; i < 5000 && !screen.Contains(text); i++)
        {
            moraleBefore = gm.ship.sailors.Select(s => s.morale).ToArray();
            // A port panel offers "[Sail on!]", so clicking it lets the voyage continue instead of
            // waiting behind the panel.
            screen = Host.Do(screen.Contains("[Sail on!]") ? "click Sail on!" : "wait 0.1");
        }
        return screen;
    }

    static SailorBehaviour Behaviour(Sailor sailor)
    {
        // Single throws unless exactly one behaviour is bound to the sailor.
        return Object.FindObjectsOfType<SailorBehaviour>().Single(b => b.sailor == sailor);
    }

    [Fact]
    public void HowToPlayPagesTurnStopAtBothEndsAndGoBack()
    {
        Host.Start();
        Assert.Contains("Page 1:", Host.Do("click How to play"));
        // Prev on the first page stays on page 1, and the third Next below stays on page 4.
        Assert.Contains("Page 1:", Host.Do("click Prev"));
        Assert.Contains("Page 2:", Host.Do("click Next"));
        Host.Do("click Next");
        Host.Do("click Next");
        var last = Host.Do("click Next");
        Assert.Contains("Page 4:", last);
        Assert.DoesNotContain("Page 3:", last);
        var menu = Host.Do("click Back");
        Assert.Contains("[Normal]", menu);
        Assert.DoesNotContain("Page", menu);
    }

    [Theory]
    [InlineData("Normal")]
    [InlineData("Hard")]
    public void DifficultyStartsAVoyageWithItsParams(string difficulty)
    {
        var gm = Voyage(difficulty);
        // Same checks that the params object itself was chosen, not just one with equal values.
        Assert.Same(difficulty == "Hard" ? gm.hard : gm.normal, gm.p);
        Assert.Equal(gm.p.startingGold, gm.ship.gold);
        Assert.Equal(gm.p.startingFood, gm.ship.food, 0.05f);
        Assert.Equal(gm.p.sailorInit, gm.ship.sailors.Select(s => s.currentArea.Value));
    }

    [Fact]
    public void QuitEndsTheHost()
    {
        // The script has Quit first; with no GameManager found afterwards, the following "click
        // Normal" never started a voyage.
        System.Console.SetIn(new StringReader("click Quit\nclick Normal\n"));
        Host.Main();
        Assert.Empty(Object.FindObjectsOfType<GameManager>());
    }

    [Fact]
    public void VoyageSeatsTheCrewAndShowsTheStores()
    {
        var gm = Voyage();
        foreach (var s in gm.ship.sailors)
        {
            var b = Behaviour(s);
            Assert.Equal(s.currentArea, b.currentArea.area);
            // The parent of a seated sailor must be one of its area's slots.
            Assert.Contains(b.transform.parent, b.currentArea.slots);
        }
        // Only the active UI rows count, and their name tags must follow the order of the sailor
        // list.
        Assert.Equal(gm.ship.sailors.Select(s => s.name), gm.sailorUIs.Where(ui => ui.gameObject.activeSelf).Select(ui => ui.nameTag.text));
        Assert.Equal(gm.p.startingGold.ToString(), gm.goldText.text);
        Assert.Equal(gm.p.startingRum.ToString("0.00") + " l", gm.rumText.text);
        Assert.Equal(gm.p.startingFood, float.Parse(gm.foodText.text.Split(' ')[0]), 0.05f);
    }

    [Fact]
    public void SailingGainsDistanceAndEatsFoodForTheCrew()
    {
        var gm = Voyage();
        float food = gm.ship.food, distance = gm.ship.distance;
        Host.Do("wait 5");
        Assert.True(gm.ship.distance > distance + 5);
        // With 4 sailors the drop is foodPerSailorSecond × 5 × 4, with 1e-3 slack for float
        // summing over many frames.
        Assert.Equal(food - gm.p.foodPerSailorSecond * 5 * gm.ship.sailors.Count, gm.ship.food, 1e-3f);
        Assert.Equal(string.Format("Progress: {0:0}", gm.ship.distance), gm.progressText.text);
        Assert.Equal(gm.ship.distance / gm.p.goalDistance, gm.distanceSlider.value, 1e-5f);
        Assert.True(int.Parse(gm.speedText.text.Split(' ')[0]) > 0);
    }

    [Fact]
    public void DraggedSailorMovesToAFreeSlotAndBackFromAFullArea()
    {
        var gm = Voyage();
        var sailor = gm.ship.sailors[2];
        var b = Behaviour(sailor);
        var slot = b.transform.parent;
        // Sailors are numbered from 1, so "3" is sailors[2]; Sails is full, so the sailor stays in
        // Navigation and returns to the same slot and position.
        Host.Do("drag 3 Sails");
        Assert.Equal(Area.Navigation, sailor.currentArea);
        Assert.Same(slot, b.transform.parent);
        Assert.Equal(slot.position, b.transform.position);
        Host.Do("drag 3 Cabin");
        Assert.Equal(Area.Cabin, sailor.currentArea);
        Assert.Equal("Cabin", b.transform.parent.parent.gameObject.name);
        Assert.Equal(b.transform.parent.position, b.transform.position);
        // Sailor 3 has left Navigation for the Cabin, so its freed slot takes sailor 4.
        Host.Do("drag 4 Navigation");
        Assert.Equal(Area.Navigation, gm.ship.sailors[3].currentArea);
    }

    [Fact]
    public void SailorTakenFromTheRumIsDrunk()
    {
        var gm = Voyage();
        // No modifier is applied while the sailor sits at the rum; it appears only on leaving, and
        // the production text then turns red.
        Host.Do("drag 4 Rum");
        Assert.Empty(gm.ship.sailors[3].modifiers);
        Host.Do("drag 4 Lookout");
        Assert.Same(gm.p.modifiers.drankRum, gm.ship.sailors[3].modifiers.Single().type);
        Assert.Equal(Color.red, gm.sailorUIs[3].prod.color);
    }

    [Fact]
    public void PlankRemovesTheSailorAndFrightensTheRest()
    {
        var gm = Voyage();
        var doomed = gm.ship.sailors[1];
        var b = Behaviour(doomed);
        Host.Do("drag 2 Plank");
        Assert.DoesNotContain(doomed, gm.ship.sailors);
        Assert.Equal(3, gm.ship.sailors.Count);
        // Each survivor carries exactly one modifier, of the sailorKilled type.
        Assert.All(gm.ship.sailors, s => Assert.Same(gm.p.modifiers.sailorKilled, s.modifiers.Single().type));
        Assert.DoesNotContain(b, Object.FindObjectsOfType<SailorBehaviour>());
        // With three sailors left, the fourth UI row is hidden.
        Assert.False(gm.sailorUIs[3].gameObject.activeSelf);
    }

    [Fact]
    public void PortSellsFoodAndRumAndHiresOnce()
    {
        var gm = Voyage();
        // Gold 28 is set before reaching the port, so the purchases below are paid from a known
        // amount.
        gm.ship.gold = 28;
        SailUntil("You reach a port.");
        var hire = Object.FindObjectsOfType<TMP_Text>().Select(t => t.text).Single(t => t.StartsWith("Hire"));
        Host.Do("click " + hire);
        Assert.Equal(5, gm.ship.sailors.Count);
        Assert.NotNull(Behaviour(gm.ship.sailors[4]).currentArea);
        // A reply starting with "usage" means the hire button is gone, so hiring works only once.
        Assert.StartsWith("usage", Host.Do("click " + hire));
        Assert.Equal(5, gm.ship.sailors.Count);
        int gold = gm.ship.gold;
        float food = gm.ship.food, rum = gm.ship.rum;
        Host.Do("click Buy 2kg of food for 3 gold");
        Assert.Equal(gold - 3, gm.ship.gold);
        Assert.Equal(food + 2, gm.ship.food);
        // Rum is bought until less than 5 gold remains, which leaves the button disabled; a click
        // then changes nothing.
        while (gm.ship.gold >= 5)
            Host.Do("click Buy 1l of rum for 5 gold");
        gold = gm.ship.gold;
        Assert.Equal("Buy 1l of rum for 5 gold is disabled", Host.Do("click Buy 1l of rum for 5 gold"));
        Assert.Equal(gold, gm.ship.gold);
        Assert.True(gm.ship.rum > rum);

        // A button that opens the panel anew refreshes only the new buttons.
        gm.interaction.AddAction("Ask again", delegate
        {
            gm.interaction.Go("Asked again.");
            // The condition returns false, so this new button must show as disabled even though
            // the panel was rebuilt from inside another button's action.
            gm.interaction.AddAction("Buy", delegate { }, () => false);
        });
        Host.Do("click Ask again");
        Assert.Equal("Buy is disabled", Host.Do("click Buy"));
    }

    [Fact]
    public void RobbingAShipAddsGoldAndMorale()
    {
        var gm = Voyage();
        var screen = SailUntil("rob them");
        // The event line holds "+N ...", so the text between '+' and the next space is the gold
        // gained.
        int num = int.Parse(screen.Split('+')[1].Split(' ')[0]);
        // InRange is inclusive, so max - 1 checks that the roll stays below eventGoldMax.
        Assert.InRange(num, gm.p.eventGoldMin, gm.p.eventGoldMax - 1);
        Assert.Equal(gm.p.startingGold + num, gm.ship.gold);
        for (int i = 0; i < moraleBefore.Length; i++)
            Assert.True(gm.ship.sailors[i].morale >= Mathf.Min(1, moraleBefore[i] + gm.p.eventMoraleBoost - 0.01f));
    }

    [Fact]
    public void LowMoraleBreedsMutinyAndLoses()
    {
        var gm = Voyage();
        // Morale 0.1 for every sailor must lead to exactly one mutiny before the lose screen.
        gm.ship.sailors.ForEach(s => s.morale = 0.1f);
        var screen = SailUntil("You Lose!");
        Assert.Equal(1, gm.ship.mutiny);
        Assert.Contains("[Normal]", Host.Do("click Main Menu"));
    }

    [Fact]
    public void GoalDistanceWinsAndSailingGoesOn()
    {
        var gm = Voyage();
        // Reaching goalDistance shows the win panel after one frame, while the progress line stays
        // on screen.
        gm.ship.distance = gm.p.goalDistance;
        var screen = Host.Do("wait 0.1");
        Assert.Contains("Win: You Win!", screen);
        Assert.Contains("Progress: ", screen);
        float distance = gm.ship.distance;
        Host.Do("click Continue Sailing!");
        Assert.False(gm.win.gameObject.activeSelf);
        Assert.True(gm.ship.distance > distance);
    }

    [Fact]
    public void EscapePausesEverythingUntilPressedAgain()
    {
        var gm = Voyage();
        Assert.Contains("Interaction: Paused", Host.Do("key escape"));
        float distance = gm.ship.distance, food = gm.ship.food, morale = gm.ship.sailors[0].morale;
        Host.Do("wait 2");
        // The drag is made while paused and must be ignored: sailor 3 stays in Navigation.
        Host.Do("drag 3 Cabin");
        Assert.Equal(distance, gm.ship.distance);
        Assert.Equal(food, gm.ship.food);
        Assert.Equal(morale, gm.ship.sailors[0].morale);
        Assert.Equal(Area.Navigation, gm.ship.sailors[2].currentArea);
        Assert.DoesNotContain("Paused", Host.Do("key escape"));
        Host.Do("wait 1");
        Assert.True(gm.ship.distance > distance);
    }

    [Fact]
    public void SharedAreaDrawsLowMoraleTowardTheCharismaWeightedAverage()
    {
        var gm = Voyage();
        Sailor low = gm.ship.sailors[0], high = gm.ship.sailors[1];
        low.morale = 0.2f;
        // Each sailor first loses the Sails area's loss; then the lower one moves toward the
        // charisma-weighted mean. For example, with charisma 1 and 3, a = 0.2 and b = 0.6 give an
        // average of (0.2 + 1.8) / 4 = 0.5, and low rises by 0.3 × charismaFactor × Step.
        float loss = -gm.p.areas.sails.moralePerSecond * Host.Step;
        float a = low.morale - loss, b = high.morale - loss;
        float average = (a * low.charisma + b * high.charisma) / (low.charisma + high.charisma);
        Host.Do("wait 0.1");
        Assert.Equal(a + (average - a) * gm.p.charismaFactor * Host.Step, low.morale, 1e-5f);
        // Only the lower morale is pulled, so the higher sailor keeps just its area loss.
        Assert.Equal(b, high.morale, 1e-5f);
    }

    [Fact]
    public void CloudsDriftWhileSailingAndStandStillWhilePaused()
    {
        Voyage();
        var clouds = Object.FindObjectsOfType<CloudBehaviour>().Single().transform;
        Host.Do("wait 5");
        // Five seconds give time for at least one cloud to spawn; during the pause neither the x
        // position nor the cloud count may change.
        Assert.True(clouds.childCount > 0);
        float x = clouds.GetChild(0).position.x;
        Host.Do("wait 1");
        Assert.True(clouds.GetChild(0).position.x < x);
        Host.Do("key escape");
        x = clouds.GetChild(0).position.x;
        int count = clouds.childCount;
        Host.Do("wait 5");
        Assert.Equal(x, clouds.GetChild(0).position.x);
        Assert.Equal(count, clouds.childCount);
    }

    // The rules the jobs rest on.

    [Fact]
    public void NoFoodCostsMorale()
    {
        var gm = Voyage();
        var sailor = gm.ship.sailors[2];
        float morale = sailor.morale;
        Host.Do("wait 0.1");
        // The loss of a fed frame is measured first, so the difference isolates the penalty for
        // having no food.
        float fed = morale - sailor.morale;
        gm.ship.food = 0;
        morale = sailor.morale;
        Host.Do("wait 0.1");
        Assert.Equal(gm.p.noFoodMoralePenaltyPerSecond * Host.Step, morale - sailor.morale - fed, 1e-5f);
    }

    [Fact]
    public void ModifiersExpire()
    {
        var gm = Voyage();
        var modifier = gm.p.modifiers.drankRum.genModifier();
        // 0.15 s outlasts the first 0.1 s frame but not the second; the colour turns white one
        // frame after the modifier is removed.
        modifier.timeLeft = 0.15f;
        gm.ship.sailors[0].modifiers.Add(modifier);
        Host.Do("wait 0.1");
        Assert.Equal(Color.red, gm.sailorUIs[0].prod.color);
        Host.Do("wait 0.1");
        Assert.Empty(gm.ship.sailors[0].modifiers);
        Host.Do("wait 0.1");
        Assert.Equal(Color.white, gm.sailorUIs[0].prod.color);
    }

    [Fact]
    public void RunningGalleyUsesMoreFoodAndSoftensMoraleLoss()
    {
        var gm = Voyage();
        Host.Do("drag 4 Galley");
        var navigator = gm.ship.sailors[2];
        float food = gm.ship.food, morale = navigator.morale;
        Host.Do("wait 0.1");
        float perFrame = gm.p.foodPerSailorSecond * Host.Step * gm.ship.sailors.Count;
        // A staffed galley multiplies the crew's food use and scales the navigator's morale loss
        // by the galley's multipliers.
        Assert.Equal(perFrame * gm.p.areas.galley.globalFoodUsageMultiplier, food - gm.ship.food, 1e-5f);
        Assert.Equal(-gm.p.areas.navigation.moralePerSecond * Host.Step * gm.p.areas.galley.globalMoraleMultiplier, morale - navigator.morale, 1e-5f);
        // With the galley sailor's morale at 0.1, food use falls back to the plain per-sailor
        // amount.
        gm.ship.sailors[3].morale = 0.1f;
        food = gm.ship.food;
        Host.Do("wait 0.1");
        Assert.Equal(perFrame, food - gm.ship.food, 1e-5f);
    }
}
