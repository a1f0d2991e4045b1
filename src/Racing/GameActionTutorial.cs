/*
 * Tutorial action creators that wrap camera-transition start and end events and narrator start and
 * stop events in StaticEventAction. The narrator creators keep the id given at construction and
 * put it into every event they create.
 */
using UnityEngine;

namespace Racing
{
    using Events;

    public class StartCameraTransition : ActionCreator
    {
        public GameAction CreateAction()
        {
            return (new StaticEventAction(new CameraTransitionStarted()));
        }
    }

    public class StopCameraTransitionAction : ActionCreator
    {
        public GameAction CreateAction()
        {
            return (new StaticEventAction(new CameraTransitionEnded()));
        }
    }

    public class StartNarratorAction : ActionCreator
    {
        /// <summary>
        /// Set once by the constructor and reused by each CreateAction call.
        /// </summary>
        string m_narratorId;

        public StartNarratorAction(string aNarratorId)
        {
            m_narratorId = aNarratorId;
        }

        public GameAction CreateAction()
        {
            return (new StaticEventAction(new StartNarrator(m_narratorId)));
        }
    }
    
    public class StopNarratorAction : ActionCreator
    {
        string m_narratorId;

        public StopNarratorAction(string aNarratorId)
        {
            m_narratorId = aNarratorId;
        }

        public GameAction CreateAction()
        {
            return (new StaticEventAction(new StopNarrator(m_narratorId)));
        }
    }
}
