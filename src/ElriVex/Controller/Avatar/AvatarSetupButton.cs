/*
 * Avatar setup button that holds a reference to its selection highlight image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller.Avatar
{
    public class AvatarSetupButton : MonoBehaviour
    {
        public Image selection;
    }
}
