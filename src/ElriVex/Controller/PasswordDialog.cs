/*
 * Dialog that, after the base show logic, clears its password field and focuses it each time it
 * opens.
 */
using UnityEngine.UI;

namespace ElriVex.Controller
{
    public class PasswordDialog: DialogBehaviour
    {
        public InputField passwordInputField;

        public override void OnShow()
        {
            base.OnShow();

            passwordInputField.text = string.Empty;
            passwordInputField.ActivateInputField();
        }
    }
}
