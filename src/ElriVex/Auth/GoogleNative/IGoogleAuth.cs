/*
 * Contract for native Google sign-in: Init names a game object and method, and the rest sign in,
 * sign out and get or refresh a token.
 */
namespace ElriVex.Auth.GoogleNative {
    public interface IGoogleAuth {
        void Init(string gameObjectCallback, string method);
        string TryGetAuthToken();
        void StartSignIn();
        void SignOut();
        void RefreshAuthToken();
    }
}
