/*
 * Android implementation of IGoogleAuth that forwards each call to a named method on
 * AndroidNative.PlayerActivity. Only TryGetAuthToken returns a value, read back directly as a
 * string.
 */
using Service.Native;

namespace ElriVex.Auth.GoogleNative 
{
	public class AndroidGoogleAuth : IGoogleAuth 
	{
	    public void Init(string gameObjectCallback, string method)
		{
		    AndroidNative.PlayerActivity.Call("initGoogleAuth", gameObjectCallback, method);
		}

		public string TryGetAuthToken()
		{
		    return AndroidNative.PlayerActivity.Call<string>("getGoogleAuthToken");
		}

		public void StartSignIn()
		{
		    AndroidNative.PlayerActivity.Call("startGoogleAuth");
		}

		public void SignOut()
		{
		    AndroidNative.PlayerActivity.Call("googleSignOut");
		}

	    public void RefreshAuthToken()
	    {
	        AndroidNative.PlayerActivity.Call("refreshAuthToken");
	    }
	}
}
