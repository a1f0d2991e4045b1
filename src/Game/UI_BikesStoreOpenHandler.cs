/*
 * Exclusion subtype holding an onStoreOpened callback, null unless assigned.
 */
using System;

namespace Game
{

public class UI_BikesStoreOpenHandler:Exclusion
{
    public System.Action onStoreOpened;
}

}
