/*
 * No-op IGoogleAuth: every method does nothing, and TryGetAuthToken returns null.
 */
namespace ElriVex.Auth.GoogleNative 
{
	public class DummyGoogleAuth : IGoogleAuth 
	{
        public void Init(string gameObjectCallback, string method)
	    {
	    }

		public string TryGetAuthToken()
		{
			return null;
		}

		public void StartSignIn()
		{

		}

		public void SignOut()
		{
		}

        public void RefreshAuthToken()
	    {
	    }
	}
}
