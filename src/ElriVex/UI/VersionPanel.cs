/*
 * Shows a version label built from the client revision and a fixed numeric suffix.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.UI
{
  public class VersionPanel : MonoBehaviour
  {
    public Text VersionText;

    void Start()
    {
      VersionText.text = GetVersionText();
    }

    public static string GetVersionText()
    {
      return string.Format("Version: {0}-{1}", Options.GetClientRevision(), 3498910182u);
    }
  }
}
