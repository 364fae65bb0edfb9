/*
 * Event codes 1001 to 1007, and the listener delegate that receives a NotifyEvent.
 */
using UnityEngine;
public delegate void EventListenerDelegate(NotifyEvent evt);
public enum EventDefine
{
    CurrencyUpdate   = 1001,
    BattleWin   = 1002,
    ShopBuffOver = 1003,
    UpdateRole   = 1004,
    UpdatePoint  =1005,
    AppSwitchBackground = 1006,
    AppSwitchForeground=1007,
 }
