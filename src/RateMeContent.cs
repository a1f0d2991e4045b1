/*
 * Decides when to ask the player to rate the game. NeedToShowAfterGameplay sets a flag only after
 * a win in the "t1_story" chain at its 4th, 5th or 7th event. TryToShowAfterGameplay consumes that
 * flag, while TryToShowOnWinStreak asks directly. A modal box opens at most once at a time and
 * never again after "don't ask" or "rate now", which store a PlayerPrefs key.
 */
using UnityEngine;
using Game;

public static class RateMeContent 
{
    private const string OWN_KEY = "NoShowRateMeWindow";

    private static bool _needToShow;
    private static bool _alreadyShown = false;

    /// <summary>
    /// Returns the event's 1-based position in the chain by id, or null if absent; the third event
    /// gives 3.
    /// </summary>
    private static int? GetEventNumInChain(StaticEventChainRef chain, StaticEventRef ev)
    {
        for (int i = 0; i < chain.events.Count; ++i)
        {
            if (chain.events[i].id == ev.id)
            {
                return (i+1);
            }
        }
        return null;
    }

    public static void NeedToShowAfterGameplay(bool playerWin)
    {
        if (false == playerWin) return;
        if ("t1_story" != Env.play.currentEvent.evt.parentEvtChain.id) return;

        int ? eventNum = GetEventNumInChain(Env.play.currentEvent.evt.parentEvtChain, Env.play.currentEvent.evt);
        if (null == eventNum) return;

        if (4 == eventNum.Value || 5 == eventNum.Value || 7 == eventNum.Value)
        {
            _needToShow = true;
        }
    }


    public static void TryToShowAfterGameplay()
    {
        // The flag is cleared whether or not the window actually appeared, so one qualifying win
        // yields at most one attempt.
        if (_needToShow) TryToShow();
        _needToShow = false;
    }

    public static void TryToShowOnWinStreak()
    {
        TryToShow();
    }

    static void TryToShow()
    {
        if (AJavaTools.Properties.IsBuildTStore()) return;

        //Если на этом клиенте основного пользователя уже спрашивали не спрашивать
        if (false == CanIShow()) return;

        //Только одно дополнительное окно (поверх MapScreen) может быть открыто единовременно
        if (_alreadyShown) return;
        // Set before the box opens and reset only by the box's close delegate.
        _alreadyShown = true;

        //Show Own Message Box
        MessageBox mBox = MessageBox.Create(string.Empty, string.Empty, 1200.0f, 0760.0f);
        mBox.CloseButtonEnable = false;
        mBox.Modal = true;

        GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/RateMeContent");

        go.transform.FindChild("ButtonDontAskAgain").gameObject.GetComponent<ButtonHelper>().SetOnClickDelegate(() =>
            {
                mBox.Close();
                DontAskAgain();
            });

        go.transform.FindChild("ButtonLater").gameObject.GetComponent<ButtonHelper>().SetOnClickDelegate(() =>
            {
                mBox.Close();
                Later();
            });

        go.transform.FindChild("ButtonRateNow").gameObject.GetComponent<ButtonHelper>().SetOnClickDelegate(() =>
        {
            mBox.Close();
            RateNow();
        });

        mBox.AddOnCloseDelegate(OnCloseWnd);

        UIMessages.AddMessageBoxToStack(mBox);
    }

    static void OnCloseWnd()
    {
        _alreadyShown = false;
    }

    //Если на этом клиенте основного пользователя уже спрашивали не спрашивать
    static bool CanIShow()
    {
        return (false == PlayerPrefs.HasKey(OWN_KEY));
    }

    static void DontAskAgain()
    {
        PlayerPrefs.SetInt(OWN_KEY, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Records nothing, so a later qualifying win can ask again.
    /// </summary>
    static void Later()
    {
    }

    static void RateNow()
    {
        // Opens the store page and then stores the key, so the player is not asked again.
        Application.OpenURL(AJavaTools.Internet.GetGameURL());
        DontAskAgain();
    }
}
