using ElriVex.Command;
using ElriVex.Main;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Gotcha
{
    /// <summary>
    /// The caught screen over the catch scene, with the ball that made the catch; closing it
    /// returns to the world.
    /// </summary>
    public class GotchaPanel : MonoBehaviour
    {
        public RawImage ball;

        public void Show(FCatchCreatureResult result)
        {
            ball.texture = Prefabs.sprites.GetItemByName(result.ballType);
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
            GameContext.i.ShowWorldScreen(true);
        }
    }
}
