/*
 * Queues unlocked badges and shows them one at a time. UnlockAchievement records a badge in both
 * the waiting queue and the unlocked list, reports it to the watcher and, for a logged-in player,
 * to PlayerHandler; ShowWaitingAchievement then drains the queue through ShowUnlockedBadge. Each
 * badge slides a top banner down, blinks it until the player clicks it, then slides it back up.
 * The coroutines and OnGUI share the rects, messages, blink colour, waitForNextPressed and
 * showingPa fields. Start must run before UnlockAchievement, because Start creates both lists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/**
 * Class that handles the badges the player acquires by playing the game. The badges are displayed with an achievement medal,
 * following the tradition of videogame achievements 
 */
public class TheatreBadgeHandler : MonoBehaviour
{

    /// <summary>
    /// Badges not yet displayed, kept in first-in first-out order; ShowWaitingAchievement removes
    /// them from the front.
    /// </summary>
    private List<playerAchivement> waitingAchievements;
    /// <summary>
    /// Badges loaded for a logged-in player in Start plus every badge unlocked since;
    /// UnlockAchievement adds to it without checking for an existing entry.
    /// </summary>
    private List<playerAchivement> achievementsUnlocked;
    private TheatreGameManager tgm;
    private TheatreAudioHandler theatreAudioHandler;

    public GUIStyle guiAchievementTopStyle;
    public RenderTexture medalRenderTexture;
    public GUIStyle guiAchievementMessageStyle;
    public Rect guiMedalOffset;
    public TheatreMedal theatreMedal;

    /** 
     * Settings players badges, including those already unlocked by a logged in player
    */
    void Start()
    {
        tgm = GetComponent<TheatreGameManager>();
        theatreAudioHandler = GetComponent<TheatreAudioHandler>();
        waitingAchievements = new List<playerAchivement>();
        achievementsUnlocked = new List<playerAchivement>();
        // Badges loaded here count as unlocked but are not queued, so they are never displayed
        // again.
        if (PlayerHandler.get.isPlayerLoggedIn)
        {
            achievementsUnlocked.AddRange(PlayerHandler.get.player.achivements);
        }
    }

    void Update()
    {
        // B is an editor-only key that unlocks a random badge to test the display.
        if (Application.isEditor && Input.GetKeyDown(KeyCode.B))
        {
            playerAchivement newAch = playerAchivement.None;

            List<playerAchivement> achList = new List<playerAchivement>((playerAchivement[])Enum.GetValues(typeof(playerAchivement)));
            // None is removed so the pick is always a real badge, which UnlockAchievement would
            // otherwise ignore.
            achList.Remove(playerAchivement.None);
            newAch = achList[UnityEngine.Random.Range(0, achList.Count)];


            Debug.Log(string.Format("Added {0} to waiting badge list", newAch.ToString()));
            UnlockAchievement(newAch);
        }
    }

    /**
     * Reveals all the badges waiting to be shown to the player, one after another
     */ 
    public IEnumerator ShowWaitingAchievement()
    {
        // The sound plays once for the whole batch, not once per badge.
        if (waitingAchievements.Count > 0)
        {
            StartCoroutine(theatreAudioHandler.PlayAchievementUnlocked());
        }
        // Each badge is shown and dismissed before the next is dequeued; badges unlocked meanwhile
        // join the same loop.
        while (waitingAchievements.Count > 0)
        {
            playerAchivement pa = waitingAchievements[0];
            waitingAchievements.RemoveAt(0);
            yield return StartCoroutine(ShowUnlockedBadge(pa));
        }

        yield return null;
    }
    /**
     * checks if there are badges waiting to be revealed
     */ 
    public bool AreThereAchievementsWaiting()
    {
        return waitingAchievements.Count > 0;
    }

    /**
     * method called when the badge have been acquired by player
     */
    public void UnlockAchievement(playerAchivement pa)
    {
        // None acts as the "no badge" value and is ignored.
        if (pa != playerAchivement.None)
        {
            waitingAchievements.Add(pa);
            achievementsUnlocked.Add(pa);
            tgm.Watcher.BadgeUnlocked(pa);
            if (PlayerHandler.get.isPlayerLoggedIn)
            {
                PlayerHandler.get.UnlockAchivement(pa);
            }
        }
    }
    /**
     * Retrieves the badges the player has unlocked.
     */
    public List<playerAchivement> GetUnlockedAchievements()
    {
        // Returns the live list, so callers see later unlocks.
        return achievementsUnlocked;
    }

    //Display the badge on screen
    void OnGUI()
    {
        // showingPa is set in ShowBadgeMessage and reset to None only after HideBadgeMessage
        // finishes, so the banner is drawn through both slides.
        if (showingPa != playerAchivement.None)
        {
            // While waiting, the banner is a button; clicking it clears the flag, which ends the
            // blink loop in ShowUnlockedBadge.
            if (waitForNextPressed)
            {
                // GUI.color is restored afterwards so the blink tint affects only the button.
                Color color = GUI.color;
                GUI.color = guiWaitForNextFadeColor;
                if (GUI.Button(guiMessageRect, topMessage, guiAchievementTopStyle))
                {
                    waitForNextPressed = !waitForNextPressed;
                }
                GUI.color = color;

                GUI.Label(guiAchievementMessageRect, medalMessage, guiAchievementMessageStyle);
                GUI.DrawTexture(guiAchievementMedalRect, medalRenderTexture);
            }
            else
            {
                // During the hide slide only the plain banner is drawn, without the medal box.
                GUI.Label(guiMessageRect, topMessage, guiAchievementTopStyle);
            }
        }
    }

    private IEnumerator ShowUnlockedBadge(playerAchivement pa)
    {
       
        bool fadeIn = false;
        theatreMedal.SetMedal(pa);
        guiWaitForNextFadeColor = Color.white;
        // Set before the slide-in, so OnGUI already draws the button and medal while the banner
        // moves down.
        waitForNextPressed = true;

        yield return StartCoroutine(ShowBadgeMessage(pa));

        while (waitForNextPressed)
        {
            // r, g and b move together, giving a grey pulse between guiWaitForNextBlinkRange[0]
            // and [1], reversing at each bound. With speed 2 at 60 fps, delta is about 0.033, so
            // fading from 1 to 0.5 takes about 15 frames.
            float delta = tgm.guiWaitForNextBlinkSpeed * Time.deltaTime;
            if (fadeIn)
            {
                if (guiWaitForNextFadeColor.r < tgm.guiWaitForNextBlinkRange[1])
                {
                    guiWaitForNextFadeColor.r = guiWaitForNextFadeColor.g = guiWaitForNextFadeColor.b =
                        Mathf.MoveTowards(guiWaitForNextFadeColor.r, tgm.guiWaitForNextBlinkRange[1], delta);
                }
                else
                {
                    fadeIn = false;
                }
            }
            else
            {
                if (guiWaitForNextFadeColor.r > tgm.guiWaitForNextBlinkRange[0])
                {
                    guiWaitForNextFadeColor.r = guiWaitForNextFadeColor.g = guiWaitForNextFadeColor.b =
                        Mathf.MoveTowards(guiWaitForNextFadeColor.r, tgm.guiWaitForNextBlinkRange[0], delta);
                }
                else
                {
                    fadeIn = true;
                }
            }

            yield return null;
        }
        yield return StartCoroutine(HideBadgeMessage());

        yield return null;
    }

    private Rect guiMessageRect;
    private Color guiWaitForNextFadeColor;
    private Rect guiAchievementMessageRect;
    private Rect guiAchievementMedalRect;
    private string topMessage;
    private string medalMessage;
    private bool waitForNextPressed;
    private playerAchivement showingPa;
    private IEnumerator ShowBadgeMessage(playerAchivement pa)
    {
        string topMsg = String.Format(Local.STR[TheatreStrings.achievementUnlocked], Local.STR[TheatreStrings.GetAchievementName(pa)]);
        string medalMsg = string.Format("{0}\n\n{1}", Local.STR[TheatreStrings.GetAchievementName(pa)], Local.STR[TheatreStrings.GetAchievementDescription(pa)]);
        // The banner is measured at the game-state rect width and starts at y = -topHeight, just
        // above the screen.
        float topHeight = guiAchievementTopStyle.CalcHeight(new GUIContent(topMsg), tgm.GUIGameStateRect.width);
        float msgWidth = 480.0f;
        // The box is the taller of the medal plus vertical padding and the text wrapped at 480
        // pixels.
        float msgHeight = Mathf.Max(guiMedalOffset.height + guiAchievementMessageStyle.padding.top + guiAchievementMessageStyle.padding.bottom,
            guiAchievementMessageStyle.CalcHeight(new GUIContent(medalMsg), msgWidth));

        guiMessageRect = new Rect(tgm.GUIGameStateRect.x, -topHeight, tgm.GUIGameStateRect.width, topHeight);
        guiAchievementMessageRect = new Rect((Screen.width - msgWidth) / 2.0f, 110.0f, msgWidth, msgHeight);
        // The medal is centred vertically: a 200-pixel box and a 128-pixel medal give a 36-pixel
        // top offset.
        guiAchievementMedalRect = new Rect(guiAchievementMessageRect.x + guiMedalOffset.x,
            guiAchievementMessageRect.y + (guiAchievementMessageRect.height - guiMedalOffset.height) / 2.0f,
            guiMedalOffset.width, guiMedalOffset.height);

        topMessage = topMsg;
        medalMessage = medalMsg;
        showingPa = pa;

        // Slides down at guideScrollSpeed pixels per second; MoveTowards never overshoots, so the
        // loop stops exactly at 0.
        while (guiMessageRect.y < 0.0f)
        {
            guiMessageRect.y = Mathf.MoveTowards(guiMessageRect.y, 0, tgm.guideScrollSpeed * Time.deltaTime);
            yield return null;
        }
        yield return null;
    }

    private IEnumerator HideBadgeMessage()
    {
        // Reverse slide until the banner is fully above the screen.
        while (guiMessageRect.y > -guiMessageRect.height)
        {
            guiMessageRect.y = Mathf.MoveTowards(guiMessageRect.y, -guiMessageRect.height, tgm.guideScrollSpeed * Time.deltaTime);
            yield return null;
        }
        showingPa = playerAchivement.None;
        yield return null;
    }
}
