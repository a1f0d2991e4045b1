/*
 * Bit flags for environment state; each member is a distinct power of two, from 1 to 1024, so
 * several can be combined in one value and tested with bitwise AND.
 */
using System;

[Flags]
public enum EnvFlags
{
    UsesOfflineProxy            = 1 << 0,
    SkipDCP                     = 1 << 1,
    SkipTutorial                = 1 << 2,
    PlayStateLoaded             = 1 << 3,
    HasValidServerTime          = 1 << 4,
    SessionStarted              = 1 << 5,
    TelbeToConnectionEstablished  = 1 << 6,
    EnvRunning                  = 1 << 7,
    GameServicesStarted         = 1 << 8,
    UseEmbededReference         = 1 << 9,
    SaveProgressionInOfflineBuild   = 1 << 10,
}
