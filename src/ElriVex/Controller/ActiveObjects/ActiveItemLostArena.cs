/*
 * Arena row with a countdown timer, which the panel starts with the arena's time left and Refresh.
 */
using System;
using ElriVex.Command;
using ElriVex.Component.Localization;
using ElriVex.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ElriVex.Controller.ActiveObjects
{
    public class ActiveItemLostArena : ActiveItemLiveArena
    {
        public TextTimer timer;
    }
}
