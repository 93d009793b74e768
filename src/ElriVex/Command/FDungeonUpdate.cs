/*
 * On receipt, builds the dungeon through the dungeon controller and only then asks the quest
 * controller to refresh quests.
 */
using System;
using Gen;
using UnityEngine;
using ElriVex.Main;
using Object = System.Object;
using Prefabs = ElriVex.Main.Prefabs;
using Util;

namespace ElriVex.Command
{
    public class FDungeonUpdate : FDungeonUpdateBase
    {
        public override void Handle()
        {
            WorldContext.i.dungeonController.CreateDungeon(this);
            WorldContext.i.QuestController.UpdateQuest();
        }
    }
}
