/*
 * Holds a race configuration asset: AI settings plus the name of a default event to run.
 */
using UnityEngine;

namespace Racing
{
    public class RaceCfg : ScriptableObject
    {
        ////////////////////////////////////////////// cfg
        public AICfg AI_Configuration;            //
        ////////////////////////////////////////////// cfg

        public string defaultEventToRun;
    }
}
