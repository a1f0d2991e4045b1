using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
    public partial class PlayRules : IPlayInfo
    {
        #region Purchasing functions

        /// <summary>
        /// Buying a part for HC installs it right away and skips delivery. Buying for SC either
        /// installs it or starts a timed delivery, depending on the part's delivery time. Neither
        /// path equips the part. FreeByRPLimit is not handled here and throws like an unknown
        /// value.
        /// </summary>
        public void PurchaseVehiclePart(VehicleState vehicle, VehiclePartRef vehiclePart, Purchase purchase)
        {
            switch (purchase)
            {
                case Purchase.InstantByHC:
                    SinkCurrency(vehiclePart, ItemCategory.upgrade, CurrencyType.HC, vehiclePart.get_price_HC());
                    InstallVehiclePart(vehicle, vehiclePart);
                    break;
                case Purchase.DurableBySC:
                    SinkCurrency(vehiclePart, ItemCategory.upgrade, CurrencyType.SC, vehiclePart.get_price_SC());
                    // A delivery time of zero means the part is installed immediately, with no
                    // durable added.
                    if (vehiclePart.deliveryTime_Mins != 0)
                    {
                        StartVehiclePartDelivering(vehicle.vehicle, vehiclePart);
                    }
                    else
                    {
                        InstallVehiclePart(vehicle, vehiclePart);
                    }
                    break;
                case Purchase.FreeByRPLimit:
                default:
                    throw new Exception("unhandled enum state");
            }
        }

        /// <summary>
        /// The checks short-circuit in order, so only the first failing check writes into the
        /// result. The vehicle must be checked non-null before vehicle.vehicle is read further down
        /// the chain.
        /// </summary>
        public PlayRulesValidationResult PurchaseVehiclePartValidation(
            VehicleState vehicle, VehiclePartRef vehiclePart, Purchase purchase)
        {
            PlayRulesValidationResult result = new PlayRulesValidationResult();

            if (this.ValidateParam(vehicle, "vehicle", result).result &&
                this.ValidateParam(vehiclePart, "vehiclePart", result).result &&
 ValidatePurchase(purchase, vehiclePart, result).result &&
 ValidateVehicle(vehicle.vehicle, ValidationCase.Own, result).result &&
 ValidateVehiclePart(vehicle, vehiclePart, ValidationCase.Purchase, result).result)
            {
            }

            return result;
        }

        /// <summary>
        /// The finish time is taken from a second clock read, so it can be a moment later than
        /// durableStarted plus the delivery time. Example: a 30-minute part finishes 30 minutes
        /// after the call.
        /// </summary>
        public void StartVehiclePartDelivering(VehicleRef vehicle, VehiclePartRef vehiclePart)
        {
            playState.durables.Add(new VehiclePartDelivery
            {
                durableStarted = DateTimeUtcNow(),
                durableToBeFinished = DateTimeUtcNow() +
                        new TimeSpan(0, vehiclePart.deliveryTime_Mins, 0),
                vehicle = vehicle.id,
                vehiclePart = vehiclePart.id
            });
        }

        /// <summary>
        /// Unlike an immediate purchase, a completed delivery also equips the part and queues a
        /// notification for the player. The durable itself is not removed here.
        /// </summary>
        public void HandleVehiclePartDelivering(VehiclePartDelivery vehiclePartDelivery)
        {
            // install part
            VehicleState vState = GetOwnedVehicleState(vehiclePartDelivery.Vehicle(reference));
            // Install comes before equip, so the part is already in partsOwned when
            // EquipVehiclePart recounts the upgrade chains.
            VehiclePartRef vPartRef = vehiclePartDelivery.VehiclePart(reference);
            InstallVehiclePart(vState, vPartRef);

            // equip part
            EquipVehiclePart(vState, vPartRef);

            // add confirmation
            playState.pendingNotifications.Add(new VehiclePartDeliveryNotification
            {
                vehicle = vehiclePartDelivery.vehicle,
                deliveredVehiclePart = vehiclePartDelivery.vehiclePart
            });
        }

        /// <summary>
        /// Paying to speed up a delivery removes the durable and installs the part. It does not
        /// equip the part or add a notification, which HandleVehiclePartDelivering does. Both the
        /// charge and the install use the part looked up from the delivery.
        /// </summary>
        public void ForceVehiclePartDelivering(VehiclePartDelivery vehiclePartDelivery)
        {
            // sink currency
            VehiclePartRef vehiclePart = vehiclePartDelivery.VehiclePart(reference);
            // The speed-up cost is deliveryPrice_HC and is charged under the speedup category, not
            // upgrade.
            SinkCurrency(vehiclePart, ItemCategory.speedup, CurrencyType.HC, vehiclePart.deliveryPrice_HC);

            // cancel delivery
            playState.durables.Remove(vehiclePartDelivery);

            // give part
            VehicleState vState = GetOwnedVehicleState(vehiclePartDelivery.Vehicle(reference));
            InstallVehiclePart(vState, vehiclePartDelivery.VehiclePart(reference));
        }

        public PlayRulesValidationResult ForceVehiclePartDeliveringValidation(VehiclePartDelivery vehiclePartDelivery)
        {
            PlayRulesValidationResult result = new PlayRulesValidationResult();

            // The steps are nested because each lookup needs the previous one. The vehicle ref
            // must resolve and be owned before its state is fetched, and the part ref must resolve
            // before the part and force checks run.
            if (this.ValidateParam(vehiclePartDelivery, "vehiclePartDelivery", result).result)
            {
                VehicleRef vehicle = reference.Find<VehicleRef>(vehiclePartDelivery.vehicle);
                if (ValidateRef(vehicle, "VehicleRef", vehiclePartDelivery.vehicle, result).result &&
 ValidateVehicle(vehicle, ValidationCase.Own, result).result)
                {
                    VehiclePartRef vehiclePart = reference.Find<VehiclePartRef>(vehiclePartDelivery.vehiclePart);
                    VehicleState vState = GetOwnedVehicleState(vehicle);
                    if (ValidateRef(vehiclePart, "VehiclePartRef", vehiclePartDelivery.vehiclePart, result).result &&
 ValidateVehiclePart(vState, vehiclePart, ValidationCase.Delivery, result).result &&
 ValidateForce(vehiclePart, result).result)
                    {
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Installing only records ownership and grants XP. Equipping is a separate step.
        /// Installing the same part twice adds it to partsOwned twice and grants the XP again.
        /// </summary>
        public void InstallVehiclePart(VehicleState vehicle, VehiclePartRef vehiclePart)
        {
            vehicle.partsOwned.Add(vehiclePart);
            GrantXP(vehiclePart.grantXp);
        }

        public void EquipVehiclePart(VehicleState vehicle, VehiclePartRef vehiclePart)
        {
            // Only one part per category can be equipped, so the old part of the same category is
            // dropped before the new one is added.
            vehicle.partsEquipped.RemoveAll(v => v.category == vehiclePart.category);
            vehicle.partsEquipped.Add(vehiclePart);

            int sum = 0;
            // Counts the categories whose equipped part is the last one in its upgrade chain and
            // reports that count. Example: with the top engine and the top wheels equipped, the
            // reported value is 2. Each category needs a non-empty chain and an equipped part,
            // because Last() and First() throw otherwise.
            foreach (VehiclePart part in Enum.GetValues(typeof(VehiclePart)))
            {
                // all bike parts in chain where current part belongs
                List<VehiclePartRef> chain = GetVehicleUpgradeChain(vehicle.vehicle, part);
                // currently equipped bikepart
                VehiclePartRef equipped = GetEquippedPartByCategory(vehicle, part);
                if (chain.Last() == equipped)
                    sum++;
            }
            ReportAchievement(AchievementType.UpgradeBikeFull, sum);

            // Equipping changes the bike's stats, so PvP ratings are recalculated after every
            // equip.
            UpdatePVPRaitings();
        }

        public PlayRulesValidationResult EquipVehiclePartValidation(VehicleState vehicle, VehiclePartRef vehiclePart)
        {
            PlayRulesValidationResult result = new PlayRulesValidationResult();

            if (this.ValidateParam(vehicle, "vehicle", result).result &&
                this.ValidateParam(vehiclePart, "vehiclePart", result).result &&
 ValidateVehicle(vehicle.vehicle, ValidationCase.Own, result).result &&
 ValidateVehiclePart(vehicle, vehiclePart, ValidationCase.Own, result).result)
            {
            }

            return result;
        }

        #endregion

        #region VehiclePurchase state functions

        public PurchaseState GetVehiclePurchaseState(VehicleRef vehicle)
        {
            // The new-game starting vehicle is never shown in the purchase list.
            if (vehicle.id == gameCfg.newGame_VehicleId)
            {
                return PurchaseState.Invisible;
            }

            // check if we own the vehicle
            VehicleState vState = GetOwnedVehicleState(vehicle);
            if (vState != null)
            {
                return PurchaseState.Purchased;
            }

            // check if we have a delivery going on for this vehicle
            // (should never happen with vehicles, just in case things change in the future)
            List<Durable> durables = playState.durables.FindAll(
 (d) => d is VehicleDelivery && (d as VehicleDelivery).vehicle == vehicle.id);
            // Any delivery of this vehicle counts, whether or not it has finished, because the
            // search uses playState.durables rather than only ongoing durables.
            if (durables.Count > 0)
            {
                return PurchaseState.Delivering;
            }

            // Prize wins show purchase state for ongoing season prize
            if (ItemIsMainPrizeOfAnySeason(vehicle))
            {
                SeasonPrizeRef prize = GetOngoingSeasonMainPrize();
                // A vehicle that is a season's main prize is shown as the ongoing prize only for
                // the current season's prize, and only after the tutorial. Otherwise it falls
                // through to the shop rules.
                if (prize != null && prize.item == vehicle && IsTutorialComplete())
                {
                    return PurchaseState.OngoingSeasonPrize;
                }
            }

            // if the vehicle is one that is sold in the game shop
            if (vehicle.inStore)
            {
                // available up to the current tier, and always if sold for HC only
                if (vehicle.tier <= GetCurrentTier() ||
                    (vehicle.price_HC > 0 && vehicle.price_SC == 0))
                {
                    return PurchaseState.Available;
                }
                else
                {
                    return PurchaseState.Locked;
                }
            }
            else
            {
                return PurchaseState.Invisible;
            }
        }

        public PurchaseState GetVehiclePartPurchaseState(VehicleState vehicle, VehiclePartRef vehiclePart)
        {
            // check if we own this item
            bool isOwned = vehicle.partsOwned.Contains(vehiclePart);
            if (isOwned)
            {
                return PurchaseState.Purchased;
            }

            // check if we have a delivery going on for this vehiclePart
            if (GetOngoingDurables<VehiclePartDelivery>().Exists(

 i => { VehiclePartDelivery d = i; return d != null && d.vehicle == vehicle.vehicle.id && d.vehiclePart == vehiclePart.id; }))
            {
                return PurchaseState.Delivering;
            }

            // if the item is one that is sold in the game shop
            if (vehiclePart.inStore)
            {
                // A part is unlocked once its predecessor in the upgrade chain is owned. For the
                // first part of a chain the predecessor is null, and the result depends on whether
                // partsOwned contains null.
                VehiclePartRef precedence = GetVehiclePartPredcessor(vehicle.vehicle, vehiclePart);
                if (vehicle.partsOwned.Contains(precedence))
                {
                    return PurchaseState.Available;
                }
                else
                {
                    return PurchaseState.Locked;
                }
            }
            else
            {
                return PurchaseState.Invisible;
            }
        }

        public VehiclePartRef GetEquippedPartByCategory(VehicleState vehicle, VehiclePart category)
        {
            // Throws if no part of that category is equipped. Every vehicle state is expected to
            // have all six categories equipped.
            return vehicle.partsEquipped.First(p => p.category == category);
        }

        public VehiclePartRef GetVehiclePartPredcessor(VehicleRef vehicle, VehiclePartRef vehiclePart)
        {
            // return the vehicle part that is the predecessor of the specified vehicle part for the vehicle,
            // but return null if the specified vehicle part is not a part of the vehicle or if the vehicle part
            // is the first (maybe default) part of all vehicle parts of the vehicle
            int index = vehicle.upgradeChainsByCategory[vehiclePart.category].IndexOf(vehiclePart);
            // IndexOf returns -1 when the part is missing from the chain, so a missing part and
            // the first part both give null.
            if (index > 0)
            {
                return vehicle.upgradeChainsByCategory[vehiclePart.category][index - 1];
            }
            else
            {
                return null;
            }
        }

        public VehiclePartRef GetVehiclePartSuccessor(VehicleRef vehicle, VehiclePartRef vehiclePart)
        {
            // return the vehicle part that is the successor of the specified vehicle part for the vehicle,
            // but return null if the specified vehicle part is not a part of the vehicle or if the vehicle part
            // is the last best part of all vehicle parts of the vehicle
            int index = vehicle.upgradeChainsByCategory[vehiclePart.category].IndexOf(vehiclePart);
            // Example: in a chain of 4, indices 0 to 2 have a successor, while index 3 and -1 give
            // null.
            if (index >= 0 && index < vehicle.upgradeChainsByCategory[vehiclePart.category].Count - 1)
            {
                return vehicle.upgradeChainsByCategory[vehiclePart.category][index + 1];
            }
            else
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// The default state equips the first entry of each part list and owns nothing. Every list
        /// must be non-empty.
        /// </summary>
        public VehicleState GetDefaultVehicleState(VehicleRef vehicle)
        {
            VehicleState result = new VehicleState
            {
                vehicle = vehicle
            };

            result.partsEquipped.Add(vehicle.engines[0]);
            result.partsEquipped.Add(vehicle.bodies[0]);
            result.partsEquipped.Add(vehicle.brakes[0]);
            result.partsEquipped.Add(vehicle.intakes[0]);
            result.partsEquipped.Add(vehicle.suspensions[0]);
            result.partsEquipped.Add(vehicle.wheels[0]);
            return result;
        }

        /// <summary>
        /// Returns a vehicle with a random state configuration for given tier
        /// </summary>
        /// <param name="tier"></param>
        /// <returns></returns>
        public VehicleState GetRandomVehicleState(int tier)
        {
            // Throws if the tier has no vehicles. Random.Range with int bounds excludes the upper
            // bound, so the index is always valid for a non-empty list.
            List<VehicleRef> avaliableVehicles = GetAllVehiclesForTier(tier);
            VehicleRef vehicle = avaliableVehicles[UnityEngine.Random.Range(0, avaliableVehicles.Count)];

            var result = new VehicleState
            {
                vehicle = vehicle
            };
            // Each category is picked independently and at random, so an opponent can mix low and
            // high upgrade levels.
            result.partsEquipped.Add(vehicle.engines[UnityEngine.Random.Range(0, vehicle.engines.Count)]);
            result.partsEquipped.Add(vehicle.bodies[UnityEngine.Random.Range(0, vehicle.bodies.Count)]);
            result.partsEquipped.Add(vehicle.brakes[UnityEngine.Random.Range(0, vehicle.brakes.Count)]);
            result.partsEquipped.Add(vehicle.intakes[UnityEngine.Random.Range(0, vehicle.intakes.Count)]);
            result.partsEquipped.Add(vehicle.suspensions[UnityEngine.Random.Range(0, vehicle.suspensions.Count)]);
            result.partsEquipped.Add(vehicle.wheels[UnityEngine.Random.Range(0, vehicle.wheels.Count)]);
            return result;
        }

        public VehicleParams GetVehicleParams(VehicleState vehicle, StatsContext context)
        {
            VehicleParams result;

            result = new VehicleParams();

            // Get the active parts.
            VehicleEngineRef engine = GetVehicleEngine(vehicle);
            VehicleBodyRef body = GetVehicleBody(vehicle);
            VehicleIntakeRef intake = GetVehicleIntake(vehicle);
            VehicleWheelsRef wheels = GetVehicleWheels(vehicle);
            VehicleSuspensionRef suspension = GetVehicleSuspension(vehicle);
            VehicleBrakesRef brakes = GetVehicleBrakes(vehicle);

            // Copy raw stats from equipped parts.
            result.maxRpm = engine.maxRpm;
            result.minRpm = engine.minRpm;
            result.torqueCurve = engine.torqueCurve;
            result.critRpmZoneLength = engine.critRpmZoneLength;
            result.revUpRpmDelta = engine.revUpRpmDelta;
            result.revDownRpmDelta = engine.revDownRpmDelta;
            result.maxTorque = engine.maxTorque;

            result.wheelRadius = wheels.radius;

            result.mass = body.mass;
            result.cx = body.cx;

            result.friction = wheels.friction;

            result.breakForce = brakes.breakForce;

            // TAPPING PART
            result.engPerfectBlinkZoneLength = engine.perfectBlinkZoneLength;
            result.engPerfectZoneLength = engine.perfectZoneLength;
            result.engTimeInPerfectZone = engine.timeInPerfectZone;
            result.engReady1ZoneLength = engine.ready1ZoneLength;
            result.engReady2ZoneLength = engine.ready2ZoneLength;
            result.engReady3ZoneLength = engine.ready3ZoneLength;

            // mg, the transmission coefficient, is used as a divisor in the speed and cap
            // formulas, so it must not be zero.
            result.mg = engine.transmission_coef;

            result.accelerationBoost = suspension.accelerationBoost;
            result.decelerationBoost = suspension.decelerationBoost;

            // Copy buff modifications
            foreach (VehicleBuffRef buff in GetOngoingVehicleBuffs(vehicle, context))
            {
                result.breakForce += buff.modBreakForce;
                result.cx += buff.modCx;
                result.friction += buff.modFriction;
                result.mass += buff.modMass;
                result.maxRpm += buff.modMaxRpm;
                result.maxTorque += buff.modMaxTorque;
                result.revDownRpmDelta += buff.modRevDownRpmDelta;
                result.revUpRpmDelta += buff.modRevUpRpmDelta;
                result.perfectZoneBoost += buff.modPerfectZone;
                result.tapPenalty += buff.modTapPenalty;
                result.tapBoost += buff.modTapBoost;
            }

            // Capping runs last, so both PvE and PvP see capped values.
            return CapVehicleParams(vehicle.vehicle.tier, result);
        }

        /// <summary>
        /// This function caps vehicle params if there is stat cap defined in reference,
        /// used both PvE and PvP
        /// </summary>
        /// <param name="tier">Vehicle tier</param>
        /// <param name="p">Vehicle's parametes</param>
        /// <returns><c>VehicleParams</c> Capped vehicle params, uncapped params if cap not defined in reference</returns>
        private VehicleParams CapVehicleParams(int tier, VehicleParams p)
        {
            //apply cap if defined in the reference
            StatCapRef ref_cap = null;
            // If several caps share a tier, the last one found wins.
            foreach (StatCapRef cap in reference.GetAll<StatCapRef>())
            {
                if (cap.tier == tier)
                {
                    ref_cap = cap;
                }
            }
            //stats cap not defined by reference - return original stats
            if (ref_cap == null)
            {
                return p;
            }
            //apply cap to values
            if (p.maxTorque > ref_cap.maxTorque && ref_cap.maxTorque > 0)
            {
                p.maxTorque = ref_cap.maxTorque;
            }

            // Top speed is maxRpm × 0.12π × wheelRadius / mg. Above the cap, maxRpm is solved back
            // from the capped speed. Example: wheelRadius 0.3 and mg 10 give a factor of about
            // 0.0113, so 10000 rpm is about 113. As with torque, a speed cap of zero or less is not
            // applied.
            float maxSpeed = (p.maxRpm * (0.12f * Mathf.PI * p.wheelRadius)) / p.mg;
            if (maxSpeed > ref_cap.maxSpeed && ref_cap.maxSpeed > 0)
            {
                p.maxRpm = (ref_cap.maxSpeed * p.mg) / (0.12f * Mathf.PI * p.wheelRadius);
            }

            return p;
        }

        /// <summary>
        /// returns the active engine of given vehicle state
        /// </summary>
        /// <param name="vehicle">the vehicle to find the active engine from</param>
        /// <returns>the engine part</returns>
        public VehicleEngineRef GetVehicleEngine(VehicleState vehicle)
        {
            // Returns null if the equipped engine entry is not a VehicleEngineRef, because the
            // cast uses as.
            return GetEquippedPartByCategory(vehicle, VehiclePart.Engine) as VehicleEngineRef;
        }

        /// <summary>
        /// returns the active body of given vehicle state
        /// </summary>
        /// <param name="vehicle">the vehicle to find the active body from</param>
        /// <returns>the body part</returns>
        public VehicleBodyRef GetVehicleBody(VehicleState vehicle)
        {
            return GetEquippedPartByCategory(vehicle, VehiclePart.Body) as VehicleBodyRef;
        }

        /// <summary>
        /// returns the active suspension of given vehicle state
        /// </summary>
        /// <param name="vehicle">the vehicle to find the active suspension from</param>
        /// <returns>the suspension part</returns>
        public VehicleSuspensionRef GetVehicleSuspension(VehicleState vehicle)
        {
            return GetEquippedPartByCategory(vehicle, VehiclePart.Suspension) as VehicleSuspensionRef;
        }

        /// <summary>
        /// returns the active wheels of given vehicle state
        /// </summary>
        /// <param name="vehicle">the vehicle to find the active wheels from</param>
        /// <returns>the wheels part</returns>
        public VehicleWheelsRef GetVehicleWheels(VehicleState vehicle)
        {
            return GetEquippedPartByCategory(vehicle, VehiclePart.Wheels) as VehicleWheelsRef;
        }

        public VehicleBrakesRef GetVehicleBrakes(VehicleState vehicle)
        {
            return GetEquippedPartByCategory(vehicle, VehiclePart.Brakes) as VehicleBrakesRef;
        }

        /// <summary>
        /// returns the active intake of given vehicle state
        /// </summary>
        /// <param name="vehicle">the vehicle to find the active intake from</param>
        /// <returns>the intake part</returns>
        public VehicleIntakeRef GetVehicleIntake(VehicleState vehicle)
        {
            return GetEquippedPartByCategory(vehicle, VehiclePart.Intake) as VehicleIntakeRef;
        }

        /// <summary>
        /// Returns vehicle's stats in IMPERIAL units based on the vehicle state
        /// </summary>
        /// <param name="vehicle">the vehicle to evaluate</param>
        /// <param name="context">the context, say PvE or PvP etc that determines how the stats are calculated</param>
        /// <returns>the vehicle stats</returns>
        public VehicleStats GetVehicleStats(VehicleState vehicle, StatsContext context)
        {
            VehicleParams p = GetVehicleParams(vehicle, context);
            GameRef cfg = gameCfg;
            // The control stat uses the torque of the vehicle's first engine, not the equipped or
            // buffed one.
            VehicleEngineRef engine = vehicle.vehicle.engines[0];

            // Evaluate power from max rpm and max torque.
            float power = (1.046f * p.maxRpm * p.maxTorque / 7460);
            power = Mathf.Clamp(power, cfg.power_min, cfg.power_max);

            // Evaluate weight (in lbs) from mass.       
            float weight = p.mass / 0.45459238f;
            weight = Mathf.Clamp(weight, cfg.weight_min, cfg.weight_max);

            // Evaluate grip from vehicle's friction coefficient.
            float grip = cfg.grip_k * p.friction * weight;
            grip = Mathf.Clamp(grip, cfg.grip_min, cfg.grip_max);

            // Evaluate suspension from vehicle's braking force.

            //elavuate control part - apply acceleration force boost and deceleration force boost
            float control = cfg.control_k * (p.breakForce * (1 + p.decelerationBoost) + cfg.control_b * engine.maxTorque * p.accelerationBoost);
            control = Mathf.Clamp(control, cfg.control_min, cfg.control_max);

            // Rating averages four ratios and scales the result by rating_max. The weight term is
            // divided by weight_min, not by the range, so it can exceed 1.
            float rating = cfg.rating_max * (power / cfg.power_max + (cfg.weight_max - weight) / cfg.weight_min + grip / cfg.grip_max + control / cfg.control_max) / 4;

            return new VehicleStats
            {
                Grip = (int)grip,
                    GripMin = (int)cfg.grip_min,
                    GripMax = (int)cfg.grip_max,
                    Power = (int)power,
                    PowerMin = (int)cfg.power_min,
                    PowerMax = (int)cfg.power_max,
                    Rating = (int)rating,
                    RatingMax = (int)cfg.rating_max,
                    Suspension = (int)control,
                    SuspensionMin = (int)cfg.control_min,
                    SuspensionMax = (int)cfg.control_max,
                    Weight = (int)weight,
                    WeightMin = (int)cfg.weight_min,
                    WeightMax = (int)cfg.weight_max
            };
        }

        public VehicleDelivery GetVehicleDeliveryState(VehicleRef vehicle)
        {
            // Throws if there is no ongoing delivery for the vehicle.
            return GetOngoingDurables<VehicleDelivery>().First(d => d.vehicle == vehicle.id);
        }

        public VehiclePartDelivery GetVehiclePartDeliveryState(VehicleRef vehicle, VehiclePartRef vehiclePart)
        {
            return GetOngoingDurables<VehiclePartDelivery>().First(d => d.vehicle == vehicle.id && d.vehiclePart == vehiclePart.id);
        }

        #region Event groups, events, progress

        public StaticEventGroupRef GetEventGroupForTier(int tier)
        {
            return reference.GetAll<StaticEventGroupRef>().FirstOrDefault(i => i.tier == tier);
        }

        public StaticEventGroupRef GetPVPGauntletGroup()
        {
            return reference.Get<StaticEventGroupRef>("pvp_duels");
        }

        public bool IsEventGroupLocked(StaticEventGroupRef evtGroup)
        {
            //pvp gauntlet is locked, depending on state
            if (evtGroup == GetPVPGauntletGroup() && IsPVPLockedByRules())
            {
                return true;
            }

            // A group is locked unless it is in the unlocked list. The PvP group is also locked by
            // the rules until the tutorial is complete.
            return !playState.staticEventGroupsUnLocked.Contains(evtGroup);
        }

        public bool IsEventGroupVisible(StaticEventGroupRef evtGroup)
        {
            return true;
        }

        public bool IsEventChainLocked(StaticEventChainRef evtChain)
        {
            if (evtChain.isDaily)
            {
                // All daily chains share one cooldown. Any unfinished cooldown locks them all.
                return playState.durables.Exists(d => d is DailyEventCooldown && !IsDurableFinished(d as DailyEventCooldown));
            }
            return false;
        }

        public TimeSpan GetDailyCooldownEstimated()
        {
            DailyEventCooldown cdDurable = GetOngoingDurables<DailyEventCooldown>().FirstOrDefault();
            if (cdDurable == null)
            {
                // MinValue means there is no cooldown. Callers should not treat it as a duration.
                return TimeSpan.MinValue;
            }
            return cdDurable.durableToBeFinished.Subtract(DateTimeUtcNow());
        }

        public bool IsEventChainComplete(StaticEventChainRef evtChain)
        {
            if (evtChain.isDaily)
            {
                // Daily completion is a single shared counter compared with the chain's length.
                return playState.dailyRacesCompleted == evtChain.events.Count;
            }

            StaticEventChainState evtChainState = GetEventChainRun(evtChain);
            return (evtChainState != null) && (evtChainState.eventsCompleted.Count == evtChainState.eventChain.events.Count);
        }

        public bool IsEventComplete(StaticEventRef evt)
        {
            StaticEventChainRef evtChain = evt.parentEvtChain;
            if (evtChain.isDaily)
            {
                int index = GetDailyEventIndex(evt);
                // Daily events are completed in order, so an event is complete when its index is
                // below the counter. Example: with counter 2, indices 0 and 1 are complete.
                return index >= 0 && index < playState.dailyRacesCompleted;
            }

            StaticEventChainState evtChainState = GetEventChainRun(evtChain);
            if (evtChainState == null)
            {
                return false;
            }
            return evtChainState.eventsCompleted.Contains(evt);
        }

        public bool IsEventChainRunned(StaticEventChainRef evtChain)
        {
            if (evtChain.isDaily)
            {
                return true;
            }

            return GetEventChainRun(evtChain) != null;
        }

        public bool IsEventChainHasStory(StaticEventChainRef evtChain)
        {
            return evtChain.events.Exists(e => (e.storyIntro != null && e.storyIntro.Count > 0) || (e.storyWin != null && e.storyWin.Count > 0) || (e.storyLose != null && e.storyLose.Count > 0));
        }

        public int GetDailyEventIndex(StaticEventRef evt)
        {
            if (!evt.parentEvtChain.isDaily)
            {
                return -1;
            }

            return evt.parentEvtChain.events.IndexOf(evt);
        }

        public StaticEventChainState GetEventChainRun(StaticEventChainRef evtChain)
        {
            // Daily chains have no run state, so this always returns null for them.
            if (evtChain.isDaily)
            {
                return null;
            }

            return playState.staticEventChainsRunned.FirstOrDefault(e => e.eventChain == evtChain);
        }

        public bool IsEventChainVisible(StaticEventChainRef evtChain)
        {
            // Tutorial chains are hidden only while the tutorial state is SHOP_COMPLETE.
            if (evtChain.id.Contains("_tutorial") &&
                playState.tutorialState == TutorialState.SHOP_COMPLETE)
            {
                return false;
            }

            return true;
        }

        public bool IsPVPLockedByRules()
        {
            if (!this.IsTutorialCompleted())
            {
                return true;
            }
            return false;
        }

        public bool IsPVPLockedByThrottle()
        {
            return Env.pvpLockedByThrottle;
        }

        private int GetCompletedEventsCountInChain(StaticEventChainRef evtChain)
        {
            if (evtChain.isDaily)
            {
                return playState.dailyRacesCompleted;
            }

            StaticEventChainState evtChainState = GetEventChainRun(evtChain);
            if (evtChainState == null)
            {
                return 0;
            }
            return evtChainState.eventsCompleted.Count;
        }

        public float GetEventGroupProgress(StaticEventGroupRef evtGroup)
        {
            int eventsCompletedInGroup = 0;
            int eventTotalInGroup = 0;

            // Daily and tutorial chains are left out of group progress.
            foreach (StaticEventChainRef evtChain in evtGroup.chains)
            {
                if (evtChain.isDaily)
                {
                    continue;
                }
                // exclude tutorial chains
                if (evtChain.id.Contains("_tutorial"))
                {
                    continue;
                }
                eventsCompletedInGroup += GetCompletedEventsCountInChain(evtChain);
                eventTotalInGroup += evtChain.events.Count;
            }

            // The equality check makes an empty group count as 1, where a division would give 0/0.
            // Other values are floored to whole percent. Example: 2 of 3 gives 0.66.
            return (eventsCompletedInGroup == eventTotalInGroup)
                ? 1f
                : Mathf.Floor(((float)eventsCompletedInGroup) * 100 / ((float)eventTotalInGroup)) / 100f;
        }

        public float GetEventChainProgress(StaticEventChainRef evtChain)
        {
            // Gives NaN for a chain with no events.
            return ((float)GetCompletedEventsCountInChain(evtChain)) / ((float)evtChain.events.Count);
        }

        #endregion

        #region Physics estimation

        /// <summary>
        /// Returns topspeed of the car
        /// </summary>
        private float GetTopSpeed(VehicleState vehicle)
        {
            VehicleParams vParams = GetVehicleParams(vehicle, StatsContext.PvE);
            return (vParams.maxRpm * 0.12f * Mathf.PI * vParams.wheelRadius) / vParams.mg;
        }

        /// <summary>
        /// Returns average acceleration of the car at max revs
        /// </summary>
        private float GetAcceleration(VehicleState vehicle)
        {
            return GetAcceleration(vehicle, true);
        }

        private float GetAcceleration(VehicleState vehicle, bool maxRpm)
        {
            VehicleParams vParams = GetVehicleParams(vehicle, StatsContext.PvE);
            // F[kg] = Mb[Nm] x MG / R[m]
            float torgue = vParams.maxTorque * Env.play.reference.Get<CurveRef>(vParams.torqueCurve).curve.Evaluate(vParams.minRpm / vParams.maxRpm);
            float Fw = torgue * vParams.mg / vParams.wheelRadius;
            float Fgr = 9.8f * vParams.mass * vParams.friction;

            float rescueCoef = 1f;
            float maxRescueCoef = 1f;

            // air drag: Fair = Cx * S * speed^2 * P
            float speed = GetTopSpeed(vehicle) / 3.6f; //kmh => m/s
            float Cx = vParams.cx; //
            float S = 0.25f; //rider frontial sqr m
            float P = 1.29f; //atmosphere density kg/m3
            float Fair = Cx * S * speed * speed * P * 0.80f;


            // F[N] = Mb[Nm] x MG / R[m] - Fair[N]
            float free = (vParams.maxTorque * vParams.mg / vParams.wheelRadius) - Fair;
            // Drive force is limited to the grip force 9.8 × mass × friction. The ratio,
            // rescueCoef, scales the result the same way again, so acceleration drops further once
            // traction limits apply.
            if (Fw > Fgr)
            {
                rescueCoef = Fgr / Fw;
                Fw = Fgr;
            }

            if (free > Fgr)
            {
                maxRescueCoef = Fgr / free;
                free = Fgr;
            }

            float aMax = (1f + vParams.accelerationBoost) * maxRescueCoef * free / vParams.mass;
            float a = (1f + vParams.accelerationBoost) * rescueCoef * Fw / vParams.mass;
            return maxRpm ? aMax : a;
        }

        /// <summary>
        /// Returns deceleration of given state vehicle
        /// </summary>
        private float GetDeceleration(VehicleState vehicle)
        {
            VehicleParams vParams = GetVehicleParams(vehicle, StatsContext.PvE);
            return (1f + vParams.decelerationBoost) * vParams.breakForce / vParams.mass;
        }

        /// <summary>
        /// Returns the top speed advantage of the player over the opponent
        /// </summary>
        /// <param name="plVState">Players's vehicle state</param>
        /// <param name="oppVState">Opponent's vehicle state</param>
        /// <returns>the advantage in kmh</returns>
        private int GetSpeedAdvantage(VehicleState plVState, VehicleState oppVState)
        {
            int aS1 = Mathf.RoundToInt(GetTopSpeed(plVState));
            int aS2 = Mathf.RoundToInt(GetTopSpeed(oppVState));
            int aDiff = (aS1) - (aS2);
            return aDiff;
        }

        /// <summary>
        /// Returns the start advantage
        /// (without bonuses given by start penalties) during 0.5 miles traveled.
        /// </summary>
        /// <param name="plVState">Players's vehicle state</param>
        /// <param name="oppVState">Opponent's vehicle state</param>
        /// <returns>a coefficient of the advantage; if coefficient >= 1; then the player has an advantage
        /// if coefficient < 1; then the player has no advantage (the opponent has advantage) closer this coefficient to 0 - the opponent gets higher advantage</returns>
        private float GetStartAdvantage(VehicleState plVState, VehicleState oppVState)
        {
            // The distance is half the lower top speed converted to m/s. It is used only to form a
            // ratio. Example: if the player accelerates twice as fast, the result is 2.
            float s = 0.5f * Mathf.Min(GetTopSpeed(plVState), GetTopSpeed(oppVState)) / 3.6f;
            float p1a = GetAcceleration(plVState, false);
            float p2a = GetAcceleration(oppVState, false);
            float t1 = s / p1a;
            float t2 = s / p2a;
            return t2 / t1;
        }

        /// <summary>
        /// Returns the time advantage
        /// (without bonuses given by brake penalties) during 0.5miles traveled (incl breakdown).
        /// </summary>
        /// <param name="plVState">Players's vehicle state</param>
        /// <param name="oppVState">Opponent's vehicle state</param>
        /// <returns>a coefficient of the advantage; if coefficient >= 1; then the player has an advantage
        /// if coefficient < 1; then the player has no advantage (the opponent has advantage) closer this coefficient to 0 - the opponent gets higher advantage</returns>
        private float GetTimeAdvantage(VehicleState plVState, VehicleState oppVState)
        {
            float s = 0.5f * Mathf.Min(GetTopSpeed(plVState), GetTopSpeed(oppVState)) / 3.6f;
            float p1a = GetAcceleration(plVState); //for the max revs
            float p2a = GetAcceleration(oppVState); //for the max revs
            float t1 = s / p1a;
            float t2 = s / p2a;
            float v1d = GetDeceleration(plVState);
            float v2d = GetDeceleration(oppVState);
            float bt1 = s / v1d;
            float bt2 = s / v2d;
            // Adds the braking time to each side. A value above 1 means the player finishes sooner
            // overall.
            return (t2 + bt2) / (t1 + bt1);
        }

        /* <summary>
         * Returns estimated heigth for event's step up in feet.
         * </summary>
         */
        private float GetHeight(StaticEventRef evt, VehicleState vState, TapZone startTap, TapZone jumpTap)
        {
            VehicleStats stats = GetVehicleStats(vState, StatsContext.PvE);
            float start = evt.penalties.stepup_StartBoost_NORMAL;
            float jump = evt.penalties.stepup_Boost_NORMAL;

            switch (startTap)
            {
                case TapZone.PERFECT:
                    start = evt.penalties.stepup_StartBoost_PERFECT;
                    break;
                case TapZone.EARLY:
                    start = evt.penalties.stepup_StartBoost_EARLY;
                    break;
                case TapZone.LATE:
                    start = evt.penalties.stepup_StartBoost_LATE;
                    break;
            }

            switch (jumpTap)
            {
                case TapZone.PERFECT:
                    jump = evt.penalties.stepup_Boost_PERFECT;
                    break;
                case TapZone.EARLY:
                    jump = evt.penalties.stepup_Boost_EARLY;
                    break;
                case TapZone.LATE:
                    jump = evt.penalties.stepup_Boost_LATE;
                    break;
            }

            // Height grows with the rating above the base rating, scaled by the start and jump tap
            // multipliers, plus a minimum. Dividing by 0.3048 converts meters to feet. An unlisted
            // tap zone keeps the NORMAL values.
            return ((Mathf.FloorToInt(stats.Rating) - gameCfg.baseBikeRating) * start * jump * gameCfg.stepupHeightPerRating + gameCfg.stepupMinHeight) / 0.3048f; //meter to feet
        }

        #endregion

        public StaticEventRef GetCurrentEventInChain(StaticEventChainRef evtChain)
        {
            if (evtChain.isDaily)
            {
                // Throws once every daily race is done, because the counter then equals the number
                // of events.
                return evtChain.events[playState.dailyRacesCompleted];
            }

            StaticEventChainState evtChainState = GetEventChainRun(evtChain);
            if (evtChainState == null) // This chain has not been started
			{
                return evtChain.events[0];
            }

            // Returns the first uncompleted event in chain order, even if a later event is already
            // complete.
            foreach (StaticEventRef evtFind in evtChainState.eventChain.events)
            {
                if (!evtChainState.eventsCompleted.Contains(evtFind))
                {
                    return evtFind;
                }
            }

            // A fully completed replayable chain keeps offering its last event.
            if (evtChain.isReplayable)
            {
                return evtChain.events[evtChain.events.Count - 1];
            }

            throw new Exception("Trying to interpret unrepeatable completed event chain as an event: chain=" + evtChain.id);
        }

        public bool IsVehicleEligeableForEventChain(VehicleState vehicle, StaticEventChainRef evtChain)
        {
            if (evtChain.isDaily)
            {
                return true;
            }
            // Checks the vehicle passed in.
            return vehicle.vehicle.tier == evtChain.tier;
        }

        /// <summary>
        /// Returns rewards that are the prizes to win or lose and that will be winned 
        /// </summary>
        public EventReward GetEventReward(StaticEventRef evt, WinLose result)
        {
            int SC = (result == WinLose.Win) ? evt.reward_winSC : evt.reward_loseSC;
            // HC is paid only on a win.
            int HC = (result == WinLose.Win) ? evt.reward_winHC : 0;
            int XP = (result == WinLose.Win) ? evt.reward_winXP : evt.reward_loseXP;

            StaticEventChainRef evtChain = evt.parentEvtChain;
            StaticEventChainState evtChainState = GetEventChainRun(evtChain);

            if (evtChain.isDaily && result == WinLose.Win)
            {
                // A daily win adds a share of the last daily run's SC. Example: 300 over 3 events
                // with reward_increase 0.5 adds 50.
                SC += (int)(((float)playState.lastDailyRunRewardSC / (float)evtChain.events.Count) * evtChain.reward_increase);
            }

            // A repeat run replaces SC with the again rewards. This also replaces the daily bonus
            // and keeps the first-run XP.
            if (evtChain.isReplayable && evtChainState != null && evtChainState.eventsCompleted.Contains(evt))
            { // run again
                SC = (result == WinLose.Win) ? evt.reward_winAgainSC : evt.reward_loseAgainSC;
            }

            return new EventReward
            {
                SC = SC,
                    HC = HC,
                    XP = XP
            };
        }

        public void StartEvent(StaticEventRef evt)
        {
            // Resources are consumed before the event state is set, and the validation is expected
            // to have run first.
            ConsumeResources(GetResourcesRequiredToStartEvent(evt));
			// Keep an existing lastEventState so information useful to the player (e.g. gold rewards) is not lost.
			if (playState.lastEventState == null) {
				playState.lastEventState = new PVEEventState();
			}
			playState.lastEventState.eventRef = evt;
        }

        public PlayRulesValidationResult StartEventValidation(StaticEventRef evt)
        {
            PlayRulesValidationResult result = new PlayRulesValidationResult();

            if (this.ValidateParam(evt, "evt", result).result &&
 ValidateResourcesForEvent(evt, ValidationCase.StartPVE, false, result).result)
            {
            }

            return result;
        }
	}
}
