using ElriVex.Command;

namespace Service.Gen
{
    /// <summary>
    /// Every reply carries the session cookie. FindAccount binds the session to an identity;
    /// SignUp registers that identity; EnterGame answers with the FUserInfo and FConfig items.
    /// </summary>
    public class AuthService
    {
        public Async<FAuthData> FindAccount(AuthData authData) => new Async<FAuthData>("AuthService", "FindAccount", authData);

        public Async<FAuthData> SignUp(FRegistrationInfo info, string nickname) => new Async<FAuthData>("AuthService", "SignUp", info, nickname);

        public Async<FAuthData> DevSignIn(string login, bool create) => new Async<FAuthData>("AuthService", "DevSignIn", login, create);

        /// <summary>
        /// Adds a social identity to the account the session has entered.
        /// </summary>
        public Async<object> Link(AuthData authData) => new Async<object>("AuthService", "Link", authData);

        public Async<FUpdate> EnterGame(string userId) => new Async<FUpdate>("AuthService", "EnterGame", userId);

        /// <summary>
        /// A null result means the nickname is valid.
        /// </summary>
        public Async<FNicknameValidationResult> ValidateNickname(string nickname) => new Async<FNicknameValidationResult>("AuthService", "ValidateNickname", nickname);

        public Async<object> AcceptLicence(int licence) => new Async<object>("AuthService", "AcceptLicence", licence);

        public Async<FNewsArticle> GetNews(string language, string seenNewsIds) => new Async<FNewsArticle>("AuthService", "GetNews", language, seenNewsIds);
    }
}
