/*
 * Turns pending game and UI notifications into popups, message boxes and screen actions.
 * CheckNewMessages is the polling entry point and runs at most once per CHECK_PERIOD of real time.
 * It handles UI notifications first, then walks the pending game notifications in order and marks
 * each one read before passing it to a per-type Check method. Tapjoy consumes are always handled,
 * but any other notification stops the pass while a message box is on the stack, so the rest wait
 * for a later call. CheckLevelUpMessages lets a caller pull one level-up box on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game;
using Zenmetor;
using Zenmetor.Localization;
using UnityEngine;

public class UINotificationManager
{
    /// <summary>
    /// With 0.2, a call made 0.15 seconds after the last poll returns without doing anything.
    /// </summary>
    const float CHECK_PERIOD = 0.2f; //sec
    /// <summary>
    /// Starts at zero, so the first poll happens once realtimeSinceStartup has reached
    /// CHECK_PERIOD.
    /// </summary>
    float _lastCheckTime;
    bool _enabled = false;

    public UINotificationManager()
    {
    }

    bool IsEnabled()
    {
        return _enabled;
    }

    public void TurnOff()
    {
        _enabled = false;
    }

    public void TurnOn()
    {
        _enabled = true;
    }

    /// <summary>
    /// Handles only the first pending LevelUpNotification and leaves all other notifications
    /// untouched. It marks that one read, then returns the box CheckLevelUpNotification built, or
    /// null when none is pending.
    /// </summary>
    public MessageBox CheckLevelUpMessages()
    {
        List<Notification> notifications = Env.play.info.GetPendingNotifications<Notification>();

        foreach (Notification notification in notifications)
        {
            if (notification is LevelUpNotification)
            {
                Env.play.MarkNotificationAsRead(notification);
                return CheckLevelUpNotification(notification as LevelUpNotification);
            }
        }

        return null;
    }

    /// <summary>
    /// Every UI notification is marked read, but only IAP purchase results produce a box. Other
    /// kinds are consumed with no visible effect.
    /// </summary>
    void CheckNewUIMessages()
    {
        IList<UINotification> notifications = Env.notifications.GetUINotifications();

        for( int i = 0; i < notifications.Count; ++i )
        {
            UINotification notification = notifications[i];

            Env.notifications.MarkUINotificationAsRead(notification);

            if (notification is IAPPurchaseUINotification)
            {
                IAPRef iapRef = (notification as IAPPurchaseUINotification).iapPurchased;
                // Hard currency wins when it is non-zero; for example, gain_HC 0 and gain_SC 500
                // show 500 points with the hard-currency flag false.
                int numPoints = iapRef.gain_HC != 0 ? iapRef.gain_HC : iapRef.gain_SC;

                UIMessages.CreateIAPResultMessageBox(false, false, true, iapRef.gain_HC != 0, numPoints, iapRef.icon);
            }
        }

    }

    public void CheckNewMessages()
    {
        // Uses realtimeSinceStartup, so the throttle does not depend on Time.timeScale or on
        // pauses that scale game time.
        if( (Time.realtimeSinceStartup - _lastCheckTime) < CHECK_PERIOD )
            return;

        _lastCheckTime = Time.realtimeSinceStartup;

        // UI notifications run before the message-box stack check, so they are shown even while
        // another box is open.
        CheckNewUIMessages();
        List<Notification> notifications = Env.play.info.GetPendingNotifications<Notification>();

        foreach (Notification notification in notifications)
        {
            // Tapjoy consumes are handled before the stack check, so they are consumed even while
            // a box is shown.
            if (notification is TapjoyConsumeNotification)
            {
                Env.play.MarkNotificationAsRead(notification);
                CheckTapjoyConsumeNotification(notification as TapjoyConsumeNotification);
                continue;
            }

            // Ends the whole pass, not just this item, once any box is stacked. Notifications not
            // yet reached stay pending for a later poll.
            if( UIMessages.GetMessageBoxesStackLength() != 0 )
                return;

            // A mystery box drop stays pending until its box's button marks it read.
            if (notification is MysteryBoxDropNotification)
            {
                CheckMysteryBoxNotification(notification as MysteryBoxDropNotification);
                // Returning here builds at most one mystery box per pass. Because the drop stays
                // pending, later passes reach it again, but the stack check stops them while its
                // box remains on the stack.
                return;
            }

            if (notification is Game.TimedBonusStartNotification)
            {
                // When a forced daily-bonus placement exclusion exists, the start bonus is skipped
                // without being marked read until the visible screen matches the exclusion's
                // screen type, so it is retried on later polls.
                Game.UI_ForceDailyBonusPlacement exclusion = Env.play.GetExclusion<Game.UI_ForceDailyBonusPlacement>();
                if( exclusion != null )
                {
                    if( GUIManager.ScreenToScrType(GUIManager.Instance.CurrentVisibleScreen) != exclusion.screen )
                        continue;
                }
            }

            // Marking happens before the handler runs, so the notification counts as consumed even
            // if building its message fails.
            Env.play.MarkNotificationAsRead(notification);

            if (notification is LeaderboardCompleteNotification)
            {
                // An open leaderboards screen is refreshed before the prize message is built.
                if( GUIManager.Instance.PVPLeaderboardsScreen.IsShown )
                {
                    (GUIManager.Instance.PVPLeaderboardsScreen as PVPLeaderboardsScreen).RefreshBoard();
                }

                CheckLeaderboardCompleteNotification(notification as LeaderboardCompleteNotification);
            }
            else if (notification is Game.TimedBonusStartNotification)
            {
                CheckTimedBonusStartNotification(notification as Game.TimedBonusStartNotification);
            }
            else if (notification is Game.TimedBonusReceivedNotification)
            {
                CheckTimedBonusReceivedNotification(notification as Game.TimedBonusReceivedNotification);
            }
            else if (notification is Game.FTBOfferNotification)
            {
                CheckFTBOfferNotification(notification as Game.FTBOfferNotification);
            }
            else if (notification is Game.AchievementCompleteNotification)
            {
                CheckAchievementCompleteNotification(notification as Game.AchievementCompleteNotification);
            }
            else if (notification is Game.WinStreakAchieveNotification)
            {
                CheckWinStreakAchieveNotification(notification as Game.WinStreakAchieveNotification);
            }
            else if (notification is Game.SeasonPrizeNotification)
            {
                CheckSeasonPrizeNotification(notification as Game.SeasonPrizeNotification);
            }
            else if (notification is Game.AdviceNotification)
            {
                CheckAdviceNotification(notification as Game.AdviceNotification);
            }

            else if (notification is Game.LevelUpNotification)
            {
                // The returned box is discarded here; only CheckLevelUpMessages passes it back to
                // a caller.
                CheckLevelUpNotification(notification as LevelUpNotification);
            }
            else if (notification is Game.DailyEventCompleteNotification)
            {
                CheckDailyEventCompleteNotification(notification as DailyEventCompleteNotification);
            }
            else if (notification is Game.DailyEventCooldownNotification)
            {
                CheckDailyEventCooldownNotification(notification as DailyEventCooldownNotification);
            }
            else if (notification is Game.TrickGradeDeliveryNotification)
            {
                CheckTrickGradeDeliveryNotification(notification as TrickGradeDeliveryNotification);
            }
            else if (notification is Game.TrickUnlockedByRPNotification)
            {
                CheckTrickUnlockedByRPNotification(notification as TrickUnlockedByRPNotification);
            }
            else if (notification is Game.VehicleDeliveryNotification)
            {
                CheckVehicleDeliveryNotification(notification as VehicleDeliveryNotification);
            }
            else if (notification is Game.VehiclePartDeliveryNotification)
            {
                CheckVehiclePartDeliveryNotification(notification as VehiclePartDeliveryNotification);
            }
            else if (notification is Game.UnlockEventGroupNotification)
            {
                CheckUnlockEventGroupNotification(notification as UnlockEventGroupNotification);
            }
        }
    }

    /// <summary>
    /// Resolves the bonus definition from the reference data and shows its start message.
    /// </summary>
    private void CheckTimedBonusStartNotification(Game.TimedBonusStartNotification notifi)
    {
        Game.TimedBonusRef bonusData = notifi.Bonus(Env.play.reference);
        UIMessages.CreateDay1PrizeMessage(bonusData.startMessage);
    }

    private void CheckTimedBonusReceivedNotification(Game.TimedBonusReceivedNotification notifi)
    {
        Game.TimedBonusRef bonusData = notifi.Bonus(Env.play.reference);
        // Shows the granted item together with the bonus's grant message.
        UIMessages.CreateDay1PrizeCompleteMessage(bonusData.item, bonusData.grantMessage);
    }

    private void CheckFTBOfferNotification(Game.FTBOfferNotification notifi)
    {
        FTBOfferData offerData = new FTBOfferData();
        offerData.vehicle = notifi.Vehicle(Env.play.reference);
        offerData.customization = notifi.Customization(Env.play.reference);

        // Without the tutorial exclusion, the player may equip or close. With it, only the equip
        // flow is offered, and the exclusion's callback runs once the bike is equipped.
        UI_TutorialFTBOffer exclusion = Env.play.exclusions.Get<UI_TutorialFTBOffer>();

        if (exclusion == null)
        {
            FTBMessageContent.CreateFTBMessage(offerData, FTBMessageContent.MsgFlow.ToEquipOrClose);
        }
        else
        {
            FTBMessageContent.CreateFTBMessage(offerData, FTBMessageContent.MsgFlow.ToEquip, exclusion.onBikeEquipped);
        }

    }

    private void CheckTapjoyConsumeNotification(TapjoyConsumeNotification notifi)
    {
        TJConsumeContent.CreateTJConsumeContent(notifi.gain_HC);
    }

    private void CheckAchievementCompleteNotification(Game.AchievementCompleteNotification notifi)
    {
        List<AchievementGCRef> allAchievements = Env.play.reference.GetAll<AchievementGCRef>();

        // Shows one popup per achievement id, in the notification's order.
        foreach( string achId in notifi.achievements  )
        {
            // Linear search over every achievement ref for a matching id.
            AchievementGCRef achievement = allAchievements.Find(
                (AchievementGCRef a) =>
                {
                    return (a.id == achId);
                }
            );

            UIMessages.CreateAchievePopup( achievement.texture, achievement.name, achievement.description );
        }

        // Runs once after all popups are created, not once per achievement.
        Env.gameCenter.SendAchievementsImmediately();
    }

    private void CheckSeasonPrizeNotification(Game.SeasonPrizeNotification notifi)
    {
        SeasonPrizeRef prize = notifi.Prize(Env.play.reference);
        string caption = string.Empty;

        // A season-end grant names the finished season in the caption through string.Format; every
        // other grant scenario uses a fixed caption.
        if( prize.grantScenario == SeasonGrant.SeasonEnd )
        {
            caption = Strings.GetParticularString("SeasonPrizeNotification_Caption", "SEASON {0} IS OVER");
            string seasonName = notifi.Season(Env.play.reference).name;
            caption = string.Format(caption, seasonName);
        }
        else
        {
            caption = Strings.GetParticularString("SeasonPrizeNotification_Caption", "CONGRATULATIONS!");
        }

        UIMessages.CreatePrizesMessage(caption, prize);
    }

    private void CheckWinStreakAchieveNotification(Game.WinStreakAchieveNotification notifi)
    {
        // Resolves the reached tier's prize and expands it into its package items.
        PrizeRef prize = notifi.WinStreakTier(Env.play.reference).prize;
        List<PackageItemRef> itemsOfPrize = Env.play.info.GetPrizeContent(prize);

        // A prize with at least one item opens the prize list. Otherwise a plain congratulation
        // box is placed on top of the stack.
        if( (prize != null) && (itemsOfPrize != null) && (itemsOfPrize.Count != 0) )
        {
            string caption = Strings.GetParticularString("WinStreakAchieveNotification_Caption", "WINSTREAK IS OVER");

            UIMessages.CreatePrizesMessage(caption, itemsOfPrize);
        }
        else
        {
            string caption = Strings.GetParticularString("YOU GET NEW WINSTREAK TIER CAPTION", "CONGRATULATIONS!");
            string text = Strings.GetParticularString("YOU GET NEW WINSTREAK TIER TEXT", "YOU GET NEW WINSTREAK TIER!");

            MessageBox msgBox = MessageBox.Create(text, caption);
            UIMessages.AddMessageBoxOnTopOfStack(msgBox);
        }

        // Runs on both branches, after the message has been queued.
        RateMeContent.TryToShowOnWinStreak();
    }

    private void CheckLeaderboardCompleteNotification(LeaderboardCompleteNotification notifi)
    {
        // The tier and the prize both come from the same leaderboard and rank. The tier is used
        // only by the fallback text.
        int achievedTier = Env.play.info.GetLeaderboardPrizeTier(notifi.Leaderboard(Env.play.reference), notifi.leaderboardRank);
        PrizeRef prize = Env.play.info.GetLeaderboardPrize(notifi.Leaderboard(Env.play.reference), notifi.leaderboardRank);
        List<PackageItemRef> itemsOfPrize = Env.play.info.GetPrizeContent(prize);

        if( (prize != null) && (itemsOfPrize != null) && (itemsOfPrize.Count != 0) )
        {
            string caption = Strings.GetParticularString("LeaderboardNotification_Caption", "LEADERBOARDS IS OVER");

            UIMessages.CreatePrizesMessage(caption, itemsOfPrize);
        }
        else
        {
            string caption = Strings.GetParticularString("LEADERBOARD COMPLETE CAPTION", "CONGRATULATIONS!");
            string text = Strings.GetParticularString("LEADERBOARD COMPLETE TEXT", "LEADERBOARD COMPLETE! YOUR TIER {0}");
            // For example, achievedTier 3 fills the placeholder to give "LEADERBOARD COMPLETE!
            // YOUR TIER 3".
            text = string.Format(text, achievedTier.ToString());

            MessageBox msgBox = MessageBox.Create(text, caption);
            UIMessages.AddMessageBoxOnTopOfStack(msgBox);
        }
    }

    /// <summary>
    /// Builds a box with no caption, no text and no close button, so the PrizeContent callback is
    /// its only way out. That callback marks the drop read and closes the box together.
    /// </summary>
    private void CheckMysteryBoxNotification(MysteryBoxDropNotification notifi)
    {
        MessageBox mBox = MessageBox.Create(string.Empty, string.Empty);
        mBox.RemoveBackground();
        mBox.CloseButtonEnable = false;

        GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/PrizeContent");
        PrizeContent content = go.gameObject.GetComponent<PrizeContent>();
        content.Init(
            () =>
            {
                Env.play.MarkNotificationAsRead(notifi);
                mBox.Close();
            },
            notifi.DroppedItem(Env.play.reference).item
        );

        UIMessages.AddMessageBoxToStack(mBox);
    }

    /// <summary>
    /// Builds a borderless box holding LevelUpContent, which receives the box so it can close it
    /// itself. The box is stacked and also returned for CheckLevelUpMessages.
    /// </summary>
    MessageBox CheckLevelUpNotification(Game.LevelUpNotification notifi)
    {
        MessageBox mBox = MessageBox.Create(string.Empty, string.Empty);
        mBox.RemoveBackgroundFully();
        mBox.CloseButtonEnable = false;

        GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/LevelUpContent/LevelUpContent");
        LevelUpContent content = go.gameObject.GetComponent<LevelUpContent>();
        content.Init(
            notifi.newLevel,
            notifi.reward_HC,
            mBox
        );

        UIMessages.AddMessageBoxToStack(mBox);

        return mBox;
    }

    void CheckLevelUpNotification_OnShowClick()
    {
    }

    void CheckLevelUpNotification_OnCloseClick()
    {
    }

    private void CheckDailyEventCompleteNotification(Game.DailyEventCompleteNotification notifi)
    {
        string text = Strings.GetParticularString("Notification", "DAILY EVENT {0} COMPLETE!");
        // Wraps the chain name in NGUI colour tags with blank lines around it, then switches the
        // colour back for any text after it.
        text = string.Format(text, "\n\n[00DBFF]" + notifi.CompletedChain(Env.play.reference).name + "\n\n[FFFFFF]");

        UIMessages.CreateTutorialGirlMessage(null, text, null);
    }

    private void CheckDailyEventCooldownNotification(Game.DailyEventCooldownNotification notifi)
    {
        string text = Strings.GetParticularString("Notification", "DAILY EVENT {0} COOLDOWN!");
        // Unlike the completion text, no blank lines are placed before the chain name.
        text = string.Format(text, "[00DBFF]" + notifi.CooldownedChain(Env.play.reference).name + "\n\n[FFFFFF]");

        UIMessages.CreateTutorialGirlMessage(null, text, null);
    }

    private void CheckTrickUnlockedByRPNotification(Game.TrickUnlockedByRPNotification notifi)
    {
        UIMessages.CreateUnlockedByRPMessage(notifi.UnlockedTrick(Env.play.reference));
    }

    private void CheckTrickGradeDeliveryNotification(Game.TrickGradeDeliveryNotification notifi)
    {
        string caption = Strings.GetParticularString("Notification", "TRICK DELIVERED!");
        string text = Strings.GetParticularString("Notification", "YOUR TRICK {0} DELIVERED!");
        // The message names the parent trick of the delivered grade, not the grade itself.
        text = string.Format(text, notifi.DeliveredTrickGrade(Env.play.reference).parentTrick.name);

        // Takes the show label and its callback, then the close label and its callback, and
        // finally a third callback that also points at the close handler.
        MessageBox mBox = MessageBox.CreateNotification(caption, text,
            Strings.GetParticularString("Notification", "SHOW!"), () =>
            {
                // Resolves the trick again when the button is clicked, not when the box is built.
                CheckTrickGradeDeliveryNotification_OnShowClick(notifi.DeliveredTrickGrade(Env.play.reference).parentTrick);
            }, Strings.GetParticularString("Notification", "CLOSE"), CheckTrickGradeDeliveryNotification_OnCloseClick, CheckTrickGradeDeliveryNotification_OnCloseClick);

        UIMessages.AddMessageBoxToStack(mBox);

        // Tells the skill shop screen about the delivery after the box has been stacked.
        GUIManager.Instance.SkillShopScreen.OnNotification();
    }

    /// <summary>
    /// The trick is set before Show so the shop opens on that trick.
    /// </summary>
    void CheckTrickGradeDeliveryNotification_OnShowClick(TrickRef trick)
    {
        (GUIManager.Instance.SkillShopScreen as SkillShopScreen).SetTrickForShown(trick);
        GUIManager.Instance.SkillShopScreen.Show();
    }

    void CheckTrickGradeDeliveryNotification_OnCloseClick()
    {

    }

    private void CheckVehicleDeliveryNotification(Game.VehicleDeliveryNotification notifi)
    {
        string caption = Strings.GetParticularString("Notification", "VEHICLE DELIVERED");
        string text = Strings.GetParticularString("Notification", "Your {0} has been delivered to your Garage!");
        text = string.Format(text, notifi.DeliveredVehicle(Env.play.reference).name);

        MessageBox mBox = MessageBox.CreateNotification(caption, text,
            Strings.GetParticularString("Notification", "DRIVE NOW!"), () =>
            {
                // Resolves the vehicle again when the button is clicked.
                CheckVehicleDeliveryNotification_OnDriveNowClick(notifi.DeliveredVehicle(Env.play.reference));
            }, Strings.GetParticularString("Notification", "CLOSE"), CheckVehicleDeliveryNotification_OnCloseClick, CheckVehicleDeliveryNotification_OnCloseClick);

        UIMessages.AddMessageBoxToStack(mBox);
    }

    void CheckVehicleDeliveryNotification_OnDriveNowClick(VehicleRef veh)
    {
        // Selects the player's owned state of the delivered vehicle, opens the garage, then
        // rebuilds the 3D model for the new selection.
        Env.play.SelectVehicle( Env.play.info.GetOwnedVehicleState(veh) );
        GUIManager.Instance.GarageScreen.Show();
        (GUIManager.Instance.GarageScreen as GarageScreen).Update3DBikeModel();
    }

    void CheckVehicleDeliveryNotification_OnCloseClick()
    {

    }

    private void CheckVehiclePartDeliveryNotification(Game.VehiclePartDeliveryNotification notifi)
    {
        string caption = Strings.GetParticularString("Notification", "UPGRADE DELIVERED");
        string text = Strings.GetParticularString("Notification", "Your stage {0} {1} Upgrade for {2} has been delivered! Go to upgrades to get it fitted?");
        string upgrageNum = string.Empty;
        string category = string.Empty;
        VehicleRef veh = notifi.Vehicle(Env.play.reference);
        VehiclePartRef vehPart = notifi.DeliveredVehiclePart(Env.play.reference);

        // Each case looks up the part's position in the vehicle's list for its category. Any
        // category not listed here leaves the stage number and category name empty.
        switch (notifi.DeliveredVehiclePart(Env.play.reference).category)
        {
            case VehiclePart.Body:
                upgrageNum = FindUpgradeNum(veh.bodiesIds, vehPart.id);
                category = Strings.GetParticularString("Notification for delivery", "body");
                break;
            case VehiclePart.Brakes:
                upgrageNum = FindUpgradeNum(veh.brakesIds, vehPart.id);
                category = Strings.GetParticularString("Notification for delivery", "brakes");
                break;
            case VehiclePart.Engine:
                upgrageNum = FindUpgradeNum(veh.enginesIds, vehPart.id);
                category = Strings.GetParticularString("Notification for delivery", "engine");
                break;
            case VehiclePart.Intake:
                upgrageNum = FindUpgradeNum(veh.intakesIds, vehPart.id);
                category = Strings.GetParticularString("Notification for delivery", "intake");
                break;
            case VehiclePart.Suspension:
                upgrageNum = FindUpgradeNum(veh.suspensionsIds, vehPart.id);
                category = Strings.GetParticularString("Notification for delivery", "suspension");
                break;
            case VehiclePart.Wheels:
                upgrageNum = FindUpgradeNum(veh.wheelsIds, vehPart.id);
                category = Strings.GetParticularString("Notification for delivery", "wheels");
                break;
        }

        // For example, stage "2", category "engine" and a vehicle name fill the three placeholders
        // in that order.
        text = string.Format(text, upgrageNum, category, veh.name);

        // Only one button is shown: the second label is empty and its callback is null, while the
        // OK and closing callbacks share the same handler.
        MessageBox mBox = MessageBox.CreateNotification(caption, text,
            Strings.GetParticularString("Notification for delivery", "OK!"), CheckVehiclePartDeliveryNotification_OnCloseClick,
                string.Empty, null, CheckVehiclePartDeliveryNotification_OnCloseClick);

        UIMessages.AddMessageBoxToStack(mBox);

        // Refreshes the upgrades screen only when a GUI manager exists and that screen is
        // currently shown.
        if (null != UIManager.GUIManager && UIManager.GUIManager.UpgradesScreen.IsShown)
        {
            (UIManager.GUIManager.UpgradesScreen as UpgradesScreen).Refresh();
        }
    }

    /// <summary>
    /// Returns the zero-based index of id as a string, so with ids a, b, c the id c gives "2". A
    /// missing id also gives "0", which reads the same as the first slot.
    /// </summary>
    string FindUpgradeNum(List<string> array, string id)
    {
        for (int i = 0; i < array.Count; i++)
        {
            if (array[i].Equals(id))
            {
                return i.ToString();
            }
        }
        return "0";
    }

    /// <summary>
    /// Sets the forced upgrade before showing the screen, so the screen opens on that part.
    /// </summary>
    void CheckVehiclePartDeliveryNotification_OnShowClick(VehiclePartRef vehPart)
    {
        (GUIManager.Instance.UpgradesScreen as UpgradesScreen).SetForcedShownUpgrade(vehPart);
        GUIManager.Instance.UpgradesScreen.Show();
    }

    void CheckVehiclePartDeliveryNotification_OnCloseClick()
    {

    }

    private void CheckUnlockEventGroupNotification(Game.UnlockEventGroupNotification notifi)
    {
        // Opens the unlocked-tier content for the newly unlocked event group.
        NewTierUnlockedContent.Show(notifi.UnlockedEventGroup(Env.play.reference));
    }

    private void CheckAdviceNotification(Game.AdviceNotification notifi)
    {
        // The mechanic advice is suppressed by the UI_DisableMechanicAdvise exclusion. Both trick
        // advices open the skill shop on confirm and do nothing on decline. Other advice values
        // show nothing.
        switch (notifi.advice)
        {
            case Advice.Hire_Mechanic_After_Several_Loses:
                if (Env.play.exclusions.Has<UI_DisableMechanicAdvise>() == false)
                {
                    MechanicQuestionDialog.ShowQuestion();
                }
                break;
            case Advice.UpgradeTrick_After_Several_Freestyle_Loses:
                UIMessages.CreateNeedToUpgradeTricksMessage(
                    Strings.GetParticularString("UpgradeTrick_After_Several_Freestyle_Loses", "UpgradeTrick_After_Several_Freestyle_Loses_TEXT"),
                    () =>
                    {
                        GUIManager.Instance.SkillShopScreen.Show();
                    },
                    () =>
                    {
                    }
                );
                break;
            case Advice.EquipTrick_After_New_Tier_Unlocked:
                UIMessages.CreateNeedToUpgradeTricksMessage(
                    Strings.GetParticularString("EquipTrick_After_New_Tier_Unlocked", "EquipTrick_After_New_Tier_Unlocked_TEXT"),
                    () =>
                    {
                        GUIManager.Instance.SkillShopScreen.Show();
                    },
                    () =>
                    {
                    }
                );
                break;
        }
    }
}
