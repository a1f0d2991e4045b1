/*
 * Handles trick scoring, the customization store and equipping, energy resources with timed
 * refills, and the processing of timed or counted durables and pending notifications. All of it
 * reads and changes playState, checked against gameCfg and the reference data. Customization
 * purchases charge currency, then either install and equip at once or queue a
 * CustomizationDelivery durable. Energy grants and spends are clamped to the caps, after which
 * UpdateRefillTimers reshapes a chain of one-unit ResourceDelivery durables. CheckDurables must be
 * called regularly: it grants finished energy deliveries first, then sends every other finished
 * durable to its handler, removes all finished ones, and syncs seasons.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
	/// <summary>
	/// Rules that define how to manage the state of the game. 
	/// Manipulate the state of the game by calling methods on it. 
	/// </summary>
	public partial class PlayRules : IPlayInfo
	{
		#region SlotMachine

		/// <summary>
		/// Slot 1 is never locked. Slot 2 needs tier 2 or higher and slot 3 needs tier 3 or higher,
		/// using the highest unlocked tier. For example, at tier 2 Slot3 is locked and Slot2 is
		/// not; any other enum value throws.
		/// </summary>
		public bool IsTrickSlotLocked(TrickSlot slot)
		{
			int tier = GetCurrentTier();

			switch (slot)
			{
				case TrickSlot.Slot1:
					return false;
				case TrickSlot.Slot2:
					return tier < 2;
				case TrickSlot.Slot3:
					return tier < 3;
				default:
					throw new Exception("unhandled enum state");
			}
		}

		#endregion

		#region Tricks

		/// <summary>
		/// Gives the raw scoring of the trick's current or default grade with no buffs;
		/// GetTrickStats adds the modifiers.
		/// </summary>
		public int GetTrickScore(TrickRef trick)
		{
			return GetTrickCurrentOrDefaultGrade(trick).scoring;
		}

		public TrickStats GetTrickStats(TrickRef trick, StatsContext context)
		{
			return GetTrickStats(GetTrickCurrentOrDefaultGrade(trick), context);
		}

		/// <summary>
		/// In PvP, every ongoing socket buff on the trick adds its four modifiers. The base bonus
		/// is folded into the base score, and the minimal score is taken as a percent of that
		/// buffed base. Example: scoring 100 with one socket of +20 base and 10 minimal gives
		/// BaseTrickScore 120 and MinimalTrickScore 12.
		/// </summary>
		public TrickStats GetTrickStats(TrickGradeRef trickGrade, StatsContext context)
		{
			int baseTrickScore = trickGrade.scoring;
			TrickRef trick = trickGrade.parentTrick;

			int baseTrickScoreBonus = 0;
			int perfectKickOffBonus = 0;
			float minimalTrickScore = 0;
			float finalTrickScoreBonus = 0;

			if (context == StatsContext.PvP)
			{
				List<TrickSocketItemBuff> socketBuffs = GetOngoingTrickSocketBuffs(trick);
				foreach (TrickSocketItemBuff socketBuff in socketBuffs)
				{
					// Resolves the socket item's definition through this object's reference data.
					TrickSocketItemRef socketItem = socketBuff.TrickSocketItem(reference);

					baseTrickScoreBonus += socketItem.modBaseTrickScore;
					perfectKickOffBonus += socketItem.modPerfectKickOffBonus;
					minimalTrickScore += socketItem.modMinimalTrickScore;
					finalTrickScoreBonus += socketItem.modFinalTrickScore;
				}
				// Only the base bonus changes the base score; the other sums are reported as
				// separate fields below.
				baseTrickScore += baseTrickScoreBonus;
			}

			// Every context other than PvP, including UI, looks up the PvE assistance.
			MechanicAssistanceRef assistance = GetOngoingMechanicAssistance((context == StatsContext.PvP
				? PvMode.PvP
				: PvMode.PvE));
			if (assistance != null)
			{
				// In PvE the assistance boost is skipped while the current event belongs to a
				// daily event chain. If any link from Env.play down to parentEvtChain is null, the
				// boost is applied.
				if (context == StatsContext.PvE && (Env.play != null && Env.play.currentEvent != null && Env.play.currentEvent.evt != null && Env.play.currentEvent.evt.parentEvtChain != null && Env.play.currentEvent.evt.parentEvtChain.isDaily))
				{
				}
				else
				{
					finalTrickScoreBonus += assistance.modTrickScoreBoost;
				}
			}

			// The minimal score is a percent of the buffed base, so 10 on a base of 120 gives
			// 12.0. The final bonus sum is rounded to the nearest int.
			return new TrickStats
			{
				BaseTrickScore = baseTrickScore,
				PerfectKickOffBonus = perfectKickOffBonus,
				MinimalTrickScore = baseTrickScore * (minimalTrickScore / 100.0f),
				FinalTrickScoreBonus = (int)UnityEngine.Mathf.RoundToInt(finalTrickScoreBonus),
			};
		}

		public int GetTrickScoreForEvent(TrickRef trick, StaticEventRef evt)
		{
			return GetTrickScoreForEvent(GetTrickCurrentOrDefaultGrade(trick), evt);
		}

		/// <summary>
		/// Event scoring ignores buffs. It multiplies the grade's scoring by prefferedScoring of
		/// the first judge preferring this trick, and truncates the result. For example, 33 * 1.5 =
		/// 49.5 becomes 49; with no such judge the plain scoring is returned.
		/// </summary>
		public int GetTrickScoreForEvent(TrickGradeRef trickGrade, StaticEventRef evt)
		{
			int score = trickGrade.scoring;

			JudgeRef judge = evt.judges.FirstOrDefault(j => j.prefferedTrick == trickGrade.parentTrick);
			if (judge != null)
			{
				return (int) (score * judge.prefferedScoring);
			}

			return score;
		}

		/// <summary>
		/// Resolves each trick to its current or default grade, then averages the buffed base
		/// scores.
		/// </summary>
		public int GetAvgTrickScore(List<TrickRef> tricks, StatsContext context)
		{
			List<TrickGradeRef> trickGrades = new List<TrickGradeRef>();
			foreach (TrickRef trick in tricks)
			{
				trickGrades.Add(GetTrickCurrentOrDefaultGrade(trick));
			}

			return GetAvgTrickScore(trickGrades, context);
		}

		/// <summary>
		/// Sums buffed base scores and truncates the mean; an empty list leaves the loop unrun and
		/// returns 0. For example, 100 and 101 give 201 / 2 = 100.5, which becomes 100.
		/// </summary>
		public int GetAvgTrickScore(List<TrickGradeRef> trickGrades, StatsContext context)
		{
			int sum = 0;

			foreach (var trickGrade in trickGrades)
			{
				sum += GetTrickStats(trickGrade, context).BaseTrickScore;
			}

			if (trickGrades.Count == 0)
				return 0;

			return (int) (sum/(float) trickGrades.Count);
		}

		public int GetAvgTrickScoreForEvent(List<TrickRef> tricks, StaticEventRef evt)
		{
			List<TrickGradeRef> trickGrades = new List<TrickGradeRef>();
			foreach (TrickRef trick in tricks)
			{
				trickGrades.Add(GetTrickCurrentOrDefaultGrade(trick));
			}

			return GetAvgTrickScoreForEvent(trickGrades, evt);
		}

		/// <summary>
		/// Same averaging as GetAvgTrickScore, but it uses the judge-weighted event score for each
		/// grade.
		/// </summary>
		public int GetAvgTrickScoreForEvent(List<TrickGradeRef> trickGrades, StaticEventRef evt)
		{
			int sum = 0;

			foreach (var trickGrade in trickGrades)
			{
				sum += GetTrickScoreForEvent(trickGrade, evt);
			}

			if (trickGrades.Count == 0)
				return 0;

			return (int) (sum/(float) trickGrades.Count);
		}

		/// <summary>
		/// Gives one entry per judge in judge order, so two judges preferring the same trick yield
		/// it twice.
		/// </summary>
		public List<TrickRef> GetPrefferedTricksForEvent(StaticEventRef evt)
		{
			return evt.judges.Select(j => j.prefferedTrick).ToList();
		}

		public List<JudgeRef> GetJudgesForEvent(StaticEventRef evt)
		{
			// Returns the event's own list instance, so changes made through it change the event.
			return evt.judges;
		}

		#endregion

		#region Customization

		/// <summary>
		/// Lists every customization that is not Invisible and fits the vehicle. The default kit is
		/// always included, even when the vehicle filter would drop it.
		/// </summary>
		public List<CustomizationRef> GetAllCustomizationsInStore(VehicleRef vehicle)
		{
			return reference
				.GetAll<CustomizationRef>()
				.FindAll(c =>
					(GetCustomizationPurchaseState(vehicle, c) != PurchaseState.Invisible && IsCustomizationEligeableForVehicle(vehicle, c))
					|| IsDefaultCustomizationKit(c));
		}

		public List<CustomizationKitRef> GetAllCustomizationKitsInStore(VehicleRef vehicle)
		{
			return reference
				.GetAll<CustomizationKitRef>()
				.FindAll(c => 
					(GetCustomizationPurchaseState(vehicle, c) != PurchaseState.Invisible && IsCustomizationEligeableForVehicle(vehicle, c))
					|| IsDefaultCustomizationKit(c));
		}

		/// <summary>
		/// Unlike the kit and combined lists, items get no default-kit exception here.
		/// </summary>
		public List<CustomizationItemRef> GetAllCustomizationItemsInStore(VehicleRef vehicle)
		{
			return reference
				.GetAll<CustomizationItemRef>()
				.FindAll(c => GetCustomizationPurchaseState(vehicle, c) != PurchaseState.Invisible && IsCustomizationEligeableForVehicle(vehicle, c));
		}

		public List<CustomizationItemRef> GetAllCustomizationItemsInStoreByType(VehicleRef vehicle, CustomizationSlot type)
		{
			return reference
				.GetAll<CustomizationItemRef>()
				.FindAll(c => GetCustomizationPurchaseState(vehicle, c) != PurchaseState.Invisible && c.type == type && IsCustomizationEligeableForVehicle(vehicle, c));
		}

		/// <summary>
		/// A bike decal is an item in the Bike slot; any other item is player gear, and kits are
		/// neither.
		/// </summary>
		bool IsBikeDecal(CustomizationRef customization)
		{
			return customization is CustomizationItemRef && (customization as CustomizationItemRef).type == CustomizationSlot.Bike;
		}

		bool IsPlayerGear(CustomizationRef gear)
		{
			return gear is CustomizationItemRef && !IsBikeDecal(gear);
		}

		/// <summary>
		/// Player gear fits every vehicle. Kits and bike decals fit when their id list names the
		/// vehicle or is empty.
		/// </summary>
		bool IsCustomizationEligeableForVehicle(VehicleRef vehicle, CustomizationRef customization)
		{
			if (customization is CustomizationItemRef && !IsBikeDecal(customization))
				return true;

			return customization.availableForVehicleIDs.Contains(vehicle.id) || customization.availableForVehicleIDs.Count == 0;
		}

		bool IsDefaultCustomizationKit(CustomizationRef customization)
		{
			return customization == gameCfg.defaultCustomizationKit;
		}

		/// <summary>
		/// Checks ownership through the purchase state, so the default kit and its items count as
		/// owned.
		/// </summary>
		bool IsCustomizationOwnedByPlayer(VehicleState vehicle, CustomizationRef customization)
		{
			return GetCustomizationPurchaseState(vehicle.vehicle, customization) == PurchaseState.Purchased;
		}

		/// <summary>
		/// The Bike slot is stored on the vehicle, and the other slots are stored player-wide. A
		/// null or missing entry falls back to the default kit's item for the slot. The result can
		/// be a whole kit, so use GetEquippedCustomizationItem when a single item is needed.
		/// </summary>
		public CustomizationRef GetEquippedCustomization(VehicleState vehicle, CustomizationSlot slot)
		{
			if (slot == CustomizationSlot.Bike)
			{
				if (vehicle.gearEquipped == null)
				{
					return gameCfg.defaultCustomizationKit.GetCustomizationItem(slot);
				}
				else
				{
					return vehicle.gearEquipped;
				}
			}

			if (playState.gearEquipped.ContainsKey(slot))
			{
				return playState.gearEquipped[slot];
			}
			return gameCfg.defaultCustomizationKit.GetCustomizationItem(slot);
		}

		/// <summary>
		/// Resolves an equipped kit to its item for this slot; the as-cast gives null when the
		/// value is neither kit nor item.
		/// </summary>
		public CustomizationItemRef GetEquippedCustomizationItem(VehicleState vehicle, CustomizationSlot slot)
		{
			var customization = GetEquippedCustomization(vehicle, slot);
			if (customization is CustomizationKitRef)
			{
				return (customization as CustomizationKitRef).GetCustomizationItem(slot);
			}
			return customization as CustomizationItemRef;
		}

		/// <summary>
		/// HC buys install and equip at once. SC buys start a timed delivery when deliveryTime_Mins
		/// is non-zero, and otherwise install and equip at once. Currency is sunk before
		/// installing; FreeByRPLimit and unknown values throw before anything is charged.
		/// </summary>
		public void PurchaseCustomization(VehicleState vehicle, CustomizationRef customization, Purchase purchase)
		{
			switch (purchase)
			{
				case Purchase.InstantByHC:
					{
						SinkCurrency(customization, ItemCategory.customization, CurrencyType.HC, customization.get_price_HC());
						InstallCustomization(vehicle, customization);
						EquipCustomization(vehicle, customization);
						break;
					}
				case Purchase.DurableBySC:
					{
						SinkCurrency(customization, ItemCategory.customization, CurrencyType.SC, customization.get_price_SC());
						if (customization.deliveryTime_Mins != 0)
						{
							StartCustomizationDelivering(vehicle.vehicle, customization);
						}
						else
						{
							InstallCustomization(vehicle, customization);
							EquipCustomization(vehicle, customization);
						}
						break;
					}
				case Purchase.FreeByRPLimit:
				default:
					{
						throw new Exception("unhandled enum state");
					}
			}
		}

		/// <summary>
		/// The delivery is keyed by customization id and vehicle id. Once play time reaches the
		/// finish, CheckDurables passes it to HandleCustomizationDelivering; for example, 30
		/// minutes finishes 30 minutes after now.
		/// </summary>
		public void StartCustomizationDelivering(VehicleRef vehicle, CustomizationRef customization)
		{
			playState.durables.Add(new CustomizationDelivery
			{
				durableStarted = DateTimeUtcNow(),
				durableToBeFinished = DateTimeUtcNow() + TimeSpan.FromMinutes(customization.deliveryTime_Mins),
				customizationId = customization.id,
				vehicleId = vehicle.id
			});
		}

		/// <summary>
		/// Does not remove the durable; CheckDurables removes all finished durables after their
		/// handlers run.
		/// </summary>
		public void HandleCustomizationDelivering(CustomizationDelivery customizationDelivery)
		{
			var vehicle = GetOwnedVehicleState(customizationDelivery.Vehicle(reference));
			var gear = customizationDelivery.Customization(reference);
			InstallCustomization(vehicle, gear);
			EquipCustomization(vehicle, gear);
			playState.pendingNotifications.Add(
				new CustomizationDeliveryNotification
				{
					customizationId = customizationDelivery.customizationId
				});
		}

		/// <summary>
		/// Unlike the timed path, this removes the durable itself and queues no notification.
		/// </summary>
		public void ForceCustomizationDelivering(CustomizationDelivery customizationDelivery)
		{
			var vehicle = GetOwnedVehicleState(customizationDelivery.Vehicle(reference));
			var customization = customizationDelivery.Customization(reference);
			InstallCustomization(vehicle, customization);
			EquipCustomization(vehicle, customization);
			playState.durables.Remove(customizationDelivery);
		}

		/// <summary>
		/// First throws when no unfinished delivery matches both ids.
		/// </summary>
		public CustomizationDelivery GetCustomizationDeliveryState(VehicleRef vehicle, CustomizationRef customization)
		{
			return GetOngoingDurables<CustomizationDelivery>().First(d => d.customizationId == customization.id && d.vehicleId == vehicle.id);
		}

		/// <summary>
		/// Counts the default kit and every item inside it as default.
		/// </summary>
		bool IsDefaultCustomization(CustomizationRef gear)
		{
			return gear == gameCfg.defaultCustomizationKit
				|| (gear is CustomizationItemRef && gameCfg.defaultCustomizationKit.items.ContainsValue(gear as CustomizationItemRef));
		}

		bool IsKitEqipped(VehicleState vehicle)
		{
			return vehicle.gearEquipped != null && vehicle.gearEquipped is CustomizationKitRef;
		}

		bool IsDecalEqipped(VehicleState vehicle)
		{
			return vehicle.gearEquipped != null && vehicle.gearEquipped is CustomizationItemRef;
		}

		/// <summary>
		/// Any player-slot entry counts, including default kit entries put there by
		/// EquipCustomization.
		/// </summary>
		bool IsClothEqipped()
		{
			return playState.gearEquipped.Keys.Count > 0;
		}

		/// <summary>
		/// A kit takes all three wearable slots and the vehicle slot at once, which is how
		/// IsKitEqipped detects it.
		/// </summary>
		void EquipGearKit(VehicleState vehicle, CustomizationKitRef gearKit)
		{
			playState.gearEquipped[CustomizationSlot.Helmet] = gearKit;
			playState.gearEquipped[CustomizationSlot.Jersey] = gearKit;
			playState.gearEquipped[CustomizationSlot.Pants] = gearKit;
			vehicle.gearEquipped = gearKit;
		}

		/// <summary>
		/// The default kit means vehicle.gearEquipped is null. Equipping it fills the player slots
		/// only when something was on the vehicle; otherwise nothing changes. A decal or player
		/// gear first clears a worn kit, so the kit does not linger in the other slots. Those slots
		/// then fall back to default kit items.
		/// </summary>
		public void EquipCustomization(VehicleState vehicle, CustomizationRef gear)
		{
			if (gear is CustomizationKitRef)
			{
				var gearKit = gear as CustomizationKitRef;
				if (IsDefaultCustomizationKit(gearKit))
				{
					if (vehicle.gearEquipped != null)
					{
						playState.gearEquipped[CustomizationSlot.Helmet] = gearKit;
						playState.gearEquipped[CustomizationSlot.Jersey] = gearKit;
						playState.gearEquipped[CustomizationSlot.Pants] = gearKit;
						vehicle.gearEquipped = null;
					}
				}
				else
				{
					EquipGearKit(vehicle, gearKit);
				}
			}
			else if (IsBikeDecal(gear))
			{
				if (IsKitEqipped(vehicle))
				{
					playState.gearEquipped.Clear();
				}
				vehicle.gearEquipped = gear;
			}
			else if (IsPlayerGear(gear))
			{
				if (IsKitEqipped(vehicle))
				{
					playState.gearEquipped.Clear();
					vehicle.gearEquipped = null;
				}
				var gearItem = gear as CustomizationItemRef;
				playState.gearEquipped[gearItem.type] = gearItem;
			}
		}

		/// <summary>
		/// Previews the bonus with an extra customization by equipping it on clones of the vehicle
		/// and rules rather than on the live objects. A null includeItem gives the current bonus.
		/// </summary>
		public int GetTotalCustomizationBonus(VehicleState vehicle, CustomizationRef includeItem)
		{
			if (includeItem == null)
			{
				return GetCustomizationBonus(vehicle);
			}
			else
			{
				VehicleState newVehicle = vehicle.Clone();
				PlayRules newRules = Clone();
				newRules.EquipCustomization(newVehicle, includeItem);
				return newRules.GetCustomizationBonus(newVehicle);
			}
		}

		/// <summary>
		/// Player gear is recorded player-wide; kits and decals are recorded on the vehicle.
		/// Duplicates are not added again, but XP is granted on every call.
		/// </summary>
		public void InstallCustomization(VehicleState vehicle, CustomizationRef customization)
		{
			if (IsPlayerGear(customization))
			{
				if (!playState.gearOwned.Contains(customization))
					playState.gearOwned.Add(customization);
			}
			else
			{
				if (!vehicle.gearOwned.Contains(customization))
					vehicle.gearOwned.Add(customization);
			}
			GrantXP(customization.grantXp);
		}

		/// <summary>
		/// The checks run in order, and the first match wins. The default kit and its items count
		/// as Purchased, as does gear owned on the vehicle or by the player. Any delivery of this
		/// id, on any vehicle and finished or not, makes it Delivering. Gear not in the store is
		/// Invisible. Kits show only at exactly the selected vehicle's tier. Items above the
		/// current tier are Locked; for example, tierRequired 3 at tier 2 is Locked.
		/// </summary>
		public PurchaseState GetCustomizationPurchaseState(VehicleRef vehicle, CustomizationRef customization)
		{
			if (customization == gameCfg.defaultCustomizationKit
				|| (customization is CustomizationItemRef && gameCfg.defaultCustomizationKit.items.ContainsValue(customization as CustomizationItemRef)))
			return PurchaseState.Purchased;

			bool owned1 = GetOwnedVehicleState(vehicle).gearOwned.Contains(customization);
			var owned2 = playState.gearOwned.Contains(customization);

			if (owned2 || owned1)
			return PurchaseState.Purchased;

			if (playState.durables.Exists(d => d is CustomizationDelivery && (d as CustomizationDelivery).customizationId == customization.id))
			return PurchaseState.Delivering;

			if (!customization.inStore)
				return PurchaseState.Invisible;

			if (customization is CustomizationKitRef)
			{
				// Not deliverable across tiers.
				if (customization.tierRequired != GetSelectedVehicle().vehicle.tier)
				{
					return PurchaseState.Invisible;
				}
			}
			else
			{
				if (customization.tierRequired > GetCurrentTier())
					return PurchaseState.Locked;
			}

			return PurchaseState.Available;
		}

		/// <summary>
		/// Sums bonusSC over every CustomizationSlot value, with kits resolved to their item for
		/// each slot and defaults included; null items add nothing.
		/// </summary>
		public int GetCustomizationBonus(VehicleState vehicle)
		{
			int ret = 0;

			foreach (CustomizationSlot slot in Enum.GetValues(typeof (CustomizationSlot)))
			{
				var item = GetEquippedCustomizationItem(vehicle, slot);
				if (item == null) continue;
				ret += item.bonusSC;
			}

			return ret;
		}

		/// <summary>
		/// The default kit is equipped only when the vehicle slot is null, and other kits are
		/// compared by reference. Items are compared with the resolved item of each of the four
		/// slots, so an item inside a worn kit counts as equipped.
		/// </summary>
		public bool IsCustomizationEquipped(VehicleState vehicle, CustomizationRef customization)
		{
			if (customization == gameCfg.defaultCustomizationKit)
			{
				return vehicle.gearEquipped == null;
			}

			if (customization is CustomizationKitRef)
			{
				return vehicle.gearEquipped == customization;
			}

			return GetEquippedCustomizationItem(vehicle, CustomizationSlot.Bike) == customization
				|| GetEquippedCustomizationItem(vehicle, CustomizationSlot.Helmet) == customization
				|| GetEquippedCustomizationItem(vehicle, CustomizationSlot.Jersey) == customization
				|| GetEquippedCustomizationItem(vehicle, CustomizationSlot.Pants) == customization;
		}

		#endregion

		#region Resources

		public Resource GetResources()
		{
			return playState.resources;
		}

		/// <summary>
		/// Only the energy fields are filled from gameCfg; the other Resource fields keep their
		/// defaults.
		/// </summary>
		public Resource GetResourcesCaps()
		{
			return new Resource
			{
				pveEnergy = gameCfg.pveEnergyCap,
				pvpEnergy = gameCfg.pvpEnergyCap
			};
		}

		/// <summary>
		/// The last event of a story chain costs 2 PvE energy, and every other event costs 1;
		/// position comes from the chain's event list order.
		/// </summary>
		public Resource GetResourcesRequiredToStartEvent(StaticEventRef evt)
		{
			int pveEnergy = 1;
			if (evt.parentEvtChain.isStory && evt.parentEvtChain.events.IndexOf(evt) == evt.parentEvtChain.events.Count - 1)
			{
				pveEnergy = 2;
			}
			return new Resource
			{
				pveEnergy = pveEnergy
			};
		}

		/// <summary>
		/// A boosted PvP start costs 2 energy instead of 1; the event itself does not change the
		/// cost.
		/// </summary>
		public Resource GetResourcesRequiredToStartPVPEvent(StaticEventRef evt, bool boosted)
		{
			return new Resource
			{
				pvpEnergy = boosted ? 2 : 1
			};
		}

		/// <summary>
		/// Subtracts the cost and tests for a negative field; for example, 1 PvE energy against a
		/// cost of 2 gives -1, which is not enough.
		/// </summary>
		public bool IsEnoughResources(Resource resources, Resource cost)
		{
			return !(resources - cost).IsNegative();
		}

		public bool IsEnoughResourcesToStartEvent(StaticEventRef evt)
		{
			Resource cost = GetResourcesRequiredToStartEvent(evt);
			return IsEnoughResources(playState.resources, cost);
		}

		public bool IsEnoughResourcesToStartPVPEvent(StaticEventRef evt, bool boosted)
		{
			Resource cost = GetResourcesRequiredToStartPVPEvent(evt, boosted);
			return IsEnoughResources(playState.resources, cost);
		}

		/// <summary>
		/// Clamps each energy at zero, then rebuilds the refill chains so new deliveries cover the
		/// gap.
		/// </summary>
		void ConsumeResources(Resource cost)
		{
			playState.resources -= cost;
			if (playState.resources.pveEnergy < 0)
			{
				playState.resources.pveEnergy = 0;
			}
			if (playState.resources.pvpEnergy < 0)
			{
				playState.resources.pvpEnergy = 0;
			}
			UpdateRefillTimers();
		}

		void UpdateRefillTimers()
		{
			UpdateRefillTimers(PvMode.PvE);
			UpdateRefillTimers(PvMode.PvP);
		}

		/// <summary>
		/// Keeps current energy plus this mode's pending one-unit deliveries equal to the cap. At
		/// the cap every pending delivery is dropped; above it, the latest ones are dropped. Below
		/// it, new ones are chained end to end after the last pending finish, or after now.
		/// Example: cap 5, energy 2, and one delivery ending at T give delta 2, which adds T to T+m
		/// and T+m to T+2m.
		/// </summary>
		void UpdateRefillTimers(PvMode pvMode)
		{
			// Only unfinished deliveries count, so finished but unhandled ones are ignored here;
			// CheckDurables grants those first.
			List<ResourceDelivery> deliveries = GetOngoingDurables<ResourceDelivery>().Where(i =>
				((pvMode == PvMode.PvE && i.resources.pveEnergy > 0)
				 || (pvMode == PvMode.PvP && i.resources.pvpEnergy > 0))
			).ToList();

			// Sorting by start time turns the list into the chain, so the last entry finishes
			// latest.
			deliveries.Sort((i, j) => i.durableStarted.CompareTo(j.durableStarted));

			Resource resourcesCaps = GetResourcesCaps();
			int currEnergy = (pvMode == PvMode.PvE) ? playState.resources.pveEnergy : playState.resources.pvpEnergy;
			int maxEnergy = (pvMode == PvMode.PvE) ? resourcesCaps.pveEnergy : resourcesCaps.pvpEnergy;
			int deltaEnergy = maxEnergy - (currEnergy + deliveries.Count);

			// discard pending deliveries if capacity is reached
			if (currEnergy == maxEnergy)
			{
				deliveries.ForEach(i => playState.durables.Remove(i));
			}
			else if (deltaEnergy == 0)
			{
				return;
			}

			// fast forward pending deliveries if there are more resources added
			else if (deltaEnergy < 0)
			{
				// Drops from the end, so the earliest-finishing deliveries survive.
				for (int iDelivery = 1; iDelivery <= -deltaEnergy; iDelivery++)
				{
					ResourceDelivery delivery = deliveries[deliveries.Count - iDelivery];
					playState.durables.Remove(delivery);
				}
			}

			// add more pending deliveries if there are more spare capacity
			else if (deltaEnergy > 0)
			{
				DateTime prevDelivered;
				if (deliveries.Count > 0)
				{
					prevDelivered = deliveries[deliveries.Count - 1].durableToBeFinished;
				}
				else
				{
					prevDelivered = DateTimeUtcNow();
				}

				int resourceDeliveryMins = (pvMode == PvMode.PvE) ? gameCfg.pveEnergyRefillMins : gameCfg.pvpEnergyRefillMins;
				Resource oneResourcePerDelivery = (pvMode == PvMode.PvE) ? new Resource { pveEnergy = 1 } : new Resource { pvpEnergy = 1 };

				for (int iAdded = 0; iAdded < deltaEnergy; iAdded++)
				{
					DateTime toDeliver = prevDelivered + TimeSpan.FromMinutes(resourceDeliveryMins);
					playState.durables.Add(new ResourceDelivery
					{
						durableStarted = prevDelivered,
						durableToBeFinished = toDeliver,
						resources = oneResourcePerDelivery
					});
					prevDelivered = toDeliver;
				}
			}
		}

		/// <summary>
		/// True when some PvE delivery's start-to-finish window contains the current play time.
		/// </summary>
		public bool IsPVEEnergyDelivering()
		{
			return (GetPVEEnergyDelivery() != null && !IsDurableFinished(GetPVEEnergyDelivery()));
		}

		public bool IsPVPEnergyDelivering()
		{
			return (GetPVPEnergyDelivery() != null && !IsDurableFinished(GetPVPEnergyDelivery()));
		}

		/// <summary>
		/// Returns the first match in playState.durables order whose window holds now.
		/// </summary>
		public ResourceDelivery GetPVPEnergyDelivery()
		{
			return GetOngoingDurables<ResourceDelivery>().FirstOrDefault(d => d.resources.pvpEnergy > 0 && IsDurableGoing(d));
		}

		public ResourceDelivery GetPVEEnergyDelivery()
		{
			return GetOngoingDurables<ResourceDelivery>().FirstOrDefault(d => d.resources.pveEnergy > 0 && IsDurableGoing(d));
		}

		public void HandleResourceDelivering(ResourceDelivery delivery)
		{
			GrantResources(delivery.resources);
		}

		/// <summary>
		/// Grants every delivery first and updates the timers once, so the chain is rebuilt against
		/// the final energy level.
		/// </summary>
		void HandleResourcesDelivering(List<ResourceDelivery> deliveries)
		{
			foreach (ResourceDelivery delivery in deliveries)
			{
				GrantResources(delivery.resources, updateTimers: false);
			}
			UpdateRefillTimers();
		}

		void GrantResources(Resource resources)
		{
			GrantResources(resources, true);
		}

		/// <summary>
		/// Adds the resources, then clamps each energy to its cap, so anything above the cap is
		/// lost.
		/// </summary>
		void GrantResources(Resource resources, bool updateTimers)
		{
			Resource resourcesCaps = GetResourcesCaps();

			playState.resources += resources;
			if (playState.resources.pveEnergy > resourcesCaps.pveEnergy)
			{
				playState.resources.pveEnergy = resourcesCaps.pveEnergy;
			}
			if (playState.resources.pvpEnergy > resourcesCaps.pvpEnergy)
			{
				playState.resources.pvpEnergy = resourcesCaps.pvpEnergy;
			}

			if (updateTimers)
			{
				UpdateRefillTimers();
			}
		}

		/// <summary>
		/// Sets energy straight to the cap, charges HC, and then updates only that mode's timers,
		/// which drops its pending deliveries.
		/// </summary>
		public void PurchaseResourceRefill(ResourceType resource)
		{
			switch (resource)
			{
				case ResourceType.PVEEnergy:
					{
						playState.resources.pveEnergy = GetResourcesCaps().pveEnergy;
						SinkCurrency(null, ItemCategory.pve_fuel, CurrencyType.HC, gameCfg.pveEnergyRefillCostHC);
						UpdateRefillTimers(PvMode.PvE);
						break;
					}
				case ResourceType.PVPEnergy:
					{
						playState.resources.pvpEnergy = GetResourcesCaps().pvpEnergy;
						SinkCurrency(null, ItemCategory.pvp_fuel, CurrencyType.HC, gameCfg.pvpEnergyRefillCostHC);
						UpdateRefillTimers(PvMode.PvP);
						break;
					}
				default:
					throw new Exception("Unhandled state");
			}
		}

		public PlayRulesValidationResult PurchaseResourceRefillValidation(ResourceType resource)
		{
			PlayRulesValidationResult validation = new PlayRulesValidationResult();
			// Any value other than PVPEnergy is priced at the PvE refill cost.
			int refillCostHC = (resource == ResourceType.PVPEnergy) ? gameCfg.pvpEnergyRefillCostHC : gameCfg.pveEnergyRefillCostHC;
			if (ValidateHardCurrency(refillCostHC, validation).result)
			{
			}
			return validation;
		}

		public Paycount GetResourceRefillCost(ResourceType resource)
		{
			switch (resource)
			{
				case ResourceType.PVEEnergy:
					return new Paycount { HC = gameCfg.pveEnergyRefillCostHC };
				case ResourceType.PVPEnergy:
					return new Paycount { HC = gameCfg.pvpEnergyRefillCostHC };
				default:
					throw new Exception("Unhandled state");
			}
		}

		/// <summary>
		/// Starts from the equipped parts, and the UI context gets only those. Other contexts add
		/// the matching mechanic assistance, which is taken out again for PvE daily chains. PvP
		/// also adds the vehicle socket items.
		/// </summary>
		public List<VehicleBuffRef> GetOngoingVehicleBuffs(VehicleState vehicle, StatsContext context)
		{
			List<VehicleBuffRef> ret = new List<VehicleBuffRef>(vehicle.partsEquipped.Cast<VehicleBuffRef>());

			if (context != StatsContext.UI)
			{
				MechanicAssistanceRef assistance = GetOngoingMechanicAssistance(context == StatsContext.PvE ? PvMode.PvE : PvMode.PvP);

				if (assistance != null)
				{
					ret.Add(assistance);
					if (context == StatsContext.PvE && (Env.play != null && Env.play.currentEvent != null && Env.play.currentEvent.evt != null && Env.play.currentEvent.evt.parentEvtChain != null && Env.play.currentEvent.evt.parentEvtChain.isDaily))
					{
						ret.Remove(assistance);
					}
				}

				if (context == StatsContext.PvP)
				{
					var socketBuffList = GetOngoingVehicleSocketBuffs(vehicle);
					if (socketBuffList != null)
					{
						foreach (var socketBuff in socketBuffList)
						{
							ret.Add(socketBuff.VehicleSocketItem(reference));
						}
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Finished durables are filtered out here but stay in playState.durables until
		/// CheckDurables removes them.
		/// </summary>
		public List<T> GetOngoingDurables<T>() where T : Durable
		{
			return playState.durables.OfType<T>().Where(d => !IsDurableFinished(d)).ToList();
		}

		public List<T> GetPendingNotifications<T>() where T : Notification
		{
			return playState.pendingNotifications.OfType<T>().ToList();
		}

		/// <summary>
		/// Grants finished energy deliveries without removing them; the main loop in CheckDurables
		/// sees them as finished and removes them.
		/// </summary>
		void CheckResourcesDelivries()
		{
			List<ResourceDelivery> deliveries = playState.durables.Where(i => i is ResourceDelivery && IsDurableFinished(i)).Cast<ResourceDelivery>().ToList();
			if (deliveries.Count > 0)
			{
				HandleResourcesDelivering(deliveries);
			}
		}

		/// <summary>
		/// Energy is handled first so handlers see updated resources. Each type test is
		/// independent, so a durable matching several types reaches every matching handler.
		/// </summary>
		public void CheckDurables()
		{
			CheckResourcesDelivries();

			List<Durable> removed = null;

			// Iterates a snapshot because handlers and timer updates can add to or remove from
			// playState.durables.
			foreach (Durable durable in playState.durables.ToArray())
			{
				if (IsDurableFinished(durable))
				{
					if (durable is VehicleDelivery)
					{
						HandleVehicleDelivering(durable as VehicleDelivery);
					}

					if (durable is VehiclePartDelivery)
					{
						HandleVehiclePartDelivering(durable as VehiclePartDelivery);
					}

					if (durable is TrickGradeDelivery)
					{
						HandleTrickGradeDelivering(durable as TrickGradeDelivery);
					}

					if (durable is CustomizationDelivery)
					{
						HandleCustomizationDelivering(durable as CustomizationDelivery);
					}

					if (durable is InventoryItemDelivery)
					{
						HandleInventoryItemDelivering(durable as InventoryItemDelivery);
					}

					if (durable is DailyEventCooldown)
					{
						HandleDailyEventCooldownFinished(durable as DailyEventCooldown);
					}

					if (durable is MechanicTimeAssistance || durable is MechanicCountAssistance)
					{
						HandleMechanicAssistanceFinished(durable);
					}

					if (durable is TrickSocketItemBuff)
					{
						HandleTrickSocketBuffOuttime(durable as TrickSocketItemBuff);
					}

					if (durable is VehicleSocketItemBuff)
					{
						HandleVehicleSocketBuffOuttime(durable as VehicleSocketItemBuff);
					}

					if (durable is RankPointsBuff)
					{
						HandleRankPointsBuffOuttime(durable as RankPointsBuff);
					}

					if (durable is TimedBonus)
					{
						HandleTimedBonusReceive(durable as TimedBonus);
					}

					if (removed == null)
					{
						removed = new List<Durable>();
					}
					removed.Add(durable);
				}
			}

			if (removed != null)
			{
				// Finished durables with no handler here, such as ResourceDelivery, are removed as
				// well.
				playState.durables.RemoveAll(i => removed.Contains(i));
			}

			SyncSeasons();
		}

		/// <summary>
		/// A time durable is finished at or after its finish time; any other durable is treated as
		/// a CountDurable.
		/// </summary>
		public bool IsDurableFinished(Durable durable)
		{
			if (durable is TimeDurable)
			{
				return DateTimeUtcNow() >= (durable as TimeDurable).durableToBeFinished;
			}
			else
			{
				return (durable as CountDurable).countCurrent >= (durable as CountDurable).countToBeFinished;
			}
		}

		/// <summary>
		/// The time window is inclusive at both ends, so at the exact finish moment a durable
		/// counts as both going and finished.
		/// </summary>
		public bool IsDurableGoing(Durable durable)
		{
			if (durable is TimeDurable)
			{
				return DateTimeUtcNow() >= (durable as TimeDurable).durableStarted && DateTimeUtcNow() <= (durable as TimeDurable).durableToBeFinished;
			}
			else
			{
				return (durable as CountDurable).countCurrent < (durable as CountDurable).countToBeFinished;
			}
		}

		public void MarkNotificationAsRead(Notification notification)
		{
			MarkNotificationAsRead(notification.GetId());
		}

		/// <summary>
		/// First throws when no pending notification has this id. The reward for the notification's
		/// type is granted before the notification is removed.
		/// </summary>
		public void MarkNotificationAsRead(string id)
		{
			var msg = playState.pendingNotifications.First(n => n.GetId() == id);
			if (msg is MysteryBoxDropNotification)
			{
				GrantMysteryBoxDrop(msg as MysteryBoxDropNotification);
			}
			if (msg is LeaderboardCompleteNotification)
			{
				GrantLeaderboardPrize(msg as LeaderboardCompleteNotification);
			}
			if (msg is WinStreakAchieveNotification)
			{
				GrantWinStreakTierPrize(msg as WinStreakAchieveNotification);
			}
			if (msg is TapjoyConsumeNotification)
			{
				GrantTapjoyCurrency(msg as TapjoyConsumeNotification);
			}
			playState.pendingNotifications.Remove(playState.pendingNotifications.First(n => n.GetId() == id));
		}

		/// <summary>
		/// Keeps at most one pending notification of type T and merges new data into it when one
		/// exists.
		/// </summary>
		public void CumulativeNotify<T>(T newNotification) where T : CumulativeNotification
		{
			var pendingNotification = playState.pendingNotifications.OfType<T>().FirstOrDefault();
			if (pendingNotification != null)
			{
				pendingNotification.MergeData(newNotification);
			}
			else
			{
				playState.pendingNotifications.Add(newNotification);
			}
		}

		#endregion


		/// <summary>
		/// Every time check reads Env.playTime, so play time comes from a single source.
		/// </summary>
		DateTime DateTimeUtcNow()
		{
			return Env.playTime.UtcNow;
		}


		/// <summary>
		/// Returns the highest tier among unlocked event groups, and at least 1 when none is
		/// higher.
		/// </summary>
		public int GetCurrentTier()
		{
			int ret = 1;
			foreach (var g in playState.staticEventGroupsUnLocked)
			{
				if (g.tier > ret)
					ret = g.tier;
			}
			return ret;
		}
	}
}
