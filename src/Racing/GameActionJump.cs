/*
 * Action creators for jump moments in a race; each CreateAction returns a StaticEventAction that
 * wraps a new event object. Taking off also pushes the respawn jump strength to play's onTakingOff
 * listeners. Taken off can return null; otherwise it first cancels the last scored jump and
 * notifies the pause-on-jumps handler.
 */
using Action = Racing.Event;

namespace Racing
{
    using Events;

    public class TakingOffEventBroadcaster : ActionCreator
    {
        public GameAction CreateAction()
        {
            // The same height goes both to the onTakingOff listeners and into the event.
            float height = Singleton<RespawnActivator>.Instance.RespawnStarterJumpStrength;
            Core.Environment.play.onTakingOff.Invoke(height);
            return (new StaticEventAction(new BikeStartTakingOff(height)));
        }
    }

    public class TakenOffEventBroadcaster : ActionCreator
    {
        public GameAction CreateAction()
        {
            var jumper = Singleton<PerformanceSystem>.Instance.JumpScorer;

            // instead of checking jumper state, check if it wasn't switched from y
            if (jumper.ScoreableYOffset == -1)
            {
                return null;
            }
            
            jumper.CancelLastJump();
            Core.Environment.play.exclusions.Get<Game.Race_PauseOnJumpsHandler>().onTakenOff();
            return (new StaticEventAction(new BikeTakenOff()));
        }
    }

    public class JumpReceivesNewParamsBroadcaster: ActionCreator
    {
        public GameAction CreateAction()
        {
            return (new StaticEventAction(new JumpReceivesNewParams()));
        }
    }

    public class JumpBeginCancelationBroadcaster : ActionCreator
    {
        public GameAction CreateAction()
        {
            return (new StaticEventAction(new JumpBeginCancellation()));
        }
    }
}
