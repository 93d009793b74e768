/*
 * Holds a single shared instance of each service, created when the class is first used, and a list
 * of listeners that receive request status changes.
 */
using System.Collections.Generic;
using UnityEngine;
using ElriVex.Command;
using Service.Location;
using Service.Gen;

namespace Service
{
  public static class Services
  {
    public static readonly AuthService auth = new AuthService();
    public static readonly MapService map = new MapService();
    public static readonly PlayerService player = new PlayerService();
    public static readonly UserCreatureService userCreature = new UserCreatureService();
    public static readonly BattleService battle = new BattleService();
    public static readonly DevModeService devMode = new DevModeService();
    public static readonly MagicService magic = new MagicService();
    public static readonly GamePlayService gamePlay = new GamePlayService();
    public static readonly EncounterService encounter = new EncounterService();
    public static readonly ItemService Item = new ItemService();
    public static readonly ClientEventService clientEvent = new ClientEventService();
    /// <summary>
    /// A listener subscribed twice is notified twice.
    /// </summary>
    private static readonly List<RequestListener> _listeners = new List<RequestListener>();

    public static void Subscribe(RequestListener listener)
    {
      _listeners.Add(listener);
    }

    public static void Unsubscribe(RequestListener listener)
    {
      // Removes only the first occurrence of the listener.
      _listeners.Remove(listener);
    }

    public static void NotifyAll(RequestStatus status)
    {
      // Listeners are notified in the order they subscribed.
      _listeners.ForEach(l => l.Notify(status));
    }
  }
}
