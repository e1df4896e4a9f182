/*
 * Runs the voyage: it picks the difficulty Params saved by the main menu, builds the Ship and
 * spawns a SailorBehaviour into its area for each sailor. Each unpaused frame, Update drains food,
 * updates modifiers and morale, sums per-sailor distance into speed and advances mutiny. It then
 * checks, in order, for a loss, the win screen, a port and a raid. Each of these opens a panel,
 * and Paused reports whether a panel is active. Other behaviours find this one through get and
 * read p, speed and dragging.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public Ship ship;
    [HideInInspector]
    public Params p;
    public Params hard;
    public Params normal;
    public InteractionBehaviour interaction;
    public InteractionBehaviour win;
    public TMP_Text debugText;
    public TMP_Text goldText;
    public TMP_Text foodText;
    public TMP_Text rumText;
    public TMP_Text speedText;
    public TMP_Text progressText;
    public Slider mutinySlider;
    public Slider distanceSlider;
    public SailorBehaviour sailorPrefab;
    private bool shownWinScreen;

    /// <summary>
    /// Distance thresholds for the next port and the next raid. nextEvent is compared with
    /// ship.eventDist, not with ship.distance.
    /// </summary>
    private float nextPort;
    private float nextEvent;
    private int portsReached;

    private AreaBehaviour[] areas;
    public SailorUIBehaviour[] sailorUIs;
    [HideInInspector]
    public SailorBehaviour dragging;
    [HideInInspector]
    public float speed;
    public Sprite[] faces;
    private int nextIcon;


    private void Start()
    {
        // Any saved value other than "hard" falls through to normal, including an unset key.
        switch (PlayerPrefs.GetString("diff", "normal"))
        {
            default:
            case "normal":
                p = normal;
                break;
            case "hard":
                p = hard;
                break;
        }
        
        areas = FindObjectsOfType<AreaBehaviour>();
        nextEvent = Random.Range(p.minDistToEvent, p.maxDistToEvent);
        nextPort = p.portDistance;
        ship = new Ship(p);
        foreach (var sailor in ship.sailors)
        {
            PlaceSailor(sailor, nextSprite());
        }
    }

    private void Update()
    {
        if (Paused())
            return;

        if (Input.GetKeyDown("escape"))
        {
            interaction.Go("Paused");
            interaction.AddAction("Main Menu", delegate 
            {
                SceneManager.LoadScene("main_menu");
            });
            interaction.AddDiscardAction("Continue Sailing!");
            return;
        }

        float delta = Time.deltaTime * p.globalTimeMuliplier;

        // A galley sailor counts as running above 0.1 morale, and if one runs, food use is scaled
        // by the galley multiplier. For example, 3 sailors at 0.01 per second with delta 0.02 use
        // 0.0006 kg, times that multiplier.
        bool anyRunning = ship.sailors.Exists(s => s.currentArea == Area.Galley && s.morale > 0.1f);
        ship.food -= p.foodPerSailorSecond * delta * ship.sailors.Count * (anyRunning ? p.areas.galley.globalFoodUsageMultiplier : 1);
        ship.food = Mathf.Max(ship.food, 0);

        // The galley scales morale loss only while there is food left.
        anyRunning = anyRunning && ship.food > 0;

        speed = 0;
        float avgMorale = 0;
        int j = 0;
        foreach (var sailor in ship.sailors)
        {
            // prod is the product of all active modifier effMods, the same factor that
            // Sailor.getEfficiency applies to morale. Each modifier's time is counted down here
            // and expired ones are dropped.
            float prod = 1;
            foreach(var modifier in sailor.modifiers)
            {
                modifier.timeLeft -= delta;
                prod *= modifier.type.effMod;
            }
            sailor.modifiers.RemoveAll(m => m.timeLeft <= 0);
            var mpps = sailor.currentArea.getParams(p).getMoralePerSecond(ship, delta) * delta;
            // Only a falling morale change is scaled by the galley multiplier; gains pass
            // unchanged.
            sailor.morale += mpps * (anyRunning && mpps < 0 ? p.areas.galley.globalMoraleMultiplier : 1);
            if (ship.food == 0)
            {
                sailor.morale -= p.noFoodMoralePenaltyPerSecond * delta;
            }
            // Indexes sailorUIs in sailor order, so there must be a UI entry for every sailor;
            // hiring is offered only below seven sailors.
            if (prod > 1)
            {
                sailorUIs[j].prod.color = Color.green;
            }
            else if (prod < 1)
            {
                sailorUIs[j].prod.color = Color.red;
            }
            else if (prod == 1)
            {
                sailorUIs[j].prod.color = Color.white;
            }

            sailor.morale = Mathf.Clamp(sailor.morale, 0, 1);
            avgMorale += sailor.morale;
            // Each sailor adds its area rate times delta, morale and prod to this frame's distance
            // and event progress, so a sailor at zero morale adds nothing.
            speed += sailor.currentArea.getParams(p).getDistancePerEfficiencySecond() * delta * sailor.morale * prod;
            ship.eventDist += sailor.currentArea.getParams(p).eventDistPerEfficiencySecond * delta * sailor.morale * prod;
            j++;
        }

        avgMorale /= ship.sailors.Count;
        // Below the threshold, mutiny grows with the shortfall: threshold 0.3, average 0.2 and
        // multiplier 2 add 0.2 per scaled second. Otherwise it decays at a fixed rate.
        if (avgMorale <= p.mutinyTheshold)
        {
            float needed = (p.mutinyTheshold - avgMorale);
            ship.mutiny += (needed * p.mutinyMultiplier) * delta;
        }
        else
        {
            ship.mutiny -= p.mutinyDecay * delta;
        }
        ship.mutiny = Mathf.Clamp(ship.mutiny, 0, 1);
        // The game is lost with no crew left or with mutiny clamped at 1. Returning here skips
        // this frame's UI refresh.
        if (ship.sailors.Count == 0 || ship.mutiny == 1)
        {
            interaction.Go("You Lose!");
            interaction.AddAction("Main Menu", delegate
            {
                SceneManager.LoadScene("main_menu");
            });
            return;
        }

        ship.distance += speed;
        progressText.text = string.Format("Progress: {0:0}", ship.distance);

        if(!shownWinScreen && ship.distance >= p.goalDistance)
        {
            win.Go("You Win!");
            win.AddDiscardAction("Continue Sailing!");
            win.AddAction("Main Menu", delegate
            {
                SceneManager.LoadScene("main_menu");
            });
            progressText.gameObject.SetActive(true);
            shownWinScreen = true;
            return;
        }

        if(ship.distance >= nextPort)
        {
            interaction.Go("You reach a port.");
            interaction.AddAction("Buy 2kg of food for 3 gold", delegate
            {
                if (ship.gold >= 3)
                {
                    ship.gold -= 3;
                    ship.food += 2;
                    UpdateUI();
                }
            }, delegate { return ship.gold >= 3; });
            interaction.AddAction("Buy 1l of rum for 5 gold", delegate
            {
                if (ship.gold >= 5)
                {
                    ship.gold -= 5;
                    ship.rum += 1;
                    UpdateUI();
                }
            }, delegate { return ship.gold >= 5; });
            // The random draw both picks the price tier and becomes the hired sailor's charisma;
            // for example, 0.5 gives a medium sailor for 10 gold with charisma 0.5. Each hire
            // button works once per port.
            if(ship.sailors.Count < 7)
            {
                float cha = Random.Range(0f, 1f);
                if(cha < 0.33)
                {
                    interaction.AddOneTimeAction("Hire a sailor with low charisma for 5 gold", delegate
                    {
                        if (ship.gold >= 5)
                        {
                            ship.gold -= 5;
                            var sailor = new Sailor(p.sailorInitParams, cha);
                            ship.sailors.Add(sailor);
                            PlaceSailor(sailor, nextSprite());
                            UpdateUI();
                        }
                    }, delegate { return ship.gold >= 5; });
                }
                else if(cha < 0.66)
                {
                    interaction.AddOneTimeAction("Hire a sailor with medium charisma for 10 gold", delegate
                    {
                        if (ship.gold >= 10)
                        {
                            ship.gold -= 10;
                            var sailor = new Sailor(p.sailorInitParams, cha);
                            ship.sailors.Add(sailor);
                            PlaceSailor(sailor, nextSprite());
                            UpdateUI();
                        }
                    }, delegate { return ship.gold >= 10; });
                }
                else
                {
                    interaction.AddOneTimeAction("Hire a sailor with high charisma for 15 gold", delegate
                    {
                        if (ship.gold >= 15)
                        {
                            ship.gold -= 15;
                            var sailor = new Sailor(p.sailorInitParams, cha);
                            ship.sailors.Add(sailor);
                            PlaceSailor(sailor, nextSprite());
                            UpdateUI();
                        }
                    }, delegate { return ship.gold >= 15; });
                }
            }

            interaction.AddDiscardAction("Sail on!");
            // Ports are evenly spaced until the win screen. After it each gap grows: portDistance
            // 100 and multiplier 1.5 give gaps of 150, then 225.
            if (shownWinScreen)
                portsReached++;
            nextPort += p.portDistance * Mathf.Pow(p.portDistanceMultPerPort, portsReached);
            return;
        }
        // Raids run off ship.eventDist, which grows only from areas with an
        // eventDistPerEfficiencySecond rate. The int Random.Range excludes eventGoldMax.
        if(ship.eventDist > nextEvent)
        {
            nextEvent += Random.Range(p.minDistToEvent, p.maxDistToEvent);
            int num = Random.Range(p.eventGoldMin, p.eventGoldMax);
            ship.gold += num;
            foreach(var sailor in ship.sailors)
            {
                sailor.morale += p.eventMoraleBoost;
                sailor.morale = Mathf.Min(1, sailor.morale);
            }
            interaction.Go(string.Format("A sailor spots another ship.\nYou board the ship and rob them.\n+{0} Gold\nThis also boosts morale.", num));
            interaction.AddDiscardAction("Great!");
        }
        if (debugText != null && debugText.gameObject.activeInHierarchy)
        {
            string dt = string.Format("Distance {0:#.###}\nDPS {1:#.###}\nMutiny {2:#.###}\nFood {3:#.###}\nGold {4:#}\nRum {5:#.###}\n", ship.distance, speed/delta, ship.mutiny, ship.food, ship.gold, ship.rum);
            foreach (var s in ship.sailors)
            {
                dt += s.getDebugText();
            }
            debugText.text = dt;
        }
        // speed is per frame, so it is divided by delta before the factor of 60 is applied for
        // display.
        speedText.text = string.Format("{0:0} knots", speed * 60 / delta);
        mutinySlider.value = ship.mutiny;
        distanceSlider.value = ship.distance / p.goalDistance;
        UpdateUI();

        // The dragged sailor follows the mouse, placed one unit along the camera ray.
        if (dragging != null)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            var mainCoords = ray.GetPoint(1);
            dragging.transform.position = mainCoords;
        }
    }

    public void UpdateUI()
    {
        int i = 0;
        goldText.text = string.Format("{0:0}", ship.gold);
        rumText.text = string.Format("{0:0.00} l", ship.rum);
        foodText.text = string.Format("{0:0.00} kg", ship.food);
        foreach(var sailor in ship.sailors)
        {
            sailorUIs[i].gameObject.SetActive(true);
            if (sailorUIs[i].nameTag.text != sailor.name)
            {
                sailorUIs[i].nameTag.text = sailor.name;
            }
            sailorUIs[i].icon.sprite = sailor.icon;
            sailorUIs[i].morale.value = sailor.morale;
            sailorUIs[i].cha.color = Color.Lerp(Color.red, Color.green, sailor.charisma);
            i++;
        }
        for(;i < sailorUIs.Length; i++)
        {
            sailorUIs[i].gameObject.SetActive(false);
        }
    }

    public bool Paused()
    {
        return (interaction != null && interaction.gameObject.activeSelf) || (win != null && win.gameObject.activeSelf);
    }

    /// <summary>
    /// A sailor with a set area goes to the matching areas. A hired sailor with none is offered to
    /// each area in turn until a Slot succeeds; that call sets its area, so the null test then
    /// fails.
    /// </summary>
    private void PlaceSailor(Sailor s, Sprite spr)
    {
        var sailorBeh = Instantiate(sailorPrefab);
        sailorBeh.sailor = s;
        s.icon = spr;
        sailorBeh.icon.sprite = spr;
        foreach (var area in areas)
        {
            if (area.area == s.currentArea || !s.currentArea.HasValue)
            {
                area.Slot(sailorBeh);
            }
        }
    }
    private Sprite nextSprite()
    {
        // Hands out faces in order and wraps back to the first after the last.
        int next = nextIcon++;
        if (nextIcon >= faces.Length)
        {
            nextIcon = 0;
        }
        return faces[next];
    }
    public static GameManager get()
    {
        // Looks up the object tagged Manager on every call, so callers cache the result in Start.
        return GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();
    }
}
