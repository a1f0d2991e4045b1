/*
 * Exclusion subtype with three gas-start callbacks, each defaulting to a no-op.
 */
using System;

namespace Game
{
public class Race_SkipGasControl : Exclusion
{
    public System.Action onRaceStart = () => {};
    public System.Action onCountDownStarted = () => {};
    public System.Action onBikerStarted = () => {};
}

}
